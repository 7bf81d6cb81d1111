using System;
using TalteTix;
using UnityEngine;

/// <summary>
/// Provides a user interface for editing visibility settings for 3D objects in a scene.
/// </summary>
public class ParameterEditorTabObjectVisibility : ParameterEditorTab
{
    ParameterEditorHeader parameterEditorHeader;

    /// <summary>
    /// Initializes the parameter editors for the tab with the specified data item.
    /// </summary>
    /// <param name="dataItemId">The unique identifier of the data item to edit.</param>
    public override void Initialize(Guid dataItemId)
    {
        // the data id is for this tab - not the object
        base.Initialize(dataItemId);

        // deactivate object visibility tab for volumes
        if(DataObjectSelected is not null)
        {
            if(DataObjectSelected.GameObject.GetComponent<SelectableObject>() != null)
            {
                if(DataObjectSelected.GameObject.GetComponent<SelectableObject>().Components.Count == 0)
                {
                    gameObject.SetActive(false);
                }
            }                        
        }

        // create editor header
        parameterEditorHeader = ((GameObject)Instantiate(Resources.Load("UI/Common/ParameterEditors/ParameterEditorHeader"), Content)).GetComponent<ParameterEditorHeader>();
        parameterEditorHeader.Initialize("Visibility",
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
            ManagerCommands.AddCommand<ManagerCommands.ResetObjectVisibility>(new ManagerCommands.ResetObjectVisibility(DataObjectSelected.Id));
        };

        // editors will refer to the object
        BuildEditor();

        // have to rebuild object visibility editors when layermask value changes
        DataObjectSelected.LayerMask.ValueChanged += OnLayerMaskValueChanged;

        // have to rebuild object visibility editors when mixer list changes
        ManagerMixers.MixersListChanged += OnMixersListChanged;
    }

    /// <summary>
    /// Builds the parameter editor UI for managing object visibility with respect to mixers.
    /// </summary>
    void BuildEditor()
    {
        parameterEditorHeader.ParametersEditorBuilder.CloseEditors();

        // add a bool editor for each mixer ie as if the object were a member of a virtual set
        foreach (DataMixer mixer in ManagerMixers.Mixers)
        {
            bool objectVisibility = ManagerObjects.GetVisibility(DataObjectSelected.Id, mixer.Id);
            DataParameterBoolean dataParameterVisibility = new DataParameterBoolean(mixer.GetSettingName().Value, "", objectVisibility, true, "");
            parameterEditorHeader.ParametersEditorBuilder.BuildParameterEditor(dataParameterVisibility, (result) =>
            {
            },
            (result) =>
            {
                DataParameterBoolean booleanResult = result as DataParameterBoolean;
                ManagerCommands.AddCommand<ManagerCommands.SetObjectVisibility>(new ManagerCommands.SetObjectVisibility(DataObjectSelected.Id, mixer.Id, booleanResult.Value));
            }, DataItemId, null);
        }

        RebuildContentLayout();
    }
   
    /// <summary>
    /// Is invoked when the layermask value changes
    /// </summary>
    void OnLayerMaskValueChanged(System.Object obj, EventArgs args)
    {
        BuildEditor();
    }

    /// <summary>
    /// Is invoked when the mixers list changes
    /// </summary>
    void OnMixersListChanged(System.Object obj, EventArgs args)
    {
        BuildEditor();
    }

    /// <summary>
    /// Closes the editor tab and removes all parameter editors
    /// </summary>
    public override void Close()
    {
        ManagerMixers.MixersListChanged -= OnMixersListChanged;
        DataObjectSelected.LayerMask.ValueChanged -= OnLayerMaskValueChanged;
        if (parameterEditorHeader != null)
        {
            if (parameterEditorHeader.ParametersEditorBuilder != null)
            {
                parameterEditorHeader.ParametersEditorBuilder.CloseEditors();
            }
        }
        base.Close();
    }
}
