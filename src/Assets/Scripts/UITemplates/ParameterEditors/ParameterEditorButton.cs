/*
 * Exposes a parameter as a plain button: each click raises ValueChanged, and no model value is
 * read or shown.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ParameterEditorButton : ParameterEditor
{
    [SerializeField] private Button button;

    //--
    public override void Initialize(TalteTix.DataParameter dataParameter, Guid dataItemId)
    {
        base.Initialize(dataParameter, dataItemId);

        button.onClick.AddListener(delegate ()
        {
            OnValueChanged();
        });
    }

    //--
    public override void Close()
    {
        base.Close();
    }
}
