/*
 * Edits the rendering presets (volume profiles), the volume overrides of a custom preset, and the
 * render settings. Edits are never applied here: each one is queued as a ManagerCommands command.
 * The window then reacts to data events by rebuilding every editor from scratch. BuildEditors
 * always starts with CloseEditors, which removes the per-preset handlers and destroys all headers,
 * so handlers never pile up across rebuilds. Close removes the two handlers added in Initialize
 * first, so no event can trigger a rebuild while or after the window closes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Rendering.HighDefinition;
using TalteTix;

public class RenderingWindow : Window
{
    [SerializeField]
    private Button buttonCopyPreset;
    [SerializeField]
    private Button buttonDeletePreset;
    [SerializeField]
    private Toggle toggleVisualEnvironment;
    [SerializeField]
    private DisableVisualEnvironment disableVisualEnvironment;
    [SerializeField]
    private Transform contentEditors;

    private DataRenderSettings dataRenderSettings;
    /// <summary>
    /// This is a snapshot of RenderingPresets taken at each build. The preset dropdown's index i
    /// refers to presets[i], and this list also records which presets have a name handler to
    /// remove.
    /// </summary>
    private List<DataVolumeProfile> presets = new List<DataVolumeProfile>();
    private DataVolumeProfile activePreset;
    /// <summary>
    /// Holds every header created through AddEditorHeader, nested ones included, in creation order,
    /// so CloseEditors can reach all of them.
    /// </summary>
    private List<ParameterEditorHeader> editorHeaders = new List<ParameterEditorHeader>();
    private ContextualMenu popUpAddVolumeOverride;

    public override void Initialize(string windowName, ClickCallback clickCallback, CloseCallback closeCallback, int fullScreenTargetNumber = 0)
    {
        base.Initialize(windowName, clickCallback, closeCallback, fullScreenTargetNumber);

        dataRenderSettings = ManagerRenderSettings.DataRenderSettings;

        // The lambda reads the activePreset field when it is clicked, so after a rebuild it acts
        // on the newly active preset.
        buttonCopyPreset.onClick.AddListener(() =>
        {
            ManagerCommands.AddCommand(new ManagerCommands.CreateCustomRenderingPresetFromPreset(activePreset));
        });
        buttonDeletePreset.onClick.AddListener(() =>
        {
            ManagerCommands.AddCommand(new ManagerCommands.DeleteCustomRenderingPreset(activePreset.Id));
        });
        toggleVisualEnvironment.onValueChanged.AddListener((bool value) =>
        {
            if (value)
                disableVisualEnvironment.TurnOnVisualEnvironment();
            else
                disableVisualEnvironment.TurnOffVisualEnvironment();
        });

        dataRenderSettings.RenderingPresetsChanged += OnRenderingPresetsChanged;
        // Changing the active preset and changing the preset list both lead to the same full
        // rebuild. The event arguments are ignored.
        dataRenderSettings.RenderingPresetActiveIdChanged += OnRenderingPresetsChanged;

        BuildEditors();

        Initialized = true;
    }

    // A custom preset is one made from another: neither the first (default) preset nor one imported from the scene
    private bool IsCustomPreset(DataVolumeProfile dataVolumeProfile)
    {
        // IndexOf returns -1 for a preset that is not in the list, so such a preset is not custom
        // either. For example, with presets [default, imported, copy] only the copy at index 2
        // counts, and only if Imported is false.
        return !dataVolumeProfile.Imported && dataRenderSettings.RenderingPresets.IndexOf(dataVolumeProfile) > 0;
    }

    private void BuildEditors()
    {
        // The old presets are unsubscribed and the old headers destroyed before new ones are made.
        // Without this, every rebuild would add duplicate handlers and duplicate editors.
        CloseEditors();

        presets.AddRange(dataRenderSettings.RenderingPresets);
        foreach (DataVolumeProfile preset in presets)
            preset.GetSettingName().ValueChanged += OnRenderingPresetsChanged;

        activePreset = dataRenderSettings.GetActiveRenderingPreset();
        activePreset.DataVolumeOverridesListChanged += OnRenderingPresetsChanged;
        // Only a custom preset gets the delete button, the name editor and the overrides editor.
        bool custom = IsCustomPreset(activePreset);

        buttonDeletePreset.interactable = custom;
        // The toggle is on unless the preset has a profile that holds a VisualEnvironment which is
        // inactive; a preset with no profile therefore shows on. SetIsOnWithoutNotify keeps the
        // listener in Initialize from turning the environment on or off during the build.
        toggleVisualEnvironment.SetIsOnWithoutNotify(!(activePreset.VolumeProfile != null && activePreset.VolumeProfile.TryGet(out VisualEnvironment visualEnvironment) && !visualEnvironment.active));

        // Preset: the list of presets and the name of a custom one
        ParameterEditorHeader presetEditorHeader = AddEditorHeader("Preset", contentEditors, false, false);
        List<string> presetNames = presets.ConvertAll(preset => preset.GetName());
        // The names come from the same presets list in the same order, so the selected value maps
        // straight back to presets[value].
        presetEditorHeader.ParametersEditorBuilder.BuildParameterEditor(new DataParameterList("Preset", "preset", presetNames, presets.IndexOf(activePreset)),
            delegate { }, (DataParameter dataParameterResult) =>
            {
                ManagerCommands.AddCommand(new ManagerCommands.SetRenderingPreset(presets[(dataParameterResult as DataParameterList).Value].Id));
            });
        if (custom)
        {
            presetEditorHeader.ParametersEditorBuilder.BuildParameterEditor(activePreset.GetSettingName(),
                delegate { }, (DataParameter dataParameterResult) =>
                {
                    // activePreset is read when the name is committed, not when the editor was
                    // built.
                    ManagerCommands.AddCommand(new ManagerCommands.SetRenderingPresetName(activePreset.Id, (dataParameterResult as DataParameterString).Value));
                }, activePreset.Id);

            BuildVolumeOverridesEditor();
        }

        // Render settings
        ParameterEditorHeader renderSettingsEditorHeader = AddEditorHeader("Render settings", contentEditors, false, false);
        foreach (DataParameter setting in dataRenderSettings.Settings)
        {
            renderSettingsEditorHeader.ParametersEditorBuilder.BuildParameterEditor(setting,
                delegate { }, (DataParameter dataParameterResult) =>
                {
                    ManagerCommands.AddCommand(new ManagerCommands.SetRenderSetting(dataParameterResult));
                }, dataRenderSettings.Id);
        }

        RebuildContentLayout();
    }

    private void BuildVolumeOverridesEditor()
    {
        ParameterEditorHeader overridesEditorHeader = AddEditorHeader("Overrides", contentEditors, false, true);
        // This guard stops a second add menu from opening while one is still referenced.
        overridesEditorHeader.AddPressedCallBack = () =>
        {
            if (popUpAddVolumeOverride == null)
                OpenPopUpAddVolumeOverride();
        };

        // A local copy is captured by the callbacks below, so each command names the preset these
        // editors were built for.
        DataVolumeProfile preset = activePreset;
        foreach (DataVolumeOverride dataVolumeOverride in preset.DataVolumeOverrides)
        {
            // Each override header is nested in the overrides header's list content. It opens or
            // closes according to the override's stored ShowContent.
            ParameterEditorHeader overrideEditorHeader = AddEditorHeader(dataVolumeOverride.GetName(), overridesEditorHeader.ParametersEditorBuilder.ListContent, true, false, dataVolumeOverride.ShowContent);
            overrideEditorHeader.ToggleShowContentChangedCallBack = (bool value) =>
            {
                // Folding only updates the data; no command is queued and nothing is rebuilt.
                dataVolumeOverride.ShowContent = value;
            };
            overrideEditorHeader.ResetPressedCallBack = () =>
            {
                ManagerCommands.AddCommand(new ManagerCommands.ResetCustomRenderingPresetOverrideProperties(preset, dataVolumeOverride));
            };
            overrideEditorHeader.RemovePressedCallBack = () =>
            {
                ManagerCommands.AddCommand(new ManagerCommands.RemoveVolumeOverride(preset, dataVolumeOverride));
            };

            foreach (DataParameter property in dataVolumeOverride.Properties)
            {
                overrideEditorHeader.ParametersEditorBuilder.BuildParameterEditor(property,
                    delegate { }, (DataParameter dataParameterResult) =>
                    {
                        ManagerCommands.AddCommand(new ManagerCommands.SetVolumeOverrideProperty(preset, dataVolumeOverride, dataParameterResult));
                    }, dataVolumeOverride.Id);
            }
        }
    }

    // The menu of the overrides that the code knows, each added to the custom preset
    private void OpenPopUpAddVolumeOverride()
    {
        // The prefab path includes the language code, so each language has its own menu prefab.
        // The menu is parented to this window.
        popUpAddVolumeOverride = (Instantiate(Resources.Load("UI/" + ManagerApplication.DataApplication.GetLanguage() + "/RenderingWindow/PopUpAddVolumeOverride"), transform) as GameObject).GetComponent<ContextualMenu>();
        popUpAddVolumeOverride.Initialize();

        ParametersEditorBuilder parametersEditorBuilder = popUpAddVolumeOverride.Content.GetComponentInChildren<ParametersEditorBuilder>();
        parametersEditorBuilder.Initialize();
        DataVolumeProfile preset = activePreset;
        foreach (string volumeOverrideName in DataVolumeOverride.GetDataVolumeOverrideNames())
        {
            // One button per override name. Each click queues AddVolumeOverride on the preset
            // captured above, and the button's GameObject takes the override name.
            parametersEditorBuilder.AddButton(volumeOverrideName, () =>
            {
                ManagerCommands.AddCommand(new ManagerCommands.AddVolumeOverride(preset, volumeOverrideName));
            }).gameObject.name = volumeOverrideName;
        }

        popUpAddVolumeOverride.RebuildContentLayout();
    }

    private ParameterEditorHeader AddEditorHeader(string label, Transform content, bool resetAndRemoveEnable, bool addEnable, bool showContent = true)
    {
        // Headers are instantiated from a shared prefab under the given content transform, which
        // can be the window or a parent header's list.
        ParameterEditorHeader editorHeader = (Instantiate(Resources.Load("UI/Common/ParameterEditors/ParameterEditorHeader"), content) as GameObject).GetComponent<ParameterEditorHeader>();
        editorHeader.gameObject.name = label;
        // The single resetAndRemoveEnable flag fills three of the header's options, so one choice
        // switches them on or off together.
        editorHeader.Initialize(label, resetAndRemoveEnable, false, resetAndRemoveEnable, false, addEnable, resetAndRemoveEnable, showContent);
        editorHeaders.Add(editorHeader);
        return editorHeader;
    }

    private void CloseEditors()
    {
        foreach (DataVolumeProfile preset in presets)
            preset.GetSettingName().ValueChanged -= OnRenderingPresetsChanged;

        presets.Clear();

        // activePreset is null only before the first build.
        if (activePreset != null)
            activePreset.DataVolumeOverridesListChanged -= OnRenderingPresetsChanged;

        if (popUpAddVolumeOverride != null)
            popUpAddVolumeOverride.Close();

        // The headers inside another are closed with it
        for (int i = editorHeaders.Count - 1; i >= 0; i--)
            editorHeaders[i].Close();

        editorHeaders.Clear();
    }

    /// <summary>
    /// Every event this window listens to ends up here and causes a full rebuild. The sender and
    /// arguments are not used.
    /// </summary>
    private void OnRenderingPresetsChanged(System.Object obj, EventArgs args)
    {
        BuildEditors();
    }

    public override void Close()
    {
        dataRenderSettings.RenderingPresetsChanged -= OnRenderingPresetsChanged;
        dataRenderSettings.RenderingPresetActiveIdChanged -= OnRenderingPresetsChanged;

        CloseEditors();

        base.Close();
    }
}
