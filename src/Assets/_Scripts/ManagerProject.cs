/*
 * Creates, saves, autosaves, loads and closes a project as a set of XML files in a project
 * directory, handing each kind of data to its own manager. Loading runs in two phases:
 * LoadProjectData deserializes every XML file into the managers, then LoadAddressables,
 * LoadProjectContent, OnTexturesLoaded and OnMeshesLoaded build the scene content. Each phase
 * starts the next from a coroutine or a manager callback, so a later step runs only after the
 * callback of the one before it. SaveProject writes the same managers' data back in a fixed order
 * and updates the recent-projects list in the application settings. Initialize must run first,
 * because it resolves the manager references and creates DataProject, which every other method
 * reads.
 */
using System.Collections.Generic;
using System.IO;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Rendering.HighDefinition;
using TalteTix;

public class ManagerProject: Manager
{
    /// <summary>
    /// Name of the subfolder under ProjectDirectory that holds the XML data files. LoadProjectData
    /// reads only from this folder.
    /// </summary>
    public static string DataFilesSubfolderName = "Data";
    /// <summary>
    /// Subfolder that autosaves write to instead of the data folder. Nothing in this class reads it
    /// back.
    /// </summary>
    public static string AutoSaveSubfolderName = "AutoSave";

    /// <summary>
    /// Subfolder for imported object files. SaveProjectAs copies its files to the new location, and
    /// CreateTempProject empties it.
    /// </summary>
    public static string ImportedOjectsSubfolderName = "Objects";

    /// <summary>
    /// Subfolder for imported texture files. It is copied and emptied the same way as the objects
    /// folder.
    /// </summary>
    public static string ImportedTexturesSubfolderName = "Textures";

    /// <summary>
    /// Callback type passed to SaveProject, run once the save and the settings update are done.
    /// </summary>
    public delegate void OnProjectSaved();

    /// <summary>
    /// Reset in Initialize and set just before meshes start loading in OnTexturesLoaded. Nothing in
    /// this class reads it.
    /// </summary>
    public bool IsFbxfile = false;

    /// <summary>
    /// Project-level data, replaced on every load and on a new project. It can only be assigned
    /// from inside this class.
    /// </summary>
    public DataProject DataProject { get; private set; }

    /// <summary>
    /// Root folder of the open project. Every data, object, texture and thumbnail path is combined
    /// from it, so it must be set before any save or load.
    /// </summary>
    public string ProjectDirectory { get; set; }

    /// <summary>
    /// Resolves the other managers, creates an empty DataProject and initializes each manager
    /// before anything uses them. It then starts the autosave loop if the setting is on and
    /// subscribes to both autosave settings, so later changes are applied at runtime.
    /// </summary>
    public override void Initialize()
    {
        // Must come first: the manager fields used below are filled by this call.
        FindManagers();

        DataProject = new DataProject();
        DataProject.Initialize();

        ManagerInputs.Initialize();
        ManagerOutputs.Initialize();
        ManagerMediaPlayers.Initialize();
        ManagerTextures.Initialize();
        ManagerMaterials.Initialize();

        ManagerObjects.Initialize();
        ManagerObjectsGroups.Initialize();
        ManagerObjectsMeshes.Initialize();
        ManagerObjectsLightFixtures.Initialize();
        ManagerObjectsVirtualCameras.Initialize();
        ManagerObjectsTargets.Initialize();
        ManagerObjectsDolly.Initialize();
        ManagerMixers.Initialize();
        ManagerRenderSettings.Initialize();
        ManagerAnimations.Initialize();

        ManagerControlPanel.Initialize();

        Initialized = true;

        // The delay is read before the coroutine starts, because AutoSave uses it for its first
        // wait.
        autoSaveDelay = ManagerApplication.DataApplication.GetAutoSaveDelay();
        if (ManagerApplication.DataApplication.GetAutoSave())
        {
            autoSaveCoroutine = StartCoroutine(AutoSave());
        }
        ManagerApplication.DataApplication.GetSettingAutoSaveDelay().ValueChanged += OnSettingAutoSaveDelayValueChanged;
        ManagerApplication.DataApplication.GetSettingAutoSave().ValueChanged += OnSettingAutoSaveValueChanged;

        IsFbxfile = false;
    }

    /// <summary>
    /// Runs when the autosave on/off setting changes. It stops any running loop before starting a
    /// new one, so two loops never run at once and the countdown starts again from zero. Turning
    /// the setting off stops the loop and clears the handle.
    /// </summary>
    private void OnSettingAutoSaveValueChanged(object obj, EventArgs args)
    {
        if ((obj as DataParameterBoolean).Value)
        {
            if (autoSaveCoroutine != null)
            {
                StopCoroutine(autoSaveCoroutine);
            }
            autoSaveCoroutine = StartCoroutine(AutoSave());
        }
        else
        {
            if (autoSaveCoroutine != null)
            {
                StopCoroutine(autoSaveCoroutine);
                autoSaveCoroutine = null;
            }
        }
    }

    /// <summary>
    /// Stores the new delay. The running loop only uses it when its next wait begins, so a wait
    /// already in progress keeps the old length.
    /// </summary>
    private void OnSettingAutoSaveDelayValueChanged(object obj, EventArgs args)
    {
        autoSaveDelay = (obj as DataParameterInt).Value;
    }

    /// <summary>
    /// Autosave interval in minutes. AutoSave multiplies it by 60 to get seconds.
    /// </summary>
    private int autoSaveDelay;

    /// <summary>
    /// Handle to the running AutoSave loop, or null when autosave is off. The setting handler uses
    /// it to stop the loop.
    /// </summary>
    private Coroutine autoSaveCoroutine;

    /// <summary>
    /// Endless loop that saves after each interval. For example, a delay of 5 gives
    /// WaitForSeconds(300). It saves only when the editor view is enabled and the project is not
    /// the temporary one, and it passes autoSave=true so the files go to the AutoSave subfolder.
    /// </summary>
    IEnumerator AutoSave()
    {
        while (true)
        {
            yield return new WaitForSeconds(autoSaveDelay * 60);
            if (ManagerUI.MainWindow.EditorView.EditorViewEnable)
            {
                if (!DataProject.TempProject)
                {
                    SaveProject(delegate { }, true);
                }
            }
        }
    }

    /// <summary>
    /// Points ProjectDirectory at a fixed ProjectTemp folder under the application's common path.
    /// If the folder already exists, it deletes the files in its Objects and Textures subfolders;
    /// otherwise it creates the folder with those two subfolders. No Data subfolder is made here.
    /// Marking the project as temporary stops AutoSave from saving it.
    /// </summary>
    public void CreateTempProject()
    {
        ProjectDirectory = Path.Combine(ManagerApplication.CommonFilePath, "ProjectTemp");
        if (System.IO.Directory.Exists(ProjectDirectory))
        {
            string objectFolder = Path.Combine(ProjectDirectory, ImportedOjectsSubfolderName);
            if (Directory.Exists(objectFolder))
            {
                // Only files are deleted, not subfolders. A file that fails to delete shows a
                // modal box and the loop moves on to the next file.
                foreach (var filePath in Directory.GetFiles(objectFolder))
                {
                    try
                    {
                        File.Delete(filePath);
                    }
                    catch
                    {
                        ManagerUI.ModalBox("File error", "Failed to delete temporary object file");
                    }
                }
            }

            string texturesFolder = Path.Combine(ProjectDirectory, ImportedTexturesSubfolderName);
            if (Directory.Exists(texturesFolder))
            {
                foreach (var filePath in Directory.GetFiles(texturesFolder))
                {
                    try
                    {
                        File.Delete(filePath);
                    }
                    catch
                    {
                        ManagerUI.ModalBox("File error", "Failed to delete temporary texture file");
                    }
                }
            }
        }
        else
        {
            // On crée les fichiers du projet dans le dossier ProjectTemp
            try
            {
                // Any failure while creating these folders ends in a single modal box, and the
                // method carries on to set up the temporary project anyway.
                Directory.CreateDirectory(ProjectDirectory);

                Directory.CreateDirectory(Path.Combine(ProjectDirectory, ImportedOjectsSubfolderName));

                Directory.CreateDirectory(Path.Combine(ProjectDirectory, ImportedTexturesSubfolderName));
            }
            catch
            {
                ManagerUI.ModalBox("File error", "Failed to create temp directories");
            }
        }
        // Set before the UI refresh, so the info bar already shows the temporary state.
        DataProject.TempProject = true;

        // On charge les réglages du rendu
        ManagerRenderSettings.LoadRenderSettings();

        // On charge le layout du panneau de controle
        ManagerControlPanel.LoadLayout();

        ManagerUI.MainWindow.InfoBar.UpdateInfo();
    }

    /// <summary>
    /// Closes the windows and the current project, then builds the new project either by copying a
    /// template folder or by creating empty folders and saving fresh data. An empty
    /// projectTemplateDirectory, the default, selects the empty-project path.
    /// </summary>
    public void CreateProject(string projectDirectory, string projectTemplateDirectory = "")
    {
        ManagerUI.CloseWindow("FileWindow");
        ManagerUI.CloseWindowsWithoudNotify();
        // CloseProject clears the managers' current content before the new directory is assigned,
        // so nothing from the old project is written into the new one.
        CloseProject();
        ProjectDirectory = projectDirectory;
        ManagerUI.MainWindow.StatusDisplay.Clear();

        if (projectTemplateDirectory != "")
        {
            try
            {
                // The template is copied as a whole, including its Data folder, and then loaded
                // like any saved project.
                FileOperation.CopyFolder(projectTemplateDirectory, projectDirectory);
                // StartCoroutine runs LoadProjectData at once up to its first yield, so
                // Project.xml is already read when the recent-projects list is updated below.
                StartCoroutine(LoadProjectData());

                DataApplication.ProjectInfos projectInfos = new DataApplication.ProjectInfos
                {
                    Path = ProjectDirectory,
                    LastUsed = DateTime.Now
                };
                // Replaces the entry with the same path, if there is one, so a directory appears
                // only once in the list. A new entry is appended at the end.
                int index = ManagerApplication.DataApplication.RecentProjects.FindIndex(delegate (DataApplication.ProjectInfos project) { return project.Path == ProjectDirectory; });
                if (index > -1)
                {
                    ManagerApplication.DataApplication.RecentProjects[index] = projectInfos;
                }
                else
                {
                    ManagerApplication.DataApplication.RecentProjects.Add(projectInfos);
                }
                ManagerApplication.SaveSettings();

                ManagerUI.RestoreWindows();
            }
            catch (Exception exception)
            {
                // Only exceptions thrown while copying, or during the part of the load that runs
                // at once, reach this catch. The method then returns without restoring windows.
                ManagerApplication.Log(exception.Message);
                ManagerUI.MainWindow.StatusDisplay.DisplayMessage("Failed to create project from template " + exception.Message, true);

                return;
            }
        }
        else
        {
            // On crée les fichiers du projet
            Directory.CreateDirectory(projectDirectory);

            Directory.CreateDirectory(Path.Combine(projectDirectory, DataFilesSubfolderName));

            Directory.CreateDirectory(Path.Combine(projectDirectory, ImportedOjectsSubfolderName));

            Directory.CreateDirectory(Path.Combine(projectDirectory, ImportedTexturesSubfolderName));

            // A fresh DataProject is saved first, and the callback then loads the files just
            // written. This puts the new project through the same loading pipeline as an existing
            // one.
            DataProject = new DataProject();
            DataProject.Initialize();
            // autoSave=false makes the files go to the Data subfolder that LoadProjectData reads.
            SaveProject(delegate
            {
                StartCoroutine(LoadProjectData());
                ManagerUI.RestoreWindows();

                // The status message language follows the application setting, and "FR" selects
                // French.
                if (ManagerApplication.DataApplication.GetLanguage() == "FR")
                {
                    ManagerUI.MainWindow.StatusDisplay.DisplayMessage("Nouveau projet créé");
                }
                else
                {
                    ManagerUI.MainWindow.StatusDisplay.DisplayMessage("New project created");
                }

            }, false);
        }
    }

    /// <summary>
    /// Creates the new folder structure and copies the current project's object and texture files
    /// into it. Only after that does it switch ProjectDirectory to the new path and save the data
    /// there. The copy must come first, because the source paths are built from the old
    /// ProjectDirectory.
    /// </summary>
    public void SaveProjectAs(string newProjectFilePath, OnProjectSaved onProjectSavedCallBack, bool isTemplate = false)
    {
        // CreateDirectory does nothing if a folder already exists, so saving into an existing
        // folder is allowed.
        Directory.CreateDirectory(newProjectFilePath);

        Directory.CreateDirectory(Path.Combine(newProjectFilePath, DataFilesSubfolderName));

        string objectFolder = Path.Combine(newProjectFilePath, ImportedOjectsSubfolderName);
        Directory.CreateDirectory(objectFolder);

        string texturesFolder = Path.Combine(newProjectFilePath, ImportedTexturesSubfolderName);
        Directory.CreateDirectory(texturesFolder);

        string objectsToCopy = Path.Combine(ProjectDirectory, ImportedOjectsSubfolderName);
        // Directory.GetFiles throws if the source subfolder does not exist, so the current project
        // must have an Objects folder.
        foreach (var file in Directory.GetFiles(objectsToCopy))
        {
            try
            {
                // File.Copy without overwrite throws if the file already exists in the target.
                // Each failure shows a modal box and the copy goes on with the next file.
                File.Copy(file, Path.Combine(objectFolder, Path.GetFileName(file)));
            }
            catch (Exception exception)
            {
                ManagerUI.ModalBox("File error", "Failed to copy object file\n" + exception.ToString());
            }
        }

        string texturesToCopy = Path.Combine(ProjectDirectory, ImportedTexturesSubfolderName);
        foreach (var file in Directory.GetFiles(texturesToCopy))
        {
            try
            {
                File.Copy(file, Path.Combine(texturesFolder, Path.GetFileName(file)));
            }
            catch (Exception exception)
            {
                ManagerUI.ModalBox("File error", "Failed to copy texture file\n" + exception.ToString());
            }
        }

        ProjectDirectory = newProjectFilePath;
        // The template flag is stored in Project.xml by the save that follows.
        DataProject.IsTemplate = isTemplate;
        // Cleared so the SaveProject call below writes the files instead of sending the user back
        // to Save As.
        DataProject.WriteProtected = false;
        SaveProject(onProjectSavedCallBack);
    }

    /// <summary>
    /// Serializes DataProject and each manager's data to its own XML file, then updates the
    /// recent-projects list and the settings, runs the callback and captures a thumbnail. A
    /// write-protected project is not saved; the Save As menu opens instead and the callback does
    /// not run.
    /// </summary>
    public void SaveProject(OnProjectSaved onProjectSavedCallBack, bool autoSave = false)
    {
        if (DataProject.WriteProtected)
        {
            (ManagerUI.OpenWindow("FileWindow") as FileWindow).SelectMenuSaveAs();
        }
        else
        {
            string dataPath;
            // Both branches currently give the same Data folder path.
            if (DataProject.IsTemplate)
            {
                dataPath = Path.Combine(ProjectDirectory, DataFilesSubfolderName);
            }
            else
            {
                dataPath = Path.Combine(ProjectDirectory, DataFilesSubfolderName);
            }
            if (autoSave)
            {
                // Autosaves go to a separate AutoSave subfolder, created on first use, so the Data
                // folder keeps the last explicit save.
                dataPath = Path.Combine(ProjectDirectory, AutoSaveSubfolderName);
                if (!Directory.Exists(dataPath))
                {
                    Directory.CreateDirectory(dataPath);
                }
                // The flag is set before serialization, so the written Project.xml records the
                // project as write-protected. It is cleared in memory again once every file has
                // been written.
                DataProject.WriteProtected = true;
            }

            try
            {
                // Save project
                XmlFileOperation.Serialize(DataProject, Path.Combine(dataPath, "Project.xml"));

                // Save inputs 
                XmlFileOperation.Serialize(ManagerInputs.Inputs, Path.Combine(dataPath, "Inputs.xml"));

                // Save mediaPlayers
                XmlFileOperation.Serialize(ManagerMediaPlayers.MediaPlayers, Path.Combine(dataPath, "MediaPlayers.xml"));

                // Save mixers
                XmlFileOperation.Serialize(ManagerMixers.Mixers, Path.Combine(dataPath, "Mixers.xml"));

                // Save outputs 
                XmlFileOperation.Serialize(ManagerOutputs.Outputs, Path.Combine(dataPath, "Outputs.xml"));

                // Save groups
                XmlFileOperation.Serialize(ManagerObjects.ManagerObjectsGroups.Groups, Path.Combine(dataPath, "Groups.xml"));

                // Save meshes
                XmlFileOperation.Serialize(ManagerObjects.ManagerObjectsMeshes.Meshes, Path.Combine(dataPath, "Meshes.xml"));

                // Save Dollys
                XmlFileOperation.Serialize(ManagerObjects.ManagerObjectsDolly.Dollys, Path.Combine(dataPath, "Dollys.xml"));

                // Save virtual cameras
                XmlFileOperation.Serialize(ManagerObjects.ManagerObjectsVirtualCameras.VirtualCameras, Path.Combine(dataPath, "VirtualCameras.xml"));

                // Save targets
                XmlFileOperation.Serialize(ManagerObjects.ManagerObjectsTargets.Targets, Path.Combine(dataPath, "Targets.xml"));

                // Save LightFixtures
                XmlFileOperation.Serialize(ManagerObjects.ManagerObjectsLightFixtures.LightFixtures, Path.Combine(dataPath, "LightFixtures.xml"));

                // Save textures
                XmlFileOperation.Serialize(ManagerTextures.Textures, Path.Combine(dataPath, "Textures.xml"));

                // Save materials
                XmlFileOperation.Serialize(ManagerMaterials.Materials, Path.Combine(dataPath, "Materials.xml"));

                // Save render settings
                XmlFileOperation.Serialize(ManagerRenderSettings.DataRenderSettings, Path.Combine(dataPath, "RenderSettings.xml"));

                // Save animations
                XmlFileOperation.Serialize(ManagerAnimations.Animations, Path.Combine(dataPath, "Animations.xml"));

                // On enregistre le layout du panneau de controle
                XmlFileOperation.Serialize(ManagerControlPanel.Layouts, Path.Combine(dataPath, "ControlPanelLayout.xml"));

                // Save links
                XmlFileOperation.Serialize(ManagerLinks.Links, Path.Combine(dataPath, "Links.xml"));

                // Save trackings
                XmlFileOperation.Serialize(ManagerTrackings.Trackings, Path.Combine(dataPath, "Trackings.xml"));

                // Save Addressables
                XmlFileOperation.Serialize(ManagerAddressables.Addressables, Path.Combine(dataPath, "Addressables.xml"));

                // Only reached when every file was written. The project then counts as a normal,
                // writable project, and AutoSave will include it from now on.
                DataProject.TempProject = false;
                DataProject.WriteProtected = false;

                if (ManagerApplication.DataApplication.GetLanguage() == "FR")
                {
                    ManagerUI.MainWindow.StatusDisplay.DisplayMessage("Projet " + ProjectDirectory + " enregistré");
                }
                else
                {
                    ManagerUI.MainWindow.StatusDisplay.DisplayMessage("Project " + ProjectDirectory + " saved");
                }
            }
            catch (Exception exception)
            {
                ManagerApplication.Log(exception.Message);
                ManagerUI.MainWindow.StatusDisplay.DisplayMessage(exception.Message, true);
            }

            // Update recent projects
            DataApplication.ProjectInfos projectInfos = new DataApplication.ProjectInfos
            {
                Path = ProjectDirectory,
                LastUsed = DateTime.Now
            };
            // Unlike in the create and load paths, a directory not yet in the list is inserted at
            // the front here rather than appended.
            int index = ManagerApplication.DataApplication.RecentProjects.FindIndex(delegate (DataApplication.ProjectInfos project) { return project.Path == ProjectDirectory; });
            if (index < 0)
            {
                ManagerApplication.DataApplication.RecentProjects.Insert(0, projectInfos);
            }
            else
            {
                ManagerApplication.DataApplication.RecentProjects[index] = projectInfos;
            }

            // Stores the directory in the application settings just before they are saved.
            ManagerApplication.DataApplication.ProjectDirectory = ProjectDirectory;

            ManagerApplication.SaveSettings();

            // Runs after the settings are saved. CreateProject relies on this point to start
            // loading the newly written files.
            onProjectSavedCallBack();

            ManagerUI.MainWindow.InfoBar.UpdateInfo();

            // On prend une capture du projet pour les miniatures
            string pictureFilePath = Path.Combine(ProjectDirectory, "Thumbnail.png");
            // A new GameObject carries the ThumbnailUtility, which is given the editor camera and
            // the output path.
            GameObject thumbnailCamera = new GameObject();
            thumbnailCamera.AddComponent<ThumbnailUtility>().Create(ManagerUI.EditorCamera, pictureFilePath);
        }
    }

    /// <summary>
    /// Opens an existing project folder: it closes the file window and other windows, clears the
    /// current content and starts the staged load. The directory is assigned first, because
    /// LoadProjectData builds every path from it.
    /// </summary>
    public void LoadProject(string projectDirectory)
    {
        ProjectDirectory = projectDirectory;

        // On ferme la fenetre de gestion des projet
        ManagerUI.CloseWindow("FileWindow");

        ManagerUI.CloseWindowsWithoudNotify();

        CloseProject();

        // On charge le projet
        StartCoroutine(LoadProjectData());
    }

    /// <summary>
    /// First load phase. It deserializes each XML file from the Data subfolder into its manager,
    /// passes the result to ManagerApplication.UpdateData and yields one frame per file so the
    /// progress box can redraw. A file that fails to load is logged and shown in a modal box, and
    /// loading continues. Because the assignment never happens when Deserialize throws, that
    /// manager keeps whatever it held before.
    /// </summary>
    IEnumerator LoadProjectData()
    {
        List<string> steps = new List<string> { "Datas", "Save Settings" };
        ManagerUI.OpenProgressionBox("Loading datas", steps);

        string dataDirectory = Path.Combine(ProjectDirectory, DataFilesSubfolderName);

        // Sub-step names must match the strings used below. The list order only affects display;
        // the load order is set by the code that follows.
        ManagerUI.ProgressionBox.SetSubSteps("Datas", new List<string>
        {
            "Project", "Inputs", "Media Players", "Mixers", "Outputs", "Textures", "Materials", "Groups", "Meshes", "Dollys", "Light Fixtures",
            "Virtual Cameras", "Targets", "Render Settings", "Animations", "Control Panel Layout", "Links", "Trackings", "Addressables"
        });

        try
        {
            ManagerUI.ProgressionBox.SetCurrentProgressionStep("Datas", "Project");
            DataProject = XmlFileOperation.Deserialize<DataProject>(Path.Combine(dataDirectory, "Project.xml"));
        }
        catch (Exception exception)
        {
            ManagerApplication.Log(exception.Message);
            ManagerUI.ModalBox("Failed to load Project datas", exception.Message);
        }
        // Called even after a failed deserialize, so it then receives the value held before the
        // load.
        ManagerApplication.UpdateData(DataProject);
        ManagerUI.ProgressionBox.SetSubStepPercentageCompleted("Datas", "Project");
        yield return null;

        try
        {
            ManagerUI.ProgressionBox.SetCurrentProgressionStep("Datas", "Inputs");
            ManagerInputs.Inputs = XmlFileOperation.Deserialize<List<DataInput>>(Path.Combine(dataDirectory, "Inputs.xml"));
        }
        catch (Exception exception)
        {
            ManagerApplication.Log(exception.Message);
            ManagerUI.ModalBox("Failed to load Inputs datas", exception.Message);
        }
        ManagerApplication.UpdateData(ManagerInputs.Inputs);
        ManagerUI.ProgressionBox.SetSubStepPercentageCompleted("Datas", "Inputs");
        yield return null;

        try
        {
            ManagerUI.ProgressionBox.SetCurrentProgressionStep("Datas", "Media Players");
            ManagerMediaPlayers.MediaPlayers = XmlFileOperation.Deserialize<List<DataMediaPlayer>>(Path.Combine(dataDirectory, "MediaPlayers.xml"));
        }
        catch (Exception exception)
        {
            ManagerApplication.Log(exception.Message);
            ManagerUI.ModalBox("Failed to load Media Players datas", exception.Message);
        }
        ManagerApplication.UpdateData(ManagerMediaPlayers.MediaPlayers);
        ManagerUI.ProgressionBox.SetSubStepPercentageCompleted("Datas", "Media Players");
        yield return null;

        try
        {
            ManagerUI.ProgressionBox.SetCurrentProgressionStep("Datas", "Mixers");
            ManagerMixers.Mixers = XmlFileOperation.Deserialize<List<DataMixer>>(Path.Combine(dataDirectory, "Mixers.xml"));
        }
        catch (Exception exception)
        {
            ManagerApplication.Log(exception.Message);
            ManagerUI.ModalBox("Failed to load Mixers datas", exception.Message);
        }
        ManagerApplication.UpdateData(ManagerMixers.Mixers);
        ManagerUI.ProgressionBox.SetSubStepPercentageCompleted("Datas", "Mixers");
        yield return null;

        try
        {
            ManagerUI.ProgressionBox.SetCurrentProgressionStep("Datas", "Outputs");
            ManagerOutputs.Outputs = XmlFileOperation.Deserialize<List<DataOutput>>(Path.Combine(dataDirectory, "Outputs.xml"));
        }
        catch (Exception exception)
        {
            ManagerApplication.Log(exception.Message);
            ManagerUI.ModalBox("Failed to load Outputs datas", exception.Message);
        }
        ManagerApplication.UpdateData(ManagerOutputs.Outputs);
        ManagerUI.ProgressionBox.SetSubStepPercentageCompleted("Datas", "Outputs");
        yield return null;

        try
        {
            ManagerUI.ProgressionBox.SetCurrentProgressionStep("Datas", "Groups");
            ManagerObjectsGroups.Groups = XmlFileOperation.Deserialize<List<DataObjectGroup>>(Path.Combine(dataDirectory, "Groups.xml"));
        }
        catch (Exception exception)
        {
            ManagerApplication.Log(exception.Message);
            ManagerUI.ModalBox("Failed to load Groups datas", exception.Message);
        }
        ManagerApplication.UpdateData(ManagerObjectsGroups.Groups);
        ManagerUI.ProgressionBox.SetSubStepPercentageCompleted("Datas", "Groups");
        yield return null;

        try
        {
            ManagerUI.ProgressionBox.SetCurrentProgressionStep("Datas", "Meshes");
            ManagerObjects.ManagerObjectsMeshes.Meshes = XmlFileOperation.Deserialize<List<DataObjectMesh>>(Path.Combine(dataDirectory, "Meshes.xml"));
        }
        catch (Exception exception)
        {
            ManagerApplication.Log(exception.Message);
            ManagerUI.ModalBox("Failed to load Meshes datas", exception.Message);
        }
        ManagerApplication.UpdateData(ManagerObjects.ManagerObjectsMeshes.Meshes);
        ManagerUI.ProgressionBox.SetSubStepPercentageCompleted("Datas", "Meshes");
        yield return null;

        try
        {
            ManagerUI.ProgressionBox.SetCurrentProgressionStep("Datas", "Dollys");
            ManagerObjects.ManagerObjectsDolly.Dollys = XmlFileOperation.Deserialize<List<DataObjectDolly>>(Path.Combine(dataDirectory, "Dollys.xml"));
        }
        catch (Exception exception)
        {
            ManagerApplication.Log(exception.Message);
            ManagerUI.ModalBox("Failed to load Dollys datas", exception.Message);
        }
        ManagerApplication.UpdateData(ManagerObjects.ManagerObjectsDolly.Dollys);
        ManagerUI.ProgressionBox.SetSubStepPercentageCompleted("Datas", "Dollys");
        yield return null;

        try
        {
            ManagerUI.ProgressionBox.SetCurrentProgressionStep("Datas", "Virtual Cameras");
            ManagerObjects.ManagerObjectsVirtualCameras.VirtualCameras = XmlFileOperation.Deserialize<List<DataObjectVirtualCamera>>(Path.Combine(dataDirectory, "VirtualCameras.xml"));
        }
        catch (Exception exception)
        {
            ManagerApplication.Log(exception.Message);
            ManagerUI.ModalBox("Failed to load Virtual Cameras datas", exception.Message);
        }
        ManagerApplication.UpdateData(ManagerObjects.ManagerObjectsVirtualCameras.VirtualCameras);
        ManagerUI.ProgressionBox.SetSubStepPercentageCompleted("Datas", "Virtual Cameras");
        yield return null;

        try
        {
            ManagerUI.ProgressionBox.SetCurrentProgressionStep("Datas", "Targets");
            ManagerObjects.ManagerObjectsTargets.Targets = XmlFileOperation.Deserialize<List<DataObjectTarget>>(Path.Combine(dataDirectory, "Targets.xml"));
        }
        catch (Exception exception)
        {
            ManagerApplication.Log(exception.Message);
            ManagerUI.ModalBox("Failed to load Targets datas", exception.Message);
        }
        ManagerApplication.UpdateData(ManagerObjects.ManagerObjectsTargets.Targets);
        ManagerUI.ProgressionBox.SetSubStepPercentageCompleted("Datas", "Targets");
        yield return null;

        try
        {
            ManagerUI.ProgressionBox.SetCurrentProgressionStep("Datas", "Light Fixtures");
            ManagerObjects.ManagerObjectsLightFixtures.LightFixtures = XmlFileOperation.Deserialize<List<DataObjectLight>>(Path.Combine(dataDirectory, "LightFixtures.xml"));
        }
        catch (Exception exception)
        {
            ManagerApplication.Log(exception.Message);
            ManagerUI.ModalBox("Failed to load Light Fixtures Datas", exception.Message);
        }
        ManagerApplication.UpdateData(ManagerObjects.ManagerObjectsLightFixtures.LightFixtures);
        ManagerUI.ProgressionBox.SetSubStepPercentageCompleted("Datas", "Light Fixtures");
        yield return null;

        try
        {
            ManagerUI.ProgressionBox.SetCurrentProgressionStep("Datas", "Textures");
            ManagerTextures.Textures = XmlFileOperation.Deserialize<List<DataTexture>>(Path.Combine(dataDirectory, "Textures.xml"));
        }
        catch (Exception exception)
        {
            ManagerApplication.Log(exception.Message);
            ManagerUI.ModalBox("Failed to load Textures datas", exception.Message);
        }
        ManagerApplication.UpdateData(ManagerTextures.Textures);
        ManagerUI.ProgressionBox.SetSubStepPercentageCompleted("Datas", "Textures");
        yield return null;

        try
        {
            ManagerUI.ProgressionBox.SetCurrentProgressionStep("Datas", "Materials");
            ManagerMaterials.Materials = XmlFileOperation.Deserialize<List<DataMaterial>>(Path.Combine(dataDirectory, "Materials.xml"));
        }
        catch (Exception exception)
        {
            ManagerApplication.Log(exception.Message);
            ManagerUI.ModalBox("Failed to load Materials datas", exception.Message);
        }
        ManagerApplication.UpdateData(ManagerMaterials.Materials);
        ManagerUI.ProgressionBox.SetSubStepPercentageCompleted("Datas", "Materials");
        yield return null;

        try
        {
            ManagerUI.ProgressionBox.SetCurrentProgressionStep("Datas", "Render Settings");
            ManagerRenderSettings.DataRenderSettings = XmlFileOperation.Deserialize<DataRenderSettings>(Path.Combine(dataDirectory, "RenderSettings.xml"));
        }
        catch (Exception exception)
        {
            ManagerApplication.Log(exception.Message);
            ManagerUI.ModalBox("Failed to load Render Settings datas", exception.Message);
        }
        ManagerApplication.UpdateData(ManagerRenderSettings.DataRenderSettings);
        ManagerUI.ProgressionBox.SetSubStepPercentageCompleted("Datas", "Render Settings");
        yield return null;

        try
        {
            ManagerUI.ProgressionBox.SetCurrentProgressionStep("Datas", "Animations");
            ManagerAnimations.Animations = XmlFileOperation.Deserialize<List<DataAnimation>>(Path.Combine(dataDirectory, "Animations.xml"));
        }
        catch (Exception exception)
        {
            ManagerApplication.Log(exception.Message);
            ManagerUI.ModalBox("Failed to load Render Animations datas", exception.Message);
        }
        ManagerApplication.UpdateData(ManagerAnimations.Animations);
        ManagerUI.ProgressionBox.SetSubStepPercentageCompleted("Datas", "Animations");
        yield return null;

        try
        {
            ManagerUI.ProgressionBox.SetCurrentProgressionStep("Datas", "Control Panel Layout");
            ManagerControlPanel.Layouts = XmlFileOperation.Deserialize<List<DataControlPanelLayout>>(Path.Combine(dataDirectory, "ControlPanelLayout.xml"));
        }
        catch (Exception exception)
        {
            ManagerApplication.Log(exception.Message);
            ManagerUI.ModalBox("Failed to load Control Panel Layout datas", exception.Message);
        }
        ManagerApplication.UpdateData(ManagerControlPanel.Layouts);
        ManagerUI.ProgressionBox.SetSubStepPercentageCompleted("Datas", "Control Panel Layout");
        yield return null;

        try
        {
            ManagerUI.ProgressionBox.SetCurrentProgressionStep("Datas", "Links");
            ManagerLinks.Links = XmlFileOperation.Deserialize<List<DataLink>>(Path.Combine(dataDirectory, "Links.xml"));
        }
        catch (Exception exception)
        {
            ManagerApplication.Log(exception.Message);
            ManagerUI.ModalBox("Failed to load Links datas", exception.Message);
        }
        ManagerApplication.UpdateData(ManagerLinks.Links);
        ManagerUI.ProgressionBox.SetSubStepPercentageCompleted("Datas", "Links");
        yield return null;

        try
        {
            ManagerUI.ProgressionBox.SetCurrentProgressionStep("Datas", "Trackings");
            ManagerTrackings.Trackings = XmlFileOperation.Deserialize<List<DataTracking>>(Path.Combine(dataDirectory, "Trackings.xml"));
        }
        catch (Exception exception)
        {
            ManagerApplication.Log(exception.Message);
            ManagerUI.ModalBox("Failed to load trackings datas", exception.Message);
        }
        ManagerApplication.UpdateData(ManagerTrackings.Trackings);
        ManagerUI.ProgressionBox.SetSubStepPercentageCompleted("Datas", "Trackings");
        yield return null;

        try
        {
            ManagerUI.ProgressionBox.SetCurrentProgressionStep("Datas", "Addressables");
            ManagerAddressables.Addressables = XmlFileOperation.Deserialize<List<DataAddressable>>(Path.Combine(dataDirectory, "Addressables.xml"));
        }
        catch (Exception exception)
        {
            ManagerApplication.Log(exception.Message);
            ManagerUI.ModalBox("Failed to load Addressables datas", exception.Message);
        }
        ManagerApplication.UpdateData(ManagerAddressables.Addressables);
        ManagerUI.ProgressionBox.SetSubStepPercentageCompleted("Datas", "Addressables");
        yield return null;

        ManagerUI.ProgressionBox.SetStepPercentageCompleted("Datas");
        yield return null;

        // DataProject is null here only if Project.xml deserialized to null. If Deserialize threw,
        // the instance held before the load is still in place.
        if (DataProject != null)
        {
            ManagerUI.MainWindow.StatusDisplay.DisplayMessage("Project " + ProjectDirectory + " loaded");

            // The loaded project is treated as a regular project even if it was saved as a
            // template.
            DataProject.IsTemplate = false;
            DataApplication.ProjectInfos projectInfos = new DataApplication.ProjectInfos
            {
                Path = ProjectDirectory,
                LastUsed = DateTime.Now
            };
            // Same replace-or-append update as in CreateProject, followed by a settings save that
            // is shown as the second progress step.
            int index = ManagerApplication.DataApplication.RecentProjects.FindIndex(delegate (DataApplication.ProjectInfos project) { return project.Path == ProjectDirectory; });
            if (index > -1)
            {
                ManagerApplication.DataApplication.RecentProjects[index] = projectInfos;
            }
            else
            {
                ManagerApplication.DataApplication.RecentProjects.Add(projectInfos);
            }

            ManagerApplication.DataApplication.ProjectDirectory = ProjectDirectory;

            ManagerUI.ProgressionBox.SetCurrentProgressionStep("Save Settings");
            ManagerApplication.SaveSettings();
            ManagerUI.ProgressionBox.SetStepPercentageCompleted("Save Settings");
            yield return null;

            // On charge la bibliothèque d'objets
            StartCoroutine(LoadAddressables());
        }
        else
        {
            ManagerUI.ModalBox("Error", "Error while loading project " + dataDirectory);
            ManagerApplication.Log("Error while loading project " + dataDirectory);
        }
    }

    /// <summary>
    /// Second phase. It opens a new progress box for the object library and continues to
    /// LoadProjectContent only from ManagerAddressables' completion callback, so scene content is
    /// built after the library has loaded.
    /// </summary>
    IEnumerator LoadAddressables()
    {
        List<string> steps = new List<string> { "Object library" };
        ManagerUI.OpenProgressionBox("Loading object library", steps);

        ManagerUI.ProgressionBox.SetCurrentProgressionStep("Object library");
        ManagerAddressables.LoadAddressables(delegate
        {
            ManagerUI.ProgressionBox.SetStepPercentageCompleted("Object library");
            StartCoroutine(LoadProjectContent());
        });

        // Yields once and ends. Continuing depends entirely on the callback above.
        yield return null;
    }

    /// <summary>
    /// Third phase, which builds the scene from the loaded data. Groups, light fixtures, virtual
    /// cameras and targets are started one frame apart; their callbacks only update progress, and
    /// this coroutine does not wait for them to finish. The textures callback is the only way
    /// forward, to OnTexturesLoaded.
    /// </summary>
    IEnumerator LoadProjectContent()
    {
        // These step names must match the SetCurrentProgressionStep calls across the later
        // coroutines. Hierarchy and Volumes are shown here but run in OnMeshesLoaded.
        List<string> steps = new List<string> { "Inputs", "Media Players", "Mixers", "Textures", "Materials", "Groups", "Meshes", "Dollys", "Light Fixtures", "Virtual Cameras",
        "Targets", "Hierarchy", "Volumes", "Animations", "Outputs", "Links", "Trackings" };
        ManagerUI.OpenProgressionBox("Loading Content", steps);

        ManagerUI.ProgressionBox.SetCurrentProgressionStep("Groups");
        ManagerObjectsGroups.LoadGroups(delegate
        {
            ManagerUI.ProgressionBox.SetStepPercentageCompleted("Groups");
        });
        yield return null;

        ManagerUI.ProgressionBox.SetCurrentProgressionStep("Light Fixtures");
        ManagerObjects.ManagerObjectsLightFixtures.LoadLightFixtures(delegate
        {
            ManagerUI.ProgressionBox.SetStepPercentageCompleted("Light Fixtures");
        });
        yield return null;

        ManagerUI.ProgressionBox.SetCurrentProgressionStep("Virtual Cameras");
        ManagerObjects.ManagerObjectsVirtualCameras.LoadVirtualCameras(delegate
        {
            ManagerUI.ProgressionBox.SetStepPercentageCompleted("Virtual Cameras");
        });
        yield return null;

        ManagerUI.ProgressionBox.SetCurrentProgressionStep("Targets");
        ManagerObjects.ManagerObjectsTargets.LoadTargets(delegate
        {
            ManagerUI.ProgressionBox.SetStepPercentageCompleted("Targets");
        });
        yield return null;

        ManagerUI.ProgressionBox.SetCurrentProgressionStep("Textures");

        // No yield follows. The coroutine ends here and the pipeline continues once the textures
        // are loaded.
        ManagerTextures.LoadTextures(delegate
        {
            StartCoroutine(OnTexturesLoaded());
        });
    }

    /// <summary>
    /// Runs after textures are loaded, so materials, loaded here, come after textures. Inputs,
    /// media players, materials and mixers load synchronously, one frame apart. Meshes and dollys
    /// take callbacks, and only the dollys callback continues to OnMeshesLoaded.
    /// </summary>
    IEnumerator OnTexturesLoaded()
    {
        ManagerUI.ProgressionBox.SetStepPercentageCompleted("Textures");
        yield return null;

        ManagerUI.ProgressionBox.SetCurrentProgressionStep("Inputs");
        ManagerInputs.LoadInputs();
        ManagerUI.ProgressionBox.SetStepPercentageCompleted("Inputs");
        yield return null;

        ManagerUI.ProgressionBox.SetCurrentProgressionStep("Media Players");
        ManagerMediaPlayers.LoadMediaPlayers();
        ManagerUI.ProgressionBox.SetStepPercentageCompleted("Media Players");
        yield return null;

        ManagerUI.ProgressionBox.SetCurrentProgressionStep("Materials");
        ManagerMaterials.LoadMaterials();
        ManagerUI.ProgressionBox.SetStepPercentageCompleted("Materials");
        yield return null;

        ManagerUI.ProgressionBox.SetCurrentProgressionStep("Mixers");
        ManagerMixers.LoadMixers();
        ManagerUI.ProgressionBox.SetStepPercentageCompleted("Mixers");
        yield return null;

        ManagerUI.ProgressionBox.SetCurrentProgressionStep("Meshes");
        // Set just before mesh loading starts and never cleared in this class.
        IsFbxfile = true;
        // The mesh callback only marks progress. The next phase is chained from the dollys
        // callback, not from this one.
        ManagerObjects.ManagerObjectsMeshes.LoadMeshes(delegate
        {
            ManagerUI.ProgressionBox.SetStepPercentageCompleted("Meshes");
        });
        yield return null;

        ManagerUI.ProgressionBox.SetCurrentProgressionStep("Dollys");
        ManagerObjects.ManagerObjectsDolly.LoadDollys(delegate
        {
            ManagerUI.ProgressionBox.SetStepPercentageCompleted("Dollys");
            // Hierarchy setup starts only when dollys report completion.
            StartCoroutine(OnMeshesLoaded());
        });
        yield return null;

    }

    /// <summary>
    /// Final phase. It builds the object hierarchy after the object managers have been started,
    /// then applies render settings and loads outputs, links, trackings and animations in that
    /// order, one frame apart, before finishing the load.
    /// </summary>
    IEnumerator OnMeshesLoaded()
    {
        ManagerUI.ProgressionBox.SetCurrentProgressionStep("Hierarchy");
        ManagerObjects.LoadHierarchy();
        ManagerUI.ProgressionBox.SetStepPercentageCompleted("Hierarchy");
        yield return null;

        ManagerUI.ProgressionBox.SetCurrentProgressionStep("Volumes");
        ManagerRenderSettings.LoadRenderSettings();
        ManagerUI.ProgressionBox.SetStepPercentageCompleted("Volumes");
        yield return null;

        ManagerUI.ProgressionBox.SetCurrentProgressionStep("Outputs");
        ManagerOutputs.LoadOutputs();
        ManagerUI.ProgressionBox.SetStepPercentageCompleted("Outputs");
        yield return null;

        ManagerUI.ProgressionBox.SetCurrentProgressionStep("Links");
        ManagerLinks.LoadLinks();
        ManagerUI.ProgressionBox.SetStepPercentageCompleted("Links");
        yield return null;

        ManagerUI.ProgressionBox.SetCurrentProgressionStep("Trackings");
        ManagerTrackings.LoadTrackings();
        ManagerUI.ProgressionBox.SetStepPercentageCompleted("Trackings");
        yield return null;

        ManagerUI.ProgressionBox.SetCurrentProgressionStep("Animations");
        ManagerAnimations.LoadAnimations();
        ManagerUI.ProgressionBox.SetStepPercentageCompleted("Animations");
        yield return null;

        // Runs only when every step above has been reached, so it marks the end of the whole load
        // pipeline.
        OnProjectLoaded();
    }

    /// <summary>
    /// Refreshes the info bar and restores windows, applies the saved editor camera and target, and
    /// loads the control panel layout once all objects exist. It also refreshes the virtual camera
    /// thumbnails and closes the file window.
    /// </summary>
    private void OnProjectLoaded()
    {
        ManagerUI.MainWindow.InfoBar.UpdateInfo();

        ManagerUI.RestoreWindows();

        // The editor view's camera and target are applied only after the hierarchy exists, at the
        // end of the load.
        ManagerUI.MainWindow.EditorView.LoadCameraAndTargetFromData();

        ManagerControlPanel.LoadLayout();

        ManagerObjectsVirtualCameras.UpdateThumbnails();

        ManagerUI.CloseWindow("FileWindow");
    }

    /// <summary>
    /// Clears the open project: it closes windows, clears the command history and asks each manager
    /// to delete its content, in the order listed. It is called by LoadProject and CreateProject
    /// before a new ProjectDirectory is used, and it does not touch ProjectDirectory or DataProject
    /// itself.
    /// </summary>
    private void CloseProject()
    {
        ManagerUI.CloseWindows();

        // Clearing the history here means no recorded command can apply to objects from the closed
        // project.
        ManagerCommands.ClearHistory();

        ManagerControlPanel.DeleteLayouts();

        ManagerOutputs.DeleteOutputs();

        ManagerMixers.DeleteMixers();

        ManagerInputs.DeleteInputs();

        ManagerMediaPlayers.DeleteMediaPlayers();

        ManagerObjects.DeleteObjects();

        ManagerMaterials.DeleteMaterials();

        ManagerTextures.DeleteTextures();

        ManagerRenderSettings.DeleteVolumes();

        ManagerAddressables.DeleteAddressables();

        ManagerAnimations.DeleteAnimations();

        ManagerLinks.DeleteLinks();

        ManagerTrackings.DeleteTrackings();
    }
}
