/*
 * Edits a DataParameterInt with a slider paired with an input field, limited to the parameter's
 * range. Each slider change updates Value and raises OnValueChanging at once. OnValueChanged is
 * deferred by a coroutine until the slider stops moving, so a drag gives many previews but one
 * commit. timerStarted keeps one waiting coroutine at a time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TalteTix;

public class ParameterEditorIntSlider : ParameterEditor
{
    [SerializeField] private UiSliderIntWithInputField sliderIntWithInputField;
    public int Value { get; set; }

    DataParameterInt dataParameterInt;
    bool timerStarted;
    public override void Initialize(DataParameter dataParameter, System.Guid dataItemId)
    {
        base.Initialize(dataParameter, dataItemId);

        dataParameterInt = dataParameter as DataParameterInt;

        Value = dataParameterInt.Value;
        sliderIntWithInputField.SetMInValue(dataParameterInt.MinValue);
        sliderIntWithInputField.SetMaxValue(dataParameterInt.MaxValue);
        sliderIntWithInputField.SetValueWithoutNotify(Value);

        sliderIntWithInputField.ValueChanged += (object obj, System.EventArgs args) =>
        {
            // The slider reports a float, which is rounded to the nearest int and clamped to
            // MinValue..MaxValue. Math.Round sends halves to the even neighbour, so 2.6 gives 3
            // but 2.5 gives 2.
            int v = (int)System.Math.Round(((obj as UiSliderIntWithInputField)).Value);

            if (v < dataParameterInt.MinValue) v = dataParameterInt.MinValue;
            if (v > dataParameterInt.MaxValue) v = dataParameterInt.MaxValue;

            Value = v;

            OnValueChanging();

            // Only one coroutine waits at a time; later changes during the wait just update Value
            // and are picked up by the running coroutine.
            if (!timerStarted)
            {
                StartCoroutine(WaitTimerForValidate());
            }
        };

    }

    public override void OnDataParameterValueChanged(object obj, System.EventArgs args)
    {
        Value = (obj as DataParameterInt).Value;
        sliderIntWithInputField.SetValueWithoutNotify(Value);
    }

    /// <summary>
    /// Samples the slider value, waits 0.5 s, and repeats while the value changed during the wait.
    /// For example, changes at 0 s and 0.3 s commit once, at about 1.0 s.
    /// </summary>
    IEnumerator WaitTimerForValidate()
    {
        timerStarted = true;
        float lastValue;
        do
        {
            lastValue = sliderIntWithInputField.Value;
            yield return new WaitForSeconds(0.5f);
        }
        while (lastValue != sliderIntWithInputField.Value);

        OnValueChanged();

        // Cleared after the commit so the next change starts a new wait.
        timerStarted = false;
    }

    public override void Close()
    {
        base.Close();
    }
}
