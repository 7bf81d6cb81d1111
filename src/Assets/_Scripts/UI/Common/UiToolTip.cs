/*
 * Shows a tooltip text while the pointer is over this object, but only while a non-empty message
 * is set. The text starts hidden.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

public class UiToolTip : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    [SerializeField] private TMP_Text textToolTip;

    private string message = "";

    void Start()
    {
        textToolTip.gameObject.SetActive(false);
    }

    public void SetMessage(string message)
    {
        this.message = message;
        textToolTip.SetText(message);

        // Clearing the message hides a tooltip already on screen. A new non-empty message appears
        // only at the next pointer enter.
        if (message == "")
        {
            textToolTip.gameObject.SetActive(false);
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        textToolTip.gameObject.SetActive(message != "");
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        textToolTip.gameObject.SetActive(false);
    }
}
