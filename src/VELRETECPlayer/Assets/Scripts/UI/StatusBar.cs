/*
 * Status bar window with the status message display, the FPS readout and a label naming the window
 * under the mouse. Initialize exposes the status display and starts the FPS display; Update
 * refreshes the label each frame.
 */
using TMPro;
using UnityEngine;

public class StatusBar : Window
{
    public StatusDisplay StatusDisplay { get; private set; }
    [SerializeField] private TMP_Text textMouseOverInfo;
    [SerializeField] private StatusDisplay statusDisplay;
    [SerializeField] private FpsDisplay  fpsDisplay;
    public override void Initialize(string windowName, ClickCallback clickCallback, CloseCallback closeCallback, int fullScreenTargetNumber = 0)
    {
        base.Initialize(windowName, clickCallback, closeCallback, fullScreenTargetNumber);
        // Replaces whatever name the base call stored, so this window is always named "StatusBar".
        WindowName = "StatusBar";
        StatusDisplay = statusDisplay;
        fpsDisplay.Initialize();
    }

    void Update()
    {
        if (ManagerUI.MouseOverWindow != null)
        {
            textMouseOverInfo.SetText(StringConverter.ToProperCase(ManagerUI.MouseOverWindow.WindowName));
        }
        else
        {
            textMouseOverInfo.SetText("");
        }
    }
}
