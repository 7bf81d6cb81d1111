/*
 * Draws a read-only preview of a curve parameter into a texture shown on a RawImage; nothing here
 * edits the curve. DisplayCurve runs at initialization and on each model change. It samples the
 * curve across the parameter's time range and paints each column as filled area below the value, a
 * line band at the value, and background above it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Use Template > ParameterEditorCurve
/// </summary>
public class ParameterEditorCurve : ParameterEditor
{
    [SerializeField] private RawImage display;
    [SerializeField] private AnimationCurve curve;

    [SerializeField] private Color curveAreaColor = new Color(22f / 255f, 115f / 255f, 229f / 255f);
    [SerializeField] private Color lineColor = Color.white;
    [SerializeField] private Color backgroundColor = Color.black;
    [SerializeField] private Vector2 resolution = new Vector2(100, 100);
    [SerializeField] private int lineWidth = 1;

    public List<float[]> Value { get; set; }

    private TalteTix.DataParameterCurve dataParameterCurve;

    //--
    public override void Initialize(TalteTix.DataParameter dataParameter, Guid dataItemId)
    {
        base.Initialize(dataParameter, dataItemId);

        dataParameterCurve = dataParameter as TalteTix.DataParameterCurve;
        Value = dataParameterCurve.Value;
        DisplayCurve();
    }

    public void SetValueWithoutNotify(List<float[]> value)
    {
        // Only stores the list; the preview is not redrawn.
        Value = value;
    }

    public override void OnDataParameterValueChanged(object obj, EventArgs args)
    {
        Value = (obj as TalteTix.DataParameterCurve).Value;
        DisplayCurve();
    }

    //--
    private void DisplayCurve()
    {
        curve = dataParameterCurve.Curve;

        // A new texture is created on every redraw.
        Texture2D texture = new Texture2D((int)resolution.x, (int)resolution.y);

        for (int x = 0; x < texture.width; x++)
        {
            // Column x maps linearly to time: with resolution 100, MinTime 0 and MaxTime 2, column
            // 50 samples time 1.
            float time = dataParameterCurve.MinTime + (((float)x / resolution.x) * (dataParameterCurve.MaxTime - dataParameterCurve.MinTime));
            // Scales the value to 0..1 over MinValue..MaxValue. A value above the range fills the
            // whole column with area, and one below it leaves only background.
            float y = (curve.Evaluate(time) - dataParameterCurve.MinValue) / (dataParameterCurve.MaxValue - dataParameterCurve.MinValue);

            for (int j = 0; j < resolution.y; j++)
            {
                // With y 0.5, resolution 100 and lineWidth 1, rows 0 to 48 are area, rows 49 and
                // 50 are line, and the rest are background.
                if (j < y * resolution.y - lineWidth)
                {
                    texture.SetPixel(x, j, curveAreaColor);
                }
                else if (j <= y * resolution.y)
                {
                    texture.SetPixel(x, j, lineColor);
                }
                else
                {
                    texture.SetPixel(x, j, backgroundColor);
                }
            }
        }
        texture.Apply();
        display.texture = texture;
    }

    //--
    public override void Close()
    {
        base.Close();
    }
}
