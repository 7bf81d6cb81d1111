// Stand-in for the Input System's PlayerInput and InputSystemUIInputModule: while enabled, PlayerInput enables its actions
// and raises onActionTriggered for each of their callbacks.
using System;
using UnityEngine.EventSystems;

namespace UnityEngine.InputSystem
{
    public enum PlayerNotifications { SendMessages, BroadcastMessages, InvokeUnityEvents, InvokeCSharpEvents }

    public class PlayerInput : MonoBehaviour
    {
        InputActionAsset m_Actions;
        bool active;

        // The application's scene sets its PlayerInput to C# events.
        public PlayerNotifications notificationBehavior { get; set; } = PlayerNotifications.InvokeCSharpEvents;
        public event Action<InputAction.CallbackContext> onActionTriggered;

        public InputActionAsset actions
        {
            get { return m_Actions; }
            set
            {
                bool wasActive = active;
                Deactivate();
                m_Actions = value;
                if (wasActive || isActiveAndEnabled) Activate();
            }
        }

        void OnEnable() { Activate(); }
        void OnDisable() { Deactivate(); }

        void Activate()
        {
            if (active || m_Actions == null) return;
            active = true;
            foreach (var map in m_Actions.actionMaps) map.actionTriggered += OnActionTriggered;
            m_Actions.Enable();
        }

        void Deactivate()
        {
            if (!active) return;
            active = false;
            foreach (var map in m_Actions.actionMaps) map.actionTriggered -= OnActionTriggered;
            m_Actions.Disable();
        }

        void OnActionTriggered(InputAction.CallbackContext context)
        {
            if (notificationBehavior == PlayerNotifications.InvokeCSharpEvents) onActionTriggered?.Invoke(context);
        }
    }
}

namespace UnityEngine.InputSystem.UI
{
    // The scene's UI input module; pointer events come from UserPointer.
    public class InputSystemUIInputModule : UIBehaviour { }
}
