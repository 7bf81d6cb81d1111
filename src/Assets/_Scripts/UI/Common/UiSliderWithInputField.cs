/*
 * Keeps a slider and a text field showing one Value and raises ValueChanged when the person
 * changes either of them. Each widget updates the other without notification, so neither one
 * triggers the other's listener.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UiSliderWithInputField : MonoBehaviour
{
    [SerializeField] private Slider slider;
    [SerializeField] private TMP_InputField inputField;

    public event EventHandler ValueChanged;

    public float Value { get; private set; }

    void Awake()
    {
        slider.onValueChanged.AddListener(delegate (float value)
        {
            Value = value;
            // Text is formatted with at most three decimals: 2.5 shows as "2.5", and 1/3 shows as
            // "0.333".
            inputField.SetTextWithoutNotify(value.ToString("0.###"));
            ValueChanged?.Invoke(this, null);
        });

        inputField.onEndEdit.AddListener(delegate (string text)
        {
            // Text that does not parse is left as typed. A parsed value is clamped to the slider
            // range, so 150 on a 0 to 100 slider becomes 100, and the field shows 100.
            if (!float.TryParse(text, out float value)) return;
            value = Mathf.Clamp(value, slider.minValue, slider.maxValue);
            inputField.SetTextWithoutNotify(value.ToString("0.###"));
            // The event is raised only when the clamped value differs from the current Value.
            if (value != Value)
            {
                Value = value;
                slider.SetValueWithoutNotify(value);
                ValueChanged?.Invoke(this, null);
            }
        });
    }

    public void SetMInValue(float value)
    {
        slider.minValue = value;
    }

    public void SetMaxValue(float value)
    {
        slider.maxValue = value;
    }

    /// <summary>
    /// Sets Value and both widgets from code without raising ValueChanged.
    /// </summary>
    public void SetValueWithoutNotify(float value)
    {
        Value = value;
        slider.SetValueWithoutNotify(value);
        inputField.SetTextWithoutNotify(value.ToString("0.###"));
    }
}
