/*
 * Shows a one-off message box: DisplayMessage sets the texts, lifts the canvas to sorting order
 * 1000, applies an error title style on request and rebuilds layout; OK or Close destroys the
 * object.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ModalBox : MonoBehaviour
{
    [SerializeField] private TMP_Text textTitle;
    [SerializeField] private TMP_Text textMsg;
    [SerializeField] private Button buttonOk;

    public void DisplayMessage(string title, string msg, bool error)
    {
        buttonOk.onClick.AddListener(() =>
        {
            Close();
        });

        GetComponent<Canvas>().sortingOrder = 1000;

        textTitle.SetText(title);

        if(error)
        {
            textTitle.textStyle = textTitle.styleSheet.GetStyle("Window Title Error");
        }

        textMsg.text = msg;

        // Each child is rebuilt, then the root, so text-driven sizes settle.
        foreach (var rectTransform in GetComponentsInChildren<RectTransform>())
        {
            LayoutRebuilder.ForceRebuildLayoutImmediate(rectTransform);
        }

        LayoutRebuilder.ForceRebuildLayoutImmediate(GetComponent<RectTransform>());
    }

    public void Close()
    {
        Destroy(gameObject);
    }
}
