// Stand-in for the Input System's controls (UnityEngine.InputSystem.Controls): buttons, keys and 2D values that hold
// the state InputSimulation gives them.

namespace UnityEngine.InputSystem.Controls
{
    public abstract class InputControl
    {
        public string name { get; internal set; }
        public InputDevice device { get; internal set; }
        internal abstract object ReadValueAsObject();
        internal abstract bool IsActuated();
    }

    public abstract class InputControl<TValue> : InputControl where TValue : struct
    {
        public abstract TValue ReadValue();
        internal override object ReadValueAsObject() { return ReadValue(); }
    }

    public class ButtonControl : InputControl<float>
    {
        internal bool pressed;
        internal int pressFrame = -1;

        public bool wasPressedThisFrame { get { return pressFrame == InputSimulation.frame; } }
        /// <summary>
        /// Reads only 0 or 1, and IsActuated follows the pressed flag; the Input System's button
        /// reads an analog value and compares it with a press point.
        /// </summary>
        public override float ReadValue() { return pressed ? 1f : 0f; }
        internal override bool IsActuated() { return pressed; }

        internal void Set(bool value)
        {
            if (pressed == value) return;
            pressed = value;
            if (value) pressFrame = InputSimulation.frame;
        }
    }

    public class KeyControl : ButtonControl
    {
        public Key keyCode { get; internal set; }
    }

    public class Vector2Control : InputControl<Vector2>
    {
        internal Vector2 value;
        public override Vector2 ReadValue() { return value; }
        internal override bool IsActuated() { return value != Vector2.zero; }
    }

    public class StickControl : Vector2Control { }
}
