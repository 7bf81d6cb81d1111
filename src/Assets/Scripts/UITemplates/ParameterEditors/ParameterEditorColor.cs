/*
 * Edits a color parameter through a swatch and a pop-up color picker. Clicking the swatch opens
 * the picker. Each picker change updates the swatch and raises OnValueChanging, and a coroutine
 * raises OnValueChanged only after the picker's color has stayed the same for half a second. Model
 * changes update the swatch and any open picker with the picker's listener detached, so they do
 * not come back as user edits.
 */
using AdvancedColorPicker;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ParameterEditorColor : ParameterEditor
{
    [SerializeField] private Image imageColor;
    [SerializeField] private Button buttonColor;

    public Color Color { get; set; }

    private TalteTix.DataParameterColor dataParameterColor;
    private ContextualMenuColorPicker contextMenuColorPicker;
    private bool timerStarted;
    private ColorPicker colorPicker;
    private TalteTix.ManagerApplication ManagerApplication;

    //--
    public override void Initialize(TalteTix.DataParameter dataParameter, Guid dataItemId)
    {
        base.Initialize(dataParameter, dataItemId);

        dataParameterColor = dataParameter as TalteTix.DataParameterColor;
        Color = dataParameterColor.Value;

        ManagerApplication = FindObjectOfType<TalteTix.ManagerApplication>();

        UpdateColor();

        buttonColor.onClick.AddListener(delegate ()
        {
            // A click while a picker is still referenced does nothing.
            if(contextMenuColorPicker == null)
            {
                OpenColorPicker();
            }
        });
    }

    public override void OnDataParameterValueChanged(object obj, EventArgs args)
    {
        Color = (obj as TalteTix.DataParameterColor).Value;
        UpdateColor();
    }

    private void UpdateColor()
    {
        if (imageColor != null)
        {
            imageColor.color = Color;
        }

        if (colorPicker != null)
        {
            UnregisterColorPickerEvent();
            colorPicker.CurrentColor = Color;
            RegisterColorPickerEvent();
        }
    }

    private void OpenColorPicker()
    {
        // The prefab path includes the current language, so a picker prefab is needed under each
        // language folder.
        contextMenuColorPicker = (Instantiate(Resources.Load("UI/" + ManagerApplication.DataApplication.GetLanguage() + "/Common/ContextualMenuColorPicker"), transform) as GameObject).GetComponent<ContextualMenuColorPicker>();
        contextMenuColorPicker.Initialize();
        colorPicker = contextMenuColorPicker.ColorPicker;
        colorPicker.CurrentColor = imageColor.color;

        RegisterColorPickerEvent();
        // Opening the picker counts as the start of an edit.
        OnValueChanging();
    }

    private void RegisterColorPickerEvent()
    {
        colorPicker.OnColorChanged.AddListener(OnColorChanged);
    }

    private void OnColorChanged(Color color)
    {
        Color = color;
        imageColor.color = color;
        OnValueChanging();

        // The flag keeps a single settle coroutine running however many change events arrive.
        if (!timerStarted)
        {
            StartCoroutine(WaitTimerForValidate());
        }
    }

    private void UnregisterColorPickerEvent()
    {
        colorPicker.OnColorChanged.RemoveListener(OnColorChanged);
    }

    /// <summary>
    /// Reads the picker color, waits 0.5 s and compares again; a drag from red to blue keeps it
    /// looping until two reads half a second apart match, then the edit is committed once.
    /// </summary>
    IEnumerator WaitTimerForValidate()
    {
        timerStarted = true;
        Color lastColor;
        do
        {
            lastColor = colorPicker.CurrentColor;
            yield return new WaitForSeconds(0.5f);
        }
        while (lastColor != colorPicker.CurrentColor);
        
        OnValueChanged();
        timerStarted = false;
    }

    //--
    public override void Close()
    {
        if (contextMenuColorPicker != null)
        {
            contextMenuColorPicker.Close();
        }

        base.Close();
    }
}
