using System.Collections;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using TMPro;
using System.IO;
using TalteTix;

/// <summary>
/// A item in the open project list
/// </summary>
public class MenuFileOpenProjectListItem : MonoBehaviour
{
    public delegate void DoubleClickCallback(MenuFileOpenProjectListItem menuFileOpenProjectListItem);

    /// <summary>
    /// The toggle selecting the item in the list of projects
    /// </summary>
    public Toggle Toggle;

    /// <summary>
    /// The name of the item (displayed) ie. the file name of the project
    /// </summary>
    [SerializeField]
    TMP_Text textName;

    /// <summary>
    /// The path of the item (displayed)
    /// </summary>
    [SerializeField]
    TMP_Text textPath;

    /// <summary>
    /// The last date the item was opened (displayed)
    /// </summary>
    [SerializeField]
    TMP_Text textLastUsed;

    /// <summary>
    /// Button to remove an item from the list (but not delete the associated project)
    /// </summary>
    [SerializeField]
    Button buttonClose;

    /// <summary>
    /// The texture representing the project
    /// </summary>
    [SerializeField]
    RawImage thumbnail;

    ManagerUI managerUI;

    /// <summary>
    /// Callback invoked by item when it is double clicked on
    /// </summary>
    DoubleClickCallback doubleClickCallback;

    MouseOver mouseOver;

    /// <summary>
    /// The name of the project (saved)
    /// </summary>
    public string ProjectName { get; private set; }

    /// <summary>
    /// The path to the project (saved)
    /// </summary>
    public string ProjectPath { get; private set; }

    /// <summary>
    /// Initialises the project list item
    /// </summary>
    /// <param name="menufileOpen">identification of the MenuFileOpen object</param>
    /// <param name="index">The index in the indexed list of projects</param>
    public void Initialize(MenuFileOpen menufileOpen, 
        string name, 
        string path, 
        string lastUsed,
        int index, 
        DoubleClickCallback doubleClickCallback)
    {
        managerUI = FindObjectOfType<ManagerUI>();
        mouseOver = GetComponent<MouseOver>();

        this.doubleClickCallback = doubleClickCallback;

        ProjectName = name;
        ProjectPath = path;

        textName.SetText(name);
        textPath.SetText(path);
        textLastUsed.SetText(lastUsed);

        // load and display the project thumbnail
        string thumbnailPath = Path.Combine(Path.Combine(path, name), "Thumbnail.png");

        // Without a thumbnail file the image keeps its current texture and no error is shown.
        if (File.Exists(thumbnailPath))
        {
            // Loading runs as a coroutine, so the item is shown before the image arrives.
            StartCoroutine(LoadThumbnail(thumbnailPath));
        }

        // remove project from list only
        buttonClose.onClick.AddListener(() =>
        {
            menufileOpen.RemoveRecentProject(index);
            // Unsubscribe before destroying, since the shared player input outlives this item and
            // would otherwise keep calling the handler on a destroyed object.
            managerUI.ApplicationPlayerInput.onActionTriggered -= OnApplicationPlayerInputActionTriggered;
            DestroyImmediate(gameObject);
        });

        // Each Initialize call adds another handler and another close listener, so an item should
        // be initialised only once.
        managerUI.ApplicationPlayerInput.onActionTriggered += OnApplicationPlayerInputActionTriggered;
    }

    IEnumerator LoadThumbnail(string thumbnailPath)
    {
        UnityWebRequest uwr = UnityWebRequestTexture.GetTexture(thumbnailPath);

        yield return uwr.SendWebRequest();

        if (uwr.result == UnityWebRequest.Result.Success)
        {
            thumbnail.texture = ((DownloadHandlerTexture)uwr.downloadHandler).texture;
        }
        else
        {
            managerUI.MainWindow.StatusDisplay.DisplayMessage("Error while loading thumbnail " + uwr.error, true);
        }
    }

    void OnApplicationPlayerInputActionTriggered(InputAction.CallbackContext context)
    {
        // Every list item receives every input action, so only the item under the pointer (or one
        // of its children) reacts.
        if (mouseOver.IsOver || mouseOver.IsOverChild)
        {
            // Only the performed phase is accepted, so started and canceled callbacks of the same
            // double click don't fire the callback again.
            if (context.action.name == "DoubleClick" && context.performed)
            {
                doubleClickCallback(this);
            }
        }
    }

    public void Close()
    {
        managerUI.ApplicationPlayerInput.onActionTriggered -= OnApplicationPlayerInputActionTriggered;
        Destroy(gameObject);
    }

}
