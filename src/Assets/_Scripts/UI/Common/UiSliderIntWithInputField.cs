/*
 * Keeps a slider and an input field showing one whole number and raises ValueChanged when the user
 * changes either one. The WithoutNotify calls stop each side from setting off the other's
 * listener.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UiSliderIntWithInputField : MonoBehaviour
{
    [SerializeField] private Slider slider;
    [SerializeField] private TMP_InputField inputField;

    public event EventHandler ValueChanged;

    public float Value { get; private set; }

    void Awake()
    {
        slider.onValueChanged.AddListener(delegate (float value)
        {
            Value = Mathf.Round(value);
            inputField.SetTextWithoutNotify(Value.ToString());
            ValueChanged?.Invoke(this, null);
        });

        inputField.onEndEdit.AddListener(delegate (string text)
        {
            // Text that does not parse as an integer, or that equals the current Value, changes
            // nothing and raises nothing.
            if (int.TryParse(text, out int value) && value != Value)
            {
                slider.SetValueWithoutNotify(value);
                // Value is read back from the slider, which clamps it, so typing 150 with a
                // maximum of 100 gives 100 in both Value and the field.
                Value = Mathf.Round(slider.value);
                inputField.SetTextWithoutNotify(Value.ToString());
                ValueChanged?.Invoke(this, null);
            }
        });
    }

    public void SetMInValue(int value)
    {
        slider.minValue = value;
    }

    public void SetMaxValue(int value)
    {
        slider.maxValue = value;
    }

    public void SetValueWithoutNotify(int value)
    {
        Value = value;
        slider.SetValueWithoutNotify(value);
        inputField.SetTextWithoutNotify(value.ToString());
    }
}
