/*
 * Two xUnit tests drive the AI generator window through its UI and check what it leaves on disk
 * and in its text fields. Each test starts a Program, then an Engine that makes the program's home
 * the working folder and lays out the ComfyUI folders there. A Person runs click, type and choose
 * commands, and Until pumps frames until a condition holds. The first test generates from a prompt
 * and from an image, checks the saved project files and the project list, and stops a third run
 * partway. The second seeds two saved projects, then deletes, renames, exports and imports them.
 * Projects are read back from the Minotor folder under the user's documents, and list items and
 * status fields are found by path under AiGen.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Serialization;
using TalteTix.Player;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace TalteTix.Tests
{
    // The AI generator (jobs G1 and G2) with the ComfyUI stand-in laid out as the README says, in the program's HOME as
    // the working folder, where the code's C: paths lead.
    public class AiTests
    {
        // where the generator saves its projects and the project list reads them
        static string projects => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "Minotor");

        [Fact]
        public void APromptAndAnImageEachGenerateAModelIntoTheProjectFolderAndStopInterrupts()
        {
            using Program program = new Program().Start();
            using Engine engine = new Engine(program.Home);
            Person person = new Person(Console.Out);
            Canvas canvas = program.Get<ManagerCommands>().AiGen;
            ComfyUI3DGenerator generator = canvas.GetComponent<ComfyUI3DGenerator>();
            Slider progressBar = Person.Find("AiGen/progressBar").GetComponent<Slider>();
            // The window starts disabled; clicking its button in the next step is what enables it.
            Assert.False(canvas.enabled);

            person.Run("click buttonAIGenratorlWindow");
            Assert.True(canvas.enabled);
            // Input is sent only once the generator's IsIntialized flag is true.
            Until(program, () => generator.IsIntialized);
            // An empty prompt with no image loaded must be refused with an error in statusText
            // rather than start a run.
            person.Run("type promptInput \"\"");
            person.Run("click generateButton");
            Assert.Equal("Error: Load an image or enter a prompt!", Text("statusText"));
            person.Run("type promptInput a red robot");
            person.Run("click generateButton");
            bool progressed = false;
            // Progress is sampled after every frame, not only at the end, and |= keeps the flag
            // true once any frame showed a value above zero.
            Until(program, () => Text("statusText").StartsWith(".obj ready"), () => progressed |= progressBar.value > 0);

            Assert.True(progressed);
            // Single fails when there is no Prompt_ folder or more than one, so the documents
            // folder must hold only this run's prompt project; the folder's name is also the base
            // name of every file checked below.
            string project = Directory.GetDirectories(projects, "Prompt_*").Single();
            string name = Path.GetFileName(project);
            // For a folder Prompt_X this expects Prompt_X.obj, Prompt_X.png,
            // Prompt_X_thumbnail.png, Prompt_X_material.png, Prompt_X_material.mtl and
            // Prompt_X.xml.
            foreach (string file in new[] { ".obj", ".png", "_thumbnail.png", "_material.png", "_material.mtl", ".xml" })
                Assert.True(File.Exists(Path.Combine(project, name + file)), name + file);
            // The material file must name the texture in its map_Kd line by bare file name, with
            // no folder.
            Assert.Contains("map_Kd " + name + "_material.png", File.ReadAllText(Path.Combine(project, name + "_material.mtl")));
            Assert.NotNull(Item(name));
            // Once a project exists, the placeholder item reading No projects must be gone from
            // the list.
            Assert.Null(Item("No projects"));
            // the import dialog opens on the project folder; unlicensed, the model is refused
            int objects = program.Get<ManagerObjects>().GetDataObjects().Count;
            person.Run("choose " + Path.Combine(project, name + ".obj"));
            Until(program, () => program.Status == "Command cancelled");
            // The object count read before the choice must be unchanged, so the refused import
            // added nothing.
            Assert.Equal(objects, program.Get<ManagerObjects>().GetDataObjects().Count);

            // An 8 by 8 picture takes 64 pixels, all set to one reddish colour, and is written to
            // the home folder as cat.png.
            Texture2D picture = new Texture2D(8, 8);
            picture.SetPixels32(Enumerable.Repeat(new Color32(200, 50, 50, 255), 64).ToArray());
            File.WriteAllBytes(Path.Combine(program.Home, "cat.png"), picture.EncodeToPNG());
            person.Run("choose " + Path.Combine(program.Home, "cat.png"));
            person.Run("click importImageButton");
            Until(program, () => Text("statusText") == "Image loaded: cat.png");
            person.Run("click generateButton");
            // A project made from an image is named after it: the status mentions cat and the
            // files land in a cat folder.
            Until(program, () => Text("statusText").StartsWith(".obj ready") && Text("statusText").Contains("cat"));
            Assert.True(File.Exists(Path.Combine(projects, "cat", "cat.obj")));
            Assert.True(File.Exists(Path.Combine(projects, "cat", "cat_thumbnail.png")));
            Assert.NotNull(Item("cat"));

            person.Run("click generateButton");
            // The stop is sent only once progress shows, so a run is under way when it arrives.
            Until(program, () => progressBar.value > 0);
            person.Run("click stopButton");
            // The generate button turning interactable again marks the stopped state.
            Until(program, () => Person.Find("AiGen/generateButton").GetComponent<Button>().interactable);
            Stopwatch clock = Stopwatch.StartNew();
            // Three more seconds of frames give a run that was not stopped time to write its
            // output before the checks.
            Until(program, () => clock.Elapsed.TotalSeconds > 3);
            // The relative path resolves against the working folder Engine set, so this is the
            // ComfyUI output folder laid out there; no Hy3D_ model may appear in it.
            Assert.Empty(Directory.GetFiles("C:/AI_Engine/ComfyUI/output/3D", "Hy3D_*.obj"));
            Assert.False(Text("statusText").StartsWith(".obj ready"));
        }

        [Fact]
        public void SavedProjectsAreListedAndAreDeletedRenamedExportedAndImportedBack()
        {
            using Program program = new Program().Start();
            using Engine engine = new Engine(program.Home);
            Person person = new Person(Console.Out);
            XmlSerializer serializer = new XmlSerializer(typeof(ProjectSettings));
            // two projects as the generator saves them
            foreach (string saved in new[] { "robot", "cat" })
            {
                Directory.CreateDirectory(Path.Combine(projects, saved));
                using FileStream file = File.Create(Path.Combine(projects, saved, saved + ".xml"));
                // The saved 30 steps and 0.5 strength differ from the 45 and 1 asserted after
                // export, so that check shows the export does not copy these files' values.
                serializer.Serialize(file, new ProjectSettings { DisplayName = saved, PromptText = "a " + saved, StepsValue = 30, LoraStrengthValue = 0.5f });
                // An empty .obj gives each project a model file next to its settings.
                File.WriteAllText(Path.Combine(projects, saved, saved + ".obj"), "");
            }

            person.Run("click buttonAIGenratorlWindow");
            Until(program, () => program.Get<ManagerCommands>().AiGen.GetComponent<ComfyUI3DGenerator>().IsIntialized);
            Assert.NotNull(Item("robot"));
            // Both clicks go straight to the item's buttons through UserPointer, and the one frame
            // after them lets the list and folders update before the checks.
            UserPointer.Click(Item("robot").transform.Find("DeleteButton").gameObject);
            UserPointer.Click(Item("cat").transform.Find("RenameButton").gameObject);
            program.Frames(1);

            Assert.Null(Item("robot"));
            Assert.False(Directory.Exists(Path.Combine(projects, "robot")));
            // Renaming cat yields cat_renamed for the list item, the folder and the settings file
            // inside it.
            Assert.NotNull(Item("cat_renamed"));
            Assert.True(Directory.Exists(Path.Combine(projects, "cat_renamed")));
            Assert.True(File.Exists(Path.Combine(projects, "cat_renamed", "cat_renamed.xml")));

            string exported = Path.Combine(program.Home, "Exports", "copy.xml");
            person.Run("choose " + exported);
            person.Run("click exportProjectButton");
            ProjectSettings project;
            // The exported file is read back with the same serializer to check its values.
            using (FileStream file = File.OpenRead(exported)) project = (ProjectSettings)serializer.Deserialize(file);
            Assert.Equal(45, project.StepsValue);
            Assert.Equal(1f, project.LoraStrengthValue);

            // imported before any generation: saved under its own name and listed
            person.Run("choose " + exported);
            person.Run("click importProjectButton");
            program.Frames(1);
            // The import must not fail, and must save the file under its own name, copy, in the
            // projects folder.
            Assert.NotEqual("Error importing project", Text("statusText"));
            Assert.True(File.Exists(Path.Combine(projects, "copy", "copy.xml")));
            // the renamed project, selected, finds its model
            UserPointer.Click(Item("cat_renamed"));
            Assert.EndsWith("Minotor cat_renamed.obj", Text("statusselectOutputFolderPath"));
        }

        /// <summary>
        /// Reads the text of a TMP_Text on the named object under AiGen.
        /// </summary>
        static string Text(string field) => Person.Find("AiGen/" + field).GetComponent<TMP_Text>().text;

        /// <summary>
        /// The list item for a project is the parent of the first label under contentPanel whose
        /// text, trimmed, equals the name exactly; null when no label matches, which is how deleted
        /// or absent projects are detected.
        /// </summary>
        static GameObject Item(string name) => Person.Find("AiGen/contentPanel").GetComponentsInChildren<TMP_Text>()
            .FirstOrDefault(text => text.text.Trim() == name)?.transform.parent.gameObject;

        // Frames at the pace of the player, for the server's replies and the generation's steps, which take real time.
        static void Until(Program program, Func<bool> done, Action eachFrame = null)
        {
            Stopwatch clock = Stopwatch.StartNew();
            // The condition is checked before each frame, so one already true costs no frame; the
            // 60 s cap is wall-clock time, not a frame count.
            while (!done() && clock.Elapsed.TotalSeconds < 60)
            {
                program.Frames(1);
                // eachFrame runs after every pumped frame, letting a caller sample state that may
                // not last until the condition holds.
                eachFrame?.Invoke();
                Thread.Sleep(2);
            }
            // done is asked once more, so a condition met on the last frame passes and one never
            // met fails with this message.
            Assert.True(done(), "not reached in 60 s");
        }

        // The layout of the README: C:/AI_Engine with ComfyUI's folders and a model of each kind; C:\AI_Engine and
        // C:\AI_Engine\run.bat link to the folder and to the stand-in's script. The working folder is the given one.
        sealed class Engine : IDisposable
        {
            /// <summary>
            /// The field initializer runs before the constructor body, so this holds the working
            /// folder from before the change.
            /// </summary>
            readonly string previous = Directory.GetCurrentDirectory();

            public Engine(string folder)
            {
                // All later relative paths, the C:/AI_Engine ones included, resolve under the
                // given folder.
                Directory.SetCurrentDirectory(folder);
                // CreateDirectory also makes missing parents, so this builds C:/AI_Engine/ComfyUI
                // with its input, output/3D, models/checkpoints and models/loras folders.
                foreach (string sub in new[] { "input", "output/3D", "models/checkpoints", "models/loras" })
                    Directory.CreateDirectory("C:/AI_Engine/ComfyUI/" + sub);
                // Two empty files give the checkpoints and loras folders one model each.
                File.WriteAllBytes("C:/AI_Engine/ComfyUI/models/checkpoints/hunyuan.safetensors", new byte[0]);
                File.WriteAllBytes("C:/AI_Engine/ComfyUI/models/loras/style.safetensors", new byte[0]);
                // Where backslash is not a path separator, C:\AI_Engine is a single name in the
                // working folder, and this link points it at the C:/AI_Engine tree so backslash
                // paths reach the same folder.
                Directory.CreateSymbolicLink("C:\\AI_Engine", "C:/AI_Engine");
                // Likewise the name C:\AI_Engine\run.bat links to the run.bat in the test's base
                // directory.
                File.CreateSymbolicLink("C:\\AI_Engine\\run.bat", Path.Combine(AppContext.BaseDirectory, "run.bat"));
            }

            /// <summary>
            /// Only the working folder is put back; the created folders and links are left in
            /// place.
            /// </summary>
            public void Dispose() => Directory.SetCurrentDirectory(previous);
        }
    }
}
