/*
 * Edits a float parameter through a text field. The text is parsed when editing ends, clamped to
 * MinValue..MaxValue and committed with OnValueChanged. Model changes rewrite the text without
 * notify.
 */
using System;
using TMPro;
using UnityEngine;

/// <summary>
/// Use Template > ParameterEditorFloat
/// </summary>
public class ParameterEditorFloat : ParameterEditor
{
    [SerializeField] private TMP_InputField inputField;

    public float Value { get; set; }

    private TalteTix.DataParameterFloat dataParameterFloat;

    //--
    public override void Initialize(TalteTix.DataParameter dataParameter, Guid dataItemId)
    {
        base.Initialize(dataParameter, dataItemId);

        dataParameterFloat = dataParameter as TalteTix.DataParameterFloat;
        Value = dataParameterFloat.Value;
        inputField.SetTextWithoutNotify(Value.ToString());

        inputField.onEndEdit.AddListener(delegate (string value)
        {
            // Unparsable text and an unchanged value are ignored. The field text is not rewritten,
            // so with range 0..10, typing 15 stores 10 while the field still shows 15.
            if (float.TryParse(value, out float i) && Value != i)
            {
                if (i < dataParameterFloat.MinValue) i = dataParameterFloat.MinValue;
                if (i > dataParameterFloat.MaxValue) i = dataParameterFloat.MaxValue;
                Value = i;
                OnValueChanged();
            }
        });
    }

    /// <summary>
    /// Updates the value and the text without raising any event.
    /// </summary>
    public void SetValueWithoutNotify(float value)
    {
        Value = value;
        inputField.SetTextWithoutNotify(Value.ToString());
    }

    public override void OnDataParameterValueChanged(object obj, EventArgs args)
    {
        Value = (obj as TalteTix.DataParameterFloat).Value;
        inputField.SetTextWithoutNotify(Value.ToString());
    }

    //--
    public override void Close()
    {
        base.Close();
    }
}
