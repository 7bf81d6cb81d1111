/*
 * Window that hosts an OutputView for the mixer at a given list index. The window title follows
 * that mixer's name. InitializeOutputView must be called after Initialize. It subscribes to name
 * changes, and Close removes that subscription.
 */
using System;
using UnityEngine;

public class OutputWindow : Window
{
    [SerializeField]
    private OutputView outputView;

    private int outputIndex;

    public override void Initialize(string windowName, ClickCallback clickCallback, CloseCallback callback, int fullScreenTargetNumber = 0)
    {
        base.Initialize(windowName, clickCallback, callback, fullScreenTargetNumber);
    }

    public void InitializeOutputView(int outputIndex)
    {
        this.outputIndex = outputIndex;

        UpdateTitle();

        outputView.Initialize(outputIndex);

        ManagerMixers.Mixers[outputIndex].GetSettingName().ValueChanged += OnNameChanged;
    }

    private void UpdateTitle()
    {
        string title = ManagerMixers.Mixers[outputIndex].GetSettingName().Value;

        // The title is written both to the stored layout entry for this window and to the visible
        // title.
        ManagerUI.GetCurrentLayout().GetWindow(WindowName).Title = title;

        SetTitle(title);
    }

    private void OnNameChanged(System.Object obj, EventArgs args)
    {
        UpdateTitle();
    }

    public override void Close()
    {
        // The index is checked against the current count, because the mixer list may have shrunk
        // since the window was opened. Past the end, there is no handler to remove.
        if (outputIndex < ManagerMixers.Mixers.Count)
            ManagerMixers.Mixers[outputIndex].GetSettingName().ValueChanged -= OnNameChanged;

        outputView.Close();

        base.Close();
    }
}
