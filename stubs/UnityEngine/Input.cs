// Stand-in for Unity's legacy UnityEngine.Input and KeyCode: reports nothing unless the host presses keys or buttons (Press, PressMouseButton, SetMousePosition, Scroll).
using System.Collections.Generic;

namespace UnityEngine
{
    public static partial class Input
    {
        static readonly HashSet<KeyCode> pending = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), held = new HashSet<KeyCode>(), up = new HashSet<KeyCode>(), release = new HashSet<KeyCode>();
        static Vector3 mouse, lastMouse, mouseDelta;
        static Vector2 scroll, pendingScroll;

        // Host-facing: a key pressed now is down during the next frame, held during it, and up the frame after.
        public static void Press(KeyCode key) { lock (pending) pending.Add(key); }
        public static void PressMouseButton(int button) { Press(KeyCode.Mouse0 + button); }
        public static void SetMousePosition(Vector3 position) { mouse = position; }
        public static void Scroll(Vector2 delta) { pendingScroll += delta; }

        internal static void BeginFrame()
        {
            up.Clear(); up.UnionWith(release); held.ExceptWith(release); release.Clear();
            down.Clear();
            lock (pending) { down.UnionWith(pending); pending.Clear(); }
            held.UnionWith(down); release.UnionWith(down);
            mouseDelta = mouse - lastMouse; lastMouse = mouse;
            scroll = pendingScroll; pendingScroll = Vector2.zero;
        }
        internal static void Reset()
        {
            lock (pending) pending.Clear();
            down.Clear(); held.Clear(); up.Clear(); release.Clear();
            mouse = lastMouse = mouseDelta = Vector3.zero; scroll = pendingScroll = Vector2.zero;
        }

        public static bool GetKey(KeyCode key) { return held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }
        public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }
        public static Vector3 mousePosition { get { return mouse; } }

        public static float GetAxis(string axisName)
        {
            switch (axisName)
            {
                case "Mouse ScrollWheel": return scroll.y * 0.1f;
                case "Mouse X": return mouseDelta.x * 0.1f;
                case "Mouse Y": return mouseDelta.y * 0.1f;
                // The value snaps straight to -1, 0 or 1 with no smoothing, unlike Unity's default
                // axes, which ramp by sensitivity and gravity.
                case "Horizontal": return (GetKey(KeyCode.RightArrow) || GetKey(KeyCode.D) ? 1f : 0f) - (GetKey(KeyCode.LeftArrow) || GetKey(KeyCode.A) ? 1f : 0f);
                case "Vertical": return (GetKey(KeyCode.UpArrow) || GetKey(KeyCode.W) ? 1f : 0f) - (GetKey(KeyCode.DownArrow) || GetKey(KeyCode.S) ? 1f : 0f);
                // An unknown axis name gives 0 here, unlike Unity, which throws an
                // ArgumentException for an axis not set up in the Input Manager.
                default: return 0f;
            }
        }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127,
        Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        KeypadPeriod = 266, KeypadDivide, KeypadMultiply, KeypadMinus, KeypadPlus, KeypadEnter, KeypadEquals,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12, F13, F14, F15,
        Numlock = 300, CapsLock, ScrollLock, RightShift, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6
    }
}
