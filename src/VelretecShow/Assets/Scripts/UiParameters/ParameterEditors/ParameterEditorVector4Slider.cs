/*
 * Shows a four-component parameter as a range slider, where x and y are the selected low and high
 * values and z and w are the slider's minimum and maximum.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.Events;

public class ParameterEditorVector4Slider : ParameterEditorVector4
{
    [SerializeField]
    private UiSliderRangeWithInputField sliderRangeWithInputField;

    public override void Initialize(TalteTix.DataParameter dataParameter, Guid dataItemId)
    {
        base.Initialize(dataParameter, dataItemId);
        UpdateEditor();

        // Slider moves replace only x and y, keep z and w, raise OnValueChanging and start the
        // settle timer if none is running.
        sliderRangeWithInputField.ValueChanged += (obj, args)
            =>
        {
            Value = new Vector4((obj as UiSliderRangeWithInputField).ValueLow, (obj as UiSliderRangeWithInputField).ValueHigh, Value.z, Value.w);
            OnValueChanging();

            if (!TimerStarted)
                StartCoroutine(WaitTimerForValidate());
        };
    }

    /// <summary>
    /// Reads from DataParameterVector4 rather than Value, sets the bounds first and then the
    /// handles without notify, so a redraw does not trigger the slider's ValueChanged handler.
    /// </summary>
    public override void UpdateEditor()
    {
        sliderRangeWithInputField.SetMInValue(DataParameterVector4.Value.z);
        sliderRangeWithInputField.SetMaxValue(DataParameterVector4.Value.w);
        sliderRangeWithInputField.SetValueWithoutNotify(DataParameterVector4.Value.x, DataParameterVector4.Value.y);
    }

    public override void Close()
    {
        base.Close();
    }

}
