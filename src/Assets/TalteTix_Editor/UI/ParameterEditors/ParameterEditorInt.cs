/*
 * Edits a DataParameterInt as text. When editing ends, input that parses as an int and differs
 * from Value is clamped to the parameter's range and committed with OnValueChanged only;
 * OnValueChanging is not raised here.
 */
using TMPro;
using UnityEngine;
using TalteTix;

public class ParameterEditorInt : ParameterEditor
{
    [SerializeField] private TMP_InputField inputField;
    public int Value { get; set; }

    DataParameterInt dataParameterInt;
    public override void Initialize(DataParameter dataParameter, System.Guid dataItemId)
    {
        base.Initialize(dataParameter, dataItemId);

        dataParameterInt = dataParameter as DataParameterInt;

        Value = dataParameterInt.Value;
        inputField.SetTextWithoutNotify(Value.ToString());
        inputField.onEndEdit.AddListener(delegate (string value)
        {
            // Text that is not an int, such as letters or an empty field, is ignored and Value
            // stays as it was.
            if (int.TryParse(value, out int v))
            {
                if (Value != v)
                {
                    // The difference check runs on the unclamped number. With a range of 0 to 100
                    // and Value 50, typing 150 clamps to 100 and commits 100.
                    if (v < dataParameterInt.MinValue) v = dataParameterInt.MinValue;
                    if (v > dataParameterInt.MaxValue) v = dataParameterInt.MaxValue;

                    Value = v;

                    OnValueChanged();
                }
            }
        });
    }

    /// <summary>
    /// Sets the value and the text without raising OnValueChanged, for updates made from code.
    /// </summary>
    public void SetValueWithoutNotify(int value)
    {
        Value = value;
        inputField.SetTextWithoutNotify(Value.ToString());
    }

    public override void OnDataParameterValueChanged(object obj, System.EventArgs args)
    {
        Value = (obj as DataParameterInt).Value;
        inputField.SetTextWithoutNotify(Value.ToString());
    }

    public override void Close()
    {
        base.Close();
    }
}
