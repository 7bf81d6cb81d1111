/*
 * Fades a CanvasGroup toward a target alpha each frame. Initialize must run first: it fetches the
 * group and starts it hidden, and Update does nothing until then.
 */
using UnityEngine;

[RequireComponent(typeof(CanvasGroup))]
public class UiFadeCanvas : MonoBehaviour
{
    [SerializeField] private float fadeDuration = 0.15f;

    private CanvasGroup canvasGroup;
    private float targetAlpha;

    public void Initialize()
    {
        canvasGroup = GetComponent<CanvasGroup>();
        canvasGroup.alpha = 0;
        targetAlpha = 0;
    }

    public void SetVisibility(bool visible)
    {
        targetAlpha = visible ? 1 : 0;
        canvasGroup.interactable = visible;
        canvasGroup.blocksRaycasts = visible;
    }

    void Update()
    {
        if (canvasGroup != null && canvasGroup.alpha != targetAlpha)
        {
            // The step per frame is unscaled delta time divided by fadeDuration, so with the
            // default 0.15 s a full fade from 0 to 1 takes 0.15 s, even when the time scale is
            // zero.
            canvasGroup.alpha = Mathf.MoveTowards(canvasGroup.alpha, targetAlpha, Time.unscaledDeltaTime / fadeDuration);
        }
    }
}
