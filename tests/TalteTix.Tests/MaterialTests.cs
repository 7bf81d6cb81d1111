using System;
using System.IO;
using System.Linq;
using TalteTix;
using TalteTix.Player;
using UnityEngine;
using Xunit;

namespace TalteTix.Tests
{
    public class MaterialTests
    {
        /// <summary>
        /// Writes a 4×2 PNG of a single colour, creating its folder, and returns the path.
        /// </summary>
        static string Picture(string path, Color color)
        {
            Texture2D texture = new Texture2D(4, 2);
            texture.SetPixels(Enumerable.Repeat(color, 8).ToArray());
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, texture.EncodeToPNG());
            return path;
        }

        static string TexturesFolder(Program program) => Path.Combine(program.Get<ManagerProject>().ProjectDirectory, ManagerProject.ImportedTexturesSubfolderName);

        static DataTextureBitmap AddTexture(Program program, string file)
        {
            program.Get<ManagerCommands>().AddCommand(new ManagerCommands.AddTexture(file));
            // The texture just added is the last one. Loading is asynchronous, so the wait ends
            // when its Texture is set.
            DataTextureBitmap bitmap = program.Get<ManagerTextures>().Textures.Last() as DataTextureBitmap;
            program.RunUntil(() => bitmap.Texture != null);
            return bitmap;
        }

        static DataObjectMesh AddCube(Program program)
        {
            program.Get<ManagerCommands>().AddCommand(new ManagerCommands.AddObject(typeof(DataObjectMeshPrimitive), DataObjectMeshPrimitive.PrimitiveTypes.Cube, Vector3.zero, Vector3.zero));
            // Three frames let the cube be built, after which the last mesh object is the new
            // cube.
            program.Frames(3);
            return program.Get<ManagerObjects>().GetDataObjects().OfType<DataObjectMesh>().Last();
        }

        // A camera-facing plane from the menu, its chroma keyer tab open in the inspector.
        static DataMaterialChromaKeyer OpenKeyerTab(Program program, Person person)
        {
            person.Run("click buttonAddObjectMeshCameraFacingPlane");
            program.Frames(5);
            person.Run("click toggleChromaKeyer");
            program.Frames(3);
            // Single requires the program to hold exactly one chroma keyer material at this point.
            return program.Get<ManagerMaterials>().Materials.OfType<DataMaterialChromaKeyer>().Single();
        }

        static void SetProperty(Program program, DataMaterial material, string name, Action<DataParameter> set)
        {
            // A clone is edited, so the material's parameter changes only through the command,
            // which undo can reverse.
            DataParameter property = material.GetProperty(name).Clone();
            set(property);
            program.Get<ManagerCommands>().AddCommand(new ManagerCommands.SetMaterialProperty(material.Id, property));
        }

        static Guid Map(DataMaterial material, string name) => (material.GetProperty(name) as DataParameterMap).Value;

        static float Float(DataMaterial material, string name) => (material.GetProperty(name) as DataParameterFloat).Value;

        [Fact]
        public void TexturesAddedInTheTextureWindowAreCopiedIntoTheProjectLoadedAndADeletionUndone()
        {
            using Program program = new Program().Start();
            Person person = new Person(Console.Out);
            ManagerTextures textures = program.Get<ManagerTextures>();
            string red = Picture(Path.Combine(program.Home, "red.png"), Color.red);
            string green = Picture(Path.Combine(program.Home, "green.png"), Color.green);
            string items() => string.Join(" ", Person.Find("toggleGroupTextures").GetComponentsInChildren<TextureSelectorListItem>().Select(item => item.name));
            person.Run("click buttonSourcesWindow");
            program.Frames(3);
            person.Run("click buttonTextureWindow");
            program.Frames(3);

            // Both files are chosen at once and added by a single click.
            person.Run("choose " + red + " " + green);
            person.Run("click buttonAddTexture");
            program.RunUntil(() => textures.Textures.All(texture => texture.Texture != null));
            DataTextureBitmap bitmap = textures.Textures[0] as DataTextureBitmap;
            Assert.Equal(Color.red, (bitmap.Texture as Texture2D).GetPixel(0, 0));
            // The source file is copied into the project's textures folder under its own name.
            Assert.True(File.Exists(Path.Combine(TexturesFolder(program), "red.png")));
            Assert.Equal("red green", items());
            // a file that cannot be copied: the code's modal, and the command cancelled
            person.Run("choose " + Path.Combine(program.Home, "missing.png"));
            person.Run("click buttonAddTexture");
            Assert.Equal("Command cancelled", program.Status);
            Assert.Equal(2, textures.Textures.Count);
            person.Run("type toggleGroupTextures/red true");
            person.Run("click buttonDeleteTexture");
            program.Frames(1);
            Assert.Equal("green", items());
            program.Get<ManagerCommands>().Undo();
            // Undo brings back the same instance, but its picture has to load again.
            Assert.Same(bitmap, textures.GetDataTexture(bitmap.Id));
            program.RunUntil(() => bitmap.Texture != null);
            program.Frames(1);
            // The restored texture goes to the end of the list.
            Assert.Equal("green red", items());
        }

        [Fact]
        public void ASecondTextureOfTheSameNameIsCopiedBesideTheFirstInTheTexturesFolder()
        {
            using Program program = new Program().Start();
            AddTexture(program, Picture(Path.Combine(program.Home, "a", "red.png"), Color.red));
            DataTextureBitmap second = AddTexture(program, Picture(Path.Combine(program.Home, "b", "red.png"), Color.green));

            // Ordinal order puts "-" (0x2D) before "." (0x2E), so the suffixed copy sorts first.
            Assert.Equal(new[] { "red-001.png", "red.png" }, Directory.GetFiles(TexturesFolder(program)).Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal));
            // The copy's name, not the source's, names the texture.
            Assert.Equal("red-001.png", second.GetFileName());
            Assert.Equal(Color.green, (second.Texture as Texture2D).GetPixel(0, 0));
        }

        [Fact]
        public void TheMapSelectorFiltersTexturesByKindAndThePickedOneBecomesTheKeyerInput()
        {
            using Program program = new Program().Start();
            Person person = new Person(Console.Out);
            program.Get<ManagerApplication>().DataApplication.MixersLimit = 1;
            program.Get<ManagerCommands>().AddCommand(new ManagerCommands.AddMixer());
            DataTextureBitmap bitmap = AddTexture(program, Picture(Path.Combine(program.Home, "red.png"), Color.red));
            DataMaterialChromaKeyer keyer = OpenKeyerTab(program, person);
            string[] items() => Enumerable.Range(0, Person.Find("toggleGroupItems").transform.childCount).Select(i => Person.Find("toggleGroupItems").transform.GetChild(i).name).ToArray();

            person.Run("click \"Main Texture/buttonMap\"");
            // Both a mixer output and the bitmap are offered until a filter is set.
            Assert.Equal(new[] { "Mixer 1", "red" }, items());
            person.Run("type toggleButtonFilterOutput true");
            program.Frames(1);
            Assert.Equal(new[] { "Mixer 1" }, items());
            person.Run("type toggleButtonFilterImage true");
            program.Frames(1);
            // Picking red makes it the keyer's input texture.
            person.Run("type toggleGroupItems/red true");

            Assert.Equal(bitmap.Id, Map(keyer, "_InputTexture"));
            person.Run("click \"Main Texture/buttonTrashMap\"");
            // The trash button clears the map to Guid.Empty, and undo puts the bitmap back.
            Assert.Equal(Guid.Empty, Map(keyer, "_InputTexture"));
            program.Get<ManagerCommands>().Undo();
            Assert.Equal(bitmap.Id, Map(keyer, "_InputTexture"));
        }

        [Fact]
        public void TheMaterialTabGivesASurfaceANewRenamedDuplicatedOrAnotherMaterialAndEachStepIsUndone()
        {
            using Program program = new Program().Start();
            Person person = new Person(Console.Out);
            ManagerCommands commands = program.Get<ManagerCommands>();
            ManagerMaterials materials = program.Get<ManagerMaterials>();
            // This first cube only provides a second material to switch to.
            DataMaterial other = materials.GetDataMaterial(AddCube(program).MaterialIds[0]);
            DataObjectMesh cube = AddCube(program);
            DataMaterial original = materials.GetDataMaterial(cube.MaterialIds[0]);
            Renderer renderer = cube.GameObject.GetComponentInChildren<Renderer>();
            DataMaterial surfaceMaterial() => materials.GetDataMaterial(cube.MaterialIds[0]);
            // A frame lets the editors replaced by a rebuild go
            string[] listed() { program.Frames(1); return Person.Find("Surface 1/parametersEditorBuilder/ListContent/Material/dropdown").GetComponent<TMPro.TMP_Dropdown>().options.Select(o => o.text).ToArray(); }
            person.Run("click toggleMaterial");

            person.Run("click \"New material/button\"");
            program.Frames(1);
            DataMaterial created = surfaceMaterial();
            Assert.NotSame(original, created);
            // The renderer shows the new material itself.
            Assert.Same(created.Material, renderer.material);
            person.Run("type \"Surface 1/parametersEditorBuilder/ListContent/Name/inputField\" Brick");
            Assert.Equal("Brick", created.GetName());
            // The dropdown lists materials in creation order.
            Assert.Equal(new[] { other.GetName(), original.GetName(), "Brick" }, listed());
            person.Run("click \"Duplicate material/button\"");
            program.Frames(1);
            // Duplicating names the copy "Copy of" plus the current name and puts it on the
            // surface.
            Assert.Equal("Copy of Brick", surfaceMaterial().GetName());
            Assert.Same(surfaceMaterial().Material, renderer.material);
            person.Run("type \"Material/dropdown\" " + other.GetName());
            Assert.Same(other, surfaceMaterial());
            Assert.Same(other.Material, renderer.material);

            // Four undos run in reverse order: the switch, the duplicate, the rename, then the new
            // material.
            commands.Undo();
            Assert.Equal("Copy of Brick", surfaceMaterial().GetName());
            commands.Undo();
            Assert.Same(created, surfaceMaterial());
            commands.Undo();
            // With the rename undone, the created material shows its default name "Material 3".
            Assert.Equal(new[] { other.GetName(), original.GetName(), "Material 3" }, listed());
            commands.Undo();
            Assert.Same(original, surfaceMaterial());
            Assert.Same(original.Material, renderer.material);
            // Once its creation is undone, the created material is gone from the list.
            Assert.Equal(new[] { other.GetName(), original.GetName() }, listed());
        }

        [Fact]
        public void TheMaterialTabPreviewsAndCommitsAColourAndAMapAndItsResetPutsTheMaterialBack()
        {
            using Program program = new Program().Start();
            Person person = new Person(Console.Out);
            DataTextureBitmap bitmap = AddTexture(program, Picture(Path.Combine(program.Home, "red.png"), Color.red));
            DataObjectMesh cube = AddCube(program);
            DataMaterial material = program.Get<ManagerMaterials>().GetDataMaterial(cube.MaterialIds[0]);
            Color color() => (material.GetProperty("_BaseColor") as DataParameterColor).Value;
            person.Run("click toggleMaterial");

            person.Run("click \"Main color/buttonColor\"");
            person.Run("type colorPicker 1 0 0");
            // The colour picker previews on the shader at once, while the stored value stays white
            // until the edit is committed.
            Assert.Equal(Color.red, material.Material.GetColor("_BaseColor"));
            Assert.Equal(Color.white, color());
            program.RunUntil(() => color() == Color.red);
            person.Run("click \"Main texture/buttonMap\"");
            person.Run("type toggleGroupItems/red true");
            Assert.Same(bitmap.Texture, material.Material.GetTexture("_BaseColorMap"));
            // Reset puts colour and map back in one command, which is undone in one step below.
            person.Run("click \"Surface 1/buttonReset\"");
            Assert.Equal(Color.white, material.Material.GetColor("_BaseColor"));
            Assert.Equal(Guid.Empty, Map(material, "_BaseColorMap"));

            program.Get<ManagerCommands>().Undo();
            Assert.Equal(Color.red, material.Material.GetColor("_BaseColor"));
            Assert.Equal(bitmap.Id, Map(material, "_BaseColorMap"));
            // The next two undos take back the map pick, then the colour.
            program.Get<ManagerCommands>().Undo();
            Assert.Null(material.Material.GetTexture("_BaseColorMap"));
            program.Get<ManagerCommands>().Undo();
            Assert.Equal(Color.white, material.Material.GetColor("_BaseColor"));
        }

        [Fact]
        public void ResettingOneKeyerGroupFromItsTabLeavesTheOtherGroupsAlone()
        {
            using Program program = new Program().Start();
            Person person = new Person(Console.Out);
            DataTextureBitmap bitmap = AddTexture(program, Picture(Path.Combine(program.Home, "red.png"), Color.red));
            DataMaterialChromaKeyer keyer = OpenKeyerTab(program, person);
            SetProperty(program, keyer, "_InputTexture", p => (p as DataParameterMap).Value = bitmap.Id);
            SetProperty(program, keyer, "_GreenCastRemove", p => (p as DataParameterFloat).Value = 0.5f);
            SetProperty(program, keyer, "_cropTop", p => (p as DataParameterFloat).Value = 0.25f);

            // Reset on the Crop group touches only that group's properties, so the input texture
            // and green-cast values stay as set.
            person.Run("click Crop/buttonReset");

            Assert.Equal(0f, Float(keyer, "_cropTop"));
            Assert.Equal(0.5f, Float(keyer, "_GreenCastRemove"));
            Assert.Equal(bitmap.Id, Map(keyer, "_InputTexture"));
            program.Get<ManagerCommands>().Undo();
            Assert.Equal(0.25f, Float(keyer, "_cropTop"));
        }

        [Fact]
        public void TheKeyerCaptureWritesTheCleanPlateIntoTheProjectAndTakesItAsMatte()
        {
            using Program program = new Program().Start();
            Person person = new Person(Console.Out);
            DataTextureBitmap bitmap = AddTexture(program, Picture(Path.Combine(program.Home, "red.png"), Color.red));
            DataMaterialChromaKeyer keyer = OpenKeyerTab(program, person);
            SetProperty(program, keyer, "_InputTexture", p => (p as DataParameterMap).Value = bitmap.Id);

            person.Run("click \"Chroma keyer/showContent/toggleShowContent\"");
            person.Run("click \"Matte key/showContent/toggleShowContent\"");
            person.Run("click \"Matte key/parametersEditorBuilder/ParameterEditorButton(Clone)/button\"");
            program.Frames(2);

            // The capture writes "<keyer name>.png" into the textures folder and sets it as the
            // garbage matte.
            Assert.True(File.Exists(Path.Combine(TexturesFolder(program), keyer.GetName() + ".png")));
            DataTexture plate = program.Get<ManagerTextures>().GetDataTexture(Map(keyer, "_garbageMatte"));
            program.RunUntil(() => plate.Texture != null);
            // The plate is captured from the red input texture.
            Assert.Equal(Color.red, (plate.Texture as Texture2D).GetPixel(0, 0));
        }

        [Fact]
        public void TheMonitorWindowTogglesDriveTheKeyerAndClosingItHidesTheMonitor()
        {
            using Program program = new Program().Start();
            Person person = new Person(Console.Out);
            DataMaterialChromaKeyer keyer = OpenKeyerTab(program, person);

            person.Run("click \"ListContent/ParameterEditorButton(Clone)/button\"");
            program.Frames(2);
            Assert.True(keyer.GetShowMonitor());
            person.Run("type toggleShowHistogramOn true");
            Assert.True(keyer.GetShowHistogram());
            person.Run("type toggleShowMaskOn true");
            // Mask and histogram exclude each other: turning the mask on turns the histogram off
            // and its Off toggle on.
            Assert.False(keyer.GetShowHistogram());
            Assert.True(Person.Find("toggleShowHistogramOff").GetComponent<UnityEngine.UI.Toggle>().isOn);
            person.Run("type toggleSourceOutput false");
            // Turning the output source toggle off selects monitor source 0.
            Assert.Equal(0, keyer.GetMonitorSource());

            person.Run("click \"ChromaKeyerMonitorWindow(Clone)/buttonClose\"");
            program.Frames(2);
            Assert.False(keyer.GetShowMonitor());
        }

        [Fact]
        public void AGeneratedPanoramaIsSavedAsAProjectTextureAndMapsTheObjectsUnlitMaterial()
        {
            using Program program = new Program().Start();
            DataObjectMesh cube = AddCube(program);
            // Slot 0 of the cube now holds an unlit opaque material, so the material is read only
            // after this.
            program.Get<ManagerCommands>().AddCommand(new ManagerCommands.AddMaterialToObject(typeof(DataMaterialUnlitOpaque), cube.Id, 0));
            DataMaterial material = program.Get<ManagerMaterials>().GetDataMaterial(cube.MaterialIds[0]);
            // The panorama object of a library scene: its renderer shows the generated picture
            GameObject panorama = new GameObject("Panorama");
            Texture2D picture = new Texture2D(4, 2);
            picture.SetPixels(Enumerable.Repeat(Color.blue, 8).ToArray());
            panorama.AddComponent<MeshRenderer>().material = new Material(Shader.Find("Unlit")) { mainTexture = picture };
            // Ties the panorama to the cube, whose material receives the map.
            panorama.AddComponent<TalteTixLibraryObject>().ObjectId = cube.Id;
            SaveTextureToFile saver = panorama.AddComponent<SaveTextureToFile>();
            saver.aicanvas = new GameObject("AI canvas");
            // The canvas starts inactive so F12's activation can be seen.
            saver.aicanvas.SetActive(false);
            program.Frames(1);

            new Person(Console.Out).Run("key f12");
            program.Frames(2);
            Assert.True(saver.aicanvas.activeSelf);
            // Saving registers the file as a project texture and maps it to the cube material's
            // _UnlitColorMap.
            saver.SaveTexture();

            DataTextureBitmap texture = program.Get<ManagerTextures>().GetDataTexture(Map(material, "_UnlitColorMap")) as DataTextureBitmap;
            Assert.Equal(saver.filePath, texture.GetSourceFilePath());
            // The map loads asynchronously.
            program.RunUntil(() => material.Material.GetTexture("_UnlitColorMap") != null);
            Assert.True((material.Material.GetTexture("_UnlitColorMap") as Texture2D).GetPixel(0, 0).b > 0.9f);
        }
    }
}
