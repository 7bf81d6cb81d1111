// Part of the Input System stand-in (host-facing): presses keys and mouse buttons, moves and scrolls the mouse. What is
// pressed goes down at the start of the next frame and up at the start of the frame after (a held mouse button: once it
// is let go); enabled actions follow.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.InputSystem.Controls;

namespace UnityEngine.InputSystem
{
    public static class InputSimulation
    {
        internal static int frame;
        internal static readonly List<InputAction> actions = new List<InputAction>();
        static readonly Queue<List<ButtonControl>> pending = new Queue<List<ButtonControl>>();
        static readonly List<ButtonControl> held = new List<ButtonControl>();
        static readonly List<ButtonControl> holding = new List<ButtonControl>();
        static Vector2 pendingDelta, pendingScroll;

        static InputSimulation()
        {
            EngineLoop.FrameStarting += BeginFrame;
            EngineLoop.Resetting += Reset;
        }

        // "ctrl+s", "delete", "shift+tab", "f5", "numpad0", "alt+leftButton": the keys and mouse buttons of one combo are
        // pressed together; each combo in its own frame.
        public static void PressKeys(string combo)
        {
            var controls = combo.Split('+').Select(k => Parse(k.Trim())).ToList();
            foreach (var control in controls)
            {
                if (control is KeyControl key) { if (Enum.TryParse(LegacyName(key.keyCode), out KeyCode code)) Input.Press(code); }
                else Input.PressMouseButton(control == Mouse.current.leftButton ? 0 : control == Mouse.current.rightButton ? 1 : 2);
            }
            lock (pending) pending.Enqueue(controls);
        }

        // "left", "right" or "middle".
        public static void PressMouse(string button) { PressKeys(button.ToLowerInvariant() + "Button"); }

        // "left", "right" or "middle": down from the next frame on, until it is let go (down false).
        public static void HoldMouse(string button, bool down)
        {
            var control = Parse(button.ToLowerInvariant() + "Button");
            lock (pending) { if (down) holding.Add(control); else holding.Remove(control); }
        }

        public static void MoveMouse(Vector2 delta)
        {
            lock (pending) pendingDelta += delta;
            Input.SetMousePosition(Mouse.current.position.ReadValue() + pendingDelta);
        }

        public static void ScrollMouse(Vector2 delta)
        {
            lock (pending) pendingScroll += delta;
            Input.Scroll(delta);
        }

        static ButtonControl Parse(string name)
        {
            var keyboard = Keyboard.current;
            switch (name.ToLowerInvariant())
            {
                case "ctrl": case "control": return keyboard[Key.LeftCtrl];
                case "shift": return keyboard[Key.LeftShift];
                case "alt": return keyboard[Key.LeftAlt];
                case "esc": return keyboard[Key.Escape];
                case "return": return keyboard[Key.Enter];
                case "del": return keyboard[Key.Delete];
            }
            if (Mouse.current.Control(name) is ButtonControl button) return button;
            if (keyboard.Control(name) is KeyControl key) return key;
            if (Enum.TryParse(name, true, out Key k) && k != Key.None) return keyboard[k];
            throw new ArgumentException("Unknown key: " + name);
        }

        // The legacy KeyCode of a key, by name.
        static string LegacyName(Key key)
        {
            var s = key.ToString();
            if (s.StartsWith("Digit")) return "Alpha" + s.Substring(5);
            if (s.StartsWith("Numpad")) return "Keypad" + s.Substring(6);
            return key switch { Key.Enter => "Return", Key.LeftCtrl => "LeftControl", Key.RightCtrl => "RightControl", Key.NumLock => "Numlock", _ => s };
        }

        // Release what the last frame pressed, then press the next combo and move the mouse; the actions follow each step.
        static void BeginFrame()
        {
            frame++;
            if (held.Count > 0)
            {
                foreach (var control in held) if (!holding.Contains(control)) control.Set(false);
                held.Clear();
                Keyboard.current.SyncModifiers();
                UpdateActions();
            }
            var mouse = Mouse.current;
            lock (pending)
            {
                if (pending.Count > 0) held.AddRange(pending.Dequeue());
                held.AddRange(holding);
                mouse.delta.value = pendingDelta;
                mouse.scroll.value = pendingScroll;
                pendingDelta = pendingScroll = Vector2.zero;
            }
            foreach (var control in held) control.Set(true);
            Keyboard.current.SyncModifiers();
            mouse.position.value += mouse.delta.value;
            UpdateActions();
        }

        static void UpdateActions() { foreach (var action in actions.ToArray()) action.Update(); }

        static void Reset()
        {
            foreach (var control in Keyboard.current.allControls.Concat(Mouse.current.allControls))
            {
                if (control is ButtonControl b) { b.pressed = false; b.pressFrame = -1; }
                if (control is Vector2Control v) v.value = Vector2.zero;
            }
            lock (pending) pending.Clear();
            held.Clear();
            holding.Clear();
            foreach (var action in actions.ToArray()) action.Disable();
            pendingDelta = pendingScroll = Vector2.zero;
        }
    }
}
