/*
 * Turns the contextual menu into a color picker window: it runs the base setup, names the window
 * "ColorPicker" and exposes the serialized picker through a public property.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using AdvancedColorPicker;

public class ContextualMenuColorPicker : ContextualMenu
{
    [SerializeField]
    private ColorPicker colorPicker;

    public ColorPicker ColorPicker { get; set; }

    public override void Initialize()
    {
        base.Initialize();

        WindowName = "ColorPicker";

        // The property is filled only here, so it is null until Initialize has run.
        ColorPicker = colorPicker;
    }

    public override void Close()
    {
        base.Close();
    }
}
