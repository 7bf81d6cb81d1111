/*
 * Base editor for four-component vector parameters; it holds Value and leaves drawing to
 * subclasses through UpdateEditor. External changes overwrite Value and redraw, while editor
 * changes are committed through a half-second settle timer that TimerStarted limits to one at a
 * time.
 */
using System;
using System.Collections;
using UnityEngine;


public class ParameterEditorVector4 : ParameterEditor
{
    public Vector4 Value { get; set; }

    public TalteTix.DataParameterVector4 DataParameterVector4 { get; set; }

    public bool TimerStarted { get; set; }

    public override void Initialize(TalteTix.DataParameter dataParameter, Guid dataItemId)
    {
        base.Initialize(dataParameter, dataItemId);
        DataParameterVector4 = dataParameter as TalteTix.DataParameterVector4;
        Value = DataParameterVector4.Value;
    }

    // called when the value changed outside of this editor 
    public override void OnDataParameterValueChanged(object obj, EventArgs args)
    {
        Value = (obj as TalteTix.DataParameterVector4).Value;
        UpdateEditor();
    }

    /// <summary>
    /// Empty here; subclasses override it to push the parameter's value into their controls.
    /// </summary>
    public virtual void UpdateEditor()
    {
    }

    /// <summary>
    /// Only starts the settle timer if none is running; it raises no OnValueChanging itself.
    /// </summary>
    public void OnEditorValueChanged(object obj, EventArgs args)
    {
        if (!TimerStarted)
            StartCoroutine(WaitTimerForValidate());
    }

    /// <summary>
    /// Commits with OnValueChanged once Value is unchanged across one half-second wait, then clears
    /// TimerStarted so the next edit can start a new timer.
    /// </summary>
    public IEnumerator WaitTimerForValidate()
    {
        TimerStarted = true;

        Vector4 lastValue;
        do
        {
            lastValue = Value;
            yield return new WaitForSeconds(0.5F);
        } while (lastValue != Value);

        OnValueChanged();

        TimerStarted = false;
    }

    public override void Close()
    {
        // Detaches this editor's handler from the parameter's ValueChanged event before the base
        // cleanup.
        DataParameterVector4.ValueChanged -= OnDataParameterValueChanged;
        base.Close();
    }
}
