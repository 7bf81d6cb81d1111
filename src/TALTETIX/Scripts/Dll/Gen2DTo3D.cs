/*
 * Drives a Unity panel that turns an imported image or a text prompt into a 3D mesh. It sends JSON
 * workflow graphs to a local ComfyUI server over HTTP, then tracks each job through the server's
 * history endpoint and a WebSocket progress stream. InitializeApplication must finish first: it
 * starts the server, waits until the server answers, opens the socket, wires every UI listener and
 * loads saved settings, and only then enables the buttons. StartGeneration picks image or prompt
 * mode, clears the output folder, queues the edited workflow and starts polling coroutines. When
 * the job ends, MoveFiles renames and copies the results into per-run folders, and a thumbnail and
 * model picker follow. Project records, prompt history and UI values are one shared in-memory
 * state, saved as XML per project and in one settings file.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Xml;
using SimpleJSON;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using TMPro;
using SFB;
using TriLibCore;
using TriLibCore.SFB;
using TalteTix;
using Debug = UnityEngine.Debug;
using System.Xml.Serialization;
using WebSocketSharp;

/// <summary>
/// UI callbacks and coroutines run on Unity's main thread. The WebSocket message handler hands its
/// progress to Update only through progressUpdates, and Update applies it to the UI.
/// </summary>
public class ComfyUI3DGenerator : MonoBehaviour
{

    public bool demoModeIsOn = false;
    [SerializeField] private ManagerCommands managerCommands;
    [SerializeField] private ComfyUI3DGenerator generator;
    [SerializeField] private TalteTix.ManagerApplication managerApplication;

    [Header("Demo Mode Settings")]
    [SerializeField] private TMP_InputField activationCodeInput; // Pour saisir le code
    [SerializeField] private TMP_Text demoStatusText; // Pour afficher "✓ Demo illimitée"
    [SerializeField] private TMP_InputField machineID;
    [SerializeField] private TMP_Text timerText;

    [SerializeField] private float demoDuration = 15 * 60f; // 15 minutes en secondes
    /// <summary>
    /// Every frame, Update clamps faceCountSlider's maximum, its value and the Face text to this
    /// cap, but only while demo mode is on and the panel is visible and initialized.
    /// </summary>
    private const int DEMO_MAX_FACES = 3000; // Limite en mode démo
    /// <summary>
    /// An index into octreeResolutionValues, so demo mode pins the octree resolution to the first
    /// entry, 128.
    /// </summary>
    private const int DEMO_OCTREE_INDEX = 0;


    public Button _buttonQuit;
    public Button _buttonHide;
    public GameObject _SettingsUIObject;

    public GameObject InitOnStart;

    /// <summary>
    /// Name of the current .obj file. CheckGenerationStatus sets it from the first Hy3D_*.obj in
    /// the output, and MoveFiles then replaces it with the renamed file. Path labels and
    /// OpenCurrentObjFolder read it.
    /// </summary>
    private string _modelName = "Hy3D_Textured.obj"; // Valeur par défaut
    [Header("Customizable Paths")]
    public string outputPath = "C:/AI_Engine/ComfyUI/output/3D"; // Valeur par défaut
    [SerializeField] private string defaultTempPath = "C:/AI_Engine/Tmp"; // Chemin usine pour temp
    [SerializeField] private float defaultLoraStrength = 1.0f;
    [SerializeField] private int defaultSteps = 45;
    /// <summary>
    /// Endpoint for queuing a workflow. The history, queue, interrupt and ws endpoints use the same
    /// host and port, written out literally where they are called.
    /// </summary>
    private string comfyApiUrl = "http://localhost:8188/prompt";
    /// <summary>
    /// Folder that images are sent from by bare file name. LoadImageCoroutine writes its PNG copy
    /// here, and node 13 of the image workflow receives only the file name.
    /// </summary>
    private string inputPath = "C:/AI_Engine/ComfyUI/input";
    private string checkpointPath = "C:/AI_Engine/ComfyUI/models/checkpoints";
    private string loraPath = "C:/AI_Engine/ComfyUI/models/loras";
    /// <summary>
    /// Created once per component and placed in the WebSocket URL. GeneratePromptJson and
    /// GeneratePromptJsonImage each create their own fresh GUID for the request id.
    /// </summary>
    private string clientId = System.Guid.NewGuid().ToString();
    /// <summary>
    /// Full paths, in the same order as the dropdown options built by PopulateDropdowns, so a
    /// dropdown index selects the matching file.
    /// </summary>
    private List<string> checkpointFiles = new List<string>();
    private List<string> loraFiles = new List<string>();
    /// <summary>
    /// True during a prompt-only run. MoveFiles then renames Hy2D_*.png to the run's image name,
    /// and MonitorOutputForImage records the project together with its preview.
    /// </summary>
    private bool isPromptMode = false;
    /// <summary>
    /// Single XML file holding AppSettings, including prompt history and the whole project list.
    /// LoadSettings reads it during initialization, and SaveSettings replaces it.
    /// </summary>
    private readonly string settingsPath = @"C:\ProgramData\TALTETIX\Gen2DTo3D\Settings.xml";
    private List<string> promptHistory = new List<string>();
    private List<ProjectSettings> projects = new List<ProjectSettings>();

    [SerializeField] private Slider progressBar;
    [SerializeField] private TMP_Text progressText;

    /// <summary>
    /// Base name shared by every file of the current run: the image file name without its
    /// extension, or Prompt_ followed by the rounded seconds since start.
    /// </summary>
    private string currentBaseName; // <- pour mémoriser le (fileBaseName)
    [SerializeField] private TMP_Dropdown octreeResolutionDropdown;
    /// <summary>
    /// Values offered in octreeResolutionDropdown. The dropdown index, not the value, is what is
    /// saved and what is used to look the value up.
    /// </summary>
    private readonly int[] octreeResolutionValues = { 128, 512, 720, 800 };
    private const int DEFAULT_OCTREE_RESOLUTION_INDEX = 1; // 512 par défaut

    /// <summary>
    /// Four workflow graphs as JSON text, set in the Inspector. The background-removal toggle
    /// chooses one of each pair, and their nodes are looked up by string keys such as 13, 140 or
    /// 151.
    /// </summary>
    [TextArea(3, 10)] public string imageToObjWorkflow;
    [TextArea(3, 10)] public string promptToObjWorkflow;
    [TextArea(3, 10)] public string imageToObjNoBackgroundRemovalWorkflow;
    [TextArea(3, 10)] public string promptToObjNoBackgroundRemovalWorkflow;

    [SerializeField] private ProjectDropdownManager projectDropdownManager;
    private string projectsFolder;
    [SerializeField] public Toggle enableBackgroundRemoval;

    public Button importImageButton;
    public Button generateButton;
    public Button stopButton;
    public Button unloadImageButton;
    public Button selectOutputFolderButton;
    public Button exportProjectButton;
    public Button importProjectButton;
    public TMP_Text statusselectOutputFolderPath;
    public TMP_InputField promptInput;
    public TMP_Dropdown promptHistoryDropdown;
    public Button open3DFolderButton;
    public Button openLoraFolderButton;
    public Button openCheckPointFolderButton;
    public TMP_InputField seed;
    public TMP_InputField Face;
    public Slider seedSlider;
    public Slider faceCountSlider;
    public TMP_Dropdown checkpointDropdown;
    public TMP_Dropdown loraDropdown;
    public RawImage loadedImageDisplay;
    public TMP_Text statusText;
    public GameObject objPreview;

    [SerializeField] private Slider loraStrengthSlider;
    [SerializeField] private TMP_InputField loraStrengthInput;
    [SerializeField] private Slider stepsSlider;
    [SerializeField] private TMP_InputField stepsInput;
    [SerializeField] private Slider loadProgressBar;

    private Texture2D loadedTexture;
    /// <summary>
    /// prompt_id returned when a job is queued; null means no job is tracked. CheckGenerationStatus
    /// loops while it is set, ProcessWebSocketMessage filters progress by it, and StopGeneration
    /// only interrupts when it is set.
    /// </summary>
    private string currentQueueId;
    private string loadedImageFileName;
    /// <summary>
    /// Keeps MonitorOutputForImage looping. StopGeneration clears it to end that loop, and
    /// QueuePromptCoroutine checks it so a second monitor is not started.
    /// </summary>
    private bool isMonitoringOutput;
    /// <summary>
    /// Root under which MoveFiles creates a folder for each run. It comes from the settings file,
    /// the folder picker or defaultTempPath, and is saved back as OutputPath.
    /// </summary>
    private string selectedOutputPath;
    /// <summary>
    /// AddPromptToHistory drops entries beyond 50. New prompts go to the front, so the oldest are
    /// cut first.
    /// </summary>
    private const int MaxPromptHistory = 50;
    private const int MaxProjects = 50;
    /// <summary>
    /// Width in characters of each history and project label. Longer text becomes its first 52
    /// characters plus three dots; shorter text is padded with spaces to 55.
    /// </summary>
    private const int PromptDisplayLength = 55;
    private WebSocketSharp.WebSocket websocket;
    [SerializeField] private ComfyUIManager comfyUIManager;
    /// <summary>
    /// Guard against starting a second run. StartGeneration sets it; ResetGeneration clears it, and
    /// so does CheckGenerationStatus when it finishes or fails.
    /// </summary>
    private bool isGenerating;
    private float totalProgress;

    /// <summary>
    /// Hides the panel by disabling its Canvas only. The server, socket and settings stay as they
    /// are, so enabling the canvas again resumes the same state.
    /// </summary>
    private void HideAiGen()
    {
        gameObject.GetComponent<Canvas>().enabled = false;
    }
    /// <summary>
    /// Stops the server, closes a live socket, hides the panel and saves settings. IsIntialized is
    /// cleared first, so a later OnApplicationQuit skips a second save and Update stops applying
    /// demo limits.
    /// </summary>
    private void QuitAIGen() 
    {
        IsIntialized = false;
        comfyUIManager.StopComfyUI();
        if (websocket != null && websocket.IsAlive)
        {
            websocket.Close();
            Debug.Log("WebSocket fermé.");
        }
        gameObject.GetComponent<Canvas>().enabled = false;
        SaveSettings();
    }

    /// <summary>
    /// On exit it always stops the server and closes a live socket. Settings are saved only when
    /// initialization completed, that is, after LoadSettings has filled the UI.
    /// </summary>
    private void OnApplicationQuit()
    {
        comfyUIManager.StopComfyUI();
        if (websocket != null && websocket.IsAlive)
        {
            websocket.Close();
            Debug.Log("WebSocket fermé.");
        }
        if (IsIntialized)
        {
            SaveSettings();
        }
    }                 
    /// <summary>
    /// Shortens a file name to fit maxWidth pixels, measured with the checkpoint dropdown's item
    /// text style. The cut is proportional: a 40-character name measuring 400 px with maxWidth 200
    /// gives maxChars (int)(40 × 0.5) − 3 = 17, so 17 characters plus three dots. At least 5
    /// characters are kept. Without an item text, names longer than 20 characters become 17
    /// characters plus dots.
    /// </summary>
    private string TruncateText(string text, float maxWidth)
    {
        TMP_Text labelComponent = checkpointDropdown.itemText;
        if (labelComponent == null)
        {
            Debug.LogWarning("TMP_Text non trouvé dans le dropdown, troncature simplifiée.");
            return text.Length > 20 ? text.Substring(0, 17) + "..." : text;
        }

        float preferredWidth = labelComponent.GetPreferredValues(text).x;
        if (preferredWidth <= maxWidth)
        {
            return text;
        }

        int maxChars = (int)(text.Length * (maxWidth / preferredWidth)) - 3;
        if (maxChars < 5) maxChars = 5;
        return text.Substring(0, maxChars) + "...";
    }



    /// <summary>
    /// Copies the chosen history entry into promptInput. The index maps straight into promptHistory
    /// because the dropdown is built from that list in the same order. The single No history
    /// placeholder is ignored, since the list is then empty.
    /// </summary>
    private void OnPromptHistorySelected(int index)
    {
        if (promptHistory.Count > 0 && index >= 0 && index < promptHistory.Count)
        {
            promptInput.text = promptHistory[index];
            Debug.Log("Prompt selected from history: " + promptHistory[index]);
        }
    }
    /// <summary>
    /// Restores a saved project into the UI: the prompt, the image if it is still in the input
    /// folder, the sliders with their text fields, and the dropdowns. Dropdowns are matched by
    /// option text, which is the truncated file name, and fall back to index 0 when the saved name
    /// is not listed.
    /// </summary>
    private void OnProjectSelected(int index)
    {
        if (projects.Count > 0 && index >= 0 && index < projects.Count)
        {
            ProjectSettings project = projects[index];
            promptInput.text = project.PromptText ?? "";
            loadedImageFileName = project.ImageFileName;
            // LoadImageCoroutine has no yield before its final line, so StartCoroutine performs
            // the load, crop and PNG copy right here, before the slider values below are set.
            if (!string.IsNullOrEmpty(loadedImageFileName) && File.Exists(Path.Combine(inputPath, loadedImageFileName)))
            {
                StartCoroutine(LoadImageCoroutine(Path.Combine(inputPath, loadedImageFileName)));
            }
            else
            {
                loadedTexture = null;
                loadedImageDisplay.texture = null;
                unloadImageButton.interactable = false;
            }
            seedSlider.value = project.SeedValue;
            faceCountSlider.value = project.FaceCountValue;
            stepsSlider.value = project.StepsValue;
            loraStrengthSlider.value = project.LoraStrengthValue;
            seed.text = project.SeedValue.ToString();
            Face.text = project.FaceCountValue.ToString();
            stepsInput.text = project.StepsValue.ToString();
            loraStrengthInput.text = project.LoraStrengthValue.ToString("F2");

            int checkpointIndex = checkpointDropdown.options.FindIndex(option => option.text == project.CheckpointValue);
            checkpointDropdown.value = checkpointIndex >= 0 ? checkpointIndex : 0;

            int loraIndex = loraDropdown.options.FindIndex(option => option.text == project.LoraValue);
            loraDropdown.value = loraIndex >= 0 ? loraIndex : 0;

            Debug.Log("Project loaded: Prompt=" + project.PromptText + ", Image=" + project.ImageFileName);
            statusselectOutputFolderPath.text = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), "Minotor " + _modelName);
        }
    }
    /// <summary>
    /// Slider and text field mirror each other. Each slider listener writes its text field, and
    /// each text listener parses the text and writes the slider, so a value entered in either place
    /// ends up in both.
    /// </summary>
    private void UpdateLoraStrength(float value)
    {
        loraStrengthInput.text = value.ToString("F2");
    }

    /// <summary>
    /// Text that does not parse as a float leaves the slider unchanged and only logs a warning; the
    /// same holds for the seed, face and steps fields with integers.
    /// </summary>
    private void UpdateLoraStrengthFromText(string value)
    {
        if (float.TryParse(value, out float floatValue))
        {
            loraStrengthSlider.value = floatValue;
        }
        else
        {
            Debug.LogWarning("Invalid LoRA strength value: " + value);
        }
    }

    /// <summary>
    /// Only records the model, without importing anything into the scene. From objPath's base name,
    /// for example robot, it looks for &lt;projectsFolder&gt;/robot/robot.obj; if that file exists,
    /// robot.obj becomes _modelName and the path label is updated.
    /// </summary>
    public void LoadModel(string objPath)
    {
        string modelPath = Path.Combine(Path.Combine(projectsFolder, Path.GetFileNameWithoutExtension(objPath)), Path.GetFileNameWithoutExtension(objPath) + ".obj");
        if (File.Exists(modelPath))
        {
            _modelName = Path.GetFileName(modelPath);
            Debug.Log("Chargement du modèle depuis : " + modelPath);
            statusselectOutputFolderPath.text = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), "Minotor " + _modelName);
        }
        else
        {
            Debug.LogWarning("Modèle .obj non trouvé à : " + modelPath);
        }
    }

    /// <summary>
    /// Keeps the history unique and most-recent-first. An equal prompt is removed before inserting
    /// at index 0, so reusing a prompt moves it to the top. The list is then cut to 50, and the
    /// dropdown is rebuilt and reset to its top entry, which keeps dropdown indices equal to list
    /// indices.
    /// </summary>
    private void AddPromptToHistory(string prompt)
    {
        if (string.IsNullOrEmpty(prompt)) return;
        promptHistory.Remove(prompt);
        promptHistory.Insert(0, prompt);
        if (promptHistory.Count > MaxPromptHistory)
        {
            promptHistory.RemoveRange(MaxPromptHistory, promptHistory.Count - MaxPromptHistory);
        }
        promptHistoryDropdown.ClearOptions();
        List<string> formattedHistory = FormatPromptHistoryForDisplay(promptHistory);
        promptHistoryDropdown.AddOptions(formattedHistory);
        promptHistoryDropdown.value = 0;
    }


    /// <summary>
    /// Projects are identified by DisplayName. An existing entry with the same name is replaced,
    /// and the new one is appended at the end.
    /// </summary>
    public void AddProject(ProjectSettings project)
    {
        projects.RemoveAll(p => p.DisplayName == project.DisplayName);
        projects.Add(project);
    }


    /// <summary>
    /// Returns the live list, so a caller that changes it changes this component's state and what
    /// SaveSettings writes.
    /// </summary>
    public List<ProjectSettings> GetProjects()
    {
        return projects;
    }
    /// <summary>
    /// Applies the project's settings, then chooses what to display: the generated image
    /// &lt;projectsFolder&gt;/&lt;name&gt;/&lt;name&gt;.png if it exists, otherwise the imported
    /// image from the input folder, otherwise nothing. This runs after OnProjectSelected, so it
    /// replaces the texture shown there, while loadedTexture keeps the imported image used for
    /// generation.
    /// </summary>
    public void SelectProject(ProjectSettings project)
    {
        int index = projects.FindIndex(p => p.DisplayName == project.DisplayName);
        if (index >= 0)
        {
            OnProjectSelected(index);
            Debug.Log("Projet chargé : " + project.DisplayName);

            // Charger l’image générée si elle existe
            string generatedImagePath = Path.Combine(projectsFolder, project.DisplayName, project.DisplayName + ".png");
            if (File.Exists(generatedImagePath))
            {
                byte[] imageBytes = File.ReadAllBytes(generatedImagePath);
                // Display only; loadedTexture is not changed here, so generation still uses the
                // imported image or prompt mode.
                Texture2D generatedTexture = new Texture2D(2, 2);
                generatedTexture.LoadImage(imageBytes);
                loadedImageDisplay.texture = generatedTexture;
                unloadImageButton.interactable = true;
                Debug.Log("Image générée assignée à loadedImageDisplay : " + generatedImagePath);
            }
            else if (!string.IsNullOrEmpty(project.ImageFileName))
            {
                // Fallback sur l’image importée si l’image générée n’existe pas
                string importedImagePath = Path.Combine(inputPath, project.ImageFileName);
                if (File.Exists(importedImagePath))
                {
                    byte[] imageBytes = File.ReadAllBytes(importedImagePath);
                    Texture2D inputTexture = new Texture2D(2, 2);
                    inputTexture.LoadImage(imageBytes);
                    loadedImageDisplay.texture = inputTexture;
                    unloadImageButton.interactable = true;
                    Debug.Log("Image importée assignée à loadedImageDisplay : " + importedImagePath);
                }
                else
                {
                    Debug.LogWarning("Image non trouvée : " + importedImagePath);
                    loadedImageDisplay.texture = null;
                    unloadImageButton.interactable = false;
                }
            }
            else
            {
                loadedImageDisplay.texture = null;
                unloadImageButton.interactable = false;
                Debug.Log("Aucune image à charger pour ce projet.");
            }
        }
        else
        {
            Debug.LogError($"Projet {project.DisplayName} non trouvé dans la liste des projets !");
        }
    }
    /// <summary>
    /// Snapshots the current UI into a ProjectSettings named currentBaseName. It puts the record
    /// first in projects, writes its XML folder and updates the project dropdown. PromptText is
    /// stored only when no image is loaded, so an image project reloads with an empty prompt field.
    /// </summary>
    private void AddProjectToHistory()
    {
        if (isPromptMode)
        {
            string[] generatedImages = Directory.GetFiles(outputPath, "*.png");
            if (generatedImages.Length > 0)
            {
                Path.GetFileName(generatedImages[0]); // Ex. : "Hy2D_18768.png"
            }
        }

        ProjectSettings project = new ProjectSettings
        {
            DisplayName = currentBaseName,
            PromptText = string.IsNullOrEmpty(loadedImageFileName) ? promptInput.text : null,
            ImageFileName = loadedImageFileName, // null si pas d'image importée
            SeedValue = (int)seedSlider.value,
            FaceCountValue = (int)faceCountSlider.value,
            LoraStrengthValue = loraStrengthSlider.value,
            StepsValue = (int)stepsSlider.value,
            CheckpointValue = checkpointDropdown.options.Count > 0 ? checkpointDropdown.options[checkpointDropdown.value].text : "",
            LoraValue = loraDropdown.options.Count > 0 ? loraDropdown.options[loraDropdown.value].text : ""
        };

        // Replacing by DisplayName keeps one entry per run name. Running the same image again,
        // which gives the same base name, replaces its earlier record.
        projects.RemoveAll(p => p.DisplayName == project.DisplayName);
        projects.Insert(0, project);
        SaveCurrentProject(project);
        projectDropdownManager.AddOrUpdateProject(project);
    }

    /// <summary>
    /// Writes &lt;projectsFolder&gt;/&lt;name&gt;/&lt;name&gt;.xml, replacing any earlier file, and
    /// copies the imported image from the input folder next to it. The image copy is skipped when a
    /// file of that name is already in the project folder.
    /// </summary>
    private void SaveCurrentProject(ProjectSettings project)
    {
        string projectFolder = Path.Combine(projectsFolder, project.DisplayName);
        if (!Directory.Exists(projectFolder))
        {
            Directory.CreateDirectory(projectFolder);
        }

        string xmlPath = Path.Combine(projectFolder, project.DisplayName + ".xml");
        var serializer = new XmlSerializer(typeof(ProjectSettings));
        using (var writer = new System.IO.FileStream(xmlPath, FileMode.Create))
        {
            serializer.Serialize(writer, project);
        }

        if (!string.IsNullOrEmpty(project.ImageFileName))
        {
            string sourcePath = Path.Combine(inputPath, project.ImageFileName);
            string destPath = Path.Combine(projectFolder, project.ImageFileName);
            if (File.Exists(sourcePath) && !File.Exists(destPath))
            {
                File.Copy(sourcePath, destPath);
            }
        }
    }

    /// <summary>
    /// Saves the current UI as project XML at a place the user picks, naming the project after the
    /// chosen file: Project.xml gives Project. It copies the imported image and any Hy3D_*.obj,
    /// .png and .mtl files still in outputPath next to the XML, without overwriting. The in-memory
    /// entry is then replaced and moved to the front. Any exception is logged and shown in the
    /// status line.
    /// </summary>
    private void ExportProject()
    {
        string filePath = SFB.StandaloneFileBrowser.SaveFilePanel("Export Project", projectsFolder, "Project.xml", "xml");
        if (!string.IsNullOrEmpty(filePath))
        {
            try
            {
                string projectFolder = Path.GetDirectoryName(filePath);
                string displayName = Path.GetFileNameWithoutExtension(filePath);
                ProjectSettings project = new ProjectSettings
                {
                    DisplayName = displayName,
                    PromptText = string.IsNullOrEmpty(loadedImageFileName) ? promptInput.text : null,
                    ImageFileName = loadedImageFileName, // null si pas d'image importée
                    SeedValue = (int)seedSlider.value,
                    FaceCountValue = (int)faceCountSlider.value,
                    LoraStrengthValue = loraStrengthSlider.value,
                    StepsValue = (int)stepsSlider.value,
                    CheckpointValue = checkpointDropdown.options.Count > 0 ? checkpointDropdown.options[checkpointDropdown.value].text : "",
                    LoraValue = loraDropdown.options.Count > 0 ? loraDropdown.options[loraDropdown.value].text : ""
                };


                if (!Directory.Exists(projectFolder))
                {
                    Directory.CreateDirectory(projectFolder);
                }

                var serializer = new XmlSerializer(typeof(ProjectSettings));
                using (var writer = new System.IO.FileStream(filePath, FileMode.Create))
                {
                    serializer.Serialize(writer, project);
                }

                if (!string.IsNullOrEmpty(project.ImageFileName))
                {
                    string sourceImage = Path.Combine(inputPath, project.ImageFileName);
                    string destImage = Path.Combine(projectFolder, project.ImageFileName);
                    if (File.Exists(sourceImage) && !File.Exists(destImage))
                    {
                        File.Copy(sourceImage, destImage);
                    }
                }

                string[] patterns = { "Hy3D_*.obj", "*.png", "*.mtl" };
                foreach (string pattern in patterns)
                {
                    string[] files = Directory.GetFiles(outputPath, pattern);
                    foreach (string file in files)
                    {
                        string fileName = Path.GetFileName(file);
                        string destPath = Path.Combine(projectFolder, fileName);
                        if (File.Exists(file) && !File.Exists(destPath))
                        {
                            File.Copy(file, destPath);
                        }
                    }
                }

                Debug.Log("Project exported to: " + filePath);
                statusText.text = "Project exported to: " + filePath;

                    projects.RemoveAll(p => p.DisplayName == project.DisplayName);
                    projects.Insert(0, project);
                    projectDropdownManager.AddOrUpdateProject(project);
            }
            catch (Exception e)
            {
                Debug.LogError("Error exporting project: " + e.Message);
                statusText.text = "Error exporting project";
            }
        }
    }

    /// <summary>
    /// Reads a ProjectSettings XML chosen by the user with DTD processing prohibited and no
    /// resolver, so a file containing a DTD raises an exception that the catch reports. The file
    /// name, not the stored DisplayName, becomes the project name. After the fields are applied,
    /// AddProjectToHistory builds a fresh record from the UI and saves it into the projects folder.
    /// </summary>
    private void ImportProject()
    {
        string[] paths = SFB.StandaloneFileBrowser.OpenFilePanel("Import Project", "", "xml", false);
        if (paths.Length > 0)
        {
            try
            {
                var serializer = new XmlSerializer(typeof(ProjectSettings));
                using (var reader = new System.IO.FileStream(paths[0], FileMode.Open))
                using (var xmlReader = XmlReader.Create(reader, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }))
                {
                    ProjectSettings project = (ProjectSettings)serializer.Deserialize(xmlReader);
                    project.DisplayName = Path.GetFileNameWithoutExtension(paths[0]);

                    promptInput.text = project.PromptText ?? "";
                    // Taken from the file as stored. If that image exists in the input folder, the
                    // coroutine below sets it again to the base name plus .png.
                    loadedImageFileName = project.ImageFileName;
                    if (!string.IsNullOrEmpty(loadedImageFileName) && File.Exists(Path.Combine(inputPath, loadedImageFileName)))
                    {
                        StartCoroutine(LoadImageCoroutine(Path.Combine(inputPath, loadedImageFileName)));
                    }
                    else
                    {
                        loadedTexture = null;
                        loadedImageDisplay.texture = null;
                        unloadImageButton.interactable = false;
                    }
                    seedSlider.value = project.SeedValue;
                    faceCountSlider.value = project.FaceCountValue;
                    stepsSlider.value = project.StepsValue;
                    loraStrengthSlider.value = project.LoraStrengthValue;
                    seed.text = project.SeedValue.ToString();
                    Face.text = project.FaceCountValue.ToString();
                    stepsInput.text = project.StepsValue.ToString();
                    loraStrengthInput.text = project.LoraStrengthValue.ToString("F2");

                    int checkpointIndex = checkpointDropdown.options.FindIndex(option => option.text == project.CheckpointValue);
                    checkpointDropdown.value = checkpointIndex >= 0 ? checkpointIndex : 0;

                    int loraIndex = loraDropdown.options.FindIndex(option => option.text == project.LoraValue);
                    loraDropdown.value = loraIndex >= 0 ? loraIndex : 0;

                    currentBaseName = project.DisplayName;
                    AddProjectToHistory();

                    Debug.Log("Project imported from: " + paths[0]);
                    statusText.text = "Project imported from: " + paths[0];
                }
            }
            catch (Exception e)
            {
                Debug.LogError("Error importing project: " + e.Message);
                statusText.text = "Error importing project";
            }
        }
    }

    /// <summary>
    /// Removes every entry with that DisplayName from the in-memory list only. The project folder
    /// on disk is left as it is.
    /// </summary>
    public void RemoveProject(ProjectSettings project)
    {
        projects.RemoveAll(p => p.DisplayName == project.DisplayName);
    }

    /// <summary>
    /// Changes only the DisplayName of the first matching entry. Folders and files named after the
    /// old name stay, and SelectProject and OpenCurrentObjFolder build their paths from the new
    /// name.
    /// </summary>
    public void RenameProject(ProjectSettings project, string newName)
    {
        int index = projects.FindIndex(p => p.DisplayName == project.DisplayName);
        if (index >= 0)
        {
            projects[index].DisplayName = newName;
        }
    }

    /// <summary>
    /// Lists the *.safetensors files directly inside the checkpoint and LoRA folders. It fills each
    /// dropdown with truncated names in the same order as checkpointFiles and loraFiles, which
    /// GeneratePromptJson relies on to turn an index back into a file. A missing folder leaves that
    /// list and its dropdown unchanged and logs an error.
    /// </summary>
    private void PopulateDropdowns()
    {
        if (Directory.Exists(checkpointPath))
        {
            checkpointFiles = new List<string>(Directory.GetFiles(checkpointPath, "*.safetensors"));
            checkpointDropdown.ClearOptions();
            var checkpointOptions = new List<TMP_Dropdown.OptionData>();
            foreach (string file in checkpointFiles)
            {
                string fileName = Path.GetFileName(file);
                string truncatedFileName = TruncateText(fileName, 200f);
                checkpointOptions.Add(new TMP_Dropdown.OptionData(truncatedFileName));
            }
            checkpointDropdown.AddOptions(checkpointOptions);
            Debug.Log($"Found {checkpointFiles.Count} checkpoint files");
        }
        else
        {
            Debug.LogError("Checkpoint directory not found: " + checkpointPath);
        }

        if (Directory.Exists(loraPath))
        {
            loraFiles = new List<string>(Directory.GetFiles(loraPath, "*.safetensors"));
            loraDropdown.ClearOptions();
            var loraOptions = new List<TMP_Dropdown.OptionData>();
            foreach (string file in loraFiles)
            {
                string fileName = Path.GetFileName(file);
                string truncatedFileName = TruncateText(fileName, 200f);
                loraOptions.Add(new TMP_Dropdown.OptionData(truncatedFileName));
            }
            loraDropdown.AddOptions(loraOptions);
            Debug.Log($"Found {loraFiles.Count} LoRA files");
        }
        else
        {
            Debug.LogError("LoRA directory not found: " + loraPath);
        }
    }
    /// <summary>
    /// Opens a single-file picker and loads the chosen file. The empty result from a cancelled
    /// picker does nothing.
    /// </summary>
    private void ImportImage()
    {
        string[] paths = SFB.StandaloneFileBrowser.OpenFilePanel("Import an image", "", "*.*", false);
        if (paths.Length > 0)
        {
            StartCoroutine(LoadImageCoroutine(paths[0]));
        }
    }

    /// <summary>
    /// Decodes the file into a texture, adjusts its alpha, displays it and saves a PNG copy in the
    /// input folder as &lt;base name&gt;.png; that name is what the workflow receives. For example
    /// photo.jpg becomes photo.png and replaces any earlier photo.png there. On a copy failure the
    /// image stays on screen, but the unload button is disabled.
    /// </summary>
    private IEnumerator LoadImageCoroutine(string path) {
        byte[] fileData = File.ReadAllBytes(path);
        Texture2D originalTexture = new Texture2D(2, 2);

        // LoadImage replaces the 2×2 placeholder with the decoded size and returns false for data
        // it cannot decode.
        if (!originalTexture.LoadImage(fileData)) {
            Debug.LogError($"Failed to load image from {path}. Check file format or corruption.");
            statusText.text = "Error: Failed to load image";
            yield break;
        }

        Debug.Log($"Image loaded: {path}, Format: {originalTexture.format}, Size: {originalTexture.width}x{originalTexture.height}");

        string ext = Path.GetExtension(path).ToLower();
        // JPEG pixels are given alpha 255, so no area counts as transparent. Every other format is
        // cropped to its non-transparent area instead.
        if (ext == ".jpg" || ext == ".jpeg") {
            Color32[] pixels = originalTexture.GetPixels32();
            for (int i = 0; i < pixels.Length; i++) {
                pixels[i].a = 255; // Force full opacity
            }
            originalTexture.SetPixels32(pixels);
            originalTexture.Apply();
            Debug.Log("JPEG detected: Forced full opacity.");
        } else {
            originalTexture = CropToOpaqueRegion(originalTexture);
        }

        loadedTexture = originalTexture;
        loadedImageDisplay.texture = loadedTexture;
        if (loadedImageDisplay.texture == null)
        {
            Debug.LogError("Failed to assign texture to loadedImageDisplay.");
            statusText.text = "Error: Texture assignment failed";
            yield break;
        }

        loadedImageFileName = Path.GetFileNameWithoutExtension(path) + ".png";
        string destPath = Path.Combine(inputPath, loadedImageFileName);
        try
        {
            if (!Directory.Exists(inputPath))
            {
                Directory.CreateDirectory(inputPath);
            }
            File.WriteAllBytes(destPath, loadedTexture.EncodeToPNG());
            Debug.Log($"Image converted and copied to: {destPath}");
            statusText.text = "Image loaded: " + loadedImageFileName;
            unloadImageButton.interactable = true;
        }
        catch (IOException e)
        {
            Debug.LogError("Error during copy to input: " + e.Message);
            statusText.text = "Error: Failed to copy the image";
            unloadImageButton.interactable = false;
        }
        yield return null;
    }

    /// <summary>
    /// Returns a new texture holding the bounding box of every pixel with alpha above 0. For a
    /// 100×80 image whose visible pixels span x 10–59 and y 5–24, the result is 50×20, copied from
    /// offset (10, 5). If no pixel is visible, the minimums stay above the maximums and the
    /// original texture is returned.
    /// </summary>
    private Texture2D CropToOpaqueRegion(Texture2D originalTexture)
    {
        Color32[] pixels = originalTexture.GetPixels32();
        int width = originalTexture.width;
        int height = originalTexture.height;

        // Minimums start at the far edge and maximums at 0, so the first visible pixel sets all
        // four bounds.
        int minX = width, minY = height;
        int maxX = 0, maxY = 0;

        for (int y = 0; y < height; y++)
        {
            for (int x = 0; x < width; x++)
            {
                if (pixels[y * width + x].a > 0)
                {
                    if (x < minX) minX = x;
                    if (x > maxX) maxX = x;
                    if (y < minY) minY = y;
                    if (y > maxY) maxY = y;
                }
            }
        }

        if (minX > maxX || minY > maxY)
        {
            Debug.LogWarning("No opaque region found.");
            return originalTexture;
        }

        int croppedWidth = maxX - minX + 1;
        int croppedHeight = maxY - minY + 1;
        Texture2D croppedTexture = new Texture2D(croppedWidth, croppedHeight);
        Color32[] croppedPixels = new Color32[croppedWidth * croppedHeight];

        for (int y = 0; y < croppedHeight; y++)
        {
            for (int x = 0; x < croppedWidth; x++)
            {
                // GetPixels32 and SetPixels32 both store row y at index y × width, so copying with
                // the same offsets keeps the image upright.
                croppedPixels[y * croppedWidth + x] = pixels[(y + minY) * width + (x + minX)];
            }
        }

        croppedTexture.SetPixels32(croppedPixels);
        croppedTexture.Apply();
        return croppedTexture;
    }

    /// <summary>
    /// Clears the image state, so the next StartGeneration falls through to prompt mode. The PNG
    /// copy in the input folder stays on disk.
    /// </summary>
    private void UnloadImage()
    {
        loadedTexture = null;
        loadedImageFileName = null;
        loadedImageDisplay.texture = null;
        statusText.text = "Image unloaded";
        unloadImageButton.interactable = false;
    }
    private void UpdateSeed(float value) { seed.text = ((int)value).ToString(); }
    private void UpdateFaceCount(float value) { Face.text = ((int)value).ToString(); }

    private void UpdateSeedFromText(string value)
    {
        if (int.TryParse(value, out int intValue))
        {
            seedSlider.value = intValue;
        }
        else
        {
            Debug.LogWarning("Invalid seed value: " + value);
        }
    }
    private void UpdateFaceCountFromText(string value)
    {
        if (int.TryParse(value, out int intValue))
        {
            faceCountSlider.value = intValue;
        }
        else
        {
            Debug.LogWarning("Invalid face count value: " + value);
        }
    }
    private void UpdateSteps(float value) { stepsInput.text = ((int)value).ToString(); }
    private void UpdateStepsFromText(string value)
    {
        if (int.TryParse(value, out int intValue))
        {
            stepsSlider.value = intValue;
        }
        else
        {
            Debug.LogWarning("Invalid steps value: " + value);
        }
    }
    /// <summary>
    /// Sets the root that MoveFiles uses for per-run folders; SaveSettings stores it as OutputPath.
    /// The label text is built from the Desktop path and _modelName, not from the chosen folder.
    /// </summary>
    private void SelectOutputFolder()
    {
        string[] paths = SFB.StandaloneFileBrowser.OpenFolderPanel("Select Output Folder", "", false);
        if (paths.Length > 0)
        {
            selectedOutputPath = paths[0];
            Debug.Log("Output folder selected: " + selectedOutputPath);
            statusText.text = "Output folder set to: " + selectedOutputPath;
            statusselectOutputFolderPath.text = "Project folder o: " + Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), "Minotor/" + _modelName);
        }
    }

    /// <summary>
    /// Begins one run. An image takes priority: with loadedTexture set, the image workflow is
    /// queued. Otherwise a non-empty prompt runs the text workflow, and with neither the state is
    /// reset with an error. Phase progress and the bar are reset first, so percentages start from
    /// zero for the new job.
    /// </summary>
    private void StartGeneration()
    {
        if (isGenerating)
        {
            Debug.Log("Génération déjà en cours, ignorée.");
            return;
        }
        isGenerating = true;
        generateButton.interactable = false;
        progressBar.value = 0f;
        if (progressText != null)
        {
            progressText.text = "0%";
        }
        statusText.text = "Starting generation...";
        phaseProgress.Clear();
        totalProgress = 0f;
        currentPhaseMax = -1;

        Debug.Log("StartGeneration called");

        // Vérification des valeurs actuelles
        Debug.Log("loadedTexture: " + (loadedTexture != null ? loadedTexture.name : "null") + ", promptInput.text: '" + promptInput.text + "'");

        // S’assurer que promptInput.text retourne bien ce que tu vois dans l’Inspector
        if (promptInput != null)
        {
            Debug.Log("Direct value of promptInput.text: '" + promptInput.text + "'");
        }
        else
        {
            Debug.LogError("promptInput is null - Check assignment in the Inspector");
        }

        // Emptied before queuing because later steps pick up the first matching .obj and .png they
        // find in this folder.
        ClearOutputDirectory();
        // Names the run: photo.png gives photo. Without an image, Time.time 123.6 gives
        // Prompt_124, since F0 rounds.
        currentBaseName = loadedTexture != null ?
           Path.GetFileNameWithoutExtension(loadedImageFileName) :
           "Prompt_" + Time.time.ToString("F0");

        if (loadedTexture != null)
        {
            Debug.Log("Launching with image only");
            isPromptMode = false;
            // The coroutine runs until its web request yields, so AddProjectToHistory below
            // records the project before the server has answered.
            StartCoroutine(QueuePromptCoroutine(true));
            AddProjectToHistory();
        }
        else if (!string.IsNullOrEmpty(promptInput.text))
        {
            Debug.Log("Launching with prompt only");
            isPromptMode = true;
            // In prompt mode every file in the input folder is deleted, including images imported
            // earlier, because no image is loaded on this path.
            ClearInputDirectory();
            AddPromptToHistory(promptInput.text);

            StartCoroutine(GeneratePromptWithThumbnail());
        }
        else
        {
            Debug.Log("Error: no image or prompt");
            ResetGeneration();
            statusText.text = "Error: Load an image or enter a prompt!";
        }
    }
    /// <summary>
    /// Queues the text workflow. Once a prompt_id comes back it starts two coroutines side by side:
    /// MonitorOutputForImage, which shows the first generated PNG and records the project with it,
    /// and CheckGenerationStatus, which waits for completion and moves the files. An HTTP failure
    /// or a missing prompt_id resets the panel.
    /// </summary>
    private IEnumerator GeneratePromptWithThumbnail()
    {
        string promptJson = GeneratePromptJson();
        Debug.Log("Prompt texte envoyé : " + promptJson);

        UnityWebRequest request = new UnityWebRequest(comfyApiUrl, "POST");
        byte[] bodyRaw = Encoding.UTF8.GetBytes(promptJson);
        request.uploadHandler = new UploadHandlerRaw(bodyRaw);
        request.downloadHandler = new DownloadHandlerBuffer();
        request.SetRequestHeader("Content-Type", "application/json");

        yield return request.SendWebRequest();
        if (request.result == UnityWebRequest.Result.Success)
        {
            var response = SimpleJSON.JSON.Parse(request.downloadHandler.text);
            currentQueueId = response["prompt_id"];
            if (string.IsNullOrEmpty(currentQueueId))
            {
                Debug.LogError("Erreur : Aucun prompt_id retourné par ComfyUI");
                statusText.text = "Error: Invalid response from ComfyUI";
                ResetGeneration();
                yield break;
            }
            statusText.text = "Rendering in progress...";
            Debug.Log("Réponse ComfyUI : " + request.downloadHandler.text);

            // Surveiller la génération pour la vignette
            StartCoroutine(MonitorOutputForImage());
            StartCoroutine(CheckGenerationStatus(true));
        }
        else
        {
            Debug.LogError("Erreur API : " + request.error);
            statusText.text = "API Error: " + request.error;
            ResetGeneration();
        }
    }

    /// <summary>
    /// Same request path as GeneratePromptWithThumbnail, for either workflow. The image monitor is
    /// started only for the text workflow, and only when no monitor is already running.
    /// </summary>
    private IEnumerator QueuePromptCoroutine(bool isImageWorkflow)
    {
        string prompt = isImageWorkflow ? GeneratePromptJsonImage() : GeneratePromptJson();
        Debug.Log("Prompt before sending: " + prompt);

        UnityWebRequest request = new UnityWebRequest(comfyApiUrl, "POST");
        byte[] bodyRaw = Encoding.UTF8.GetBytes(prompt);
        request.uploadHandler = new UploadHandlerRaw(bodyRaw);
        request.downloadHandler = new DownloadHandlerBuffer();
        request.SetRequestHeader("Content-Type", "application/json");

        yield return request.SendWebRequest();
        if (request.result == UnityWebRequest.Result.Success)
        {
           
            var response = SimpleJSON.JSON.Parse(request.downloadHandler.text);
            currentQueueId = response["prompt_id"];
            if (string.IsNullOrEmpty(currentQueueId))
            {
                Debug.LogError("Error: No prompt_id returned by ComfyUI");
                statusText.text = "Error: Invalid response from ComfyUI";
                ResetGeneration();
                yield break;
            }
            statusText.text = "Rendering in progress...";
            Debug.Log("ComfyUI response: " + request.downloadHandler.text);
            if (!isImageWorkflow && !isMonitoringOutput)
            {
                StartCoroutine(MonitorOutputForImage());
            }
            StartCoroutine(CheckGenerationStatus(isImageWorkflow));
        }
        else
        {
            Debug.LogError("Erreur API : " + request.error);
            statusText.text = "API Error: " + request.error;
            ResetGeneration();
        }
    }

    /// <summary>
    /// Returns the panel to idle: re-enables Generate, zeroes the bar and shows Ready. It leaves
    /// currentQueueId as it is, so a status poll already running continues.
    /// </summary>
    private void ResetGeneration()
    {
        isGenerating = false;
        generateButton.interactable = true;
        progressBar.value = 0f;
        if (progressText != null)
        {
            progressText.text = "0%";
        }
        statusText.text = "Ready";
    }
    /// <summary>
    /// Polls /history/&lt;prompt_id&gt; once a second and treats the appearance of the id as a key
    /// as completion. It then clears currentQueueId to end the loop, takes the first Hy3D_*.obj and
    /// moves the results. If &lt;name&gt;.png exists in the project folder, it shows that image and
    /// builds the thumbnail, which opens the model picker. An HTTP error ends polling and
    /// re-enables Generate; StopGeneration clearing the id also ends it.
    /// </summary>
    private IEnumerator CheckGenerationStatus(bool isImageWorkflow)
    {
        Debug.Log($">>>>>>>>>>>>>>>>>>>>>> ICI  <<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<");
        while (currentQueueId != null)
        {
            UnityWebRequest statusRequest = UnityWebRequest.Get("http://localhost:8188/history/" + currentQueueId);
            yield return statusRequest.SendWebRequest();
            if (statusRequest.result == UnityWebRequest.Result.Success)
            {
                var response = SimpleJSON.JSON.Parse(statusRequest.downloadHandler.text);
                // SimpleJSON gives a missing key a node that compares equal to null, so this stays
                // false until the response contains the id.
                if (response[currentQueueId] != null)
                {
                    currentQueueId = null;
                    // Read before MoveFiles renames the file, so _modelName holds the server's
                    // file name briefly; MoveFiles then sets it to <name>.obj.
                    string[] objFiles = Directory.GetFiles(outputPath, "Hy3D_*.obj");
                    if (objFiles.Length > 0)
                    {
                        _modelName = Path.GetFileName(objFiles[0]);
                        MoveFiles(outputPath, selectedOutputPath);
                        string projectFolder = Path.Combine(projectsFolder, currentBaseName);
                        string generatedImage = Path.Combine(projectFolder, currentBaseName + ".png");
                        if (File.Exists(generatedImage))
                        {
                            // Charger l’image générée
                            byte[] imageBytes = File.ReadAllBytes(generatedImage);
                            Texture2D generatedTexture = new Texture2D(2, 2);
                            generatedTexture.LoadImage(imageBytes);
                            loadedImageDisplay.texture = generatedTexture;
                            Debug.Log(">>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>Image générée chargée dans loadedImageDisplay : " + generatedImage);

                            // Créer une vignette à partir de l’image générée

                            CreateThumbnailFromGeneratedImage(projectFolder, currentBaseName, generatedImage);
                        }
                        else
                        {
                            Debug.LogWarning("Image générée non trouvée : " + generatedImage);
                        }
                    }
                    else
                    {
                        statusText.text = "Error: No .obj file found";
                        Debug.LogError("No .obj file generated in " + outputPath);
                    }
                    isGenerating = false;
                    generateButton.interactable = true;
                }
            }
            else
            {
                statusText.text = "Status Error: " + statusRequest.error;
                isGenerating = false;
                generateButton.interactable = true;
                yield break;
            }
            yield return new WaitForSeconds(1f);
        }
    }

    /// <summary>
    /// Renames the run's outputs after currentBaseName, moves them into
    /// &lt;destRoot&gt;/&lt;name&gt; and copies them to &lt;projectsFolder&gt;/&lt;name&gt;. With
    /// the name robot: Hy3D_*.obj becomes robot.obj, material_0.png becomes robot_material.png,
    /// material.mtl becomes robot_material.mtl, and in prompt mode Hy2D_*.png becomes robot.png.
    /// Other PNGs keep their names. Existing files at either destination are replaced, and a
    /// failure is logged per file while the rest continue.
    /// </summary>
    private void MoveFiles(string sourceDir, string destRoot)
    {

        if (!Directory.Exists(sourceDir))
        {
            Debug.LogError($"Source directory not found: {sourceDir}");
            return;
        }

        string projectFolder = Path.Combine(destRoot, currentBaseName);
        string projectFolder2 = Path.Combine(projectsFolder, currentBaseName);
        if (!Directory.Exists(projectFolder))
        {
            Directory.CreateDirectory(projectFolder);
        }
        if (!Directory.Exists(projectFolder2))
        {
            Directory.CreateDirectory(projectFolder2);
        }

        string objFileName = $"{currentBaseName}.obj";
        string texturePngName = $"{currentBaseName}_material.png";
        string thumbnailPngName = $"{currentBaseName}.png";
        string mtlFileName = $"{currentBaseName}_material.mtl";
        string materialName = $"{currentBaseName}_material";

        string[] patterns = { "Hy3D_*.obj", "*.png", "*.mtl" };
        foreach (string pattern in patterns)
        {
            string[] files = Directory.GetFiles(sourceDir, pattern);
            Debug.Log($"Found {files.Length} files for pattern {pattern}: {string.Join(", ", files)}");
            foreach (string file in files)
            {
                string fileName = Path.GetFileName(file);
                string newFileName = fileName;

                // The .obj and .mtl are rewritten in place before moving, so their
                // cross-references match the new names. The mtllib line points to
                // robot_material.mtl and usemtl to robot_material; in the .mtl, newmtl and map_Kd
                // change the same way. Only these exact default strings are replaced.
                if (fileName.StartsWith("Hy3D_") && fileName.EndsWith(".obj"))
                {
                    newFileName = objFileName;
                    string objContent = File.ReadAllText(file);
                    objContent = objContent.Replace("mtllib material.mtl", $"mtllib {mtlFileName}");
                    objContent = objContent.Replace("usemtl material_0", $"usemtl {materialName}");
                    File.WriteAllText(file, objContent);
                }
                else if (fileName.EndsWith(".png"))
                {
                    if (isPromptMode && fileName.StartsWith("Hy2D_"))
                    {
                        newFileName = thumbnailPngName;
                    }
                    else if (fileName == "material_0.png")
                    {
                        newFileName = texturePngName;
                    }
                    else
                    {
                        Debug.LogWarning($"Unexpected PNG file: {fileName}, kept as is.");
                    }
                }
                else if (fileName == "material.mtl")
                {
                    newFileName = mtlFileName;
                    string mtlContent = File.ReadAllText(file);
                    mtlContent = mtlContent.Replace("newmtl material_0", $"newmtl {materialName}");
                    mtlContent = mtlContent.Replace("map_Kd material_0.png", $"map_Kd {texturePngName}");
                    File.WriteAllText(file, mtlContent);
                }

                string destPath = Path.Combine(projectFolder, newFileName);
                string destPath2 = Path.Combine(projectFolder2, newFileName);
                try
                {
                    // File.Move does not overwrite, so an existing target is deleted first. The
                    // copy into the projects folder then reads from the moved file.
                    if (File.Exists(destPath)) File.Delete(destPath);

                    File.Move(file, destPath);
                    if (File.Exists(destPath2)) File.Delete(destPath2);

                    File.Copy(destPath, destPath2, true);
                    Debug.Log($"File moved: {fileName} -> {destPath} and copied to {destPath2}");

                    // Mettre à jour _modelName seulement pour le .obj
                    if (newFileName.EndsWith(".obj"))
                    {
                        _modelName = newFileName;
                    }
                }
                catch (IOException e)
                {
                    Debug.LogWarning($"Error moving/copying {fileName}: {e.Message}");
                }
            }
        }
        statusText.text = ".obj ready in " + projectFolder + " !";
    }

    /// <summary>
    /// Scales the generated image to a square of projectDropdownManager.thumbnailSize pixels and
    /// saves it as &lt;name&gt;_thumbnail.png in the project folder. It then destroys both textures
    /// and starts Load3dModel for that folder.
    /// </summary>
    private void CreateThumbnailFromGeneratedImage(string projectFolder, string displayName, string sourceImagePath)
    {
        if (!File.Exists(sourceImagePath))
        {
            Debug.LogError("Image source non trouvée pour la vignette : " + sourceImagePath);
            return;
        }

        byte[] imageBytes = File.ReadAllBytes(sourceImagePath);
        Texture2D sourceTexture = new Texture2D(2, 2);
        sourceTexture.LoadImage(imageBytes);

        Texture2D thumbnail = ResizeTexture(sourceTexture, projectDropdownManager.thumbnailSize, projectDropdownManager.thumbnailSize);
        byte[] thumbnailBytes = thumbnail.EncodeToPNG();
        string generatedImagePath = Path.Combine(projectFolder, displayName + "_thumbnail.png");
        File.WriteAllBytes(generatedImagePath, thumbnailBytes);

        // Textures created in code stay in memory until destroyed, so both are released once the
        // PNG bytes are written.
        Destroy(sourceTexture);
        Destroy(thumbnail);
       
        Debug.Log("Thumbnail créé à partir de l’image générée : " + generatedImagePath);
        Load3dModel(projectFolder);
    }
    /// <summary>
    /// Resizes on the GPU. Blit stretches the source into a temporary render texture, ReadPixels
    /// copies the active render texture back, and Apply uploads the result. The active target is
    /// reset and the temporary texture released afterwards. The aspect ratio is not kept.
    /// </summary>
    private Texture2D ResizeTexture(Texture2D source, int width, int height)
    {
        RenderTexture rt = RenderTexture.GetTemporary(width, height);
        RenderTexture.active = rt;
        Graphics.Blit(source, rt);
        Texture2D result = new Texture2D(width, height);
        result.ReadPixels(new Rect(0, 0, width, height), 0, 0);
        result.Apply();
        RenderTexture.active = null;
        RenderTexture.ReleaseTemporary(rt);
        return result;
    }

    /// <summary>
    /// Deletes every file directly inside the input folder; subfolders are not touched. A file that
    /// fails with an IOException is logged and skipped.
    /// </summary>
    private void ClearInputDirectory()
    {
        if (!Directory.Exists(inputPath))
        {
            Debug.LogWarning($"Input directory not found: {inputPath}");
            return;
        }

        string[] files = Directory.GetFiles(inputPath, "*.*");
        foreach (string file in files)
        {
            try
            {
                File.Delete(file);
                Debug.Log($"Fichier supprimé dans input : {file}");
            }
            catch (IOException e)
            {
                Debug.LogError($"Erreur lors de la suppression de {file} : {e.Message}");
            }
        }
    }

    /// <summary>
    /// Same rule for the output folder, without logging successful deletions. It runs before every
    /// generation.
    /// </summary>
    private void ClearOutputDirectory()
    {
        if (!Directory.Exists(outputPath))
        {
            Debug.LogWarning($"Output directory not found: {outputPath}");
            return;
        }

        string[] files = Directory.GetFiles(outputPath, "*.*");
        foreach (string file in files)
        {
            try
            {
                File.Delete(file);
            }
            catch (IOException e)
            {
                Debug.LogError($"Error deleting {file}: {e.Message}");
            }
        }
    }

    /// <summary>
    /// Checks the output folder every half second for PNGs and takes the first returned. It
    /// displays that image and, in prompt mode, saves it as a project with that texture. The loop
    /// stops after the first hit or when isMonitoringOutput is cleared, and the flag is cleared
    /// again on exit.
    /// </summary>
    private IEnumerator MonitorOutputForImage()
    {
        isMonitoringOutput = true;
        while (isMonitoringOutput)
        {
            string[] imageFiles = Directory.GetFiles(outputPath, "*.png");
            if (imageFiles.Length > 0)
            {
                string newImagePath = imageFiles[0];
                byte[] imageBytes = File.ReadAllBytes(newImagePath);
                Texture2D newTexture = new Texture2D(2, 2);
                newTexture.LoadImage(imageBytes);
                loadedImageDisplay.texture = newTexture;

                if (isPromptMode)
                {
                    // Keeps a Prompt_ name set by StartGeneration; any other name is replaced with
                    // one built from the current time.
                    if (string.IsNullOrEmpty(currentBaseName) || !currentBaseName.StartsWith("Prompt_"))
                    {
                        currentBaseName = $"Prompt_{Time.time:F0}";
                    }
                    AddProjectToHistoryWithTexture(newTexture, Path.GetFileName(newImagePath));
                }
                break;
            }
            yield return new WaitForSeconds(0.5f);
        }
        isMonitoringOutput = false;
    }

    /// <summary>
    /// Prompt-run counterpart of AddProjectToHistory. PromptText is always stored, ImageFileName is
    /// the generated PNG name, and the texture is handed to projectDropdownManager together with
    /// the record.
    /// </summary>
    private void AddProjectToHistoryWithTexture(Texture2D generatedTexture, string generatedImageName)
    {
        ProjectSettings project = new ProjectSettings
        {
            DisplayName = currentBaseName,
            PromptText = promptInput.text,
            ImageFileName = generatedImageName, // Ex. : "Hy2D_0.png"
            SeedValue = (int)seedSlider.value,
            FaceCountValue = (int)faceCountSlider.value,
            LoraStrengthValue = loraStrengthSlider.value,
            StepsValue = (int)stepsSlider.value,
            CheckpointValue = checkpointDropdown.options.Count > 0 ? checkpointDropdown.options[checkpointDropdown.value].text : "",
            LoraValue = loraDropdown.options.Count > 0 ? loraDropdown.options[loraDropdown.value].text : ""
        };

        projects.RemoveAll(p => p.DisplayName == project.DisplayName);
        projects.Insert(0, project);

        SaveCurrentProject(project);
        projectDropdownManager.AddOrUpdateProjectWithTexture(project, generatedTexture);
    }

    // Start is called before the first frame update
    private void Start()
    {
        // Locks Generate and Import and marks the component uninitialized. InitializeApplication
        // enables both buttons only as its last step.
        generateButton.interactable = false;
        importImageButton.interactable = false;
        statusText.text = "Initializing Engine...";
        progressBar.value = 0f;
        if (progressText != null)
        {
            progressText.text = "0%";
        }

        demoStatusText.text = "Demo Mode faces and resolution are limited";
        IsIntialized = false;
    }
    /// <summary>
    /// Only logs the change. The chosen index is read from the dropdown each time a workflow is
    /// built.
    /// </summary>
    private void UpdateOctreeResolution(int value)
    {
        Debug.Log(string.Format("Octree Resolution changed to: {0}", octreeResolutionValues[value]));
    }

    /// <summary>
    /// Hand-off from the WebSocket message handler to Update. Each item is either a progress
    /// fraction from 0 to 1 or a completion flag, and Update applies them on the main thread.
    /// </summary>
    private readonly ConcurrentQueue<(float progress, bool isComplete)> progressUpdates = new ConcurrentQueue<(float, bool)>();
    /// <summary>
    /// Progress fraction for each phase, keyed by the phase's max step count, so two phases with
    /// equal max share one entry.
    /// </summary>
    private Dictionary<int, float> phaseProgress = new Dictionary<int, float>(); // Suivi par phase
    /// <summary>
    /// −1 never equals a real max, so the first progress message of a run always opens a phase.
    /// StartGeneration resets it.
    /// </summary>
    private int currentPhaseMax = -1; // Max actuel pour détecter une nouvelle phase

    // Update is called once per frame
    private void Update()
    {

        // Drains every queued update each frame. A completion item calls ResetGeneration, which
        // also sets the bar back to 0 and the status to Ready.
        while (progressUpdates.TryDequeue(out var update))
        {
            if (update.isComplete)
            {
                ResetGeneration();
            }
            else
            {
                progressBar.value = update.progress;
                if (progressText != null)
                {
                    progressText.text = $"Rendering: {Mathf.RoundToInt(update.progress * 100)}%";
                }
            }
        }

        // In demo mode the limits are applied again every frame, but only while the canvas is
        // shown and initialization is done: faces are capped at 3000 and octree index 0 is forced.
        // Outside demo mode the face limit becomes 500000 and the dropdown is enabled again.
        if (managerApplication.DataApplication.DemoMode)
        {
            if (gameObject.GetComponent<Canvas>().enabled == true && IsIntialized == true)
            {
                faceCountSlider.maxValue = DEMO_MAX_FACES;
                if (faceCountSlider.value > DEMO_MAX_FACES)
                {
                    faceCountSlider.value = DEMO_MAX_FACES;
                }
                if (int.TryParse(Face.text, out int faceValue))
                {
                    Face.text = Mathf.Min(faceValue, DEMO_MAX_FACES).ToString();
                }
                octreeResolutionDropdown.value = DEMO_OCTREE_INDEX;
                octreeResolutionDropdown.interactable = false;
            }
        }
        else
        {
            faceCountSlider.maxValue = 500000;
            octreeResolutionDropdown.interactable = true;
        }
    }

    /// <summary>
    /// Set true only at the end of InitializeApplication, and false by Start and QuitAIGen. It
    /// controls the loading overlay, the demo limits in Update and the save in OnApplicationQuit.
    /// </summary>
    public bool IsIntialized;
    public string InputPath => inputPath;

    /// <summary>
    /// Order matters. The server is started and must answer on /queue before the WebSocket opens.
    /// The octree dropdown is filled and listeners are wired before PopulateDropdowns and
    /// LoadSettings, so saved indices and names can be matched and each restored slider also
    /// updates its text field. If the server is not running, the coroutine stops early and the
    /// buttons stay disabled.
    /// </summary>
    public IEnumerator InitializeApplication()
    {

        if (IsIntialized == false)
        {
            InitOnStart.SetActive(true);
        }

       
        // Not awaited, so projects may still be loading while the server starts.
        StartCoroutine(projectDropdownManager.ScanAndLoadProjectsAsync());
        yield return comfyUIManager.StartComfyUI();
        if (!comfyUIManager.IsComfyUIRunning())
        {
            statusText.text = "Error: Engine failed to start!";
            yield break;
        }

        // Returns after 40 failed attempts as well, so initialization goes on even if the server
        // never answered.
        yield return WaitForComfyUIReady();

        yield return StartCoroutine(InitializeWebSocket());

        // Remplir le dropdown des résolutions d'octree
        octreeResolutionDropdown.ClearOptions();
        // Filled before LoadSettings assigns a saved index, so that index has an option to select.
        var octreeOptions = new List<TMP_Dropdown.OptionData>();
        foreach (int value in octreeResolutionValues)
        {
            octreeOptions.Add(new TMP_Dropdown.OptionData(value.ToString()));
        }
        octreeResolutionDropdown.AddOptions(octreeOptions);


          _buttonQuit.onClick.AddListener(delegate {QuitAIGen(); });
        _buttonHide.onClick.AddListener(delegate { HideAiGen(); });

        _assetLoaderOptions = AssetLoader.CreateDefaultLoaderOptions();

        importImageButton.onClick.AddListener(ImportImage);
        generateButton.onClick.AddListener(StartGeneration);
        stopButton.onClick.AddListener(StopGeneration);
        unloadImageButton.onClick.AddListener(UnloadImage);
        selectOutputFolderButton.onClick.AddListener(SelectOutputFolder);
        exportProjectButton.onClick.AddListener(ExportProject);
        importProjectButton.onClick.AddListener(ImportProject);

        seedSlider.onValueChanged.AddListener(UpdateSeed);
        faceCountSlider.onValueChanged.AddListener(UpdateFaceCount);
        stepsSlider.onValueChanged.AddListener(UpdateSteps);
        loraStrengthSlider.onValueChanged.AddListener(UpdateLoraStrength);
        promptHistoryDropdown.onValueChanged.AddListener(OnPromptHistorySelected);

        loraStrengthInput.onValueChanged.AddListener(UpdateLoraStrengthFromText);
      

        seed.onValueChanged.AddListener(UpdateSeedFromText);
        Face.onValueChanged.AddListener(UpdateFaceCountFromText);
        stepsInput.onValueChanged.AddListener(UpdateStepsFromText);

        openLoraFolderButton.onClick.AddListener(OpenLorasFolder);
        openCheckPointFolderButton.onClick.AddListener(OpenCheckpointsFolder);
        octreeResolutionDropdown.onValueChanged.AddListener(UpdateOctreeResolution);
        if (open3DFolderButton != null) open3DFolderButton.onClick.AddListener(OpenCurrentObjFolder);
       
        if (loadProgressBar != null)
        {
            loadProgressBar.gameObject.SetActive(false);
        }

        // Initialiser le dossier des projets (Documents/Minotor)
        projectsFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "Minotor");
        // projectsFolder is set only here, so LoadModel, SaveCurrentProject, MoveFiles and
        // SelectProject need initialization to have reached this point.
        if (!Directory.Exists(projectsFolder))
        {
            Directory.CreateDirectory(projectsFolder);
        }

        PopulateDropdowns();
        LoadSettings();
        statusText.text = "Ready";
        if (statusText.text == "Ready")
        {
            InitOnStart.SetActive(false);
        }

        unloadImageButton.interactable = false;
        // Buttons are enabled only here, after every listener, list and setting is in place.
        generateButton.interactable = true;
        importImageButton.interactable = true;
        IsIntialized = true;
    }

    /// <summary>
    /// Polls GET /queue about once a second, up to 40 times, and the first successful response ends
    /// the wait. If every attempt fails it only logs and sets the status text, and the caller
    /// continues.
    /// </summary>
    private IEnumerator WaitForComfyUIReady()
    {
        int maxAttempts = 40;
        int attempt = 0;

        while (attempt < maxAttempts)
        {
            UnityWebRequest request = UnityWebRequest.Get("http://localhost:8188/queue");
            yield return request.SendWebRequest();

            if (request.result == UnityWebRequest.Result.Success)
            {
                Debug.Log("Ready ");
                yield break; // Sortie réussie, ComfyUI est prêt
            }

            Debug.Log($"Tentative {attempt + 1}/{maxAttempts} : ComfyUI non prêt ({request.error}). Attente 1s...");
            yield return new WaitForSeconds(1f);
            attempt++;
        }

        Debug.LogError("ComfyUI n’est pas devenu prêt après " + maxAttempts + " tentatives.");
        statusText.text = "Error: Engine not responding!";
    }

    private IEnumerator InitializeWebSocket()
    {
        websocket = new WebSocketSharp.WebSocket($"ws://localhost:8188/ws?clientId={clientId}");
        websocket.OnOpen += (sender, e) => Debug.Log("Connexion WebSocket ouverte avec ComfyUI.");
        websocket.OnError += (sender, e) => Debug.LogError("Erreur WebSocket : " + e.Message);
        websocket.OnClose += (sender, e) => Debug.Log($"Connexion WebSocket fermée. Code: {e.Code}, Raison: {e.Reason}");
        websocket.OnMessage += (sender, e) => ProcessWebSocketMessage(e.Data);

        try
        {
            websocket.Connect();
        }
        catch (Exception e)
        {
            Debug.LogError("Exception lors de la connexion WebSocket : " + e.Message);
            yield break;
        }

        if (!websocket.IsAlive)
        {
            Debug.LogError("Connexion WebSocket impossible.");
            yield break;
        }

        yield return new WaitUntil(() => websocket.IsAlive);
    }
    /// <summary>
    /// Turns server messages into queued UI updates. A progress message for the current prompt sets
    /// the fraction of its phase, and the total is the mean of all phases seen. After a 45-step
    /// phase finishes (1.0) and a 100-step phase reaches 50 (0.5), the bar shows (1.0 + 0.5) / 2 =
    /// 75%. A new phase starts at 0 and enlarges the divisor, so the total can drop. Parse errors
    /// are logged and the message dropped.
    /// </summary>
    private void ProcessWebSocketMessage(string message)
    {
        try
        {
            var json = SimpleJSON.JSON.Parse(message);
            string type = json["type"];

            if (type == "progress" && json["data"]["prompt_id"] == currentQueueId)
            {
                int value = json["data"]["value"];
                int max = json["data"]["max"];

                // Détecter une nouvelle phase
                if (currentPhaseMax != max)
                {
                    // A change of max marks a phase switch. Returning to a max seen before reuses
                    // its entry instead of adding one.
                    currentPhaseMax = max;
                    if (!phaseProgress.ContainsKey(max))
                    {
                        phaseProgress[max] = 0f; // Initialiser la phase
                        Debug.Log($"Nouvelle phase détectée : max = {max}, total phases = {phaseProgress.Count}");
                    }
                }

                // Mettre à jour la progression de la phase actuelle
                float phaseProgressValue = Mathf.Clamp01((float)value / max);
                phaseProgress[max] = phaseProgressValue;

                // Calculer la progression totale
                float totalPhases = phaseProgress.Count; // Nombre actuel de phases
                float sumProgress = 0f;
                foreach (var phase in phaseProgress.Values)
                {
                    sumProgress += phase;
                }
                // Averaging over phases, not steps, gives each phase equal weight, whatever its
                // step count.
                totalProgress = Mathf.Clamp01(sumProgress / totalPhases);

                // Mettre à jour l'UI
                progressUpdates.Enqueue((totalProgress, false));
            }
            else if (type == "status" && json["data"]["status"]["exec_info"]["queue_remaining"] == 0 && json["data"]["prompt_id"] == null)
            {
                // queue_remaining 0 with no prompt_id in the message is taken as the end of all
                // work. That queues a completion item, which resets the panel in Update.
                Debug.Log("Génération terminée (queue_remaining = 0).");
                progressUpdates.Enqueue((1f, true));
            }
        }
        catch (Exception e)
        {
            Debug.LogError($"Échec du parsing du message WebSocket : {e.Message} | Message: {message}");
        }
    }
    /// <summary>
    /// Adds one AddObject command per picked file, passing the file's name. Only the first file is
    /// checked for data; an empty or cancelled selection adds nothing.
    /// </summary>
    private void OnDataObjectMeshImportedFilesSelected(IList<ItemWithStream> files)
    {
        if (files != null && files.Count > 0 && files[0].HasData)
        {
            foreach (ItemWithStream fileObject in files)
            {
                managerCommands.AddCommand(new ManagerCommands.AddObject(typeof(TalteTix.DataObjectMeshImported), fileObject.Name));
            }


        }

    }

    /// <summary>
    /// Starts Tempo, which opens a model picker in the given folder after a delay.
    /// </summary>
    private void Load3dModel(string path)
    {
        Debug.Log($"objPath >> " + path);
        StartCoroutine(Tempo(path));
    }



    /// <summary>
    /// Waits 3 seconds, then opens a multi-select picker filtered to FBX and OBJ, starting in the
    /// folder with its path written with backslashes. The chosen files go to
    /// OnDataObjectMeshImportedFilesSelected. Nothing opens if the folder does not exist.
    /// </summary>
    private IEnumerator Tempo(string folderPath)
    {
        Debug.Log($"folderForObj >> " + folderPath);
        yield return new WaitForSeconds(3);

        TriLibCore.SFB.ExtensionFilter[] extensionFilters = new[]
        {
           new TriLibCore.SFB.ExtensionFilter("FBX", "fbx", "OBJ" ,"obj"),
      };

        string fullPath = Path.GetFullPath(folderPath);
        fullPath = fullPath.Replace('/', '\\');
        if (Directory.Exists(folderPath))
        {
            Debug.Log($"PATH >> " + fullPath);
            TriLibCore.SFB.StandaloneFileBrowser.OpenFilePanelAsync("Load 3D Model", fullPath, extensionFilters, true, (files) =>
            {
                OnDataObjectMeshImportedFilesSelected(files);
            });
        }
    }

    private void OnMaterialsLoad(AssetLoaderContext context)
    {
        Debug.Log("Materials loaded.");
    }

    /// <summary>
    /// Loader progress callback: copies the 0–1 value onto loadProgressBar when assigned and logs
    /// it as a percentage.
    /// </summary>
    private void OnProgress(AssetLoaderContext context, float progress)
    {
        if (loadProgressBar != null)
        {
            loadProgressBar.value = progress;
        }
        Debug.Log($"Loading: {progress * 100}%");
    }

    /// <summary>
    /// Loader error callback: logs the error, then hides loadProgressBar when assigned.
    /// </summary>
    private void OnError(IContextualizedError error)
    {
        Debug.LogError($"Error: {error}");
        if (loadProgressBar != null)
        {
            loadProgressBar.gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// Restores the UI from the settings XML. With listeners already wired, each slider assignment
    /// also rewrites its text field, and each text assignment is parsed back into its slider. An
    /// octree index outside 0–3 falls back to 1 (512). Checkpoint and LoRA names are matched
    /// against truncated option text, and history and projects replace the in-memory lists. A
    /// missing file loads fixed defaults, and any exception loads similar defaults with an empty
    /// prompt.
    /// </summary>
    private void LoadSettings()
    {
        try
        {
            if (File.Exists(settingsPath))
            {
                var serializer = new XmlSerializer(typeof(AppSettings));
                using (var reader = new System.IO.FileStream(settingsPath, FileMode.Open))
                {
                    AppSettings settings = (AppSettings)serializer.Deserialize(reader);
                    seedSlider.value = settings.SeedValue;
                    faceCountSlider.value = settings.FaceCountValue;
                    stepsSlider.value = settings.StepsValue;
                    seed.text = settings.SeedValue.ToString();
                    Face.text = settings.FaceCountValue.ToString();
                    stepsInput.text = settings.StepsValue.ToString();
                    promptInput.text = settings.PromptText ?? "";

                    selectedOutputPath = !string.IsNullOrEmpty(settings.OutputPath) ? settings.OutputPath : defaultTempPath;

                    loraStrengthSlider.value = settings.LoraStrengthValue;
                    loraStrengthInput.text = settings.LoraStrengthValue.ToString("F2");
                    // Dans LoadSettings(), avant checkpointDropdown.value
                    octreeResolutionDropdown.value = (settings.OctreeResolutionIndex >= 0 && settings.OctreeResolutionIndex < octreeResolutionValues.Length)
                        ? settings.OctreeResolutionIndex
                        : DEFAULT_OCTREE_RESOLUTION_INDEX; // 512 par défaut
                    if (!string.IsNullOrEmpty(settings.CheckpointValue))
                    {
                        int checkpointIndex = checkpointDropdown.options.FindIndex(option => option.text == settings.CheckpointValue);
                        checkpointDropdown.value = checkpointIndex >= 0 ? checkpointIndex : 0;
                    }
                    else
                    {
                        checkpointDropdown.value = 0;
                        // An empty checkpoint name also resets the octree choice to 512,
                        // overriding the value set just above.
                        octreeResolutionDropdown.value = DEFAULT_OCTREE_RESOLUTION_INDEX; // 512 par défaut
                    }
                    if (!string.IsNullOrEmpty(settings.LoraValue))
                    {
                        int loraIndex = loraDropdown.options.FindIndex(option => option.text == settings.LoraValue);
                        loraDropdown.value = loraIndex >= 0 ? loraIndex : 0;
                    }
                    else
                    {
                        loraDropdown.value = 0;
                    }

                    promptHistory = settings.PromptHistory ?? new List<string>();
                    promptHistoryDropdown.ClearOptions();
                    List<string> formattedHistory = FormatPromptHistoryForDisplay(promptHistory);
                    // The placeholder keeps the dropdown non-empty. OnPromptHistorySelected
                    // ignores it because promptHistory is empty in that case.
                    promptHistoryDropdown.AddOptions(promptHistory.Count > 0 ? formattedHistory : new List<string> { "No history".PadRight(PromptDisplayLength) });
                    promptHistoryDropdown.value = 0;

                    projects = settings.Projects ?? new List<ProjectSettings>();
                    List<string> formattedProjects = FormatProjectsForDisplay(projects);


                    statusselectOutputFolderPath.text = "Project folder : " + Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), "Minotor/" + _modelName);
                    Debug.Log("Settings loaded from: " + settingsPath);
                    if (activationCodeInput != null)
                    {
                        activationCodeInput.text = settings.ActivationCode ?? "";
                    }
                }
            }
            else
            {
                seedSlider.value = 1234567890;
                faceCountSlider.value = 500000;
                stepsSlider.value = defaultSteps;
                loraStrengthSlider.value = defaultLoraStrength;
                loraStrengthInput.text = defaultLoraStrength.ToString("F2");
                seed.text = "1234567890";
                // Through the wired listener, setting this text moves the slider to 25000, so
                // after the default branch the face count is 25000 rather than the 500000 set
                // above.
                Face.text = "25000";
                stepsInput.text = defaultSteps.ToString();
                promptInput.text = "Standing shot, T pose, Orthographic Front View, Killer robot with sexy body, robot helmet head, human torso, rocket boots, big pop-eye forearms, sexy cyborg, solid color background, shadows on the floor";
                checkpointDropdown.value = 0;
                loraDropdown.value = 0;
                selectedOutputPath = "C:\\AI_Engine\\Tmp";
                promptHistoryDropdown.ClearOptions();
                promptHistoryDropdown.AddOptions(new List<string> { "No history".PadRight(PromptDisplayLength) });
                Debug.Log("No settings file found, using defaults.");
                if (activationCodeInput != null)
                {
                    activationCodeInput.text = "";
                }
            }
        }
        catch (Exception e)
        {
            Debug.LogError("Error loading settings: " + e.Message);
            seedSlider.value = 1234567890;
            faceCountSlider.value = 500000;
            stepsSlider.value = defaultSteps;
            loraStrengthSlider.value = defaultLoraStrength;
            loraStrengthInput.text = defaultLoraStrength.ToString("F2");
            seed.text = "1234567890";
            Face.text = "25000";
            stepsInput.text = defaultSteps.ToString();
            promptInput.text = "";
            checkpointDropdown.value = 0;
            loraDropdown.value = 0;
            promptHistoryDropdown.ClearOptions();
            promptHistoryDropdown.AddOptions(new List<string> { "No history".PadRight(PromptDisplayLength) });
            octreeResolutionDropdown.value = 1;
            if (string.IsNullOrEmpty(selectedOutputPath))
            {
                selectedOutputPath = defaultTempPath;
            }
            if (activationCodeInput != null)
            {
                activationCodeInput.text = "";
            }
        }
    }
    /// <summary>
    /// Opens the current model's project folder in the system file browser. The project is found by
    /// _modelName without its extension, so robot.obj finds the project robot, and the .obj must
    /// exist in &lt;projectsFolder&gt;/robot. objPreview must be assigned.
    /// </summary>
    public void OpenCurrentObjFolder()
    {
        if (objPreview == null || string.IsNullOrEmpty(_modelName))
        {
            Debug.LogWarning("Aucun modèle 3D actuellement affiché ou _modelName non défini !");
            return;
        }

        // Trouver le projet correspondant à _modelName
        int index = projects.FindIndex(p => p.DisplayName == Path.GetFileNameWithoutExtension(_modelName));
        if (index < 0)
        {
            Debug.LogWarning("Projet correspondant au modèle affiché non trouvé dans la liste !");
            return;
        }

        string folderPath = Path.Combine(projectsFolder, projects[index].DisplayName);
        string objPath = Path.Combine(folderPath, _modelName);

        if (!File.Exists(objPath))
        {
            Debug.LogWarning("Fichier .obj non trouvé à : " + objPath);
            return;
        }

        try
        {
            Application.OpenURL("file:///" + folderPath.Replace("\\", "/"));
            Debug.Log("Dossier ouvert : " + folderPath);
        }
        catch (Exception e)
        {
            Debug.LogError("Erreur lors de l’ouverture du dossier : " + e.Message);
        }
    }
    public void OpenLorasFolder()
    {
        string folderPath = @"C:\AI_Engine\ComfyUI\models\loras"; // Chemin fixe selon ta structure

        if (!Directory.Exists(folderPath))
        {
            Debug.LogWarning("Dossier loras non trouvé à : " + folderPath);
            return;
        }

        try
        {
            Application.OpenURL("file:///" + folderPath.Replace("\\", "/"));
            Debug.Log("Dossier loras ouvert : " + folderPath);
        }
        catch (Exception e)
        {
            Debug.LogError("Erreur lors de l’ouverture du dossier loras : " + e.Message);
        }
    }

    /// <summary>
    /// Same as OpenLorasFolder, for the checkpoint folder; that path also matches checkpointPath.
    /// </summary>
    public void OpenCheckpointsFolder()
    {
        string folderPath = @"C:\AI_Engine\ComfyUI\models\checkpoints";

        if (!Directory.Exists(folderPath))
        {
            Debug.LogWarning("Dossier checkpoints non trouvé à : " + folderPath);
            return;
        }

        try
        {
            Application.OpenURL("file:///" + folderPath.Replace("\\", "/"));
            Debug.Log("Dossier checkpoints ouvert : " + folderPath);
        }
        catch (Exception e)
        {
            Debug.LogError("Erreur lors de l’ouverture du dossier checkpoints : " + e.Message);
        }
    }
    /// <summary>
    /// Produces labels of exactly 55 characters: the first 52 characters plus dots for longer
    /// prompts, space padding for shorter ones. The output order matches the input, which
    /// OnPromptHistorySelected depends on.
    /// </summary>
    private List<string> FormatPromptHistoryForDisplay(List<string> prompts)
    {
        var formattedPrompts = new List<string>();
        foreach (var prompt in prompts)
        {
            if (prompt.Length > PromptDisplayLength)
            {
                formattedPrompts.Add(prompt.Substring(0, 52) + "...");
            }
            else
            {
                formattedPrompts.Add(prompt.PadRight(PromptDisplayLength));
            }
        }
        return formattedPrompts;
    }
    /// <summary>
    /// Applies the same 55-character rule to project names, using Unnamed Project in place of a
    /// null name.
    /// </summary>
    private List<string> FormatProjectsForDisplay(List<ProjectSettings> projects)
    {
        var formattedProjects = new List<string>();
        foreach (var project in projects)
        {
            string displayName = project.DisplayName ?? "Unnamed Project";
            if (displayName.Length > PromptDisplayLength)
            {
                formattedProjects.Add(displayName.Substring(0, 52) + "...");
            }
            else
            {
                formattedProjects.Add(displayName.PadRight(PromptDisplayLength));
            }
        }
        return formattedProjects;
    }
    /// <summary>
    /// Writes the UI values, output path, prompt history, whole project list, octree index and
    /// activation code to settingsPath. It creates the folder if needed and replaces the file.
    /// Dropdowns are stored by option text, which is the truncated name, and the octree choice by
    /// index. Errors are only logged.
    /// </summary>
    private void SaveSettings()
    {
        try
        {
            string directory = Path.GetDirectoryName(settingsPath);
            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }

            var settings = new AppSettings
            {
                SeedValue = (int)seedSlider.value,
                FaceCountValue = (int)faceCountSlider.value,
                StepsValue = (int)stepsSlider.value,
                CheckpointValue = checkpointDropdown.options.Count > 0 ? checkpointDropdown.options[checkpointDropdown.value].text : "",
                LoraStrengthValue = loraStrengthSlider.value,
                LoraValue = loraDropdown.options.Count > 0 ? loraDropdown.options[loraDropdown.value].text : "",
                OutputPath = selectedOutputPath,
                PromptText = promptInput.text,
                PromptHistory = promptHistory,
                Projects = projects,
                OctreeResolutionIndex = octreeResolutionDropdown.value,
                ActivationCode = activationCodeInput?.text ?? "" // Sauvegarde simple

            };

            var serializer = new XmlSerializer(typeof(AppSettings));
            using (var writer = new System.IO.FileStream(settingsPath, FileMode.Create))
            {
                serializer.Serialize(writer, settings);
            }

            Debug.Log("Settings saved to: " + settingsPath);
        }
        catch (Exception e)
        {
            Debug.LogError("Error saving settings: " + e.Message);
        }
    }

        private AssetLoaderOptions _assetLoaderOptions;
    /// <summary>
    /// Sends POST /interrupt only while a job id is tracked, and always stops the output monitor.
    /// On success SendStopRequest clears currentQueueId, which ends the loop in
    /// CheckGenerationStatus.
    /// </summary>
    private void StopGeneration()
    {
        if (currentQueueId != null)
        {
            UnityWebRequest request = new UnityWebRequest("http://localhost:8188/interrupt", "POST");
            request.downloadHandler = new DownloadHandlerBuffer();
            StartCoroutine(SendStopRequest(request));
        }
        isMonitoringOutput = false;
    }

    private IEnumerator SendStopRequest(UnityWebRequest request)
    {
        yield return request.SendWebRequest();
        if (request.result == UnityWebRequest.Result.Success)
        {
            statusText.text = "Rendering interrupted";
            currentQueueId = null;
        }
        else
        {
            statusText.text = "Error during interruption: " + request.error;
        }
    }

    /// <summary>
    /// Builds the request body for the text workflow. It picks the graph by the background-removal
    /// toggle, parses it, and overwrites inputs only where the node and key already exist: node 140
    /// octree_resolution, 149 text, 147 seed and steps, 59 max_facenum, 151 ckpt_name, and 153
    /// lora_name and strength_model. The graph is wrapped in an object whose id is a new GUID and
    /// whose prompt is the graph. An unparsable graph returns {}.
    /// </summary>
    private string GeneratePromptJson()
    {
        string clientId = Guid.NewGuid().ToString();

        string JSON;
        if (enableBackgroundRemoval.isOn == false)
        {
            JSON = promptToObjNoBackgroundRemovalWorkflow;
        }
        else
        {
            JSON = promptToObjWorkflow;
        }

        SimpleJSON.JSONNode parsedJson = SimpleJSON.JSON.Parse(JSON);
        if (parsedJson == null)
        {
            Debug.LogError("Error: Invalid JSON workflow for prompt");
            return "{}";
        }
       
        if (parsedJson["140"] != null && parsedJson["140"]["inputs"]["octree_resolution"] != null)
        {
            parsedJson["140"]["inputs"]["octree_resolution"] = octreeResolutionValues[octreeResolutionDropdown.value];
            Debug.Log(string.Format("Updated octree_resolution to: {0}", octreeResolutionValues[octreeResolutionDropdown.value]));
        }
        if (parsedJson["149"] != null && parsedJson["149"]["inputs"]["text"] != null)
        {
            parsedJson["149"]["inputs"]["text"] = promptInput.text;
        }
        if (parsedJson["147"] != null && parsedJson["147"]["inputs"]["seed"] != null)
        {
            parsedJson["147"]["inputs"]["seed"] = (int)seedSlider.value;
        }
        if (parsedJson["147"] != null && parsedJson["147"]["inputs"]["steps"] != null)
        {
            parsedJson["147"]["inputs"]["steps"] = (int)stepsSlider.value;
        }
        if (parsedJson["59"] != null && parsedJson["59"]["inputs"]["max_facenum"] != null)
        {
            parsedJson["59"]["inputs"]["max_facenum"] = (int)faceCountSlider.value;
        }
        if (parsedJson["151"] != null && parsedJson["151"]["inputs"]["ckpt_name"] != null && checkpointDropdown.options.Count > 0)
        {
            // The index into checkpointFiles depends on PopulateDropdowns keeping the same order
            // as the options. Only the file name, not the full path, goes into the graph.
            parsedJson["151"]["inputs"]["ckpt_name"] = Path.GetFileName(checkpointFiles[checkpointDropdown.value]);
            Debug.Log("Updated checkpoint to: " + checkpointFiles[checkpointDropdown.value]);
        }
        if (parsedJson["153"] != null && parsedJson["153"]["inputs"]["lora_name"] != null && loraDropdown.options.Count > 0)
        {

            parsedJson["153"]["inputs"]["lora_name"] = Path.GetFileName(loraFiles[loraDropdown.value]);
            parsedJson["153"]["inputs"]["strength_model"] = loraStrengthSlider.value;
            Debug.Log(string.Format("Updated LoRA to: {0} with strength_model: {1}", loraFiles[loraDropdown.value], loraStrengthSlider.value));
        }
        // For pure prompt runs, the image input of node 13 is blanked when that node exists.
        if (parsedJson["13"] != null)
        {
            if (string.IsNullOrEmpty(loadedImageFileName))
            {
                parsedJson["13"]["inputs"]["image"] = "";
                Debug.Log("Nœud LoadImage désactivé pour génération par prompt pur.");
            }
        }

        string filteredJson = parsedJson.ToString();
        Debug.Log("Message to ComfyUI  >>>  " + filteredJson);
        return $@"
    {{
    ""id"": ""{clientId}"",
    ""prompt"": {filteredJson}
    }}";
    }

    /// <summary>
    /// Image-workflow counterpart of GeneratePromptJson. It writes the input PNG name into node 13,
    /// the octree resolution into 140, the seed into both 141 and 88, max_facenum into 59, and the
    /// checkpoint and LoRA names into 151 and 153. Steps are not set here. The wrapping and the {}
    /// fallback are the same as in GeneratePromptJson.
    /// </summary>
    private string GeneratePromptJsonImage()
    {
        string clientId = Guid.NewGuid().ToString();


        string JSON;
        if (enableBackgroundRemoval.isOn == false)
        {
            JSON = imageToObjNoBackgroundRemovalWorkflow;
        }
        else
        {
            JSON = imageToObjWorkflow;
        }

        SimpleJSON.JSONNode parsedJson = SimpleJSON.JSON.Parse(JSON);
        if (parsedJson == null)
        {
            Debug.LogError("Error: Invalid JSON workflow for image");
            return "{}";
        }

        if (parsedJson["13"] != null && parsedJson["13"]["inputs"]["image"] != null && loadedImageFileName != null)
        {
            parsedJson["13"]["inputs"]["image"] = loadedImageFileName;
        }
        if (parsedJson["140"] != null && parsedJson["140"]["inputs"]["octree_resolution"] != null)
         {
             parsedJson["140"]["inputs"]["octree_resolution"] = octreeResolutionValues[octreeResolutionDropdown.value];
             Debug.Log(string.Format("Updated octree_resolution to: {0}", octreeResolutionValues[octreeResolutionDropdown.value]));
         }

         if (parsedJson["141"] != null && parsedJson["141"]["inputs"]["seed"] != null) parsedJson["141"]["inputs"]["seed"] = (int)seedSlider.value;
        if (parsedJson["88"] != null && parsedJson["88"]["inputs"]["seed"] != null) parsedJson["88"]["inputs"]["seed"] = (int)seedSlider.value;
        if (parsedJson["59"] != null && parsedJson["59"]["inputs"]["max_facenum"] != null) parsedJson["59"]["inputs"]["max_facenum"] = (int)faceCountSlider.value;
        
        if (parsedJson["151"] != null && parsedJson["151"]["inputs"]["ckpt_name"] != null && checkpointDropdown.options.Count > 0)
        {
            parsedJson["151"]["inputs"]["ckpt_name"] = Path.GetFileName(checkpointFiles[checkpointDropdown.value]);
            Debug.Log("Updated checkpoint to: " + checkpointFiles[checkpointDropdown.value]);
        }
        if (parsedJson["153"] != null && parsedJson["153"]["inputs"]["lora_name"] != null && loraDropdown.options.Count > 0)
        {
            parsedJson["153"]["inputs"]["strength_model"] = loraStrengthSlider.value;
            parsedJson["153"]["inputs"]["lora_name"] = Path.GetFileName(loraFiles[loraDropdown.value]);
            Debug.Log("Updated LoRA to: " + loraFiles[loraDropdown.value]);
        }
        string filteredJson = parsedJson.ToString();
        Debug.Log("Message to ComfyUI  >>>  " + filteredJson);
        return $@"
         {{
          ""id"": ""{clientId}"",
             ""prompt"": {filteredJson}
         }}";
    }

}
