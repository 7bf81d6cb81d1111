/*
 * Builds and maintains a settings editor, shown as a contextual menu, for one control panel item
 * of the current layout. Initialize looks the item up by id and fills four local dropdown
 * parameters (shortcut, source, group and macro command) from the managers. BuildEditor then
 * creates a header whose builder renders the item's own settings plus those dropdowns. No edit is
 * applied directly: each change is queued through ManagerCommands with the item id. A dropdown
 * index is mapped back to a value through the parallel sourceList, groupList and commandList, so
 * each list must stay in the same order as the names shown.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ControlPanelItemSettings : ContextualMenu
{
    /// <summary>
    /// Item being edited, resolved once in Initialize and read by every callback, so Initialize
    /// must run before BuildEditor or any update method.
    /// </summary>
    TalteTix.DataControlPanelItem item;

    ParameterEditorHeader parameterEditorHeader;
    /// <summary>
    /// Nested header created only for trigger-macro items to hold their command list; it stays null
    /// for every other item type.
    /// </summary>
    ParameterEditorHeader parameterEditorHeaderMacros;

    /// <summary>
    /// Local dropdowns shown in place of the item's own shortcut, sourceId and groupId settings,
    /// which BuildEditor skips. Their selected index is turned back into a value before it is sent
    /// as a command.
    /// </summary>
    TalteTix.DataParameterList dataParameterListShortcut;
    TalteTix.DataParameterList dataParameterListSource;
    TalteTix.DataParameterList dataParameterListGroup;
    TalteTix.DataParameterList dataParameterListCommand;
    /// <summary>
    /// Parallel to the Values of the source and group dropdowns. Entry 0 is always ("None",
    /// Guid.Empty), so dropdown index N maps to list[N].Item2.
    /// </summary>
    List<(string, Guid)> sourceList;
    List<(string, Guid)> groupList;
    /// <summary>
    /// Pairs of display name and command line. Only the names reach the Add command dropdown, and
    /// index 0 is an empty placeholder.
    /// </summary>
    List<(string, string)> commandList;

    /// <summary>
    /// The base Initialize runs first. The lists are then created and filled before BuildEditor,
    /// because the dropdowns it builds read their Values and Value. The handlers subscribed last
    /// keep the header label and the shortcut and source dropdown data in step with later changes
    /// to the item.
    /// </summary>
    public void Initialize(Guid itemId)
    {
        Initialize();

        item = ManagerControlPanel.GetCurrentLayout().GetItem(itemId);

        // Created empty; the Update methods below replace Values and Value before the editor is
        // built.
        dataParameterListShortcut = new TalteTix.DataParameterList("Shortcut", "shortcut", new List<string>(), 0);
        dataParameterListSource = new TalteTix.DataParameterList("Source", "sourceId", new List<string>(), 0);
        dataParameterListGroup = new TalteTix.DataParameterList("Group", "groupId", new List<string>(), 0);
        dataParameterListCommand = new TalteTix.DataParameterList("Add command", "command", new List<string>(), 0);

        sourceList = new List<(string, Guid)>();
        groupList = new List<(string, Guid)>();
        commandList = new List<(string, string)>();

        UpdateShortcutList();
        UpdateSourceList();
        UpdateGroupList();
        UpdateCommandList();

        BuildEditor();

        // Only name, shortcut and source changes are observed; Close removes these same three
        // handlers.
        item.GetSettingName().ValueChanged += new EventHandler(OnNameValueChanged);
        item.GetSettingShortcut().ValueChanged += new EventHandler(OnShortcutValueChanged);
        item.GetSettingSourceId().ValueChanged += new EventHandler(OnSourceIdValueChanged);
    }

    /// <summary>
    /// Creates the header prefab under Content and one editor for each setting that is not filtered
    /// out. It then adds the shortcut, source and group dropdowns when the matching item setting
    /// has ShowOnEditor set, and a nested Commands section for trigger-macro items. RebuildEditor
    /// calls it again after closing the old headers.
    /// </summary>
    void BuildEditor()
    {
        var pEditorHeader = Instantiate(Resources.Load("UI/Common/ParameterEditors/ParameterEditorHeader"), Content) as GameObject;
        parameterEditorHeader = pEditorHeader.GetComponent<ParameterEditorHeader>();
        // The remove button is offered unless the item has DeleteDisabled set.
        parameterEditorHeader.Initialize(item.GetName(), false, false, false, true, false, !item.DeleteDisabled, true, true, null, Guid.Empty);
        // The menu closes right after the delete command is added, since the item it edits is
        // being removed.
        parameterEditorHeader.RemovePressedCallBack = () => { 
            ManagerCommands.AddCommand(new ManagerCommands.DeleteControlPanelItem(item.Id));
            Close();
         };
        // Moves are queued as commands and the menu stays open.
        parameterEditorHeader.MoveDownPressedCallBack = () => { 
            ManagerCommands.AddCommand(new ManagerCommands.MoveControlPanelItemDown(item.Id));
        };
        parameterEditorHeader.MoveUpPressedCallBack = () => { 
            ManagerCommands.AddCommand(new ManagerCommands.MoveControlPanelItemUp(item.Id));
        };

        foreach (var setting in item.Settings)
        {
            // The triggerIndex choices are refilled from the current triggers on every build, so
            // they follow triggers added or removed since the last build. The stored index itself
            // is not touched.
            if(setting.Name == "triggerIndex")
            {
                (setting as TalteTix.DataParameterList).Values.Clear();
                foreach(var trigger in ManagerControlPanel.GetTriggers())
                {
                    (setting as TalteTix.DataParameterList).Values.Add(trigger.GetName());
                }
            }

            // shortcut, sourceId and groupId are skipped here because the local dropdowns built
            // below edit them.
            if (setting.Name != "shortcut" && setting.Name != "sourceId" && setting.Name != "groupId")
            {
                // A private group's name is hidden, and divIndex is shown only for group items.
                // The type checks use exact GetType equality, so subclasses of
                // DataControlPanelGroup are not treated as groups.
                if (!(setting.Name == "name" && item.GetType() == typeof(TalteTix.DataControlPanelGroup) && (item as TalteTix.DataControlPanelGroup).PrivateGroup) 
                    && !(setting.Name == "divIndex" && item.GetType() != typeof(TalteTix.DataControlPanelGroup)))
                {
                    // The first callback does nothing; the second queues a
                    // SetControlPanelItemSetting carrying the edited parameter.
                    parameterEditorHeader.ParametersEditorBuilder.BuildParameterEditor(setting, (dataParameter) => { }, (dataParameter) =>
                    {   
                        ManagerCommands.AddCommand(new ManagerCommands.SetControlPanelItemSetting(item.Id, dataParameter));
                    },
                      item.Id);
                }
            }
        }

        if (item.GetSettingShortcut().ShowOnEditor)
        {
            parameterEditorHeader.ParametersEditorBuilder.BuildParameterEditor(dataParameterListShortcut, (dataParameter) => { }, (dataParameter) =>
            {
                // Index -1 means nothing is selected and stores an empty shortcut. Any other index
                // picks from GetShortcutNameList, which must be in the same order as the
                // GetShortcutAffectationList used for the dropdown Values.
                var index = (dataParameter as TalteTix.DataParameterList).Value;
                var shortcut = "";
                if (index > -1)
                {
                    shortcut = ManagerShortcuts.GetCurrentShortcutLayout().GetShortcutNameList()[index];
                }
                ManagerCommands.AddCommand(new ManagerCommands.SetControlPanelItemSetting(item.Id, new TalteTix.DataParameterString("shortcut", shortcut)));
            },
              item.Id);
        }
        if (item.GetSettingSourceId().ShowOnEditor)
        {
            parameterEditorHeader.ParametersEditorBuilder.BuildParameterEditor(dataParameterListSource, (dataParameter) => { }, (dataParameter) =>
            {
                // Example: with sourceList [None, CamA, CamB], index 2 sends CamB's id, while
                // index 0 sends Guid.Empty just like -1.
                var index = (dataParameter as TalteTix.DataParameterList).Value;
                var id = Guid.Empty;
                if (index > -1)
                {
                    id = sourceList[index].Item2;
                }
                ManagerCommands.AddCommand(new ManagerCommands.SetControlPanelItemSetting(item.Id, new TalteTix.DataParameterGuid("sourceId", id)));
            },
              item.Id);
        }
        if (item.GetSettingGroupId().ShowOnEditor)
        {
            parameterEditorHeader.ParametersEditorBuilder.BuildParameterEditor(dataParameterListGroup, (dataParameter) => { }, (dataParameter) =>
            {
                // Same mapping as the source dropdown, using groupList; index 0 or -1 clears the
                // group with Guid.Empty.
                var index = (dataParameter as TalteTix.DataParameterList).Value;
                var id = Guid.Empty;
                if (index > -1)
                {
                    id = groupList[index].Item2;
                }
                ManagerCommands.AddCommand(new ManagerCommands.SetControlPanelItemSetting(item.Id, new TalteTix.DataParameterGuid("groupId", id)));
            },
              item.Id);
        }

        // Exact type match. Only trigger-macro items get the Commands header, which is parented
        // under the main header's builder transform.
        if(item.GetType() == typeof(TalteTix.DataControlPanelTriggerMacro))
        {
            var pEditorHeaderMacros = Instantiate(Resources.Load("UI/Common/ParameterEditors/ParameterEditorHeader"), parameterEditorHeader.ParametersEditorBuilder.transform) as GameObject;
            parameterEditorHeaderMacros = pEditorHeaderMacros.GetComponent<ParameterEditorHeader>();
            parameterEditorHeaderMacros.Initialize("Commands", false, false, false, false, false, false, true, true, null, Guid.Empty);
            
            parameterEditorHeaderMacros.ParametersEditorBuilder.BuildParameterEditor(dataParameterListCommand, (dataParameter) => { }, (dataParameter) =>
            {
                // A chosen entry becomes a string parameter that carries the display name and the
                // command line. The editor is then rebuilt so the new command shows up in the list
                // below.
                var index = (dataParameter as TalteTix.DataParameterList).Value;
                if (index > -1)
                {
                    var dataParameterString = new TalteTix.DataParameterString(commandList[index].Item1, "command", commandList[index].Item2);
                    ManagerCommands.AddCommand(new ManagerCommands.AddMacroCommand(item.Id, dataParameterString));
                    RebuildEditor();
                }
            },
              item.Id);

            // Each existing macro command gets an editable field. An edit relabels the parameter
            // Custom before SetMacroCommand is queued. A delete queues DeleteMacroCommand by the
            // parameter's Id and rebuilds the editor.
            foreach (var command in (item as TalteTix.DataControlPanelTriggerMacro).Commands)
            {
                parameterEditorHeaderMacros.ParametersEditorBuilder.AddInputField(command, (dataParameter) =>
                {
                    dataParameter.Label = "Custom";
                    ManagerCommands.AddCommand(new ManagerCommands.SetMacroCommand(item.Id, dataParameter as TalteTix.DataParameterString));
                },
                (dataParameter) =>
                {
                    ManagerCommands.AddCommand(new ManagerCommands.DeleteMacroCommand(item.Id, dataParameter.Id));
                    RebuildEditor();
                },
                  item.Id, true);
            }
        }

        // Runs last so the layout covers every editor just added.
        RebuildContentLayout();
    }

    /// <summary>
    /// Called only from the macro callbacks, where parameterEditorHeaderMacros exists. Both headers
    /// are closed before the fresh build so the editors are not created twice.
    /// </summary>
    void RebuildEditor()
    {
        parameterEditorHeader.Close();
        parameterEditorHeaderMacros.Close();
        BuildEditor();
    }

    /// <summary>
    /// Rebuilds the source choices for the item's exact type: None first, then the objects of the
    /// matching manager in manager order. Any other item type gets only None.
    /// </summary>
    void UpdateSourceList()
    {
        sourceList.Clear();
        sourceList.Add(("None", Guid.Empty));
        
        if(item.GetType() == typeof(TalteTix.DataControlPanelSourceVirtualCamera))
        {
            foreach(var obj in ManagerObjectsVirtualCameras.VirtualCameras)
            {
                sourceList.Add((obj.GetName(), obj.Id));
            }
        }
        else if(item.GetType() == typeof(TalteTix.DataControlPanelSourceMediaPlayer) 
            || item.GetType() == typeof(TalteTix.DataControlPanelTriggerMediaPlayer) 
            || item.GetType() == typeof(TalteTix.DataControlPanelTransportBarMediaPlayer))
        {
            foreach (var mediaPlayer in ManagerMediaPlayers.MediaPlayers)
            {
                sourceList.Add((mediaPlayer.GetName(), mediaPlayer.Id));
            }
        }
        else if (item.GetType() == typeof(TalteTix.DataControlPanelSourceInput))
        {
            foreach (var input in ManagerInputs.Inputs)
            {
                sourceList.Add((input.GetName(), input.Id));
            }
        }
        else if (item.GetType() == typeof(TalteTix.DataControlPanelSourceMixer) 
            || item.GetType() == typeof(TalteTix.DataControlPanelMixer))
        {
            foreach (var mixer in ManagerMixers.Mixers)
            {
                sourceList.Add((mixer.GetName(), mixer.Id));
            }
        }
        else if (item.GetType() == typeof(TalteTix.DataControlPanelTriggerAnimation) || item.GetType() == typeof(TalteTix.DataControlPanelTransportBarAnimation))
        {
            foreach (var animation in ManagerAnimations.Animations)
            {
                sourceList.Add((animation.GetName(), animation.Id));
            }
        }

        // Value is the index whose id equals the item's source id. An id missing from the list
        // gives -1 and Guid.Empty gives 0 (None). For example, the second mixer of a mixer item
        // gives 2.
        var sourceValueList = new List<string>();
        foreach (var (name, id) in sourceList)
        {
            sourceValueList.Add(name);
        }
        dataParameterListSource.Values = sourceValueList;
        var sourceValue = sourceList.FindIndex(sourceListItem => sourceListItem.Item2 == item.GetSourceId());
        dataParameterListSource.Value = sourceValue;
    }

    /// <summary>
    /// Lists every group of the current layout after None, whatever the item type, and finds Value
    /// the same way as for sources.
    /// </summary>
    void UpdateGroupList()
    {
        groupList.Clear();
        groupList.Add(("None", Guid.Empty));

        foreach (var group in ManagerControlPanel.GetCurrentLayout().GetGroups())
        {
            groupList.Add((group.GetName(), group.Id));
        }

        var groupValueList = new List<string>();
        foreach (var (name, id) in groupList)
        {
            groupValueList.Add(name);
        }
        dataParameterListGroup.Values = groupValueList;
        var groupValue = groupList.FindIndex(groupListItem => groupListItem.Item2 == item.GetGroupId());
        dataParameterListGroup.Value = groupValue;
    }

    /// <summary>
    /// Values come from the shortcut layout's affectation list, and NullValueName labels the
    /// unselected state. Value is the layout's index for the item's current shortcut.
    /// </summary>
    void UpdateShortcutList()
    {
        dataParameterListShortcut.Values = ManagerShortcuts.GetCurrentShortcutLayout().GetShortcutAffectationList();
        dataParameterListShortcut.NullValueName = "None";
        dataParameterListShortcut.Value = ManagerShortcuts.GetCurrentShortcutLayout().GetShortcutIndex(item.GetShortcut());
    }

    /// <summary>
    /// Builds the preset macro commands in a fixed order: preview routing for virtual cameras,
    /// media players and inputs (to each mixer, then to all mixers), mixer to another mixer, play
    /// for animations and media players, cut and fade for each mixer, then all-mixer transitions.
    /// Sources and mixers are referenced by their index in the managers' lists, not by id. Example:
    /// 2 cameras and 3 mixers give 2 × (3 + 1) = 8 camera entries.
    /// </summary>
    void UpdateCommandList()
    {
        // Placeholder at index 0, so the preset entries start at index 1.
        commandList.Add(("", ""));
        var mixersCount = ManagerMixers.Mixers.Count;
        for (int i=0; i< ManagerObjectsVirtualCameras.VirtualCameras.Count; i++)
        {
            for (int j = 0; j < mixersCount; j++)
            {
                var commandName = ManagerObjectsVirtualCameras.VirtualCameras[i].GetName() + " to " + ManagerMixers.Mixers[j].GetName() + " preview";
                // The command line names mixer j first and source i second; for example, camera 1
                // to mixer 0 gives "setpreview: 0 virtualcamera 1".
                var commandLine = "setpreview: " + j + " virtualcamera " + i;
                commandList.Add((commandName, commandLine));
            }

            var commandNameAll = ManagerObjectsVirtualCameras.VirtualCameras[i].GetName() + " to all mixers preview";
            var commandLineAll = "setpreview: virtualcamera " + i;
            commandList.Add((commandNameAll, commandLineAll));
        }

        for (int i = 0; i < ManagerMediaPlayers.MediaPlayers.Count; i++)
        {
            for (int j = 0; j < mixersCount; j++)
            {
                var commandName = ManagerMediaPlayers.MediaPlayers[i].GetName() + " to " + ManagerMixers.Mixers[j].GetName() + " preview";
                var commandLine = "setpreview: " + j + " mediaplayer " + i;
                commandList.Add((commandName, commandLine));
            }

            var commandNameAll = ManagerMediaPlayers.MediaPlayers[i].GetName() + " to all mixers preview";
            var commandLineAll = "setpreview: mediaplayer " + i;
            commandList.Add((commandNameAll, commandLineAll));
        }

        for (int i = 0; i < ManagerInputs.Inputs.Count; i++)
        {
            for (int j = 0; j < mixersCount; j++)
            {
                var commandName = ManagerInputs.Inputs[i].GetName() + " to " + ManagerMixers.Mixers[j].GetName() + " preview";
                var commandLine = "setpreview: " + j + " input " + i;
                commandList.Add((commandName, commandLine));
            }

            var commandNameAll = ManagerInputs.Inputs[i].GetName() + " to all mixers preview";
            var commandLineAll = "setpreview: input " + i;
            commandList.Add((commandNameAll, commandLineAll));
        }

        // A mixer is never routed to its own preview, so 3 mixers add 3 × 2 = 6 entries.
        for (int i=0; i < ManagerMixers.Mixers.Count; i++)
        {
            for (int j = 0; j < mixersCount; j++)
            {
                if(j != i)
                {
                    var commandName = ManagerMixers.Mixers[i].GetName() + " to " + ManagerMixers.Mixers[j].GetName() + " preview";
                    var commandLine = "setpreview: " + j + " mixer " + i;
                    commandList.Add((commandName, commandLine));
                }
            }
        }
        

        for (int i = 0; i < ManagerAnimations.Animations.Count; i++)
        {
            var commandName = "Play " + ManagerAnimations.Animations[i].GetName();
            var commandLine = "animation: " + i + " play";
            commandList.Add((commandName, commandLine));
        }

        for (int i = 0; i < ManagerMediaPlayers.MediaPlayers.Count; i++)
        {
            var commandName = "Play " + ManagerMediaPlayers.MediaPlayers[i].GetName();
            var commandLine = "mediaplayer: " + i + " play";
            commandList.Add((commandName, commandLine));
        }

        for (int i = 0; i < ManagerMixers.Mixers.Count; i++)
        {
            var commandName = ManagerMixers.Mixers[i].GetName() + " cut";
            var commandLine = "dotransition: " + i + " cut";
            commandList.Add((commandName, commandLine));

            commandName = ManagerMixers.Mixers[i].GetName() + " fade/move";
            // The fade line ends with the same fixed 2 for every mixer and for the all-mixers
            // variant.
            commandLine = "dotransition: " + i + " fade 2";
            commandList.Add((commandName, commandLine));
        }

        // All-mixer transitions are offered only when there is more than one mixer.
        if (ManagerMixers.Mixers.Count > 1)
        {
            var commandName = "All mixers cut";
            var commandLine = "dotransition: cut";
            commandList.Add((commandName, commandLine));

            commandName = "All mixers fade/move";
            commandLine = "dotransition: fade 2";
            commandList.Add((commandName, commandLine));
        }

        // Only names go to the dropdown. The Add command callback reads the command line from
        // commandList at the same index.
        var commandValueList = new List<string>();
        foreach (var (name, line) in commandList)
        {
            commandValueList.Add(name);
        }
        dataParameterListCommand.Values = commandValueList;
    }

    /// <summary>
    /// Keeps the header title matching the item's name while the menu is open.
    /// </summary>
    void OnNameValueChanged(object obj, EventArgs args)
    {
        if (parameterEditorHeader != null)
        {
            parameterEditorHeader.SetLabel(item.GetName());
        }
    }

    /// <summary>
    /// Recomputes the shortcut dropdown's values and selection after the item's shortcut changes.
    /// </summary>
    void OnShortcutValueChanged(object obj, EventArgs args)
    {
        UpdateShortcutList();
    }

    /// <summary>
    /// Recomputes the source choices and the selected index after the item's source id changes.
    /// </summary>
    void OnSourceIdValueChanged(object obj, EventArgs args)
    {
        UpdateSourceList();
    }

    /// <summary>
    /// Removes the handlers added in Initialize before closing the main header and then the menu
    /// itself.
    /// </summary>
    public override void Close()
    {
        item.GetSettingName().ValueChanged -= OnNameValueChanged;
        item.GetSettingShortcut().ValueChanged -= OnShortcutValueChanged;
        item.GetSettingSourceId().ValueChanged -= OnSourceIdValueChanged;
        parameterEditorHeader.Close();
        base.Close();
    }
}
