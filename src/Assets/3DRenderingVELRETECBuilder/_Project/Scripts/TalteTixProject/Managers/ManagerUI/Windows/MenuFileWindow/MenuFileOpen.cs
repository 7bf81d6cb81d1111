/*
 * Lists recent projects as toggle items, lets the user sort, open or remove them, and adds project
 * folders picked in an OS folder browser. Every sort rewrites
 * ManagerApplication.DataApplication.RecentProjects in place, saves settings and rebuilds the
 * visible items, so the saved order matches the displayed order. Each item keeps its index in that
 * list, which RemoveRecentProject uses, so the items are rebuilt after every change to keep those
 * indices aligned. Items are tracked in menuFileOpenProjectListItems so they can be closed and
 * destroyed before each rebuild and when the menu closes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TriLibCore.SFB;
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;
using ProjectInfos = TalteTix.DataApplication.ProjectInfos;

/// <summary>
/// Open project
/// </summary>
public class MenuFileOpen : Menu
{
    /// <summary>
    /// Sort object list by name
    /// </summary>
    [SerializeField]
    Button buttonSortByName;

    /// <summary>
    /// Sort object list by path
    /// </summary>
    [SerializeField]
    Button buttonSortByPath;

    /// <summary>
    /// Sort object list by date
    /// </summary>
    [SerializeField]
    Button buttonSortByLastUsed;

    /// <summary>
    /// Open an OS file browser
    /// </summary>
    [SerializeField]
    Button buttonAdd;

    /// <summary>
    /// 1- Open the selected project
    /// </summary>
    [SerializeField]
    Button buttonOpen;

    /// <summary>
    /// The list of clickable items representing projects.
    /// </summary>
    [SerializeField]
    Transform projectList;

    /// <summary>
    /// The toggle group controlling which project is selected for opening
    /// </summary>
    [SerializeField]
    ToggleGroup toggleGroupListItems;

    /// <summary>
    /// Sort list order participant
    /// </summary>
    bool sortByNameReverse;

    /// <summary>
    /// Sort list order participant
    /// </summary>
    bool sortByPathReverse;

    /// <summary>
    /// Sort list order participant
    /// </summary>
    bool sortByLastUsedReverse;

    /// <summary>
    /// Project list items for indexing
    /// </summary>
    List<MenuFileOpenProjectListItem> menuFileOpenProjectListItems;

    public override void Initialize()
    {
        base.Initialize();

        // Must exist before any rebuild, because CloseItems and FillRecentProjectList both iterate
        // it.
        menuFileOpenProjectListItems = new List<MenuFileOpenProjectListItem>();

        buttonAdd.onClick.AddListener(OpenFileBrowser);
        // Opens only the project whose toggle is on in the group; with nothing selected the click
        // does nothing.
        buttonOpen.onClick.AddListener(() =>
        {
            if (toggleGroupListItems.GetFirstActiveToggle() != null)
            {
                MenuFileOpenProjectListItem menuFileOpenProjectListItem = toggleGroupListItems
                    .GetFirstActiveToggle()
                    .GetComponent<MenuFileOpenProjectListItem>();
                OpenProject(menuFileOpenProjectListItem);
            }
        });

        buttonSortByName.onClick.AddListener(SortProjectListOrderByName);
        buttonSortByPath.onClick.AddListener(SortProjectListOrderByPath);
        buttonSortByLastUsed.onClick.AddListener(SortProjectListOrderByLastUsed);

        // Starts true so the first last-used sort is reversed, putting the most recently used
        // project first.
        sortByLastUsedReverse = true;

        ManagerApplication.CheckRecentProjectList();
    }

    public override void OnSelected()
    {
        base.OnSelected();
        // Reset on every selection so the menu always opens newest-first; the sort then flips the
        // flag, so a later click on the last-used button shows oldest-first.
        sortByLastUsedReverse = true;
        SortProjectListOrderByLastUsed();
    }

    void SortProjectListOrderByName()
    {
        // Each click sorts ascending and then reverses only if the flag is set, then flips the
        // flag. The first name click gives A to Z, the second Z to A.
        ManagerApplication.DataApplication.RecentProjects = ManagerApplication.DataApplication.RecentProjects.OrderBy(item => Path.GetFileNameWithoutExtension(item.Path)).ToList();
        
        if (sortByNameReverse)
        {
            ManagerApplication.DataApplication.RecentProjects.Reverse();
        }
        sortByNameReverse = !sortByNameReverse;
        
        ManagerApplication.SaveSettings();     
        FillRecentProjectList();
    }

    void SortProjectListOrderByPath()
    {
        // Orders by the folder part of the path only, so projects in the same folder keep no
        // defined order among themselves.
        ManagerApplication.DataApplication.RecentProjects = ManagerApplication.DataApplication.RecentProjects.OrderBy(item => Path.GetDirectoryName(item.Path)).ToList();

        if (sortByPathReverse)
        {
            ManagerApplication.DataApplication.RecentProjects.Reverse();
        }
        sortByPathReverse = !sortByPathReverse;
        
        ManagerApplication.SaveSettings();
        FillRecentProjectList();
    }

    void SortProjectListOrderByLastUsed()
    {
        ManagerApplication.DataApplication.RecentProjects = ManagerApplication.DataApplication.RecentProjects.OrderBy(item => item.LastUsed).ToList();

        if (sortByLastUsedReverse)
        {
            ManagerApplication.DataApplication.RecentProjects.Reverse();
        }
        sortByLastUsedReverse = !sortByLastUsedReverse;
        
        ManagerApplication.SaveSettings();
        FillRecentProjectList();
    }

    void FillRecentProjectList()
    {
        CloseItems();

        // The index is the item's position in RecentProjects at fill time, and RemoveAt later
        // relies on it.
        int index = 0;
        foreach (ProjectInfos item in ManagerApplication.DataApplication.RecentProjects)
        {
            ProjectInfos projectInfo = item;
            AddProjectListItem(projectInfo.Path, projectInfo.LastUsed.ToString("g"), index++);
        }

        if (menuFileOpenProjectListItems.Count > 0)
        {
            // Pre-selects the top item without firing the toggle's change event, so the Open
            // button has a target at once.
            menuFileOpenProjectListItems[0].Toggle.SetIsOnWithoutNotify(true);
        }
    }

    void AddProjectListItem(string filePath, string lastUsed, int index)
    {
        GameObject projectListItemGameObject = (GameObject)Instantiate(Resources.Load("UI/Common/ProjectListItem"), projectList);

        projectListItemGameObject.GetComponent<Toggle>().group = toggleGroupListItems;

        MenuFileOpenProjectListItem menuFileOpenProjectListItem = projectListItemGameObject.GetComponent<MenuFileOpenProjectListItem>();
        // The stored path is split into folder and name for display; OpenProject joins them again
        // with Path.Combine.
        string projectPath = Path.GetDirectoryName(filePath);
        string projectName = Path.GetFileName(filePath);
        menuFileOpenProjectListItem.Initialize(this, projectName, projectPath, lastUsed, index, OpenProject);

        menuFileOpenProjectListItems.Add(menuFileOpenProjectListItem);
    }

    void OpenProject(MenuFileOpenProjectListItem menuFileOpenProjectListItem)
    {
        ManagerProject.LoadProject(Path.Combine(menuFileOpenProjectListItem.ProjectPath, menuFileOpenProjectListItem.ProjectName));
    }

    public void RemoveRecentProject(int index)
    {
        ManagerApplication.DataApplication.RecentProjects.RemoveAt(index);
        // Re-sorting rebuilds every item so the remaining items get fresh indices. It also saves
        // the shortened list.
        SortProjectListOrderByLastUsed();
    }

    void OpenFileBrowser()
    {
        string localisedString;
        if (ManagerApplication.DataApplication.GetLanguage() == "FR")
        {
            localisedString = "Selection du dossier du projet";
        }
        else
        {
            localisedString = "Select project folder";
        }

        // The browser starts in the parent of the current project directory. The result arrives
        // later through OnFoldersSelected.
        StandaloneFileBrowser.OpenFolderPanelAsync(
            localisedString,
            Directory.GetParent(ManagerApplication.DataApplication.ProjectDirectory).FullName,
            false,
            OnFoldersSelected
        );
    }

    private void OnFoldersSelected(IList<ItemWithStream> files)
    {
        // Returns quietly on a cancelled dialog, an empty selection or a first entry without data.
        if (files == null || !files.Any() || !files[0].HasData)
        {
            return;
        }

        // Removes a trailing separator and converts forward slashes, so the path compares equal to
        // stored entries written the same way.
        string directoryFullName = Path.TrimEndingDirectorySeparator(files[0].Name).Replace('/', Path.DirectorySeparatorChar);
        Debug.Log(" ICI   " + directoryFullName);
        
        ProjectInfos newProjectInfo = new ProjectInfos()
        {
            Path = directoryFullName,
            LastUsed = DateTime.Now
        };

        // add the new project to the recent projects list if it not already there and there is a project in the specified directory
        if (File.Exists(Path.Combine(Path.Combine(newProjectInfo.Path, ManagerProject.DataFilesSubfolderName), "Project.xml")))
        {
            // Duplicates are found by exact string comparison of paths. A new entry gets the
            // current time, so the last-used sort places it by that time.
            if (ManagerApplication.DataApplication.RecentProjects.FindIndex(projectInfo => projectInfo.Path == newProjectInfo.Path) < 0)
            {
                ManagerApplication.DataApplication.RecentProjects.Add(newProjectInfo);
                SortProjectListOrderByLastUsed();
                return;
            }
            if (ManagerApplication.DataApplication.GetLanguage() == "FR")
            {
                ManagerUI.ModalBox("Info", "Projet déja dans la liste", false);
            }
            else
            {
                ManagerUI.ModalBox("Info", "Project already in list", false);
            }
            return;
        }
        if (ManagerApplication.DataApplication.GetLanguage() == "FR")
        {
            ManagerUI.ModalBox("Erreur de chargement", "Projet non valide", true);
        }
        else
        {
            ManagerUI.ModalBox("Loading error", "Invalid project file", true);
        }
    }

    void CloseItems()
    {
        // Each item's Close detaches its input handler before destroying itself, so no handler
        // stays subscribed after the rebuild.
        for (int i = 0; i < menuFileOpenProjectListItems.Count; i++)
        {
            menuFileOpenProjectListItems[i].Close();
        }
        menuFileOpenProjectListItems.Clear();
    }

    /// <summary>
    /// Closes window and removes event subscriptions, stops all coroutines
    /// </summary>
    public override void Close()
    {
        CloseItems();
        base.Close();
    }

}
