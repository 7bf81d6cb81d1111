// Stand-in for the Input System's devices (UnityEngine.InputSystem): Keyboard and Mouse report only what InputSimulation
// presses; there is no gamepad (Gamepad.current is null).
using System;
using System.Collections.Generic;
using UnityEngine.InputSystem.Controls;

namespace UnityEngine.InputSystem
{
    public enum Key
    {
        None, Space, Enter, Tab, Backquote, Quote, Semicolon, Comma, Period, Slash, Backslash, LeftBracket, RightBracket, Minus, Equals,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Digit1, Digit2, Digit3, Digit4, Digit5, Digit6, Digit7, Digit8, Digit9, Digit0,
        LeftShift, RightShift, LeftAlt, RightAlt, LeftCtrl, RightCtrl, LeftMeta, RightMeta, ContextMenu, Escape,
        LeftArrow, RightArrow, UpArrow, DownArrow, Backspace, PageDown, PageUp, Home, End, Insert, Delete, CapsLock, NumLock, PrintScreen, ScrollLock, Pause,
        NumpadEnter, NumpadDivide, NumpadMultiply, NumpadPlus, NumpadMinus, NumpadPeriod, NumpadEquals,
        Numpad0, Numpad1, Numpad2, Numpad3, Numpad4, Numpad5, Numpad6, Numpad7, Numpad8, Numpad9,
        F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12
    }

    public abstract class InputDevice
    {
        readonly Dictionary<string, InputControl> controls = new Dictionary<string, InputControl>(StringComparer.OrdinalIgnoreCase);

        public string name { get; }
        protected InputDevice(string name) { this.name = name; }

        internal T Add<T>(string controlName, T control) where T : InputControl
        {
            control.name = controlName;
            control.device = this;
            controls[controlName] = control;
            return control;
        }
        internal InputControl Control(string controlName) { return controls.TryGetValue(controlName, out var c) ? c : null; }
        internal IEnumerable<InputControl> allControls { get { return controls.Values; } }
    }

    public class Keyboard : InputDevice
    {
        readonly Dictionary<Key, KeyControl> keys = new Dictionary<Key, KeyControl>();

        public static Keyboard current { get; } = new Keyboard();

        Keyboard() : base("Keyboard")
        {
            foreach (Key key in Enum.GetValues(typeof(Key)))
                if (key != Key.None) keys[key] = Add(ControlName(key), new KeyControl { keyCode = key });
            ctrlKey = Add("ctrl", new ButtonControl());
            shiftKey = Add("shift", new ButtonControl());
            altKey = Add("alt", new ButtonControl());
        }

        // Control names as in binding paths: Digit1 is "1", LeftCtrl "leftCtrl".
        internal static string ControlName(Key key)
        {
            var s = key.ToString();
            return s.StartsWith("Digit") ? s.Substring(5) : char.ToLowerInvariant(s[0]) + s.Substring(1);
        }

        public KeyControl this[Key key] { get { return keys[key]; } }
        /// <summary>
        /// In this stub these three change only when SyncModifiers runs. In the Input System they
        /// follow the left and right keys on every update.
        /// </summary>
        public ButtonControl ctrlKey { get; }
        public ButtonControl shiftKey { get; }
        public ButtonControl altKey { get; }

        // The either-side controls follow their two keys.
        internal void SyncModifiers()
        {
            ctrlKey.Set(keys[Key.LeftCtrl].pressed || keys[Key.RightCtrl].pressed);
            shiftKey.Set(keys[Key.LeftShift].pressed || keys[Key.RightShift].pressed);
            altKey.Set(keys[Key.LeftAlt].pressed || keys[Key.RightAlt].pressed);
        }
    }

    public class Mouse : InputDevice
    {
        public static Mouse current { get; } = new Mouse();

        Mouse() : base("Mouse")
        {
            position = Add("position", new Vector2Control());
            delta = Add("delta", new Vector2Control());
            scroll = Add("scroll", new Vector2Control());
            leftButton = Add("leftButton", new ButtonControl());
            rightButton = Add("rightButton", new ButtonControl());
            middleButton = Add("middleButton", new ButtonControl());
        }

        public Vector2Control position { get; }
        public Vector2Control delta { get; }
        public Vector2Control scroll { get; }
        public ButtonControl leftButton { get; }
        public ButtonControl rightButton { get; }
        public ButtonControl middleButton { get; }
    }

    public class Gamepad : InputDevice
    {
        /// <summary>
        /// This is always null, as in the Input System when no gamepad is connected. The private
        /// constructor is never called, so no Gamepad exists.
        /// </summary>
        public static Gamepad current { get { return null; } }

        Gamepad() : base("Gamepad") { }

        public StickControl leftStick { get; } = new StickControl();
        public ButtonControl rightTrigger { get; } = new ButtonControl();
    }
}
