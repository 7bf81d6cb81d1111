/*
 * Edits a four-component vector parameter with four text fields and four drag controls, one pair
 * per component. Initialize wires each text field's commit to GetValues, and each drag control to
 * a callback that replaces one component, refreshes the text and raises OnValueChanging, plus a
 * second callback that raises OnValueChanged. Typed input applies only when all four fields parse;
 * a changed vector then refreshes both control sets and may start the validation coroutine.
 * UpdateEditor and SetValue push Value out to the controls without raising change notifications.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.Events;

public class ParameterEditorVector4Coordinates : ParameterEditorVector4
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

    [SerializeField]
    private TMP_Text labelW;

    [SerializeField]
    private TMP_InputField inputFieldW;
    
    [SerializeField]
    private DragValue dragValueW;

    public override void Initialize(TalteTix.DataParameter dataParameter, Guid dataItemId)
    {
        base.Initialize(dataParameter, dataItemId);

        // Any field's commit re-reads all four fields, so the current text of the other three is
        // part of the result.
        inputFieldX.onEndEdit.AddListener(delegate { GetValues(); });
        inputFieldY.onEndEdit.AddListener(delegate { GetValues(); });
        inputFieldZ.onEndEdit.AddListener(delegate { GetValues(); });
        inputFieldW.onEndEdit.AddListener(delegate { GetValues(); });

        UpdateEditor();

        // The whole vector is rebuilt because only the dragged component changes; the drag
        // controls themselves are not refreshed here.
        dragValueX.Initialize((value) =>
        {
            Value = new Vector4(value, Value.y, Value.z, Value.w);
            UpdateInputFields();
            OnValueChanging();
        }, () =>
        {
            OnValueChanged();
        });

        dragValueY.Initialize((value) =>
        {
            Value = new Vector4(Value.x, value, Value.z, Value.w);
            UpdateInputFields();
            OnValueChanging();
        }, () =>
        {
            OnValueChanged();
        });

        dragValueZ.Initialize((value) =>
        {
            Value = new Vector4(Value.x, Value.y, value, Value.w);
            UpdateInputFields();
            OnValueChanging();
        }, () =>
        {
            OnValueChanged();
        });

        dragValueW.Initialize((value) =>
        {
            Value = new Vector4(Value.x, Value.y, Value.z, value);
            UpdateInputFields();
            OnValueChanging();
        }, () =>
        {
            OnValueChanged();
        });


        UpdateInputFields();
        UpdateDragValues();
    }

    public override void UpdateEditor()
    {
        UpdateInputFields();
        UpdateDragValues();
    }

    private void UpdateInputFields()
    {
        // SetTextWithoutNotify keeps these writes from re-triggering the listeners; "0.00" rounds
        // the shown text, so 1.236 shows as 1.24, and a later commit parses that rounded text back
        // into Value.
        inputFieldX.SetTextWithoutNotify(Value.x.ToString("0.00"));
        inputFieldY.SetTextWithoutNotify(Value.y.ToString("0.00"));
        inputFieldZ.SetTextWithoutNotify(Value.z.ToString("0.00"));
        inputFieldW.SetTextWithoutNotify(Value.w.ToString("0.00"));
    }

    private void UpdateDragValues()
    {
        dragValueX.Value = Value.x;
        dragValueY.Value = Value.y;
        dragValueZ.Value = Value.z;
        dragValueW.Value = Value.w;
    }

    private void GetValues()
    {
        // The && chain stops at the first failure; if any field fails to parse, Value stays
        // unchanged and the unparsable text stays in the field.
        if (float.TryParse(inputFieldX.text, out var valueX)
            &&
            float.TryParse(inputFieldY.text, out var valueY)
            &&
            float.TryParse(inputFieldZ.text, out var valueZ)
            &&
            float.TryParse(inputFieldW.text, out var valueW))
        {
            var vector = new Vector4(valueX, valueY, valueZ, valueW);
            // Committing unchanged text raises no notification and starts no timer.
            if (Value != vector)
            {
                Value = vector;
                OnValueChanging();
                UpdateInputFields();
                UpdateDragValues();

                // The TimerStarted check keeps repeated edits from starting another
                // WaitTimerForValidate while one is pending.
                if (!TimerStarted)
                {
                    StartCoroutine(WaitTimerForValidate());
                }
            }
        }
    }

    public void SetValue(Vector4 value)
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
