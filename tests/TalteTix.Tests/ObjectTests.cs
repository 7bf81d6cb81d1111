// Scene-object jobs: add from the menu, the object library and by command, import, arrays, lights, dolly, gizmo,
// the scene window, delete, duplicate, pattern.
using System;
using System.IO;
using System.Linq;
using System.Text;
using TalteTix;
using TalteTix.Player;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using Xunit;

namespace TalteTix.Tests
{
    /// <summary>
    /// Each test starts its own Program with a using declaration, so it is disposed at the end of
    /// the test. Most steps that change the scene are followed by Frames, and the assertions that
    /// come after depend on the frames having run. A step that is refused is checked straight away
    /// through the "Command cancelled" status, without waiting frames.
    /// </summary>
    public class ObjectTests
    {
        /// <summary>
        /// Queues the command, lets three frames run, and returns the last data object of type T.
        /// This relies on a newly added object being listed after the existing ones in
        /// GetDataObjects. If the command is refused, Last throws when there is no object of type
        /// T.
        /// </summary>
        static T Add<T>(Program program, ManagerCommands.AddObject command) where T : DataObject
        {
            program.Get<ManagerCommands>().AddCommand(command);
            program.Frames(3);
            return program.Get<ManagerObjects>().GetDataObjects().OfType<T>().Last();
        }

        /// <summary>
        /// Adds a cube primitive through the same AddObject path that the library and menu use. The
        /// two Vector3.one arguments are passed through as they stand.
        /// </summary>
        static DataObjectMeshPrimitive AddCube(Program program) =>
            Add<DataObjectMeshPrimitive>(program, new ManagerCommands.AddObject(typeof(DataObjectMeshPrimitive), DataObjectMeshPrimitive.PrimitiveTypes.Cube, Vector3.one, Vector3.one));

        /// <summary>
        /// Reads the object's "position" property. The as-cast gives null if that property is some
        /// other parameter type, so reading Value would then throw a NullReferenceException.
        /// </summary>
        static Vector3 PositionOf(DataObject dataObject) => (dataObject.GetProperty("position") as DataParameterVector3).Value;

        // Opens the object library from the menu bar and chooses one of its items
        static Person Library(string item)
        {
            // Each Person writes its actions to the console. The returned Person can go on to fill
            // in the library window's fields or press its buttons.
            Person person = new Person(Console.Out);
            person.Run("click buttonAddObjectFromLibrary");
            person.Run("click contentLibraryListItems/" + item);
            return person;
        }

        /// <summary>
        /// Converts each int to its four bytes with BitConverter, which uses machine byte order.
        /// The bytes are joined in argument order and the result is Base64-encoded.
        /// </summary>
        static string Base64(params int[] values) => Convert.ToBase64String(values.SelectMany(BitConverter.GetBytes).ToArray());

        // A content catalogue in the library folder, as Addressables builds it: the scene StudioSet and its texture labelled Thumbnail
        static void WriteCatalogue()
        {
            // The key data is built in memory first. The JSON below needs the Base64 of the whole
            // stream as well as the offset where each key starts.
            MemoryStream keys = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(keys);
            string[] names = { "StudioSet", "Thumbnail" };
            int[] offsets = new int[names.Length];
            // The key count comes first, so the first key starts four bytes into the stream.
            writer.Write(names.Length);
            for (int i = 0; i < names.Length; i++)
            {
                // The stream position is recorded before each key is written. These offsets are
                // fed into the bucket data below, so the buckets point at the start of their keys.
                offsets[i] = (int)keys.Position;
                writer.Write((byte)0);
                writer.Write(names[i].Length);
                writer.Write(Encoding.ASCII.GetBytes(names[i]));
            }
            // CreateDirectory does nothing if the folder already exists. Repeated runs therefore
            // just overwrite catalog_studio.json.
            string folder = Path.Combine(Application.dataPath, "Library", "Studio", "Linux");
            Directory.CreateDirectory(folder);
            // m_InternalIds and m_ResourceTypes are listed in the same order: the scene first,
            // then the texture.
            File.WriteAllText(Path.Combine(folder, "catalog_studio.json"), "{\"m_LocatorId\": \"studio\", \"m_InternalIds\": [\"Assets/StudioSet.unity\", \"Assets/StudioSet.png\"], "
                + "\"m_ResourceTypes\": [{\"m_ClassName\": \"UnityEngine.ResourceManagement.ResourceProviders.SceneInstance\"}, {\"m_ClassName\": \"UnityEngine.Texture2D\"}], "
                + "\"m_KeyDataString\": \"" + Convert.ToBase64String(keys.ToArray()) + "\", \"m_BucketDataString\": \"" + Base64(2, offsets[0], 1, 0, offsets[1], 1, 1)
                + "\", \"m_EntryDataString\": \"" + Base64(2, 0, 0, -1, 0, -1, 0, 0, 1, 1, -1, 0, -1, 1, 1) + "\"}");
        }

        /// <summary>
        /// The mixer is added by command before the plane. The plane's target mixer can then be
        /// compared with Mixers[0].
        /// </summary>
        [Fact]
        public void TheMenuPlaneShowsMixerOneAndItsUndoTakesItsMaterialAway()
        {
            using Program program = new Program().Start();
            program.Get<ManagerCommands>().AddCommand(new ManagerCommands.AddMixer());
            new Person(Console.Out).Run("click buttonAddObjectMeshCameraFacingPlane");
            program.Frames(3);
            // Single also checks that the click added exactly one plane.
            DataObjectMeshCameraFacingPlane plane = program.Get<ManagerObjects>().GetDataObjects().OfType<DataObjectMeshCameraFacingPlane>().Single();
            ManagerMaterials materials = program.Get<ManagerMaterials>();

            Assert.Equal(program.Get<ManagerMixers>().Mixers[0].Id, plane.GetSettingTargetMixerId().Value);
            // The plane's only material resolves to a chroma keyer. The matching
            // MaterialScriptChromaKeyer component sits on its GameObject.
            Assert.IsType<DataMaterialChromaKeyer>(materials.GetDataMaterial(plane.MaterialIds.Single()));
            Assert.NotNull(plane.GameObject.GetComponent<MaterialScriptChromaKeyer>());

            program.Get<ManagerCommands>().Undo();
            program.Frames(2);
            Assert.DoesNotContain(plane, program.Get<ManagerObjects>().GetDataObjects());
            // MaterialIds can still be read from the removed plane object. After the undo, the
            // materials manager no longer resolves that id.
            Assert.Null(materials.GetDataMaterial(plane.MaterialIds.Single()));
            // Unity's == counts a destroyed GameObject as null. Assert.Null checks the C#
            // reference instead, and would fail on a destroyed object that is still referenced.
            Assert.True(plane.GameObject == null);

            // Each plane gets a name, and so a keyer capture file, of its own
            Person person = new Person(Console.Out);
            person.Run("click buttonAddObjectMeshCameraFacingPlane");
            person.Run("click buttonAddObjectMeshCameraFacingPlane");
            program.Frames(3);
            // Two clicks without frames in between still give two planes with different names.
            Assert.Equal(2, program.Get<ManagerObjects>().GetDataObjects().OfType<DataObjectMeshCameraFacingPlane>().Select(p => p.GetName()).Distinct().Count());
        }

        [Fact]
        public void TheMenuVirtualCameraComesWithItsTargetThumbnailAndControlPanelSource()
        {
            using Program program = new Program().Start();
            new Person(Console.Out).Run("click buttonAddObjectVirtualCamera");
            program.Frames(3);
            ManagerObjects objects = program.Get<ManagerObjects>();
            DataObjectVirtualCamera camera = objects.GetDataObjects().OfType<DataObjectVirtualCamera>().Single();
            DataObjectTarget target = objects.GetDataObjects().OfType<DataObjectTarget>().Single();

            // The camera records its target by id. The target's transform is parented under the
            // camera's transform.
            Assert.Equal(target.Id, camera.DataObjectTargetId);
            Assert.Equal(camera.GameObject.transform, target.GameObject.transform.parent);
            Assert.Equal(camera.Id, objects.DataObjectSelectedId);
            // The thumbnail texture is 320 pixels wide.
            Assert.Equal(320, camera.Thumbnail.width);
            // The current control panel layout gains a virtual camera source whose source id is
            // the new camera.
            Assert.Contains(program.Get<ManagerControlPanel>().GetCurrentLayout().Items, item => item is DataControlPanelSourceVirtualCamera && item.GetSourceId() == camera.Id);
            // After the frames have run, no GameObject named "Thumbnail camera" is left in the
            // scene.
            Assert.Null(GameObject.Find("Thumbnail camera"));

            program.Get<ManagerCommands>().Undo();
            program.Frames(2);
            // A single undo removes both the camera and its target, which leaves no data objects
            // at all.
            Assert.Empty(objects.GetDataObjects());
        }

        [Fact]
        public void VirtualCamerasStopAtTheLimit()
        {
            using Program program = new Program().Start();
            // The limit is lowered to one before any camera exists. The second click is then the
            // one that is refused.
            program.Get<ManagerApplication>().DataApplication.VirtualCamerasLimit = 1;
            Person person = new Person(Console.Out);
            person.Run("click buttonAddObjectVirtualCamera");
            program.Frames(3);
            person.Run("click buttonAddObjectVirtualCamera");
            program.Frames(3);

            Assert.Single(program.Get<ManagerObjectsVirtualCameras>().VirtualCameras);
            Assert.Equal("Command cancelled", program.Status);
        }

        [Fact]
        public void TheMenuGroupIsAnEmptySelectedParent()
        {
            using Program program = new Program().Start();
            new Person(Console.Out).Run("click buttonAddObjectGroup");
            program.Frames(3);
            ManagerObjects objects = program.Get<ManagerObjects>();
            DataObjectGroup group = objects.GetDataObjects().OfType<DataObjectGroup>().Single();

            Assert.Equal(group.Id, objects.DataObjectSelectedId);
            Assert.Empty(objects.GetDataObjectChildren(group.Id));
            // The group hangs directly under the program's System transform. It carries a
            // SelectableObject, so it can be picked like any other object.
            Assert.Equal(program.System.transform, group.GameObject.transform.parent);
            Assert.NotNull(group.GameObject.GetComponent<SelectableObject>());
        }

        [Fact]
        public void AnObjFileChosenInTheImportDialogLoadsItsPartsAndMaterials()
        {
            using Program program = new Program().Start();
            // ImportEnable has to be on, or the add is cancelled, as the next test shows.
            program.Get<ManagerApplication>().DataApplication.ImportEnable = true;
            string model = Path.Combine(program.Home, "model.obj");
            // The OBJ file has four vertices and two groups, base and side. Each group has one
            // face and its own usemtl material.
            File.WriteAllText(model, "v 0 0 0\nv 1 0 0\nv 0 1 0\nv 0 0 1\ng base\nusemtl red\nf 1 2 3\ng side\nusemtl blue\nf 1 3 4\n");
            Person person = new Person(Console.Out);
            // The model path is chosen before the button opens the import dialog.
            person.Run("choose " + model);
            person.Run("click buttonAddObjectFromFile");
            program.Frames(5);
            ManagerObjects objects = program.Get<ManagerObjects>();
            ManagerMaterials materials = program.Get<ManagerMaterials>();
            DataObjectMeshImported imported = objects.GetDataObjects().OfType<DataObjectMeshImported>().Single();

            Assert.Equal(model, imported.FileName);
            Assert.Equal(imported.Id, objects.DataObjectSelectedId);
            // The imported parent object holds no materials. Each sub-object named after an OBJ
            // group holds exactly one, in file order.
            Assert.Empty(imported.MaterialIds);
            Assert.Equal(new[] { "Imported Sub Mesh base", "Imported Sub Mesh side" }, objects.GetDataObjectMeshImportedSubObjects(imported.Id).Select(s => s.GetName()));
            // " (Instance)" is the suffix Unity gives an instantiated Material copy, so each
            // sub-object's material is a copy of the one named in the file.
            Assert.Equal(new[] { "red (Instance)", "blue (Instance)" }, objects.GetDataObjectMeshImportedSubObjects(imported.Id).Select(s => materials.GetDataMaterial(s.MaterialIds.Single()).SourceName));

            program.Get<ManagerCommands>().Undo();
            program.Frames(2);
            Assert.Empty(objects.GetDataObjects());
            // The undo also empties the materials manager, including the materials created for the
            // sub-objects.
            Assert.Empty(materials.Materials);
        }

        [Fact]
        public void ImportIsRefusedWithoutItsLicenceAndAnUnreadableFileIsReported()
        {
            using Program program = new Program().Start();
            ManagerCommands commands = program.Get<ManagerCommands>();
            string model = Path.Combine(program.Home, "model.fbx");
            File.WriteAllText(model, "not a model");

            // With ImportEnable still off, the status is checked without any frames. The refusal
            // happens when the command is queued.
            commands.AddCommand(new ManagerCommands.AddObject(typeof(DataObjectMeshImported), model));
            Assert.Empty(program.Get<ManagerObjects>().GetDataObjects());
            Assert.Equal("Command cancelled", program.Status);

            program.Get<ManagerApplication>().DataApplication.ImportEnable = true;
            commands.AddCommand(new ManagerCommands.AddObject(typeof(DataObjectMeshImported), model));
            program.Frames(3);
            // A file that cannot be parsed leaves an error status. The imported object still
            // exists, and its Loaded flag is true.
            Assert.StartsWith("An error occurred while loading your Model", program.Status);
            Assert.True(program.Get<ManagerObjects>().GetDataObjects().Single().Loaded);
        }

        [Fact]
        public void TheLibraryListsASetOfACatalogueOnDiskAddsItAsAGroupAndRefusesItASecondTime()
        {
            using Program program = new Program();
            WriteCatalogue();
            program.Start();
            ManagerAddressables addressables = program.Get<ManagerAddressables>();
            Assert.Equal(DataAddressables.CatalogStatus.Loaded, addressables.DataAddressables.Catalogs.Single().status);

            Person person = Library("StudioSet");
            // The library item was chosen by Library. The window's Add button then adds the scene
            // set.
            person.Run("click LibraryWindow(Clone)/buttonAdd");
            program.Frames(5);
            DataAddressable set = addressables.Addressables.Single();
            DataObjectGroup group = program.Get<ManagerObjects>().GetDataObjects().OfType<DataObjectGroup>().Single();
            Assert.Equal("StudioSet", group.GetName());
            Assert.Equal(set.Id, group.AddressableId);
            // While the set is in the scene, its scene handle is valid, and loading has finished
            // after five frames.
            Assert.True(set.sceneHandle.IsValid());
            Assert.False(addressables.IsLoading);

            // Adding the same set a second time is refused at once. The list of addressables keeps
            // its single entry.
            person.Run("click LibraryWindow(Clone)/buttonAdd");
            Assert.Equal("Command cancelled", program.Status);
            Assert.Single(addressables.Addressables);

            program.Get<ManagerCommands>().Undo();
            program.Frames(2);
            Assert.Empty(addressables.Addressables);
            // Undo releases the scene, so the same DataAddressable instance's handle becomes
            // invalid.
            Assert.False(set.sceneHandle.IsValid());
            Assert.Empty(program.Get<ManagerObjects>().GetDataObjects().OfType<DataObjectGroup>());
            // Redo loads the set again. It takes the same five frames that the first add needed.
            program.Get<ManagerCommands>().Redo();
            program.Frames(5);
            Assert.Single(program.Get<ManagerObjects>().GetDataObjects().OfType<DataObjectGroup>());
        }

        [Fact]
        public void ASetThatNoCatalogueHoldsIsReported()
        {
            using Program program = new Program().Start();
            DataAddressable set = new DataAddressable();
            // "Nowhere" matches no loaded catalogue. The second argument is null.
            set.Initialize("Nowhere", null);
            program.Get<ManagerCommands>().AddCommand(new ManagerCommands.AddAddressable(set));
            program.Frames(3);
            Assert.StartsWith("Error while loading library", program.Status);
            // After the failure, IsLoading is back to false, so a later load is not blocked.
            Assert.False(program.Get<ManagerAddressables>().IsLoading);
        }

        [Fact]
        public void ALibraryPrimitiveArrayIsLaidOutAroundTheCentreOfItsGroupAndComesBackOnRedo()
        {
            using Program program = new Program().Start();
            Person person = Library("Sphere");
            // The array is two columns along X and three rows along Z, with columns two apart.
            person.Run("type inputFieldCountX 2");
            person.Run("type inputFieldCountZ 3");
            person.Run("type inputFieldSpacingX 2");
            person.Run("click LibraryWindow(Clone)/buttonAdd");
            program.Frames(3);
            ManagerObjects objects = program.Get<ManagerObjects>();
            DataObjectGroup group = objects.GetDataObjects().OfType<DataObjectGroup>().Single();
            DataObjectMeshPrimitive[] spheres = objects.GetDataObjectChildren(group.Id).Cast<DataObjectMeshPrimitive>().ToArray();

            Assert.Equal(group.Id, objects.DataObjectSelectedId);
            // With two columns two apart, centred on the group, x comes out as -1 and 1. The three
            // rows give z values -1, 0 and 1, one apart. X changes fastest, then Z.
            Assert.Equal(new[] { new Vector3(-1, 0, -1), new Vector3(1, 0, -1), new Vector3(-1, 0, 0), new Vector3(1, 0, 0), new Vector3(-1, 0, 1), new Vector3(1, 0, 1) },
                spheres.Select(s => s.GameObject.transform.localPosition));
            // Each of the six spheres has its own material and a distinct name.
            Assert.Equal(6, spheres.SelectMany(s => s.MaterialIds).Distinct().Count());
            Assert.Equal(6, spheres.Select(s => s.GetName()).Distinct().Count());

            program.Get<ManagerCommands>().Undo();
            program.Frames(2);
            Assert.Empty(objects.GetDataObjects());
            Assert.Empty(program.Get<ManagerMaterials>().Materials);

            program.Get<ManagerCommands>().Redo();
            program.Frames(2);
            // The sphere references taken before the undo are reused here. Redo brings back the
            // same data objects under the same group, with six materials again.
            Assert.All(spheres, s => Assert.Equal(group.GameObject.transform, s.GameObject.transform.parent));
            Assert.Equal(6, program.Get<ManagerMaterials>().Materials.Count);
        }

        [Fact]
        public void ALibraryFixtureArrayIsPatchedOneFixtureAfterAnother()
        {
            using Program program = new Program().Start();
            Person person = Library("RGBSpot");
            // Three fixtures are created, patched from address 10 on universe 2.
            person.Run("type inputFieldCountX 3");
            person.Run("type inputFieldUniverse 2");
            person.Run("type inputFieldStartAddress 10");
            person.Run("click LibraryWindow(Clone)/buttonAdd");
            program.Frames(3);
            DataObjectGroup group = program.Get<ManagerObjects>().GetDataObjects().OfType<DataObjectGroup>().Single();
            DataObject[] spots = program.Get<ManagerObjects>().GetDataObjectChildren(group.Id).ToArray();
            // Each spot has exactly one link, and it is a DMX link. Cast throws if the link is of
            // some other type.
            DataLinkDMX[] links = spots.Select(s => program.Get<ManagerLinks>().GetDataLinks(s.Id).Cast<DataLinkDMX>().Single()).ToArray();

            Assert.Equal("RGBSpot lights", group.GetName());
            Assert.All(spots, s => Assert.NotNull(s.GameObject.GetComponent<RGBSpot>()));
            // Each fixture starts four addresses after the one before: 10, then 10 + 4 = 14, then
            // 14 + 4 = 18. All three stay on universe 2.
            Assert.Equal(new[] { 10, 14, 18 }, links.Select(l => l.GetSettingAddress().Value));
            Assert.All(links, l => Assert.Equal(2, l.GetSettingUniverse().Value));
        }

        [Fact]
        public void ThereIsOnlyOneDirectionalLight()
        {
            using Program program = new Program().Start();
            // The first directional light is added through Add and kept. The second one goes
            // through the command manager directly, so that its refusal can be checked.
            DataSystemLightDirectionnal sun = Add<DataSystemLightDirectionnal>(program, new ManagerCommands.AddObject(typeof(DataSystemLightDirectionnal), new Vector3(4, 1, 1), Vector3.one));
            program.Get<ManagerCommands>().AddCommand(new ManagerCommands.AddObject(typeof(DataSystemLightDirectionnal), Vector3.one, Vector3.one));
            program.Frames(3);

            Assert.Equal(sun, program.Get<ManagerObjects>().GetDataObjects().Single());
            // The Light components sit on child objects, not necessarily on the root GameObject.
            Assert.NotEmpty(sun.GameObject.GetComponentsInChildren<Light>());
            Assert.Equal("Command cancelled", program.Status);
        }

        [Fact]
        public void ALibraryDollyKeepsItsWayPointsThroughUndoAndRedoAndItsCartCarriesWhatIsPutOnIt()
        {
            using Program program = new Program().Start();
            Library("Dolly").Run("click LibraryWindow(Clone)/buttonAdd");
            program.Frames(3);
            DataObjectDolly dolly = program.Get<ManagerObjects>().GetDataObjects().OfType<DataObjectDolly>().Single();

            // The library dolly comes with five waypoints. Their position properties match the
            // Cinemachine smooth path's waypoints one for one, in order.
            Assert.Equal(5, dolly.WayPoints.Count);
            Assert.Equal(dolly.WayPoints.Select(PositionOf), dolly.CinemachineSmoothPath.m_Waypoints.Select(w => w.position));
            Assert.Contains(program.Get<ManagerControlPanel>().GetCurrentLayout().Items, item => item.GetSourceId() == dolly.Id);

            program.Get<ManagerCommands>().Undo();
            program.Frames(2);
            program.Get<ManagerCommands>().Redo();
            program.Frames(2);
            // After the undo and redo, each of the five waypoint data objects has a live
            // GameObject again.
            Assert.Equal(5, dolly.WayPoints.Count(w => w.GameObject != null));

            DataObjectMeshPrimitive cube = AddCube(program);
            // Parenting the cube to the dolly puts it under the dolly cart's transform, not under
            // the dolly's root. No frames are needed before checking this.
            program.Get<ManagerCommands>().AddCommand(new ManagerCommands.SetObjectParent(cube.Id, dolly.Id));
            Assert.Equal(dolly.CinemachineDollyCartCustom.transform, cube.GameObject.transform.parent);
        }

        [Fact]
        public void AClickInTheViewportSelectsAnObjectWhoseGizmoMovesItAndADoubleClickInspectsIt()
        {
            using Program program = new Program().Start();
            ManagerObjects objects = program.Get<ManagerObjects>();
            ManagerUI ui = program.Get<ManagerUI>();
            DataObjectMeshPrimitive cube = AddCube(program);
            // The cube is deselected and the inspector is closed. That way the first click can be
            // seen to select the cube without opening the inspector.
            objects.DataObjectSelectedId = Guid.Empty;
            ui.CloseWindow("InspectorWindow");
            // This is the cube's screen position seen from the editor camera, where the clicks and
            // the drag start.
            Vector2 screen = ui.EditorCamera.WorldToScreenPoint(cube.GameObject.transform.position);

            // The pointer is placed over the editor view, so the presses below reach the viewport
            // rather than a UI element.
            UserPointer.Hover(UnityEngine.Object.FindObjectOfType<EditorView>().gameObject);
            // MoveMouse takes a relative movement. Subtracting the current mouse position brings
            // the pointer exactly onto the cube.
            InputSimulation.MoveMouse(screen - Mouse.current.position.ReadValue());
            program.Frames(2);
            Person person = new Person(Console.Out);
            person.Run("key leftButton");
            program.Frames(2);
            Assert.Equal(cube.Id, objects.DataObjectSelectedId);
            Assert.Null(ui.GetWindow("InspectorWindow"));
            // A second press soon after the first counts as a double click and opens the
            // inspector.
            person.Run("key leftButton");
            program.Frames(2);
            Assert.NotNull(ui.GetWindow("InspectorWindow"));

            // The move gizmo is a child of the selected object, and its X handle is found by name.
            GameObject handleX = cube.GameObject.GetComponentInChildren<TransformToolMove>().transform.Find("handleX").gameObject;
            // The handle is dragged 100 pixels to the right.
            UserPointer.Drag(handleX, screen, screen + new Vector2(100, 0));
            // Dragging the X handle moves the position only along x: x changes while y stays at 0.
            Assert.True(PositionOf(cube).x > 0.1f);
            Assert.Equal(0f, PositionOf(cube).y);

            program.Get<ManagerCommands>().Undo();
            // One undo puts the cube back at its local origin.
            Assert.Equal(Vector3.zero, cube.GameObject.transform.localPosition);
        }

        [Fact]
        public void TheToolTogglesSwapTheGizmoAndLocalModeTurnsItWithTheObject()
        {
            using Program program = new Program().Start();
            DataObjectMeshPrimitive cube = AddCube(program);
            Person person = new Person(Console.Out);
            // The cube is turned 90 degrees about Y on its transform directly, not through a
            // command.
            cube.GameObject.transform.localRotation = Quaternion.Euler(0, 90, 0);

            person.Run("click toggleTransformToolRotate");
            program.Frames(1);
            // Choosing the rotate tool replaces the move gizmo rather than adding a second one.
            Assert.Null(cube.GameObject.GetComponentInChildren<TransformToolMove>());
            TransformToolRotate rotate = cube.GameObject.GetComponentInChildren<TransformToolRotate>();
            // In the default mode the gizmo ignores the object's rotation, so its Y angle is 0 to
            // three decimal places.
            Assert.Equal(0f, rotate.transform.rotation.eulerAngles.y, 3);

            person.Run("click toggleTransformModeLocal");
            program.Frames(1);
            // In local mode the gizmo follows the cube's 90-degree turn.
            Assert.Equal(90f, rotate.transform.rotation.eulerAngles.y, 3);

            // The r key selects the scale tool. The UI setting and the gizmo on the cube both
            // change.
            person.Run("key r");
            program.Frames(2);
            Assert.Equal(ManagerUI.TransformTools.Scale, program.Get<ManagerUI>().TransformTool);
            Assert.NotNull(cube.GameObject.GetComponentInChildren<TransformToolScale>());
        }

        [Fact]
        public void ScalingAnObjectThatCannotScaleFallsBackToMoving()
        {
            using Program program = new Program().Start();
            // The scale tool is chosen before the camera exists. The camera cannot scale, so
            // adding it switches the tool back to Move and gives it a move gizmo.
            new Person(Console.Out).Run("click toggleTransformToolScale");
            new Person(Console.Out).Run("click buttonAddObjectVirtualCamera");
            program.Frames(3);
            DataObjectVirtualCamera camera = program.Get<ManagerObjectsVirtualCameras>().VirtualCameras.Single();

            Assert.Equal(ManagerUI.TransformTools.Move, program.Get<ManagerUI>().TransformTool);
            Assert.NotNull(camera.GameObject.GetComponentInChildren<TransformToolMove>());
        }

        [Fact]
        public void TheInspectorDeletesAFixtureWithItsLinkAndUndoBringsBothBack()
        {
            using Program program = new Program().Start();
            // The RGBSpot component type is passed as the object type, and the result is a
            // DataObjectLightFixture. The last two numbers are the universe and address, as the
            // duplicate test shows with (3, 40).
            DataObject spot = Add<DataObjectLightFixture>(program, new ManagerCommands.AddObject(typeof(RGBSpot), Vector3.one, Vector3.one, 0, 1));
            ManagerLinks links = program.Get<ManagerLinks>();
            DataLink link = links.GetDataLinks(spot.Id).Single();
            Person person = new Person(Console.Out);
            // The inspector is opened so that its delete button can be clicked.
            person.Run("click buttonInspectorWindow");
            program.Frames(2);

            person.Run("click buttonDeleteObject");
            program.Frames(2);
            Assert.Empty(program.Get<ManagerObjects>().GetDataObjects());
            // Deleting the fixture also removes its DMX link from the links manager.
            Assert.Empty(links.Links);
            Assert.True(spot.GameObject == null);

            program.Get<ManagerCommands>().Undo();
            program.Frames(2);
            // Undo brings back the same data object and selects it again. It rebuilds the RGBSpot
            // component and restores the same link instance.
            Assert.Equal(spot, program.Get<ManagerObjects>().GetDataObjectSelected());
            Assert.NotNull(spot.GameObject.GetComponent<RGBSpot>());
            Assert.Equal(link, links.GetDataLinks(spot.Id).Single());
        }

        [Fact]
        public void ATargetChosenInTheSceneWindowIsLeftAloneByTheDeleteKeyAndADoubleClickInspectsIt()
        {
            using Program program = new Program().Start();
            Person person = new Person(Console.Out);
            person.Run("click buttonAddObjectVirtualCamera");
            program.Frames(3);
            ManagerObjects objects = program.Get<ManagerObjects>();
            DataObjectVirtualCamera camera = objects.GetDataObjects().OfType<DataObjectVirtualCamera>().Single();
            program.Get<ManagerUI>().CloseWindow("InspectorWindow");

            // The item name contains spaces, so it is quoted. Picking the target in the scene
            // window selects the target's data object.
            person.Run("click \"contentSceneListItems/Camera 1 - Target\"");
            Assert.Equal(camera.DataObjectTargetId, objects.DataObjectSelectedId);
            person.Run("key delete");
            program.Frames(3);
            // The delete key leaves the selected target alone: both the camera and its target
            // remain.
            Assert.Equal(2, objects.GetDataObjects().Count);

            person.Run("key leftButton");
            program.Frames(2);
            // The two left-button presses count as a double click, which opens the inspector for
            // the target.
            person.Run("key leftButton");
            program.Frames(2);
            Assert.NotNull(program.Get<ManagerUI>().GetWindow("InspectorWindow"));

            person.Run("click \"contentSceneListItems/Camera 1\"");
            person.Run("key delete");
            // Deleting the camera also removes its target, so no data objects remain.
            program.Frames(3);
            Assert.Empty(objects.GetDataObjects());
            // The scene window's list has no items left either.
            Assert.Equal(0, Person.Find("contentSceneListItems").transform.childCount);
        }

        [Fact]
        public void TheInspectorDuplicatesAFixtureWithItsDmxPatch()
        {
            using Program program = new Program().Start();
            // The fixture is patched at universe 3, address 40. The copy is expected to carry the
            // same patch.
            DataObject spot = Add<DataObjectLightFixture>(program, new ManagerCommands.AddObject(typeof(RGBSpot), Vector3.one, Vector3.one, 3, 40));
            Person person = new Person(Console.Out);
            person.Run("click buttonInspectorWindow");
            program.Frames(2);

            person.Run("click buttonDuplicate");
            program.Frames(3);
            ManagerObjects objects = program.Get<ManagerObjects>();
            // The copy becomes the selected object. The as-cast gives null if the selection is
            // some other type.
            DataObjectLightFixture copy = objects.GetDataObjectSelected() as DataObjectLightFixture;
            DataLinkDMX link = program.Get<ManagerLinks>().GetDataLinks(copy.Id).Cast<DataLinkDMX>().Single();

            // The copy is named after the original with " - copy" appended.
            Assert.Equal(spot.GetName() + " - copy", copy.GetName());
            Assert.NotNull(copy.GameObject.GetComponent<RGBSpot>());
            Assert.Equal((3, 40), (link.GetSettingUniverse().Value, link.GetSettingAddress().Value));

            program.Get<ManagerCommands>().Undo();
            program.Frames(2);
            Assert.Equal(spot, objects.GetDataObjects().Single());
            // Undo removes the copy and its link, leaving the original and its single link.
            Assert.Single(program.Get<ManagerLinks>().Links);
        }

        [Fact]
        public void ADuplicatedCameraGetsATargetOfItsOwn()
        {
            using Program program = new Program().Start();
            new Person(Console.Out).Run("click buttonAddObjectVirtualCamera");
            program.Frames(3);
            ManagerObjects objects = program.Get<ManagerObjects>();
            DataObjectVirtualCamera camera = objects.GetDataObjects().OfType<DataObjectVirtualCamera>().Single();

            // DuplicateObject is sent directly by id instead of through the inspector button.
            program.Get<ManagerCommands>().AddCommand(new ManagerCommands.DuplicateObject(camera.Id));
            program.Frames(3);
            DataObjectVirtualCamera copy = objects.GetDataObjectSelected() as DataObjectVirtualCamera;

            // The copy gets a new target instead of sharing the original's. That target is
            // parented under the copy, which makes two targets in all.
            Assert.NotEqual(camera.DataObjectTargetId, copy.DataObjectTargetId);
            Assert.Equal(copy.GameObject.transform, objects.GetDataObject(copy.DataObjectTargetId).GameObject.transform.parent);
            Assert.Equal(2, objects.GetDataObjects().OfType<DataObjectTarget>().Count());
        }

        [Fact]
        public void TheInspectorsPatternButtonFillsAGroupWithEvenlySpacedClonesThatUndoRemoves()
        {
            using Program program = new Program().Start();
            Person person = new Person(Console.Out);
            ManagerObjects objects = program.Get<ManagerObjects>();
            // The plane is selected after it is added, so the inspector's pattern button acts on
            // it.
            person.Run("click buttonAddObjectMeshCameraFacingPlane");
            program.Frames(5);
            DataObject plane = objects.GetDataObjectSelected();

            person.Run("click InspectorWindow(Clone)/buttonObjectPattern");
            program.Frames(2);
            // Three clones along X and two along Y give six objects.
            person.Run("type inputFieldCountX 3");
            person.Run("type inputFieldCountY 2");
            person.Run("click buttonCreateObjectPattern");
            program.Frames(5);

            DataObject group = objects.GetDataObjectSelected();
            Assert.Equal("Pattern " + plane.GetName(), group.GetName());
            // The original plane becomes the group's first child; the clones follow it.
            Assert.Equal(plane.Id, objects.GetDataObjectChildren(group.Id).First().Id);
            // Spacing is one unit from the plane at the origin. X changes fastest, then Y.
            // Whole-number floats print without decimals, for example "2 1".
            Assert.Equal(new[] { "0 0", "1 0", "2 0", "0 1", "1 1", "2 1" },
                objects.GetDataObjectChildren(group.Id).Select(o => o.GameObject.transform.position.x + " " + o.GameObject.transform.position.y));

            program.Get<ManagerCommands>().Undo();
            program.Frames(2);
            // Undo removes the group and the clones. The plane is left as the only object, with no
            // parent, since its parent id is Guid.Empty.
            Assert.Equal(new[] { plane }, objects.GetDataObjects());
            Assert.Equal(Guid.Empty, plane.GetParentId());
        }
    }
}
