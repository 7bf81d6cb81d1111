/*
 * Edits a three-component vector parameter through three input fields and three drag controls,
 * with Value as the one vector that every control writes into and is redrawn from. Initialize
 * copies the parameter's value, sends typed edits to GetValues and drags to per-axis callbacks,
 * hides labels and fields according to the parameter's Show flags, then fills every control. A
 * drag raises OnValueChanging on each step and OnValueChanged when it ends. Typed edits raise
 * OnValueChanging at once and OnValueChanged only after the value has stayed still for half a
 * second. External changes arrive through OnDataParameterValueChanged and only refresh the
 * controls.
 */
using System;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.Events;

public class ParameterEditorVector3 : ParameterEditor
{
    [SerializeField]
    private TMP_Text labelX;

    [SerializeField]
    private TMP_InputField inputFieldX;

    [SerializeField]
    private DragValue dragValueX;

    [SerializeField]
    private TMP_Text labelY;

    [SerializeField]
    private TMP_InputField inputFieldY;

    [SerializeField]
    private DragValue dragValueY;

    [SerializeField]
    private TMP_Text labelZ;

    [SerializeField]
    private TMP_InputField inputFieldZ;

    [SerializeField]
    private DragValue dragValueZ;

    /// <summary>
    /// Current vector shown by the editor; the fields and drag controls write into it and are
    /// refreshed from it.
    /// </summary>
    public Vector3 Value { get; set; }

    private TalteTix.DataParameterVector3 dataParameterVector3;

    public override void Initialize(TalteTix.DataParameter dataParameter, Guid dataItemId)
    {
        base.Initialize(dataParameter, dataItemId);

        dataParameterVector3 = dataParameter as TalteTix.DataParameterVector3;

        Value = dataParameterVector3.Value;

        // Each field runs the same parse of all three fields when editing ends, so a change to one
        // axis also re-reads the other two.
        inputFieldX.onEndEdit.AddListener(delegate { GetValues(); });
        inputFieldY.onEndEdit.AddListener(delegate { GetValues(); });
        inputFieldZ.onEndEdit.AddListener(delegate { GetValues(); });

        if (!dataParameterVector3.ShowX)
        {
            labelX.gameObject.SetActive(false);
            inputFieldX.gameObject.SetActive(false);
        }
        if (!dataParameterVector3.ShowY)
        {
            labelY.gameObject.SetActive(false);
            inputFieldY.gameObject.SetActive(false);
        }
        if (!dataParameterVector3.ShowZ)
        {
            labelZ.gameObject.SetActive(false);
            inputFieldZ.gameObject.SetActive(false);
        }

        labelX.SetText(dataParameterVector3.NameX);
        labelY.SetText(dataParameterVector3.NameY);
        labelZ.SetText(dataParameterVector3.NameZ);

        // The first callback runs on each drag step and replaces only the dragged axis, keeping
        // the other two from Value; the second runs when the drag ends and commits the change.
        dragValueX.Initialize((value) =>
        {
            Value = new Vector3(value, Value.y, Value.z);
            UpdateInputFields();
            OnValueChanging();
        }, () =>
        {
            OnValueChanged();
        });

        dragValueY.Initialize((value) =>
        {
            Value = new Vector3(Value.x, value, Value.z);
            UpdateInputFields();
            OnValueChanging();
        }, () =>
        {
            OnValueChanged();
        });

        dragValueZ.Initialize((value) =>
        {
            Value = new Vector3(Value.x, Value.y, value);
            UpdateInputFields();
            OnValueChanging();
        }, () =>
        {
            OnValueChanged();
        });

        // Fills both kinds of control from the parameter's value before any user input.
        UpdateInputFields();
        UpdateDragValues();
    }

    // called when the value changed outside of this editor 
    public override void OnDataParameterValueChanged(object obj, EventArgs args)
    {
        Value = (obj as TalteTix.DataParameterVector3).Value;
        UpdateInputFields();
        UpdateDragValues();
    }

    private void UpdateInputFields()
    {
        // Text is written without notify so a refresh does not raise the fields' change events; x
        // and y show two decimals and z three, so 1.23456 shows as 1.23 on x and 1.235 on z.
        inputFieldX.SetTextWithoutNotify(Value.x.ToString("0.00"));
        inputFieldY.SetTextWithoutNotify(Value.y.ToString("0.00"));
        inputFieldZ.SetTextWithoutNotify(Value.z.ToString("0.000"));
    }

    public void UpdateDragValues()
    {
        dragValueX.Value = Value.x;
        dragValueY.Value = Value.y;
        dragValueZ.Value = Value.z;
    }

    private void GetValues()
    {
        // All three texts must parse or the whole edit is ignored, including fields hidden by a
        // Show flag; parsing follows the current culture.
        if (float.TryParse(inputFieldX.text, out var valueX)
            &&
            float.TryParse(inputFieldY.text, out var valueY)
            &&
            float.TryParse(inputFieldZ.text, out var valueZ))
        {
            var vector = new Vector3(valueX, valueY, valueZ);
            // An unchanged vector, such as confirming the same text again, raises no events.
            if (Value != vector)
            {
                Value = vector;
                UpdateDragValues();
                OnValueChanging();

                // Only one validation coroutine runs at a time; later edits just change Value,
                // which keeps the running loop waiting.
                if (!timerStarted)
                {
                    StartCoroutine(WaitTimerForValidate());
                }
            }
        }
    }

    /// <summary>
    /// Set while WaitTimerForValidate runs, so GetValues does not start a second one.
    /// </summary>
    private bool timerStarted;
    
    private IEnumerator WaitTimerForValidate()
    {
        timerStarted = true;

        // Loops until Value stays the same across one half-second wait: edits at 0 s and 0.3 s
        // give samples at 0, 0.5 and 1.0 s, so OnValueChanged fires at 1.0 s.
        Vector3 lastValue;
        do
        {
            lastValue = Value;
            yield return new WaitForSeconds(0.5F);
        } while (lastValue != Value);

        OnValueChanged();

        timerStarted = false;
    }

    /// <summary>
    /// Sets the vector from code and refreshes the controls without raising OnValueChanging or
    /// OnValueChanged.
    /// </summary>
    public void SetValue(Vector3 value)
    {
        Value = value;
        UpdateInputFields();
        UpdateDragValues();
    }

    public override void Close()
    {
        base.Close();
    }

}
