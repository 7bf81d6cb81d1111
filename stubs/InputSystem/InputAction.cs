// Stand-in for the Input System's actions (UnityEngine.InputSystem): InputAction, InputActionMap, InputActionAsset (read from
// the .inputactions JSON), their phases and callbacks. An enabled action follows the controls its bindings name.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using UnityEngine.InputSystem.Controls;

namespace UnityEngine.InputSystem
{
    public enum InputActionType { Value, Button, PassThrough }

    public enum InputActionPhase { Disabled, Waiting, Started, Performed, Canceled }

    public sealed class InputAction
    {
        public struct CallbackContext
        {
            internal InputAction m_Action;
            internal InputActionPhase m_Phase;

            public InputAction action { get { return m_Action; } }
            public bool started { get { return m_Phase == InputActionPhase.Started; } }
            public bool performed { get { return m_Phase == InputActionPhase.Performed; } }
        }

        // A binding is one control path, or a composite (ButtonWithOneModifier...) whose parts must all be actuated.
        internal class Binding
        {
            internal string path;
            internal List<(string part, string path)> parts;
        }

        const float MultiTapDelay = 0.75f;
        internal readonly List<Binding> bindings = new List<Binding>();
        bool wasActuated;
        object value;
        int taps;
        float lastTapTime;

        public InputAction(string name = null, InputActionType type = InputActionType.Value, string binding = null, string interactions = null)
        {
            this.name = name;
            this.type = type;
            this.interactions = interactions ?? "";
            if (!string.IsNullOrEmpty(binding)) bindings.Add(new Binding { path = binding });
        }

        public string name { get; }
        public InputActionType type { get; }
        public string interactions { get; }
        public InputActionMap actionMap { get; internal set; }
        public InputActionPhase phase { get; private set; } = InputActionPhase.Disabled;
        public bool enabled { get { return phase != InputActionPhase.Disabled; } }

        public event Action<CallbackContext> started;
        public event Action<CallbackContext> performed;
        public event Action<CallbackContext> canceled;

        /// <summary>
        /// A stored value of another type reads as default in this stub, where the Input System
        /// throws an InvalidOperationException.
        /// </summary>
        public TValue ReadValue<TValue>() where TValue : struct { return value is TValue v ? v : default; }

        public void Enable()
        {
            if (enabled) return;
            phase = InputActionPhase.Waiting;
            wasActuated = false;
            taps = 0;
            InputSimulation.actions.Add(this);
        }

        /// <summary>
        /// Unlike the Input System, disabling an action in progress raises no canceled callback
        /// here.
        /// </summary>
        public void Disable()
        {
            phase = InputActionPhase.Disabled;
            InputSimulation.actions.Remove(this);
        }

        /// <summary>
        /// Only Keyboard, Mouse and Pointer paths resolve. Other devices, usages and wildcards give
        /// null, so those bindings never actuate, unlike in the Input System.
        /// </summary>
        static InputControl Resolve(string path)
        {
            // "<Keyboard>/z", "<Mouse>/leftButton"
            int slash = path.IndexOf('/');
            if (slash < 0) return null;
            string device = path.Substring(0, slash).Trim('<', '>'), control = path.Substring(slash + 1);
            if (device.Equals("Keyboard", StringComparison.OrdinalIgnoreCase)) return Keyboard.current.Control(control);
            if (device.Equals("Mouse", StringComparison.OrdinalIgnoreCase) || device.Equals("Pointer", StringComparison.OrdinalIgnoreCase)) return Mouse.current.Control(control);
            return null;
        }

        // The value of the first actuated binding, else the resting value of the first one.
        object Read(out bool actuated)
        {
            object rest = null;
            foreach (var b in bindings)
            {
                if (b.parts != null)
                {
                    var controls = b.parts.Select(p => Resolve(p.path)).ToList();
                    rest = rest ?? 0f;
                    // Every composite reads as 1f when all its parts are actuated, whatever its
                    // kind. The Input System computes a value per composite type, such as a
                    // Vector2 for 2DVector.
                    if (controls.Count > 0 && controls.All(c => c != null && c.IsActuated())) { actuated = true; return 1f; }
                    continue;
                }
                var control = Resolve(b.path);
                if (control == null) continue;
                if (control.IsActuated()) { actuated = true; return control.ReadValueAsObject(); }
                rest = rest ?? control.ReadValueAsObject();
            }
            actuated = false;
            return rest;
        }

        // Called by InputSimulation after the controls change.
        internal void Update()
        {
            if (!enabled) return;
            var v = Read(out bool actuated);
            bool changed = !Equals(v, value);
            value = v;
            // Only multiTap is honoured here. Interactions such as hold or tap are ignored, and no
            // interaction parameters are read.
            if (interactions.IndexOf("multiTap", StringComparison.OrdinalIgnoreCase) >= 0) MultiTap(actuated);
            else if (type == InputActionType.PassThrough) { if (changed) Fire(InputActionPhase.Performed); }
            else if (actuated && !wasActuated) { Fire(InputActionPhase.Started); Fire(InputActionPhase.Performed); if (type == InputActionType.Value) phase = InputActionPhase.Started; }
            else if (actuated && changed && type == InputActionType.Value) { Fire(InputActionPhase.Performed); phase = InputActionPhase.Started; }
            else if (!actuated && wasActuated) { Fire(InputActionPhase.Canceled); phase = InputActionPhase.Waiting; }
            wasActuated = actuated;
        }

        // Two presses, the second within MultiTapDelay of the first release: started on the first press, performed on the second release.
        void MultiTap(bool actuated)
        {
            if (actuated && !wasActuated)
            {
                // The tap count is fixed at two and a press may be held any length. The Input
                // System reads tapCount and tapTime and cancels a tap held too long.
                if (taps == 1 && Time.unscaledTime - lastTapTime <= MultiTapDelay) { taps = 2; return; }
                if (phase == InputActionPhase.Started) Fire(InputActionPhase.Canceled);
                taps = 1;
                Fire(InputActionPhase.Started);
            }
            else if (!actuated && wasActuated)
            {
                if (taps == 2) { Fire(InputActionPhase.Performed); phase = InputActionPhase.Waiting; taps = 0; }
                else lastTapTime = Time.unscaledTime;
            }
        }

        void Fire(InputActionPhase newPhase)
        {
            phase = newPhase;
            var context = new CallbackContext { m_Action = this, m_Phase = newPhase };
            var handler = newPhase == InputActionPhase.Started ? started : newPhase == InputActionPhase.Performed ? performed : canceled;
            Raise(handler, context);
            if (actionMap != null) actionMap.Raise(context);
        }

        internal static void Raise(Action<CallbackContext> handler, CallbackContext context)
        {
            if (handler == null) return;
            foreach (Action<CallbackContext> h in handler.GetInvocationList())
            {
                try { h(context); }
                catch (Exception ex) { Debug.LogException(ex); }
            }
        }
    }

    public sealed class InputActionMap
    {
        readonly List<InputAction> actionList = new List<InputAction>();

        public InputActionMap(string name = null) { this.name = name; }

        public string name { get; }
        public InputActionAsset asset { get; internal set; }
        public event Action<InputAction.CallbackContext> actionTriggered;

        internal void Raise(InputAction.CallbackContext context) { InputAction.Raise(actionTriggered, context); }

        public InputAction FindAction(string actionNameOrId, bool throwIfNotFound = false)
        {
            // This matches by name alone, ignoring case. The Input System also accepts an action
            // id or a map/action path.
            var action = actionList.FirstOrDefault(a => string.Equals(a.name, actionNameOrId, StringComparison.OrdinalIgnoreCase));
            if (action == null && throwIfNotFound) throw new ArgumentException("No action '" + actionNameOrId + "' in map '" + name + "'");
            return action;
        }

        public InputAction AddAction(string name, InputActionType type = InputActionType.Value, string binding = null, string interactions = null)
        {
            var action = new InputAction(name, type, binding, interactions) { actionMap = this };
            actionList.Add(action);
            return action;
        }

        public void Enable() { foreach (var a in actionList) a.Enable(); }
        public void Disable() { foreach (var a in actionList) a.Disable(); }
    }

    public class InputActionAsset : ScriptableObject
    {
        readonly List<InputActionMap> maps = new List<InputActionMap>();

        public IReadOnlyList<InputActionMap> actionMaps { get { return maps; } }

        public InputActionMap FindActionMap(string nameOrId, bool throwIfNotFound = false)
        {
            var map = maps.FirstOrDefault(m => string.Equals(m.name, nameOrId, StringComparison.OrdinalIgnoreCase));
            if (map == null && throwIfNotFound) throw new ArgumentException("No action map '" + nameOrId + "' in asset '" + name + "'");
            return map;
        }

        public void Enable() { foreach (var m in maps) m.Enable(); }
        public void Disable() { foreach (var m in maps) m.Disable(); }

        // Reads the .inputactions JSON: maps with actions (name, type, interactions) and bindings (path, action,
        // isComposite and the isPartOfComposite parts that follow it).
        public static InputActionAsset FromJson(string json)
        {
            var asset = CreateInstance<InputActionAsset>();
            using var document = JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip });
            var root = document.RootElement;
            asset.name = Text(root, "name");
            if (!root.TryGetProperty("maps", out var maps)) return asset;
            foreach (var m in maps.EnumerateArray())
            {
                var map = new InputActionMap(Text(m, "name")) { asset = asset };
                asset.maps.Add(map);
                if (m.TryGetProperty("actions", out var actions))
                    foreach (var a in actions.EnumerateArray())
                    {
                        var type = Text(a, "type");
                        map.AddAction(Text(a, "name"), type == null ? InputActionType.Value : Enum.Parse<InputActionType>(type), null, Text(a, "interactions"));
                    }
                if (!m.TryGetProperty("bindings", out var bindings)) continue;
                InputAction.Binding composite = null;
                foreach (var b in bindings.EnumerateArray())
                {
                    var path = Text(b, "path");
                    if (Flag(b, "isPartOfComposite")) { composite?.parts.Add((Text(b, "name"), path)); continue; }
                    var action = map.FindAction(Text(b, "action") ?? "");
                    // Ids, processors, groups and control schemes in the JSON are not read, so a
                    // binding keeps only its path.
                    var binding = new InputAction.Binding { path = path };
                    if (Flag(b, "isComposite")) { binding.parts = new List<(string, string)>(); composite = binding; }
                    else composite = null;
                    action?.bindings.Add(binding);
                }
            }
            return asset;
        }

        static string Text(JsonElement e, string property) { return e.TryGetProperty(property, out var v) && v.ValueKind == JsonValueKind.String ? v.GetString() : null; }
        static bool Flag(JsonElement e, string property) { return e.TryGetProperty(property, out var v) && v.ValueKind == JsonValueKind.True; }
    }
}
