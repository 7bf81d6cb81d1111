/*
 * Edits an integer list parameter with a dropdown whose options come from the parameter's values
 * and item images. When NullValueName is not empty, an extra first option is inserted, so the
 * dropdown index is one above Value and Value -1 selects that option. Options are rebuilt whenever
 * the parameter's values or images change, and Close removes those extra handlers before the base
 * cleanup.
 */
using System;
using TMPro;
using UnityEngine;

/// <summary>
/// Use Template > ParameterEditorDropdown
/// </summary>
public class ParameterEditorDropdown : ParameterEditor
{
    [SerializeField] private TMP_Dropdown dropdown;

    public int Value { get; set; }

    private TalteTix.DataParameterList dataParameterList;

    //--
    public override void Initialize(TalteTix.DataParameter dataParameter, Guid dataItemId)
    {
        base.Initialize(dataParameter, dataItemId);

        dataParameterList = dataParameter as TalteTix.DataParameterList;
        Value = dataParameterList.Value;

        dropdown.onValueChanged.AddListener(delegate (int value)
        {
            // With the null option present, dropdown index 0 gives Value -1.
            if (dataParameterList.NullValueName != "")
            {
                Value = value - 1;
            }
            else
            {
                Value = value;
            }

            OnValueChanged();
        });

        UpdateDropdownOptions();
        UpdateDropDownValue();

        dataParameterList.ValuesChanged += OnDataParameterListValuesChanged;
        dataParameterList.ItemImagesChanged += OnDataParameterListItemImagesChanged;
    }

    public override void OnDataParameterValueChanged(object obj, EventArgs args)
    {
        Value = (obj as TalteTix.DataParameterList).Value;
        UpdateDropDownValue();
    }

    private void UpdateDropdownOptions()
    {
        dropdown.ClearOptions();
        dropdown.AddOptions(dataParameterList.Values);
        // Images are applied only when there are at least as many options as images; otherwise no
        // option gets an image.
        if (dropdown.options.Count >= dataParameterList.ItemImages.Count)
        {
            for (int i = 0; i < dataParameterList.ItemImages.Count; i++)
            {
                dropdown.options[i].image = dataParameterList.ItemImages[i];
            }
        }

        if (dataParameterList.NullValueName != "")
        {
            // Inserted after the images are set, so image i stays on value i, which is now at
            // dropdown index i+1.
            dropdown.options.Insert(0, new TMP_Dropdown.OptionData(dataParameterList.NullValueName));
        }

        // Re-applies the selection because clearing and inserting options changes which index is
        // shown.
        UpdateDropDownValue();
    }

    private void UpdateDropDownValue()
    {
        if (dataParameterList.NullValueName != "")
        {
            dropdown.SetValueWithoutNotify(Value + 1);
        }
        else
        {
            dropdown.SetValueWithoutNotify(Value);
        }
        dropdown.RefreshShownValue();
    }

    private void OnDataParameterListValuesChanged(object obj, EventArgs args)
    {
        UpdateDropdownOptions();
    }

    private void OnDataParameterListItemImagesChanged(object obj, EventArgs args)
    {
        UpdateDropdownOptions();
    }

    //--
    public override void Close()
    {
        dataParameterList.ValuesChanged -= OnDataParameterListValuesChanged;
        dataParameterList.ItemImagesChanged -= OnDataParameterListItemImagesChanged;

        base.Close();
    }
}
