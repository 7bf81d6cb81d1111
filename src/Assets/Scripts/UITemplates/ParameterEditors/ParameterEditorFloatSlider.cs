/*
 * Edits a float parameter with a combined slider and input field bounded by the parameter's range.
 * Each change is clamped, stored and reported with OnValueChanging. A single coroutine raises
 * OnValueChanged once the control's value has stopped moving for half a second, so a slider drag
 * commits once rather than on every step.
 */
using System;
using System.Collections;
using UnityEngine;

public class ParameterEditorFloatSlider : ParameterEditor
{
    [SerializeField] private UiSliderWithInputField sliderWithInputField;

    public float Value { get; set; }

    private TalteTix.DataParameterFloat dataParameterFloat;
    private bool timerStarted;

    //--
    public override void Initialize(TalteTix.DataParameter dataParameter, Guid dataItemId)
    {
        base.Initialize(dataParameter, dataItemId);

        dataParameterFloat = dataParameter as TalteTix.DataParameterFloat;
        Value = dataParameterFloat.Value;
        sliderWithInputField.SetMInValue(dataParameterFloat.MinValue);
        sliderWithInputField.SetMaxValue(dataParameterFloat.MaxValue);
        sliderWithInputField.SetValueWithoutNotify(dataParameterFloat.Value);

        sliderWithInputField.ValueChanged += delegate (object obj, EventArgs args)
        {
            // Clamped here so Value stays in range even if the control reports a value outside it.
            float value = (obj as UiSliderWithInputField).Value;
            if (value < dataParameterFloat.MinValue) value = dataParameterFloat.MinValue;
            if (value > dataParameterFloat.MaxValue) value = dataParameterFloat.MaxValue;

            Value = value;
            OnValueChanging();

            if (!timerStarted)
            {
                StartCoroutine(WaitTimerForValidate());
            }
        };
    }

    public void SetValueWithoutNotify(float value)
    {
        Value = value;
        sliderWithInputField.SetValueWithoutNotify(value);
    }

    public override void OnDataParameterValueChanged(object obj, EventArgs args)
    {
        Value = (obj as TalteTix.DataParameterFloat).Value;
        sliderWithInputField.SetValueWithoutNotify(Value);
    }

    IEnumerator WaitTimerForValidate()
    {
        timerStarted = true;
        float lastValue;
        do
        {
            // Compares the stored Value from before the wait with the control's value after it; a
            // drag from 2 to 5 keeps the loop going until two reads half a second apart agree.
            lastValue = Value;
            yield return new WaitForSeconds(0.5f);
        }
        while (lastValue != sliderWithInputField.Value);

        OnValueChanged();
        timerStarted = false;
    }

    //--
    public override void Close()
    {
        base.Close();
    }

}
