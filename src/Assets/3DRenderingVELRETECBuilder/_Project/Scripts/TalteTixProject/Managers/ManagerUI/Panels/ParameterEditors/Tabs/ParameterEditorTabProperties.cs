using System;
using TalteTix;
using UnityEngine;

/// <summary>
/// Instantiates and manages the properties tab user interface
/// </summary>
public class ParameterEditorTabProperties : ParameterEditorTab
{
    /// <summary>
    /// Collapsible panel with header
    /// </summary>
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
        parameterEditorHeader.Initialize("Properties", 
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

        // set reset button callback
        parameterEditorHeader.ResetPressedCallBack = () =>
        {
            ManagerCommands.AddCommand<ManagerCommands.ResetObjectProperties>(new ManagerCommands.ResetObjectProperties(DataObjectSelected.Id));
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

        // bulid an editor for each property
        foreach (DataParameter parameter in DataObjectSelected.Properties)
        {
            // Build editor
            parameterEditorHeader.ParametersEditorBuilder.BuildParameterEditor(parameter, (result) =>
            {
                DataObjectSelected.SetObjectProperty(result);
            },
            (result) =>
            {
                ManagerCommands.AddCommand<ManagerCommands.SetObjectProperty>(new ManagerCommands.SetObjectProperty(DataObjectSelected.Id, result));
            }, DataItemId, null);
        }
        RebuildContentLayout();
    }

    /// <summary>
    /// Closes the editor tab and removes all parameter editors
    /// </summary>
    public override void Close()
    {
        // closes all editors
        parameterEditorHeader.ParametersEditorBuilder.CloseEditors();

        base.Close();
    }
}
