/*
 * Drives the highlight overlays of a control panel button. Preview, program and blink highlights
 * are GameObjects that callers switch on or off. While the blink highlight is active, Update fades
 * its image in and out.
 */
using UnityEngine;
using UnityEngine.UI;

public class ControlPanelButton : MonoBehaviour
{ 
    [SerializeField]
    private Button      button;

    [SerializeField]
    private GameObject  highlightPreview;

    [SerializeField]
    private GameObject  highlightProgam;

    [SerializeField]
    private GameObject  highlightBlink;

    /// <summary>
    /// Length in seconds of one fade, in or out; a full blink cycle takes twice this.
    /// </summary>
    [SerializeField]
    private float blinkTime = 0.5f;

    private bool        blinkPhase;
    private float       blinkCounter;
    private Image       blinkImage;
    private Color       blinkColor;

    public Button       Button { get; set; }

    private void Awake()
    {
        Button = button;

        blinkImage = highlightBlink.GetComponent<Image>();
        // The starting color is cached so each frame scales it afresh instead of compounding
        // fades.
        blinkColor = blinkImage.color;
    }

    public void SetPreview(bool value)
    {
        highlightPreview.SetActive(value);
    }

    public void SetProgram(bool value)
    {
        highlightProgam.SetActive(value);
    }

    public void SetBlinking(bool value)
    {
        highlightBlink.SetActive(value);
    }

    private void Update()
    {
        // The counter and phase persist while inactive, so blinking resumes mid-cycle.
        if (highlightBlink.activeSelf)
        {
            blinkCounter += Time.deltaTime;

            if (blinkCounter < blinkTime)
            {
                // With blinkTime 0.5 and counter 0.25, alpha is 0.5.
                float alpha = blinkCounter / blinkTime;

                if (blinkPhase)
                {
                    blinkImage.color = blinkColor * new Color(1,1,1, alpha);
    }
                else
    {
                    blinkImage.color = blinkColor * new Color(1, 1, 1, 1 -alpha);
                }
            }
            else
            {
                // The color is left unchanged on this frame; the new phase starts next frame.
                blinkCounter = 0;
                blinkPhase = !blinkPhase;
            }
        }
    }
}
