/*
 * Lists project templates as a grid and creates a new project from the chosen one. Initialize
 * wires the browse and create buttons and fills in a default name and the parent folder of the
 * current project. Each time the menu is selected, OnSelected rebuilds the template list, starting
 * with an Empty entry. Create checks the name, the folder and whether the project already exists,
 * reporting in French or English. It then passes the selected template's path, or an empty string
 * for Empty, to ManagerProject.CreateProject.
 */
using UnityEngine.Networking;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.IO;
using TMPro;
using TriLibCore.SFB;
using System.Collections;

public class MenuFileNew : Menu
{
    [SerializeField] private Transform projectTemplateList;
    [SerializeField] private ToggleGroup toggleGroupProjectTemplateListItem;
    [SerializeField] private TMP_InputField inputFieldFilename;
    [SerializeField] private TMP_InputField inputFieldDirectory;
    [SerializeField] private Button buttonBrowse;
    [SerializeField] private Button buttonCreate;
    [SerializeField] private Texture2D defaultThumbnail;
    /// <summary>
    /// Items in creation order; Create finds the selected one by matching its Toggle against the
    /// group's active toggle.
    /// </summary>
    private List<LibraryListItem> libraryListItems;

    public override void Initialize()
    {
        base.Initialize();

        libraryListItems = new List<LibraryListItem>();

        buttonBrowse.onClick.AddListener(() =>
        {
            OpenDirectoryBrowser();
        });
        buttonCreate.onClick.AddListener(() =>
        {
            // The project folder is the chosen directory plus the file name, e.g. Projects and
            // Demo give Projects/Demo, and it must not exist yet.
            string fullProjectDirectory = Path.Combine(inputFieldDirectory.text, inputFieldFilename.text);
            // The checks run in order (empty name, missing parent folder, existing project
            // folder), and only the first one that fails is reported.
            if (inputFieldFilename.text == "")
            {
                if (ManagerApplication.DataApplication.GetLanguage() == "FR")
                {
                    ManagerUI.ModalBox("ERREUR", "Nom de fichier non valide", true);
                }
                else
                {
                    ManagerUI.ModalBox("ERROR", "Invalid file name", true);
                }
            }
            else if (Directory.Exists(inputFieldDirectory.text) == false)
            {
                if (ManagerApplication.DataApplication.GetLanguage() == "FR")
                {
                    ManagerUI.ModalBox("ERREUR", "Chemin non valide", true);
                }
                else
                {
                    ManagerUI.ModalBox("ERROR", "Invalid path", true);
                }
            }
            else if (Directory.Exists(fullProjectDirectory) == true)
            {
                if (ManagerApplication.DataApplication.GetLanguage() == "FR")
                {
                    ManagerUI.ModalBox("ERREUR", "Un projet existe déjà avec ce nom à cet endroit", true);
                }
                else
                {
                    ManagerUI.ModalBox("ERROR", "Project already exists with this name in this folder", true);
                }
            }
            else
            {
                Toggle toggleSelected = toggleGroupProjectTemplateListItem.GetFirstActiveToggle();
                LibraryListItem libraryListItemSelected = libraryListItems.Find((item) => item.Toggle == toggleSelected);
                // With no toggle selected, as after Initialize clears the group, Find returns null
                // and Create does nothing, showing no message.
                if (libraryListItemSelected != null)
                {
                    string projectTemplateName = libraryListItemSelected.Item as string;
                    // Any entry named Empty, including a template folder with that name, creates a
                    // project without a template.
                    if (projectTemplateName != "Empty")
                    {
                        string projectFullTemplatePath = Path.Combine(ManagerApplication.ProjectTemplatesLocation, projectTemplateName);
                        ManagerProject.CreateProject(fullProjectDirectory, projectFullTemplatePath);
                    }
                    else
                    {
                        ManagerProject.CreateProject(fullProjectDirectory, "");
                    }
                }
            }
        });

        toggleGroupProjectTemplateListItem.SetAllTogglesOff();

        if (ManagerApplication.DataApplication.GetLanguage() == "FR")
        {
            inputFieldFilename.SetTextWithoutNotify("Nouveau projet TALTETIX Studio");
        }
        else
        {
            inputFieldFilename.SetTextWithoutNotify("New TALTETIX Studio project");
        }
        // The default location is the parent of the current project's directory, so the new
        // project sits next to it.
        inputFieldDirectory.SetTextWithoutNotify(Directory.GetParent(ManagerApplication.DataApplication.ProjectDirectory).FullName);
    }

    public override void OnSelected()
    {
        base.OnSelected();
        BuildProjectTemplateList();
    }

    private void BuildProjectTemplateList()
    {
        // Old items are closed and dropped before rebuilding, so repeated selections do not stack
        // duplicate entries.
        for (int i = 0; i < libraryListItems.Count; i++)
        {
            libraryListItems[i].Close();
        }
        libraryListItems.Clear();

        CreateListItem("Empty", defaultThumbnail);

        string[] projectTemplateList = Directory.GetDirectories(ManagerApplication.ProjectTemplatesLocation);
        foreach (string projectTemplateDirectory in projectTemplateList)
        {
            // Only folders with Project.xml in their data-files subfolder count as templates;
            // other folders are skipped without a message.
            if (File.Exists(Path.Combine(Path.Combine(projectTemplateDirectory, global::ManagerProject.DataFilesSubfolderName), "Project.xml")) == true)
            {
                string thumbnailFilename = Path.Combine(projectTemplateDirectory, "Thumbnail.png");
                if (File.Exists(thumbnailFilename) == true)
                {
                    // Templates with a thumbnail are added when their image finishes loading, so
                    // they appear after Empty and after templates without a thumbnail.
                    StartCoroutine(LoadThumbnail(Path.GetFileName(projectTemplateDirectory), thumbnailFilename));
                }
                else
                {
                    CreateListItem(Path.GetFileName(projectTemplateDirectory), defaultThumbnail);
                }
            }
        }

        RebuildContentLayout();
    }

    private IEnumerator LoadThumbnail(string projectTemplateName, string thumbnailPath)
    {
        // The local thumbnail file is read through UnityWebRequestTexture; on failure the template
        // is left out and the error is shown in the main window's status display.
        UnityWebRequest unityWebRequest = UnityWebRequestTexture.GetTexture(thumbnailPath);
        yield return unityWebRequest.SendWebRequest();
        if (unityWebRequest.result != UnityWebRequest.Result.Success)
        {
            ManagerUI.MainWindow.StatusDisplay.DisplayMessage("Error while loading thumbnail " + unityWebRequest.error, true);
        }
        else
        {
            CreateListItem(projectTemplateName, (unityWebRequest.downloadHandler as DownloadHandlerTexture).texture);
        }
    }

    private void CreateListItem(string projectTemplateName, Texture2D thumbnail = null)
    {
        LibraryListItem libraryListItem = (Instantiate(Resources.Load("UI/Common/LibraryListItemGrid"), projectTemplateList) as GameObject).GetComponent<LibraryListItem>();
        // The template name serves as both id and label; the selection is read from the toggle
        // group only when Create is pressed.
        libraryListItem.Initialize(projectTemplateName, projectTemplateName, thumbnail, ToggleActivatedCallback, (doubleClickedItem) =>
        {
        });
        // The toggle group allows at most one toggle to be on, which the single lookup in Create
        // relies on.
        libraryListItem.Toggle.group = toggleGroupProjectTemplateListItem;
        libraryListItems.Add(libraryListItem);
    }

    private void ToggleActivatedCallback(LibraryListItem libraryListItem)
    {
    }

    private void OpenDirectoryBrowser()
    {
        string title;
        if (ManagerApplication.DataApplication.GetLanguage() == "FR")
        {
            title = "Selection du répertoire";
        }
        else
        {
            title = "Select folder";
        }
        // Opens a single-folder picker asynchronously, starting at the current directory field;
        // the result arrives in OnDirectorySelected.
        StandaloneFileBrowser.OpenFolderPanelAsync(title, inputFieldDirectory.text, false, OnDirectorySelected);
    }

    private void OnDirectorySelected(IList<ItemWithStream> files)
    {
        // Only the first returned entry is used; this assignment notifies listeners, unlike the
        // silent defaults set in Initialize.
        if (files[0].HasData)
        {
            inputFieldDirectory.text = files[0].Name;
        }
    }

    public override void Close()
    {
        base.Close();
    }
}
