/*
 * Edits a boolean parameter with a toggle. A click stores the new state and raises OnValueChanging
 * and OnValueChanged together. Model changes set the toggle without notify, so they are not
 * reported back as edits.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Use Template > ParameterEditorBoolean
/// </summary>
public class ParameterEditorBoolean : ParameterEditor
{
    [SerializeField] private Toggle toggleValue;

    public bool Value { get; set; }

    private TalteTix.DataParameterBoolean dataParameterBoolean;

    //--
    public override void Initialize(TalteTix.DataParameter dataParameter, Guid dataItemId)
    {
        base.Initialize(dataParameter, dataItemId);

        // Requires a DataParameterBoolean; the as-cast yields null for any other type.
        dataParameterBoolean = dataParameter as TalteTix.DataParameterBoolean;
        Value = dataParameterBoolean.Value;
        toggleValue.SetIsOnWithoutNotify(Value);
        toggleValue.onValueChanged.AddListener(delegate (bool value)
        {
            Value = value;
            OnValueChanging();
            OnValueChanged();
        });
    }

    public override void OnDataParameterValueChanged(object obj, EventArgs args)
    {
        Value = (obj as TalteTix.DataParameterBoolean).Value;
        toggleValue.SetIsOnWithoutNotify(Value);
    }

    //--
    public override void Close()
    {
        base.Close();
    }
}
