/*
 * Shows one entry of a library list, holding any item object with its label and optional
 * thumbnail. It reports a toggle turning on through the activated callback and a double-click
 * through the shared player input. Initialize must run before input arrives, and Close detaches
 * the input handler.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using TMPro;
using TalteTix;

public class LibraryListItem : MonoBehaviour
{
    public Toggle Toggle;

    [SerializeField] private Texture2D texture2DDefaultThumbnail;
    [SerializeField] private Image imageThumbnail;
    [SerializeField] private TMP_Text itemLabel;

    public delegate void ActivatedCallback(LibraryListItem libraryListItem);
    public delegate void DoubleClickCallback(LibraryListItem libraryListItem);

    public object Item;
    private ManagerUI managerUI;
    private DoubleClickCallback doubleClickCallback;
    private MouseOver mouseOver;

    //--
    public void Initialize<T>(T item, string label, Texture thumbnail, ActivatedCallback activatedCallback, DoubleClickCallback doubleClickCallback)
    {
        Item = item;
        this.doubleClickCallback = doubleClickCallback;
        managerUI = FindObjectOfType<ManagerUI>();
        mouseOver = GetComponent<MouseOver>();

        // Only the change to on calls the activated callback; turning the toggle off is ignored.
        Toggle.onValueChanged.AddListener(delegate (bool value)
        {
            if (value)
            {
                activatedCallback(this);
            }
        });

        itemLabel.SetText(label);

        if (thumbnail != null)
        {
            imageThumbnail.sprite = Sprite.Create((Texture2D)thumbnail, new Rect(0f, 0f, thumbnail.width, thumbnail.height), new Vector2(0.5f, 0.5f));
        }
        else
        {
            // With no thumbnail, the image's parent container is hidden, not just the image.
            imageThumbnail.gameObject.transform.parent.gameObject.SetActive(false);
        }

        managerUI.ApplicationPlayerInput.onActionTriggered += OnApplicationPlayerInputActionTriggered;
    }

    private void OnApplicationPlayerInputActionTriggered(InputAction.CallbackContext context)
    {
        // Every item receives each input action, but only the one MouseOver reports under the
        // pointer reacts to a performed double-click.
        if (mouseOver.IsOver || mouseOver.IsOverChild)
        {
            if (context.action.name == "DoubleClick" && context.performed)
            {
                doubleClickCallback(this);
            }
        }
    }

    //--
    public void Close()
    {
        // Unsubscribing first keeps the shared input from calling into a destroyed item.
        managerUI.ApplicationPlayerInput.onActionTriggered -= OnApplicationPlayerInputActionTriggered;

        Destroy(gameObject);
    }
}
