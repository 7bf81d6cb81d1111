/*
 * Shows every application setting as an editor and writes each edited value back to the
 * application data. The settings are saved to storage on every single change, so there is no apply
 * or cancel step. The editors are built once in Initialize, and Close closes them before the base
 * window closes.
 */
using UnityEngine;
using TalteTix;

public class PreferencesWindow : Window
{
    [SerializeField]
    private ParametersEditorBuilder parametersEditorBuilder;

    public override void Initialize(string windowName, ClickCallback clickCallback, CloseCallback closeCallback, int fullScreenTargetNumber = 0)
    {
        base.Initialize(windowName, clickCallback, closeCallback, fullScreenTargetNumber);

        parametersEditorBuilder.Initialize();

        // The builder shows the settings marked ShowOnEditor, each in the header of its group
        foreach (DataParameter setting in ManagerApplication.DataApplication.Settings)
        {
            // The empty delegate is the builder's first callback. The second one commits the
            // result, and the id of the application data is passed along with it.
            parametersEditorBuilder.BuildParameterEditor(setting,
                delegate { }, (DataParameter dataParameterResult) =>
                {
                    ManagerApplication.DataApplication.SetSetting(dataParameterResult);
                    // Saving right after SetSetting keeps the stored settings in step with what
                    // the editor shows, even if the application exits without closing this window.
                    ManagerApplication.SaveSettings();
                }, ManagerApplication.DataApplication.Id);
        }

        RebuildContentLayout();

        // Initialized is set only once the editors exist and the layout has been rebuilt.
        Initialized = true;
    }

    public override void Close()
    {
        parametersEditorBuilder.CloseEditors();

        base.Close();
    }
}
