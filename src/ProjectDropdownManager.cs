/*
 * Builds and maintains a scrollable UI list of saved projects, each an XML file under a "Minotor"
 * folder in the user's Documents, with a thumbnail, a padded name and select, delete and rename
 * buttons per row. ScanAndLoadProjectsAsync rebuilds the list by queueing every XML file found,
 * deserializing each one, building a row for it and registering it with the generator, one file
 * per frame. AddOrUpdateProject and AddOrUpdateProjectWithTexture add or replace single rows by
 * display name; while a scan is running the former only queues the project's XML path for the same
 * loop. projectItems mirrors the rows under contentPanel, and a row whose settings are null is the
 * "No projects" placeholder, removed before a real row is added. List changes end with
 * AdjustContentSize so the panel height follows the row count.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using TriLibCore.SFB;
using TalteTix;

public class ProjectDropdownManager : MonoBehaviour
{
    /// <summary>
    /// Receives each loaded project through AddProject and the select, remove and rename actions; a
    /// scan adds no rows while it is null.
    /// </summary>
    [SerializeField] private ComfyUI3DGenerator generator;
    /// <summary>
    /// Each row is an instance of this prefab. Its first Button found by GetComponentInChildren
    /// becomes the select button, and a RawImage, a TMP_Text and children named exactly
    /// "DeleteButton" and "RenameButton" must sit under that button or the row is discarded.
    /// </summary>
    [SerializeField] private GameObject projectItemPrefab;
    [SerializeField] private Transform contentPanel;
    [SerializeField] private ManagerObjectsMeshes managerObjects;
    [SerializeField] private ManagerCommands managerCommands;
    /// <summary>
    /// Side length given to each row's RawImage and the per-row height used by AdjustContentSize;
    /// the textures themselves come out of ResizeTexture at 500 x 500 whatever this value is.
    /// </summary>
    [SerializeField] public int thumbnailSize = 100; // Taille fixe configurable
    /// <summary>
    /// Set in Awake; each project lives in a subfolder named after its DisplayName, which is also
    /// the base name of its XML and image files.
    /// </summary>
    private string projectsFolder;
    /// <summary>
    /// Its Count drives the content height, placeholder included, and rows are found in it by
    /// DisplayName.
    /// </summary>
    private List<ProjectItem> projectItems = new List<ProjectItem>();
    private float itemSpacing = 10f;
    /// <summary>
    /// Drained by ScanAndLoadProjectsAsync and appended to by AddOrUpdateProject while a scan runs,
    /// so projects saved mid-scan are loaded by the same loop.
    /// </summary>
    private Queue<string> projectFileQueue = new Queue<string>(); // File d’attente pour le chargement asynchrone
    /// <summary>
    /// True only while the drain loop runs; a scan that finds no files never sets it.
    /// </summary>
    private bool isLoadingProjects = false;

    /// <summary>
    /// Holds one row's UI parts and its project; settings stays null only for the "No projects"
    /// placeholder, which is how RemovePlaceholder finds it.
    /// </summary>
    [System.Serializable]
    public class ProjectItem // Public pour accès externe si nécessaire
    {
        public GameObject itemObject;
        public RawImage thumbnail;
        public TMP_Text nameText;
        public Button selectButton;
        public Button deleteButton;
        public Button renameButton;
        public ProjectSettings settings;
    }

    /// <summary>
    /// Resolves Documents/Minotor and creates it if absent, so later file searches and path joins
    /// have a base, and falls back to a scene search for ManagerObjectsMeshes when it is
    /// unassigned.
    /// </summary>
    private void Awake()
    {
        projectsFolder = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments), "Minotor");
        if (!Directory.Exists(projectsFolder))
        {
            Directory.CreateDirectory(projectsFolder);
        }

        if (managerObjects == null)
        {
            managerObjects = FindObjectOfType<ManagerObjectsMeshes>();
            if (managerObjects == null) Debug.LogError("ManagerObjects non trouvé dans la scène !");
        }
        // A missing required reference returns early, which also skips forcing contentPanel active
        // below.
        if (generator == null) { Debug.LogError("Generator n’est pas assigné dans ProjectDropdownManager !"); return; }
        if (projectItemPrefab == null) { Debug.LogError("ProjectItemPrefab n’est pas assigné dans ProjectDropdownManager !"); return; }
        if (contentPanel == null) { Debug.LogError("ContentPanel n’est pas assigné dans ProjectDropdownManager !"); return; }

        // Force ContentPanel à rester actif
        contentPanel.gameObject.SetActive(true);
    }

    private void Start()
    {
        Debug.Log($"Generator: {generator}, Prefab: {projectItemPrefab}, Content: {contentPanel}");
    }

    /// <summary>
    /// Must run through StartCoroutine. It clears existing rows but not projectFileQueue, so paths
    /// still queued are loaded along with the new scan.
    /// </summary>
    public IEnumerator ScanAndLoadProjectsAsync()
    {
        ClearDropdown();
        // Subfolders are searched, so each project's <name>/<name>.xml is found; any other XML
        // file under the folder is also treated as a project.
        string[] xmlFiles = Directory.GetFiles(projectsFolder, "*.xml", SearchOption.AllDirectories);
        Debug.Log($"Fichiers XML trouvés : {xmlFiles.Length}");

        foreach (string file in xmlFiles)
        {
            projectFileQueue.Enqueue(file);
        }

        // With no files, one disabled placeholder row is added and the coroutine ends without
        // touching isLoadingProjects.
        if (projectFileQueue.Count == 0)
        {
            Debug.Log("Aucun projet trouvé, ajout d’un placeholder");
            if (projectItemPrefab != null && contentPanel != null)
            {
                GameObject placeholder = Instantiate(projectItemPrefab, contentPanel);
                var text = placeholder.GetComponentInChildren<TMP_Text>();
                if (text != null)
                {
                    // Padded to 55 characters, the same width FormatName gives real names.
                    text.text = "No projects".PadRight(55);
                    placeholder.GetComponent<Button>().interactable = false;
                    // Leaving settings null marks this entry as the placeholder for
                    // RemovePlaceholder.
                    projectItems.Add(new ProjectItem { itemObject = placeholder });
                    AdjustContentSize();
                }
                else
                {
                    Debug.LogError("TMP_Text manquant dans le prefab ProjectItem pour le placeholder !");
                    Destroy(placeholder);
                }
            }
            yield break;
        }

        isLoadingProjects = true;
        while (projectFileQueue.Count > 0)
        {
            string file = projectFileQueue.Dequeue();
            Debug.Log($"Chargement de : {file}");
            // Null means the file could not be read or parsed; it is then skipped with only a
            // logged error.
            ProjectSettings project = LoadProjectFromFile(file);
            if (project != null)
            {
                if (generator != null)
                {
                    // The row is built before the project is registered, and registration still
                    // happens if the row was discarded for missing prefab parts.
                    yield return StartCoroutine(AddProjectItemAsync(project));
                    generator.AddProject(project);
                    AdjustContentSize();
                }
                else
                {
                    Debug.LogError("Generator est null lors du chargement des projets !");
                }
            }
            // Yields one frame per file, including files that failed to load, so a long list is
            // spread over several frames.
            yield return null;
        }
        isLoadingProjects = false;
        Debug.Log("Tous les projets ont été chargés.");
    }

    /// <summary>
    /// Builds one row, waits for LoadThumbnailAsync to hand back a texture through its callback,
    /// then records the row and wires its three buttons to handlers bound to this item.
    /// </summary>
    private IEnumerator AddProjectItemAsync(ProjectSettings project)
    {
        GameObject itemObj = Instantiate(projectItemPrefab, contentPanel);

        // GetComponentInChildren checks the prefab root first, so a Button on the root becomes the
        // select button and the lookups below search only beneath it.
        Button selectButton = itemObj.GetComponentInChildren<Button>();
        RawImage thumbnail = selectButton?.GetComponentInChildren<RawImage>();
        TMP_Text nameText = selectButton?.GetComponentInChildren<TMP_Text>();
        // Includes the select button itself; the loop keeps only the ones named exactly
        // "DeleteButton" and "RenameButton", the last match winning if a name repeats.
        Button[] buttons = selectButton?.GetComponentsInChildren<Button>();
        Button deleteButton = null;
        Button renameButton = null;

        if (buttons != null)
        {
            foreach (var button in buttons)
            {
                if (button.name == "DeleteButton") deleteButton = button;
                else if (button.name == "RenameButton") renameButton = button;
            }
        }

        const string missingComponents = "Composants manquants dans le prefab ProjectItem pour ";
        // A row lacking any part is destroyed before it reaches projectItems, so the list holds no
        // half-wired row.
        if (selectButton == null || thumbnail == null || nameText == null || deleteButton == null || renameButton == null)
        {
            Debug.LogError(missingComponents + project.DisplayName + " ! " + $"selectButton: {selectButton}, thumbnail: {thumbnail}, nameText: {nameText}, deleteButton: {deleteButton}, renameButton: {renameButton}");
            Destroy(itemObj);
            yield break;
        }

        thumbnail.rectTransform.sizeDelta = new Vector2(thumbnailSize, thumbnailSize);
        nameText.text = FormatName(project.DisplayName);

        // Charger l’image de manière asynchrone
        Texture2D texture = null;
        // The lambda writes into the local, so the result is readable here once the nested
        // coroutine has finished.
        yield return StartCoroutine(LoadThumbnailAsync(project, result => texture = result));

        if (texture != null)
        {
            thumbnail.texture = texture;
        }
        else
        {
            Debug.LogWarning($"Échec du chargement de la texture pour {project.DisplayName}, utilisation du placeholder.");
            // Null means neither image file loaded, so a flat gray texture is used.
            thumbnail.texture = GeneratePlaceholderThumbnail();
        }

        ProjectItem item = new ProjectItem
        {
            itemObject = itemObj,
            thumbnail = thumbnail,
            nameText = nameText,
            selectButton = selectButton,
            deleteButton = deleteButton,
            renameButton = renameButton,
            settings = project
        };
        projectItems.Add(item);

        // Listeners added from code are cleared before wiring; each lambda captures this row's
        // item so the handler acts on it.
        selectButton.onClick.RemoveAllListeners();
        selectButton.onClick.AddListener(() => OnProjectSelected(item));
        selectButton.interactable = true;

        deleteButton.onClick.RemoveAllListeners();
        deleteButton.onClick.AddListener(() => OnDeleteProject(item));
        deleteButton.interactable = true;

        renameButton.onClick.RemoveAllListeners();
        renameButton.onClick.AddListener(() => OnRenameProject(item));
        renameButton.interactable = true;

        Debug.Log($"Bouton ajouté pour : {project.DisplayName}");
    }

    /// <summary>
    /// Fills a thumbnailSize square with gray, e.g. 100 x 100 = 10000 pixels, and Apply uploads
    /// them.
    /// </summary>
    private Texture2D GeneratePlaceholderThumbnail()
    {
        Texture2D placeholder = new Texture2D(thumbnailSize, thumbnailSize);
        Color[] colors = new Color[thumbnailSize * thumbnailSize];
        for (int i = 0; i < colors.Length; i++) colors[i] = Color.gray;
        placeholder.SetPixels(colors);
        placeholder.Apply();
        return placeholder;
    }

    /// <summary>
    /// Looks for &lt;projects&gt;/&lt;DisplayName&gt;/&lt;DisplayName&gt;.jpg, then .png, passing
    /// the first one that decodes to the callback, or null if neither does. Files are read
    /// synchronously; the only frame yielded is at the end when nothing loaded.
    /// </summary>
    private IEnumerator LoadThumbnailAsync(ProjectSettings project, System.Action<Texture2D> callback)
    {
        Texture2D texture = null;
        string projectFolder = Path.Combine(projectsFolder, project.DisplayName);
        string jpgPath = Path.Combine(projectFolder, $"{project.DisplayName}.jpg");
        string pngPath = Path.Combine(projectFolder, $"{project.DisplayName}.png");

        // Charger JPG
        if (File.Exists(jpgPath))
        {
            Debug.Log($"Tentative de chargement de {jpgPath}");
            try
            {
                byte[] fileData = File.ReadAllBytes(jpgPath);
                // The 2 x 2 size is a stub; LoadImage resizes the texture to the image's real
                // dimensions.
                texture = new Texture2D(2, 2);
                if (texture.LoadImage(fileData))
                {
                    texture = ResizeTexture(texture, thumbnailSize, thumbnailSize);
                    Debug.Log($"Thumbnail JPG chargé avec succès : {jpgPath}");
                    callback(texture);
                    yield break;
                }
                else
                {
                    Debug.LogError($"Échec du chargement de l’image JPG : {jpgPath}");
                    // A failed decode destroys the stub and falls through to the PNG attempt, as
                    // does a read exception.
                    Destroy(texture);
                    texture = null;
                }
            }
            catch (System.Exception ex)
            {
                Debug.LogError($"Erreur lors de la lecture de {jpgPath}: {ex.Message}");
            }
        }
        else
        {
            Debug.Log($"Fichier JPG non trouvé : {jpgPath}");
        }

        // Charger PNG
        if (File.Exists(pngPath))
        {
            // Reached when the JPG is absent, unreadable or undecodable; the same decode, resize
            // and cleanup steps apply.
            Debug.Log($"Tentative de chargement de {pngPath}");
            try
            {
                byte[] fileData = File.ReadAllBytes(pngPath);
                texture = new Texture2D(2, 2);
                if (texture.LoadImage(fileData))
                {
                    texture = ResizeTexture(texture, thumbnailSize, thumbnailSize);
                    Debug.Log($"Thumbnail PNG chargé avec succès : {pngPath}");
                    callback(texture);
                    yield break;
                }
                else
                {
                    Debug.LogError($"Échec du chargement de l’image PNG : {pngPath}");
                    Destroy(texture);
                    texture = null;
                }
            }
            catch (System.Exception ex)
            {
                Debug.LogError($"Erreur lors de la lecture de {pngPath}: {ex.Message}");
            }
        }
        else
        {
            Debug.Log($"Fichier PNG non trouvé : {pngPath}");
        }

        Debug.LogWarning($"Aucune image trouvée pour {project.DisplayName} dans {projectFolder}");
        // Callers treat null as a request for the gray placeholder.
        callback(null);
        yield return null;
    }

    // Permet au ComfyUI3DGenerator d’ajouter ou mettre à jour un projet
    public void AddOrUpdateProjectWithTexture(ProjectSettings project, Texture2D texture)
    {
        // Rows are matched by DisplayName; the placeholder's null settings give null and never
        // match. A matched row is destroyed and the new one appended, so an updated project moves
        // to the end of the list.
        int existingIndex = projectItems.FindIndex(item => item.settings?.DisplayName == project.DisplayName);
        if (existingIndex >= 0)
        {
            Destroy(projectItems[existingIndex].itemObject);
            projectItems.RemoveAt(existingIndex);
        }
        RemovePlaceholder();
        AddProjectItemWithTexture(project, texture);
        AdjustContentSize();
    }

    /// <summary>
    /// Synchronous row builder for a texture already in memory; the texture is resized into a new
    /// copy and null becomes the gray placeholder. Unlike AddProjectItemAsync, it adds listeners
    /// without clearing existing ones first.
    /// </summary>
    private void AddProjectItemWithTexture(ProjectSettings project, Texture2D texture)
    {
        GameObject itemObj = Instantiate(projectItemPrefab, contentPanel);
        Button selectButton = itemObj.GetComponentInChildren<Button>();
        RawImage thumbnail = selectButton?.GetComponentInChildren<RawImage>();
        TMP_Text nameText = selectButton?.GetComponentInChildren<TMP_Text>();
        Button[] buttons = selectButton?.GetComponentsInChildren<Button>();
        Button deleteButton = null;
        Button renameButton = null;

        if (buttons != null)
        {
            foreach (var button in buttons)
            {
                if (button.name == "DeleteButton") deleteButton = button;
                else if (button.name == "RenameButton") renameButton = button;
            }
        }

        if (selectButton == null || thumbnail == null || nameText == null || deleteButton == null || renameButton == null)
        {
            Debug.LogError($"Composants manquants dans le prefab ProjectItem pour {project.DisplayName} !");
            Destroy(itemObj);
            return;
        }

        thumbnail.rectTransform.sizeDelta = new Vector2(thumbnailSize, thumbnailSize);
        nameText.text = FormatName(project.DisplayName);

        // Utiliser la texture fournie après redimensionnement
        thumbnail.texture = texture != null ? ResizeTexture(texture, thumbnailSize, thumbnailSize) : GeneratePlaceholderThumbnail();

        ProjectItem item = new ProjectItem
        {
            itemObject = itemObj,
            thumbnail = thumbnail,
            nameText = nameText,
            selectButton = selectButton,
            deleteButton = deleteButton,
            renameButton = renameButton,
            settings = project
        };
        projectItems.Add(item);

        selectButton.onClick.AddListener(() => OnProjectSelected(item));
        deleteButton.onClick.AddListener(() => OnDeleteProject(item));
        renameButton.onClick.AddListener(() => OnRenameProject(item));

        Debug.Log($"Bouton ajouté avec texture pour : {project.DisplayName}");
    }

    /// <summary>
    /// Deserializes the file with DTD processing prohibited and no resolver, so the document cannot
    /// pull in external entities.
    /// </summary>
    private ProjectSettings LoadProjectFromFile(string filePath)
    {
        try
        {
            XmlSerializer serializer = new XmlSerializer(typeof(ProjectSettings));
            using (FileStream fs = new FileStream(filePath, FileMode.Open))
            using (XmlReader reader = XmlReader.Create(fs, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }))
            {
                ProjectSettings project = (ProjectSettings)serializer.Deserialize(reader);
                // DisplayName comes from the file name and overrides whatever the XML holds, e.g.
                // ".../Cube/Cube.xml" gives "Cube".
                project.DisplayName = Path.GetFileNameWithoutExtension(filePath);
                return project;
            }
        }
        catch (System.Exception ex)
        {
            // A missing file, malformed XML or a type mismatch all end here and give null.
            Debug.LogError($"Erreur lors du chargement de {filePath}: {ex.Message}");
            return null;
        }
    }

    /// <summary>
    /// Synchronous row builder used by AddOrUpdateProject, with the same prefab rules as
    /// AddProjectItemAsync but its thumbnail from GenerateThumbnail.
    /// </summary>
    private void AddProjectItem(ProjectSettings project)
    {
        GameObject itemObj = Instantiate(projectItemPrefab, contentPanel);
        Button selectButton = itemObj.GetComponentInChildren<Button>();
        RawImage thumbnail = selectButton?.GetComponentInChildren<RawImage>();
        TMP_Text nameText = selectButton?.GetComponentInChildren<TMP_Text>();
        Button[] buttons = selectButton?.GetComponentsInChildren<Button>();
        Button deleteButton = null;
        Button renameButton = null;

        if (buttons != null)
        {
            foreach (var button in buttons)
            {
                if (button.name == "DeleteButton") deleteButton = button;
                else if (button.name == "RenameButton") renameButton = button;
            }
        }

        if (selectButton == null || thumbnail == null || nameText == null || deleteButton == null || renameButton == null)
        {
            Debug.LogError($"Composants manquants dans le prefab ProjectItem pour {project.DisplayName} !");
            Destroy(itemObj);
            return;
        }

        thumbnail.rectTransform.sizeDelta = new Vector2(thumbnailSize, thumbnailSize);
        nameText.text = FormatName(project.DisplayName);
        thumbnail.texture = GenerateThumbnail(project);

        ProjectItem item = new ProjectItem
        {
            itemObject = itemObj,
            thumbnail = thumbnail,
            nameText = nameText,
            selectButton = selectButton,
            deleteButton = deleteButton,
            renameButton = renameButton,
            settings = project
        };
        projectItems.Add(item);

        selectButton.onClick.AddListener(() => OnProjectSelected(item));
        deleteButton.onClick.AddListener(() => OnDeleteProject(item));
        renameButton.onClick.AddListener(() => OnRenameProject(item));

        Debug.Log($"Bouton ajouté pour : {project.DisplayName}");
    }

    /// <summary>
    /// Chooses in order: the project's input image under generator.InputPath, resized; else, if the
    /// project has prompt text, &lt;DisplayName&gt;_thumbnail.png in its folder at its stored size;
    /// else a gray square.
    /// </summary>
    private Texture2D GenerateThumbnail(ProjectSettings project)
    {
        // An ImageFileName whose file is missing drops to the prompt branch rather than straight
        // to the placeholder.
        if (!string.IsNullOrEmpty(project.ImageFileName) && File.Exists(Path.Combine(generator.InputPath, project.ImageFileName)))
        {
            byte[] fileData = File.ReadAllBytes(Path.Combine(generator.InputPath, project.ImageFileName));
            Texture2D texture = new Texture2D(2, 2);
            texture.LoadImage(fileData);
            return ResizeTexture(texture, thumbnailSize, thumbnailSize);
        }
        else if (!string.IsNullOrEmpty(project.PromptText))
        {
            string thumbnailFile = Path.Combine(projectsFolder, project.DisplayName, $"{project.DisplayName}_thumbnail.png");
            if (File.Exists(thumbnailFile))
            {
                byte[] fileData = File.ReadAllBytes(thumbnailFile);
                Texture2D texture = new Texture2D(2, 2);
                texture.LoadImage(fileData);
                return texture;
            }
            // Only warns; control falls through to the gray placeholder below.
            Debug.LogWarning($"Thumbnail non trouvé pour {project.DisplayName}");
        }

        Texture2D placeholder = new Texture2D(thumbnailSize, thumbnailSize);
        Color[] colors = new Color[thumbnailSize * thumbnailSize];
        for (int i = 0; i < colors.Length; i++) colors[i] = Color.gray;
        placeholder.SetPixels(colors);
        placeholder.Apply();
        return placeholder;
    }

    /// <summary>
    /// Copies source into a new RGBA32 texture by blitting it into a temporary RenderTexture and
    /// reading the pixels back. The width and height arguments are replaced by 500, so each caller
    /// gets 500 x 500 regardless of thumbnailSize.
    /// </summary>
    private Texture2D ResizeTexture(Texture2D source, int width, int height)
    {
        width = 500;
        height = 500;

        Debug.Log($"Résolution source avant redimensionnement : {source.width}x{source.height}");

        RenderTexture rt = RenderTexture.GetTemporary(width, height, 0, RenderTextureFormat.ARGB32);
        // Point filtering on the target, source and result samples the nearest pixel, so a 1000 x
        // 1000 image keeps about every second pixel in each direction.
        rt.filterMode = FilterMode.Point;
        RenderTexture.active = rt;

        FilterMode originalFilter = source.filterMode;
        source.filterMode = FilterMode.Point;

        // Blit stretches the whole source over the whole target, so the aspect ratio is not kept.
        Graphics.Blit(source, rt);

        Texture2D result = new Texture2D(width, height, TextureFormat.RGBA32, false);
        result.filterMode = FilterMode.Point;
        // ReadPixels copies from RenderTexture.active, which is why rt was made active above.
        result.ReadPixels(new Rect(0, 0, width, height), 0, 0);
        result.Apply();

        // The source's filter mode is restored and the temporary target released; the active
        // RenderTexture is set to null, not to what it was before.
        source.filterMode = originalFilter;
        RenderTexture.active = null;
        RenderTexture.ReleaseTemporary(rt);

        Debug.Log($"Thumbnail redimensionné à : {width}x{height}");
        return result;
    }

    /// <summary>
    /// Fixes names at 55 characters so rows line up: a 60-character name keeps 52 characters plus
    /// "...", 52 + 3 = 55, and a 10-character name gets 45 trailing spaces. A null name throws.
    /// </summary>
    private string FormatName(string name)
    {
        if (name.Length > 55)
            return name.Substring(0, 52) + "...";
        return name.PadRight(55);
    }

    /// <summary>
    /// File panel callback from OnProjectSelected: only the first entry's HasData is checked, then
    /// each chosen file is queued on managerCommands as an AddObject command for
    /// DataObjectMeshImported by name. The list needs at least one entry since files[0] is read
    /// first.
    /// </summary>
    void OnDataObjectMeshImportedFilesSelected(IList<ItemWithStream> files)
    {
        if (files[0].HasData)
        {
            foreach (var file in files)
            {
                managerCommands.AddCommand(new ManagerCommands.AddObject(typeof(DataObjectMeshImported), file.Name));
            }
        }
    }

    /// <summary>
    /// Makes the item's project current in the generator, then, if its folder exists, opens a
    /// multi-select panel there and calls generator.LoadModel with the folder path at once, without
    /// waiting for the panel's callback.
    /// </summary>
    private void OnProjectSelected(ProjectItem item)
    {
        // One filter labelled "FBX" that lists fbx and obj in both cases.
        var extensions = new[] { new ExtensionFilter("FBX", "fbx","OBJ","obj")};

        Debug.Log($"Projet sélectionné : {item.settings.DisplayName}");
        generator.SelectProject(item.settings);
        string projectFolder = Path.Combine(projectsFolder, item.settings.DisplayName);
        Debug.Log($"Projet sélectionné : {projectFolder}");
        // Forward slashes become the platform separator; the result is both the panel's start
        // folder and the path passed to LoadModel.
        string file = Path.GetFullPath(projectFolder).Replace('/', Path.DirectorySeparatorChar);
        if (Directory.Exists(projectFolder))
        {
            Debug.Log("PATH >> " + file);
            StandaloneFileBrowser.OpenFilePanelAsync("Load 3D Model", file, extensions, true, OnDataObjectMeshImportedFilesSelected);
            generator.LoadModel(file);
            return;
        }
        Debug.LogWarning($"Fichier .obj non trouvé pour {item.settings.DisplayName} à {projectFolder}");
    }

    /// <summary>
    /// Deletes the project's folder recursively with all its files, unregisters the project from
    /// the generator and removes its row. When the last row goes, the disabled placeholder is
    /// recreated so an empty list still shows one row.
    /// </summary>
    private void OnDeleteProject(ProjectItem item)
    {
        Debug.Log($"Suppression du projet : {item.settings.DisplayName}");
        string projectFolder = Path.Combine(projectsFolder, item.settings.DisplayName);
        if (Directory.Exists(projectFolder))
        {
            Directory.Delete(projectFolder, true);
        }
        generator.RemoveProject(item.settings);
        projectItems.Remove(item);
        Destroy(item.itemObject);

        if (projectItems.Count == 0)
        {
            GameObject placeholderObj = Instantiate(projectItemPrefab, contentPanel);
            placeholderObj.GetComponentInChildren<TMP_Text>().text = "No projects".PadRight(55);
            placeholderObj.GetComponent<Button>().interactable = false;
            projectItems.Add(new ProjectItem { itemObject = placeholderObj });
        }
        AdjustContentSize();
    }

    /// <summary>
    /// Renames by appending "_renamed", e.g. "Cube" becomes "Cube_renamed" and a second rename
    /// "Cube_renamed_renamed". The folder is moved first and files renamed inside it;
    /// Directory.Move throws if the new folder already exists.
    /// </summary>
    private void OnRenameProject(ProjectItem item)
    {
        string newName = item.settings.DisplayName + "_renamed";
        Debug.Log($"Renommage de {item.settings.DisplayName} en {newName}");
        string oldPath = Path.Combine(projectsFolder, item.settings.DisplayName);
        string newFolder = Path.Combine(projectsFolder, newName);
        if (Directory.Exists(oldPath))
        {
            Directory.Move(oldPath, newFolder);
            // Les fichiers portent le nom du projet
            foreach (string file in Directory.GetFiles(newFolder, item.settings.DisplayName + ".*"))
            {
                // The pattern only matches "<old>.<ext>", so "Cube.xml" becomes "Cube_renamed.xml"
                // while "Cube_thumbnail.png" keeps its name.
                File.Move(file, Path.Combine(newFolder, newName + Path.GetExtension(file)));
            }
            // The settings already carry the new name when the generator is told; when the old
            // folder is missing only the resize below runs.
            item.settings.DisplayName = newName;
            item.nameText.text = FormatName(newName);
            generator.RenameProject(item.settings, newName);
        }
        AdjustContentSize();
    }

    /// <summary>
    /// Destroys each row's GameObject, placeholder included, and empties the list; projectFileQueue
    /// is left as it is.
    /// </summary>
    private void ClearDropdown()
    {
        foreach (var item in projectItems)
        {
            if (item.itemObject != null) Destroy(item.itemObject);
        }
        projectItems.Clear();
    }

    /// <summary>
    /// Adds or replaces one row by DisplayName. During a scan it only queues the expected XML path,
    /// &lt;projects&gt;/&lt;name&gt;/&lt;name&gt;.xml, so the running loop reloads the project from
    /// disk and registers it with the generator.
    /// </summary>
    public void AddOrUpdateProject(ProjectSettings project)
    {
        if (isLoadingProjects)
        {
            string projectFile = Path.Combine(projectsFolder, project.DisplayName, $"{project.DisplayName}.xml");
            projectFileQueue.Enqueue(projectFile); // Ajoute à la file si on charge encore
            return;
        }

        // Same replacement by DisplayName as AddOrUpdateProjectWithTexture; the new row is built
        // synchronously with GenerateThumbnail.
        int existingIndex = projectItems.FindIndex(item => item.settings?.DisplayName == project.DisplayName);
        if (existingIndex >= 0)
        {
            Destroy(projectItems[existingIndex].itemObject);
            projectItems.RemoveAt(existingIndex);
        }
        RemovePlaceholder();
        AddProjectItem(project);
        AdjustContentSize();
    }

    // Le placeholder "No projects" est le seul élément sans projet
    private void RemovePlaceholder()
    {
        // Each entry without settings has its GameObject destroyed as RemoveAll drops it.
        projectItems.RemoveAll(item => { if (item.settings != null) return false; Destroy(item.itemObject); return true; });
    }

    /// <summary>
    /// Sets the content height to rows x (thumbnailSize + itemSpacing), e.g. 3 rows at 100 give 3 x
    /// 110 = 330 and the lone placeholder gives 110; the width stays as it was.
    /// </summary>
    private void AdjustContentSize()
    {
        RectTransform contentRect = contentPanel.GetComponent<RectTransform>();
        if (contentRect == null)
        {
            Debug.LogError("RectTransform manquant sur contentPanel !");
            return;
        }
        int itemCount = projectItems.Count;
        float totalHeight = itemCount * (thumbnailSize + itemSpacing);
        contentRect.sizeDelta = new Vector2(contentRect.sizeDelta.x, totalHeight);
        Debug.Log($"Content ajusté à {itemCount} éléments, hauteur : {totalHeight}");
    }
}
