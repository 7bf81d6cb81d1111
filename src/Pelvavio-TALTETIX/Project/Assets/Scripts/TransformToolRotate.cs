/*
 * Rotates the target about the tool's axis by the sum of the drag's x and y. At the default 0.5, a
 * drag of 10 and 4 pixels turns it 7 degrees, then NewRotation is raised.
 */
using System;
using UnityEngine;

public class TransformToolRotate : TransformTool
{
    [SerializeField] private float degreesPerPixel = 0.5f;

    public event EventHandler NewRotation;

    protected override void Drag(Vector2 delta)
    {
        Target.rotation = Quaternion.AngleAxis((delta.x + delta.y) * degreesPerPixel, GetAxis()) * Target.rotation;

        NewRotation?.Invoke(this, null);
    }
}
