/*
 * Saves the current project as a new folder under a chosen name and location. Initialize wires the
 * browse button to an asynchronous OS folder picker, whose callback writes the picked path back
 * into the directory field. It wires the save button to a chain of checks followed by
 * ManagerProject.SaveProjectAs, and it prefills both fields with defaults. The fields are the
 * shared state between browsing and saving: the save handler reads whatever they hold when it is
 * pressed.
 */
using System.Collections.Generic;
using System.IO;
using Debug = UnityEngine.Debug;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using TriLibCore.SFB;

/// <summary>
/// Gére la sauvegarde du projet avec un nouveau nom ou dans un nouveau dossier
/// </summary>
public class MenuFileSaveAs : Menu
{
    /// <summary>
    /// Project name input field
    /// </summary>
    [SerializeField]
    TMP_InputField inputFieldFilename;

    /// <summary>
    /// Project dirname input field
    /// </summary>
    [SerializeField]
    TMP_InputField inputFieldDirectory;

    /// <summary>
    /// Open an OS directory browser to select the target directory
    /// </summary>
    [SerializeField]
    Button buttonBrowse;

    /// <summary>
    /// Save the project
    /// </summary>
    [SerializeField]
    Button buttonSave;

    public override void Initialize()
    {
        base.Initialize();

        // Browsing only fills the directory field; nothing is written until the save button is
        // pressed.
        buttonBrowse.onClick.AddListener(OpenDirectoryBrowser);
        
        buttonSave.onClick.AddListener(() =>
        {
            ManagerUI.MainWindow.StatusDisplay.Clear();

            // The target is the new project folder itself, made by joining the directory field and
            // the name. For example, "C:\Work" and "Scene" give "C:\Work\Scene".
            string directory = Path.Combine(inputFieldDirectory.text, inputFieldFilename.text);

            // The checks run in order: empty name, missing parent folder, then an existing target.
            // Each one shows a French or English modal and returns before any save.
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
                return;
            }
            if(Directory.Exists(inputFieldDirectory.text) == false)
            {
                if (ManagerApplication.DataApplication.GetLanguage() == "FR")
                {
                    ManagerUI.ModalBox("ERREUR", "Chemin non valide", true);
                }
                else
                {
                    ManagerUI.ModalBox("ERROR", "Invalid path", true);
                }
                return;
            }
            // Refuses to overwrite: a folder already at the combined path stops the save.
            if (Directory.Exists(directory))
            {
                if (ManagerApplication.DataApplication.GetLanguage() == "FR")
                {
                    ManagerUI.ModalBox("ERREUR", "Un projet existe déjà avec ce nom à cet endroit", true);
                }
                else
                {
                    ManagerUI.ModalBox("ERROR", "Project already exists with this name in this folder", true);
                }
                return;
            }
            // On success the callback closes the whole file window, not just this menu.
            ManagerProject.SaveProjectAs(directory, () =>
            {
                ManagerUI.CloseWindow("FileWindow");
            }, false);
        });

        // SetTextWithoutNotify fills the defaults without raising the fields' change events.
        if (ManagerApplication.DataApplication.GetLanguage() == "FR")
        {
            inputFieldFilename.SetTextWithoutNotify("Nouveau projet TALTETIX");
        }
        else
        {
            inputFieldFilename.SetTextWithoutNotify("New TALTETIX project");
        }

        // The default location is the folder that contains the current project directory.
        inputFieldDirectory.SetTextWithoutNotify(Directory.GetParent(ManagerApplication.DataApplication.ProjectDirectory).FullName);
    }

    void OpenDirectoryBrowser()
    {
        string localisedString;
        if (ManagerApplication.DataApplication.GetLanguage() == "FR")
        {
            localisedString = "Selection du répertoire";
        }
        else
        {
            localisedString = "Select folder";
        }

        // The call returns at once. The dialog opens at the current field text, the false argument
        // asks for a single folder, and the result arrives in OnDirectorySelected.
        StandaloneFileBrowser.OpenFolderPanelAsync(
            localisedString,
            inputFieldDirectory.text,
            false,
            OnDirectorySelected
        );
    }

    private void OnDirectorySelected(IList<ItemWithStream> files)
    {
        // A cancelled or empty selection leaves the field unchanged, and only the first item is
        // used. Setting text here, unlike in Initialize, does raise change events.
        if (files != null && files.Count > 0 && files[0].HasData)
        {
            inputFieldDirectory.text = files[0].Name;
        }
    }

    /// <summary>
    /// Closes window and removes event subscriptions, stops all coroutines
    /// </summary>
    public override void Close()
    {
        base.Close();
    }

}
