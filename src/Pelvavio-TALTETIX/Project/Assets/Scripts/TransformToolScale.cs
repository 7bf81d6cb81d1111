using System;
using UnityEngine;

public class TransformToolScale : TransformTool
{
    public event EventHandler NewScale;

    // A scale always follows the object's own axes
    protected override bool LocalAxes { get { return true; } }

    protected override void Drag(Vector2 delta)
    {
        Target.localScale += GetLocalAxis() * GetDistanceAlongAxis(GetAxis(), delta);

        NewScale?.Invoke(this, null);
    }
}
