/*
 * Moves the target along the tool's axis by the drag's distance on that axis, then raises
 * NewPosition after each step.
 */
using System;
using UnityEngine;

public class TransformToolMove : TransformTool
{
    public event EventHandler NewPosition;

    protected override void Drag(Vector2 delta)
    {
        Vector3 axis = GetAxis();
        Target.position += axis * GetDistanceAlongAxis(axis, delta);

        NewPosition?.Invoke(this, null);
    }
}
