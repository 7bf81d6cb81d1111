/*
 * Two sliders and two input fields hold a low and a high end over one shared range. Every user
 * change goes through SetValueAndNotify, which rewrites all four widgets from the new pair and
 * then raises ValueChanged. Each listener passes the other end unchanged, so ValueLow and
 * ValueHigh always hold the pair last set.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UiSliderRangeWithInputField : MonoBehaviour
{
    [SerializeField] private Slider sliderLow;
    [SerializeField] private Slider sliderHigh;
    [SerializeField] private TMP_InputField inputFieldLow;
    [SerializeField] private TMP_InputField inputFieldHigh;

    public event EventHandler ValueChanged;

    public float ValueLow { get; private set; }
    public float ValueHigh { get; private set; }

    void Awake()
    {
        sliderLow.onValueChanged.AddListener(delegate (float value)
        {
            SetValueAndNotify(value, ValueHigh);
        });

        sliderHigh.onValueChanged.AddListener(delegate (float value)
        {
            SetValueAndNotify(ValueLow, value);
        });

        inputFieldLow.onEndEdit.AddListener(delegate (string text)
        {
            if (float.TryParse(text, out float value))
                SetValueAndNotify(value, ValueHigh);
        });

        inputFieldHigh.onEndEdit.AddListener(delegate (string text)
        {
            if (float.TryParse(text, out float value))
                SetValueAndNotify(ValueLow, value);
        });
    }

    public void SetMInValue(float value)
    {
        sliderLow.minValue = value;
        sliderHigh.minValue = value;
    }

    public void SetMaxValue(float value)
    {
        sliderLow.maxValue = value;
        sliderHigh.maxValue = value;
    }

    public void SetValueWithoutNotify(float low, float high)
    {
        // The low end never passes the high end
        ValueLow = Mathf.Clamp(Mathf.Min(low, high), sliderLow.minValue, sliderLow.maxValue);
        // The high end is never raised to meet the low one; the low end is pulled down instead.
        // Moving the low slider to 8 while high is 5 gives low 5 and high 5.
        ValueHigh = Mathf.Clamp(high, sliderHigh.minValue, sliderHigh.maxValue);
        sliderLow.SetValueWithoutNotify(ValueLow);
        sliderHigh.SetValueWithoutNotify(ValueHigh);
        // The "0.###" format shows at most three decimals: 2.5 shows as "2.5" and one third as
        // "0.333".
        inputFieldLow.SetTextWithoutNotify(ValueLow.ToString("0.###"));
        inputFieldHigh.SetTextWithoutNotify(ValueHigh.ToString("0.###"));
    }

    private void SetValueAndNotify(float low, float high)
    {
        SetValueWithoutNotify(low, high);
        ValueChanged?.Invoke(this, null);
    }
}
