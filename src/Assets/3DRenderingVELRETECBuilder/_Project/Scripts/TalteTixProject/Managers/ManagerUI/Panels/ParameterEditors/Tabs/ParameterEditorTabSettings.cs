using System;
using TalteTix;
using UnityEngine;

/// <summary>
/// Instantiates and manages the settings tab user interface
/// </summary>
public class ParameterEditorTabSettings : ParameterEditorTab
{
    ParameterEditorHeader parameterEditorHeader;

    /// <summary>
    /// Initializes parameter editors for the tab
    /// </summary>
    /// <param name="dataItemId">Specifies the object to be edited</param>
    public override void Initialize(Guid dataItemId)
    {
        base.Initialize(dataItemId);

        // create editor header
        parameterEditorHeader = ((GameObject)Instantiate(Resources.Load("UI/Common/ParameterEditors/ParameterEditorHeader"), Content)).GetComponent<ParameterEditorHeader>();
        parameterEditorHeader.Initialize("Settings",
                                            false, 
                                            false,
                                            true, //  reset button
                                            false, 
                                            false, 
                                            false,
                                            true,
                                            true,
                                            null,
                                            new Guid());

        parameterEditorHeader.ResetPressedCallBack = () =>
        {
            ManagerCommands.AddCommand<ManagerCommands.ResetObjectSettings>(new ManagerCommands.ResetObjectSettings(DataObjectSelected.Id));
        };

        BuildEditor();
    }

    /// <summary>
    /// Build a bunch of sdk editors
    /// </summary>
    void BuildEditor()
    {
        // close any existing editors
        parameterEditorHeader.ParametersEditorBuilder.CloseEditors();

        // bulid parameter editor
        if(DataObjectSelected is not null)
        {
            foreach (DataParameter parameter in DataObjectSelected.Settings)
            {
                if (parameter.Name != "name" &&
                    parameter.Name != "parentId" )
                {
                    // Build editor
                    parameterEditorHeader.ParametersEditorBuilder.BuildParameterEditor(parameter, (result) =>
                    {
                        DataObjectSelected.SetObjectSetting(result);
                    },
                    (result) =>
                    {
                        ManagerCommands.AddCommand<ManagerCommands.SetObjectSetting>(new ManagerCommands.SetObjectSetting(DataObjectSelected.Id, result));
                    }, DataItemId, null);
                }
            }
        }
        
        RebuildContentLayout();
    }

    /// <summary>
    /// Closes the editor tab and removes all parameter editors
    /// </summary>
    public override void Close()
    { 
        parameterEditorHeader.ParametersEditorBuilder.CloseEditors();
        base.Close();
    }
}
