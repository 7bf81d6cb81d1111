/*
 * Edits a DataParameterVector2 through two input fields and two DragValue controls, one of each
 * per axis. A drag updates its axis and the fields and raises OnValueChanging at once; the second
 * callback given to each DragValue commits with OnValueChanged. Typed edits go through GetValues,
 * which needs both fields to parse and raises OnValueChanging. It then defers OnValueChanged
 * through a coroutine that waits until Value stays still for half a second. Changes from data or
 * SetValue refresh both views without raising events.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using TalteTix;

public class ParameterEditorVector2 : ParameterEditor
{
    [SerializeField] private TMP_Text labelX;
    [SerializeField] private TMP_InputField inputFieldX;
    [SerializeField] private DragValue dragValueX;
    [SerializeField] private TMP_Text labelY;
    [SerializeField] private TMP_InputField inputFieldY;
    [SerializeField] private DragValue dragValueY;

    public Vector2 Value { get; set; }

    DataParameterVector2 dataParameterVector2;
    bool timerStarted;
    public override void Initialize(DataParameter dataParameter, System.Guid dataItemId)
    {
        base.Initialize(dataParameter, dataItemId);

        dataParameterVector2 = dataParameter as DataParameterVector2;

        Value = dataParameterVector2.Value;

        inputFieldX.onEndEdit.AddListener(delegate (string value)
        {
            GetValues();
        });
        inputFieldY.onEndEdit.AddListener(delegate (string value)
        {
            GetValues();
        });

        labelX.SetText(dataParameterVector2.NameX);
        labelY.SetText(dataParameterVector2.NameY);

        dragValueX.Initialize(
            delegate (float value)
           {
               // Builds a new Vector2 that keeps the other axis, because Value is a struct
               // property and its x cannot be set in place.
               Value = new Vector2(value, Value.y);
               UpdateInputFields();
               OnValueChanging();
           },
           delegate
           {
               OnValueChanged();
           }
       );
        dragValueY.Initialize(
           delegate (float value)
           {
               Value = new Vector2(Value.x, value);
               UpdateInputFields();
               OnValueChanging();
           },
           delegate
           {
               OnValueChanged();
           }
       );

        UpdateInputFields();
        UpdateDragValues();
    }

    public override void OnDataParameterValueChanged(object obj, System.EventArgs args)
    {
        Value = (obj as DataParameterVector2).Value;
        UpdateInputFields();
        UpdateDragValues();
    }

    private void UpdateInputFields()
    {
        // Shows two decimals, so 1.234 appears as "1.23", while Value keeps full precision.
        inputFieldX.SetTextWithoutNotify(Value.x.ToString("0.00"));
        inputFieldY.SetTextWithoutNotify(Value.y.ToString("0.00"));
    }

    public void UpdateDragValues()
    {
        dragValueX.Value = Value.x;
        dragValueY.Value = Value.y;
    }

    private void GetValues()
    {
        // Both fields must parse, or nothing changes. Parsing uses the current culture, as does
        // the formatting in UpdateInputFields.
        if (float.TryParse(inputFieldX.text, out float x) && float.TryParse(inputFieldY.text, out float y))
        {
            Vector2 value = new Vector2(x, y);
            if (Value != value)
            {
                Value = value;
                UpdateDragValues();

                OnValueChanging();

                // Only one coroutine waits at a time; further typed edits during the wait just
                // update Value.
                if (!timerStarted)
                {
                    StartCoroutine(WaitTimerForValidate());
                }
            }
        }
    }

    /// <summary>
    /// Samples Value, waits 0.5 s, and repeats until Value stayed the same over a whole wait. For
    /// example, edits at 0 s and 0.3 s commit once, at about 1.0 s.
    /// </summary>
    private IEnumerator WaitTimerForValidate()
    {
        timerStarted = true;
        Vector2 lastValue;
        do
        {
            lastValue = Value;
            yield return new WaitForSeconds(0.5f);
        }
        while (lastValue != Value);

        OnValueChanged();

        timerStarted = false;
    }

    /// <summary>
    /// Sets the value and refreshes both fields and drag controls without raising OnValueChanging
    /// or OnValueChanged.
    /// </summary>
    public void SetValue(Vector2 value)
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
