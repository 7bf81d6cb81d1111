/*
 * Puts a status message in an input field and briefly tints the field: red for an error, blue
 * otherwise. After one second it returns to gray.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class StatusDisplay : MonoBehaviour
{

    [SerializeField] private TMP_InputField textMessage;

    public void DisplayMessage(string message, bool error = false)
    {
        textMessage.text = message;
        // Unity cannot start a coroutine on an inactive object, so the text is still updated but
        // the tint is skipped.
        if (gameObject.activeSelf)
        {
            StartCoroutine(Hihlight(error));
        }
    }

    public void Clear()
    {
        textMessage.text = "";
    }

    IEnumerator Hihlight(bool error)
    {
        if (this.gameObject.activeSelf)
        {
            ColorBlock colors = textMessage.colors;
            if (error)
            {
                colors.normalColor = Color.red;
                colors.highlightedColor = Color.red;
            }
            else
            {
                colors.normalColor = new Color(0.07450981f,0.4509804f,0.8980393f,1); // #1373E5FF
                colors.highlightedColor = new Color(0.07450981f, 0.4509804f, 0.8980393f, 1); // #1373E5FF
            }
            textMessage.colors = colors;

            // A new message inside this second starts another coroutine; whichever finishes last
            // sets the gray.
            yield return new WaitForSeconds(1f);
            colors.normalColor = Color.gray;
            colors.highlightedColor = Color.gray;
            textMessage.colors = colors;
        }
    }

}
