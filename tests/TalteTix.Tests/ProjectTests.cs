/*
 * Drives the project lifecycle as a user would: a Program boots the scene under a temporary HOME,
 * a Person clicks and types by object path, and each test then checks files on disk, the managers'
 * state and the texts of any modal boxes. Most tests first save the starting temporary project to
 * a folder under Home with SaveProjectAs, add a camera-facing plane through the menu, and then use
 * the File window's New, Open, Save As or Quit menus. Loading happens over frames, so AddPlane and
 * RunUntil keep stepping frames until the expected state is reached. Since each Program changes
 * the process-wide HOME variable, these tests cannot run in parallel.
 */
using System;
using System.IO;
using System.Linq;
using TalteTix;
using TalteTix.Player;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using Xunit;

namespace TalteTix.Tests
{
    public class ProjectTests
    {
        // The titles and messages of the boxes shown so far
        static string[] Messages() => UnityEngine.Object.FindObjectsOfType<ModalBox>()
            .SelectMany(box => box.GetComponentsInChildren<TMP_Text>().Select(text => text.text)).ToArray();

        static ManagerObjectsMeshes Meshes(Program program) => program.Get<ManagerObjectsMeshes>();

        static void AddPlane(Program program, Person person)
        {
            // The count is taken first so the wait below looks for exactly one more mesh, whatever
            // the scene held before; from an empty scene it waits for a count of 1.
            int count = Meshes(program).Meshes.Count;
            person.Run("click buttonAddObjectMeshCameraFacingPlane");
            // The plane shows up over several frames, so the wait also requires every mesh to be
            // Loaded before the test saves it or looks at it.
            program.RunUntil(() => Meshes(program).Meshes.Count == count + 1 && Meshes(program).Meshes.All(m => m.Loaded));
        }

        /// <summary>
        /// Tests look for the text "Facing plane" in this file to tell whether a save wrote the
        /// added plane.
        /// </summary>
        static string SavedMeshes(string project) => File.ReadAllText(Path.Combine(project, "Data", "Meshes.xml"));

        [Fact]
        public void TheTemporaryProjectStartsEmptiedOfItsImportedFiles()
        {
            using Program program = new Program().Start();
            // Start opens a temporary project; an empty file written into its Textures folder
            // takes the place of an imported texture.
            string texture = Path.Combine(program.Get<ManagerProject>().ProjectDirectory, "Textures", "backdrop.png");
            File.WriteAllText(texture, "");
            program.Quit();

            // The instance and HOME stay the same and only the program restarts, so the file could
            // only have survived from the previous session.
            program.Start();
            Assert.False(File.Exists(texture));
            Assert.True(program.Get<ManagerProject>().DataProject.TempProject);
        }

        [Fact]
        public void ANewProjectMadeFromATemplateHoldsItsFilesAndObjects()
        {
            using Program program = new Program().Start();
            Person person = new Person(Console.Out);
            AddPlane(program, person);
            // A template here is simply a project saved into the templates folder under the name
            // Studio. The texture is written after that save, so the new project must copy the
            // template folder's files and not just what the save produced.
            string template = Path.Combine(program.Get<ManagerApplication>().ProjectTemplatesLocation, "Studio");
            program.Get<ManagerProject>().SaveProjectAs(template, () => { });
            File.WriteAllText(Path.Combine(template, "Textures", "backdrop.png"), "");
            program.Frames(3);

            person.Run("click buttonFileWindow");
            person.Run("click toggleNew");
            // The New menu fills its template list over several frames; the test waits for two
            // items, one of them Studio.
            program.RunUntil(() => Person.Find("menuNew").GetComponentsInChildren<LibraryListItem>().Length == 2);
            // The item is picked by its Item value, so the order of the list does not matter.
            UserPointer.Click(Person.Find("menuNew").GetComponentsInChildren<LibraryListItem>().Single(item => (string)item.Item == "Studio").gameObject);
            person.Run("type menuNew/inputFieldDirectory " + program.Home);
            person.Run("type menuNew/inputFieldFilename Show");
            person.Run("click buttonCreate");
            // One loaded mesh means the template's plane came across into the new project.
            program.RunUntil(() => Meshes(program).Meshes.Count == 1 && Meshes(program).Meshes[0].Loaded);

            string show = Path.Combine(program.Home, "Show");
            Assert.Equal(show, program.Get<ManagerProject>().ProjectDirectory);
            Assert.True(File.Exists(Path.Combine(show, "Textures", "backdrop.png")));
            Assert.NotNull(Meshes(program).Meshes[0].GameObject);
            Assert.False(program.Get<ManagerProject>().DataProject.TempProject);
            // The new project is also added to the recent projects list, under its full path.
            Assert.Contains(program.Get<ManagerApplication>().DataApplication.RecentProjects, p => p.Path == show);
        }

        [Fact]
        public void ANewEmptyProjectNeedsANameAnExistingFolderAndANameNotTaken()
        {
            using Program program = new Program().Start();
            Person person = new Person(Console.Out);
            AddPlane(program, person);
            person.Run("click buttonFileWindow");
            person.Run("click toggleNew");
            // The project created from this first grid item has no meshes, as checked at the end
            // of the test.
            person.Run("click LibraryListItemGrid(Clone)");
            string show = Path.Combine(program.Home, "Show");

            // The empty quotes type an empty file name.
            person.Run("type menuNew/inputFieldFilename \"\"");
            person.Run("click buttonCreate");
            Assert.Contains("Invalid file name", Messages());
            person.Run("type menuNew/inputFieldFilename Show");
            person.Run("type menuNew/inputFieldDirectory " + Path.Combine(program.Home, "missing"));
            person.Run("click buttonCreate");
            // A directory that does not exist is refused, and the box shows why.
            Assert.Contains("Invalid path", Messages());
            // A folder with the chosen name already existing is what makes the name taken. It is
            // deleted further down, so the same click then succeeds.
            Directory.CreateDirectory(show);
            person.Run("type menuNew/inputFieldDirectory " + program.Home);
            person.Run("click buttonCreate");
            Assert.Contains("Project already exists with this name in this folder", Messages());
            // None of the refused attempts replaced the project: the plane added earlier is still
            // the only mesh.
            Assert.Single(Meshes(program).Meshes);

            Directory.Delete(show);
            person.Run("click buttonCreate");
            // The wait also covers the thumbnail, so the new project's files exist on disk before
            // they are checked.
            program.RunUntil(() => program.Get<ManagerProject>().ProjectDirectory == show && File.Exists(Path.Combine(show, "Thumbnail.png")));
            // Empty: the new project does not keep the previous project's plane.
            Assert.Empty(Meshes(program).Meshes);
            Assert.True(File.Exists(Path.Combine(show, "Data", "Project.xml")));
            Assert.False(program.Get<ManagerProject>().DataProject.TempProject);
            // The windows open before are open again in the new project
            Assert.NotNull(program.Get<ManagerUI>().GetWindow("InspectorWindow"));
        }

        [Fact]
        public void AProjectOpenedFromTheRecentListReplacesTheSceneAndTheUndoHistory()
        {
            using Program program = new Program().Start();
            Person person = new Person(Console.Out);
            AddPlane(program, person);
            string show = Path.Combine(program.Home, "Show");
            // Saved with one plane; a second plane is then added and not saved, so opening the
            // saved project must bring back exactly one mesh.
            program.Get<ManagerProject>().SaveProjectAs(show, () => { });
            AddPlane(program, person);

            person.Run("click buttonFileWindow");
            person.Run("click menuOpen/buttonOpen");
            // Done once the one mesh has its GameObject and the File window has closed.
            program.RunUntil(() => Meshes(program).Meshes.Count == 1 && Meshes(program).Meshes[0].GameObject != null && program.Get<ManagerUI>().GetWindow("FileWindow") == null);

            Assert.Equal(show, program.Get<ManagerProject>().ProjectDirectory);
            // The history is empty and the Undo button is disabled. The Undo call below must then
            // leave the single mesh, which shows the earlier plane commands are gone.
            Assert.Empty(program.Get<ManagerCommands>().CommandHistory);
            Assert.False(Person.Find("buttonUndo").GetComponent<UnityEngine.UI.Button>().interactable);
            program.Get<ManagerCommands>().Undo();
            Assert.Single(Meshes(program).Meshes);
        }

        [Fact]
        public void ADoubleClickOnARecentProjectOpensThatOne()
        {
            using Program program = new Program().Start();
            // Three projects, so the double click has to pick the right one. The name "Show 1.2"
            // contains a dot that could be taken for a file extension.
            foreach (string name in new[] { "a", "b", "Show 1.2" })
            {
                program.Get<ManagerProject>().SaveProjectAs(Path.Combine(program.Home, name), () => { });
            }

            // A name with a dot in it is the whole folder's name
            foreach (string name in new[] { "a", "Show 1.2" })
            {
                // The File window closes when a project opens, so it is opened again on each pass.
                new Person(Console.Out).Run("click buttonFileWindow");
                // Hover first puts the pointer over the item; the two presses with two frames
                // after each then make the double click.
                UserPointer.Hover(UnityEngine.Object.FindObjectsOfType<MenuFileOpenProjectListItem>().Single(item => item.ProjectName == name).gameObject);
                InputSimulation.PressMouse("left");
                program.Frames(2);
                InputSimulation.PressMouse("left");
                program.Frames(2);
                Assert.Equal(Path.Combine(program.Home, name), program.Get<ManagerProject>().ProjectDirectory);
            }
        }

        [Fact]
        public void AProjectMissingADataFileOpensWithoutItAndSaysSo()
        {
            using Program program = new Program().Start();
            Person person = new Person(Console.Out);
            AddPlane(program, person);
            string show = Path.Combine(program.Home, "Show");
            program.Get<ManagerProject>().SaveProjectAs(show, () => { });
            // Deleted after saving, so the project on disk is missing one of its data files.
            File.Delete(Path.Combine(show, "Data", "Animations.xml"));

            program.Get<ManagerProject>().LoadProject(show);
            // The meshes still load even though the animations file is missing.
            program.RunUntil(() => Meshes(program).Meshes.Count == 1 && Meshes(program).Meshes[0].GameObject != null);
            Assert.Contains("Failed to load Render Animations datas", Messages());
        }

        [Fact]
        public void TheRecentListDropsMissingProjectsSortsByNameAndForgetsARemovedOne()
        {
            using Program program = new Program().Start();
            Person person = new Person(Console.Out);
            // Saved in the order b, a, c. Folder c is then deleted, so the list has to drop it and
            // show the other two sorted by name.
            foreach (string name in new[] { "b", "a", "c" })
            {
                program.Get<ManagerProject>().SaveProjectAs(Path.Combine(program.Home, name), () => { });
            }
            Directory.Delete(Path.Combine(program.Home, "c"), true);
            // Reads the names again on every call, in the order the list shows them.
            string[] Listed() => Person.Find("menuOpen/projectList").GetComponentsInChildren<MenuFileOpenProjectListItem>().Select(item => item.ProjectName).ToArray();

            person.Run("click buttonFileWindow");
            Assert.Equal(new[] { "a", "b" }, Listed());
            person.Run("click buttonSortByName");
            person.Run("click buttonSortByName");
            // After the second click the list is in descending name order; one frame lets the list
            // rebuild.
            program.Frames(1);
            Assert.Equal(new[] { "b", "a" }, Listed());

            MenuFileOpenProjectListItem a = Person.Find("menuOpen/projectList").GetComponentsInChildren<MenuFileOpenProjectListItem>().Single(item => item.ProjectName == "a");
            // The item's own close button removes the entry from the list; the project folder
            // stays, as checked below.
            UserPointer.Click(a.transform.Find("buttonClose").gameObject);
            program.Frames(1);
            Assert.Equal(new[] { "b" }, Listed());
            // The recent list is kept in Settings.xml. Adding "<" to a path matches it only where
            // it ends at the start of an XML tag, so a longer path that begins the same way does
            // not count.
            string settings = File.ReadAllText(Path.Combine(program.Get<ManagerApplication>().CommonFilePath, "Settings.xml"));
            Assert.DoesNotContain(Path.Combine(program.Home, "a") + "<", settings);
            Assert.Contains(Path.Combine(program.Home, "b") + "<", settings);
            Assert.True(Directory.Exists(Path.Combine(program.Home, "a")));

            // The add button puts back the project folder chosen
            person.Run("choose " + Path.Combine(program.Home, "a"));
            // The Add button takes the folder given by the choose line above.
            person.Run("click menuOpen/buttonAdd");
            Assert.Contains("a", Listed());
        }

        [Fact]
        public void SaveWritesTheOpenedProjectAndAsksWhereForTheTemporaryOne()
        {
            using Program program = new Program().Start();
            Person person = new Person(Console.Out);
            // The temporary project has no folder of its own to save to, so Save opens Save As and
            // no Data folder is written.
            person.Run("click buttonSave");
            Assert.True(Person.Find("menuSaveAs").activeInHierarchy);
            Assert.False(Directory.Exists(Path.Combine(program.Get<ManagerProject>().ProjectDirectory, "Data")));

            string show = Path.Combine(program.Home, "Show");
            program.Get<ManagerProject>().SaveProjectAs(show, () => { });
            AddPlane(program, person);
            // Adding the plane does not save it: the file does not have it until Save is clicked.
            Assert.DoesNotContain("Facing plane", SavedMeshes(show));
            person.Run("click buttonSave");
            Assert.Contains("Facing plane", SavedMeshes(show));
        }

        [Fact]
        public void SaveAsCopiesTheProjectFilesIntoTheChosenFolderUnlessTheNameIsTaken()
        {
            using Program program = new Program().Start();
            Person person = new Person(Console.Out);
            string first = Path.Combine(program.Home, "First");
            program.Get<ManagerProject>().SaveProjectAs(first, () => { });
            // Written after the save, so Save As has to copy the project folder's files and not
            // only write its data.
            File.WriteAllText(Path.Combine(first, "Textures", "logo.png"), "");
            string shows = Directory.CreateDirectory(Path.Combine(program.Home, "Shows")).FullName;

            person.Run("click buttonFileWindow");
            person.Run("click toggleSaveAs");
            person.Run("choose " + shows);
            // Browse takes the folder given by the choose line and uses it as the directory.
            person.Run("click menuSaveAs/buttonBrowse");
            person.Run("type menuSaveAs/inputFieldFilename Second");
            person.Run("click menuSaveAs/buttonSave");

            string second = Path.Combine(shows, "Second");
            Assert.Equal(second, program.Get<ManagerProject>().ProjectDirectory);
            Assert.True(File.Exists(Path.Combine(second, "Textures", "logo.png")));
            Assert.True(File.Exists(Path.Combine(second, "Data", "Project.xml")));
            // A successful Save As closes the File window.
            Assert.Null(program.Get<ManagerUI>().GetWindow("FileWindow"));

            person.Run("click buttonFileWindow");
            person.Run("click toggleSaveAs");
            // First already exists under Home, so this Save As is refused with a box and the
            // project stays at Second.
            person.Run("type menuSaveAs/inputFieldDirectory " + program.Home);
            person.Run("type menuSaveAs/inputFieldFilename First");
            person.Run("click menuSaveAs/buttonSave");
            Assert.Contains("Project already exists with this name in this folder", Messages());
            Assert.Equal(second, program.Get<ManagerProject>().ProjectDirectory);
        }

        [Fact]
        public void AutoSaveWritesTheAutoSaveFolderOfASavedProjectWhileTheEditorViewIsOn()
        {
            using Program program = new Program().Start();
            Person person = new Person(Console.Out);
            DataApplication application = program.Get<ManagerApplication>().DataApplication;
            // The auto-save delay is 1 and auto save is on.
            application.GetSettingAutoSaveDelay().Value = 1;
            application.GetSettingAutoSave().Value = true;
            Application.targetFrameRate = 1; // a frame a second: the minutes pass quickly
            // Runs frames until game time is 61 seconds past the start, just over one minute.
            void RunOneMinute() { float end = Time.time + 61f; program.RunUntil(() => Time.time > end); }

            RunOneMinute();
            // A minute passes with the temporary project and no AutoSave folder is made in it.
            Assert.False(Directory.Exists(Path.Combine(program.Get<ManagerProject>().ProjectDirectory, "AutoSave")));

            string show = Path.Combine(program.Home, "Show");
            program.Get<ManagerProject>().SaveProjectAs(show, () => { });
            AddPlane(program, person);
            RunOneMinute();
            Assert.Contains("Facing plane", File.ReadAllText(Path.Combine(show, "AutoSave", "Meshes.xml")));
            // The auto save goes only to the AutoSave folder; the project's own Data file still
            // does not have the plane.
            Assert.DoesNotContain("Facing plane", SavedMeshes(show));

            // The folder is removed and the editor view turned off; a minute later it has not been
            // written again.
            Directory.Delete(Path.Combine(show, "AutoSave"), true);
            person.Run("type toggleEditorQualityOff true");
            RunOneMinute();
            Assert.False(Directory.Exists(Path.Combine(show, "AutoSave")));
        }

        [Fact]
        public void ExitQuitsWithoutSavingOrAfterSaving()
        {
            // Each button gets its own Program, because quitting ends it; the using disposes that
            // Program at the end of each pass.
            foreach (string button in new[] { "buttonExitNoSave", "buttonSaveExit" })
            {
                using Program program = new Program().Start();
                Person person = new Person(Console.Out);
                string show = Path.Combine(program.Home, "Show");
                program.Get<ManagerProject>().SaveProjectAs(show, () => { });
                AddPlane(program, person);

                person.Run("click buttonQuit");
                person.Run("click " + button);
                Assert.True(EngineLoop.QuitRequested);
                // The saved file contains the plane only after Save and Exit.
                Assert.Equal(button == "buttonSaveExit", SavedMeshes(show).Contains("Facing plane"));
            }

            // The temporary project is not saved in place but goes to Save As, and the program stays
            using Program temporary = new Program().Start();
            Person user = new Person(Console.Out);
            user.Run("click buttonQuit");
            user.Run("click buttonSaveExit");
            // Save and Exit from the temporary project does not request a quit; the Save As menu
            // is shown instead.
            Assert.False(EngineLoop.QuitRequested);
            Assert.True(Person.Find("menuSaveAs").activeInHierarchy);
        }
    }
}
