// Stand-in for Unity's UnityEngine.UI selectables (uGUI): Selectable, ColorBlock, Button, Toggle, ToggleGroup, Slider.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public struct ColorBlock
    {
        public Color normalColor;
        public Color highlightedColor;
        public Color pressedColor;
        public Color selectedColor;
        public Color disabledColor;
        public float colorMultiplier;
        public float fadeDuration;

        public static ColorBlock defaultColorBlock
        {
            get
            {
                return new ColorBlock
                {
                    normalColor = Color.white, highlightedColor = new Color(0.96f, 0.96f, 0.96f, 1f),
                    pressedColor = new Color(0.78f, 0.78f, 0.78f, 1f), selectedColor = new Color(0.96f, 0.96f, 0.96f, 1f),
                    disabledColor = new Color(0.78f, 0.78f, 0.78f, 0.5f), colorMultiplier = 1f, fadeDuration = 0.1f
                };
            }
        }
    }

    public class Selectable : UIBehaviour, IPointerDownHandler, ISelectHandler, IDeselectHandler
    {
        bool m_Interactable = true;

        /// <summary>
        /// The colors are kept but never applied: no graphic is tinted on hover, press or disable,
        /// unlike uGUI's color-tint transition.
        /// </summary>
        public ColorBlock colors { get; set; } = ColorBlock.defaultColorBlock;
        public bool interactable
        {
            get { return m_Interactable; }
            set
            {
                m_Interactable = value;
                var system = EventSystem.current;
                if (!value && system != null && system.currentSelectedGameObject == gameObject) system.SetSelectedGameObject(null);
            }
        }

        /// <summary>
        /// Only the local flag counts here, unlike uGUI, which also treats a selectable as not
        /// interactable when a parent CanvasGroup disallows interaction.
        /// </summary>
        public virtual bool IsInteractable() { return m_Interactable; }

        // Without a layout engine the selectables lie in hierarchy order, as the layout groups place them: left is the
        // previous interactable one, right the next.
        public Selectable FindSelectableOnLeft() { return Neighbour(-1); }
        public Selectable FindSelectableOnRight() { return Neighbour(1); }
        Selectable Neighbour(int step)
        {
            var all = transform.root.GetComponentsInChildren<Selectable>().Where(s => s == this || (s.IsActive() && s.IsInteractable())).ToList();
            int i = all.IndexOf(this) + step;
            return i >= 0 && i < all.Count ? all[i] : null;
        }

        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left && IsActive() && IsInteractable() && EventSystem.current != null)
                EventSystem.current.SetSelectedGameObject(gameObject, eventData);
        }
        public virtual void OnSelect(BaseEventData eventData) { }
        public virtual void OnDeselect(BaseEventData eventData) { }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left && IsActive() && IsInteractable()) onClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        public class ToggleEvent : UnityEvent<bool> { }

        bool m_IsOn;
        ToggleGroup m_Group;

        public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();

        public bool isOn { get { return m_IsOn; } set { Set(value, true); } }
        public void SetIsOnWithoutNotify(bool value) { Set(value, false); }

        public ToggleGroup group { get { return m_Group; } set { SetToggleGroup(value, true); } }

        // A toggle is a member of its group while it is enabled.
        void SetToggleGroup(ToggleGroup newGroup, bool setMemberValue)
        {
            m_Group?.toggles.Remove(this);
            if (setMemberValue) m_Group = newGroup;
            if (newGroup == null || !IsActive()) return;
            if (!newGroup.toggles.Contains(this)) newGroup.toggles.Add(this);
            if (m_IsOn) newGroup.NotifyToggleOn(this, true);
        }
        protected override void OnEnable() { SetToggleGroup(m_Group, false); }
        protected override void OnDisable() { SetToggleGroup(null, false); }

        void Set(bool value, bool sendCallback)
        {
            if (m_IsOn == value) return;
            m_IsOn = value;
            // In a group that does not allow every toggle off, the last toggle on stays on; turning one on turns the others off.
            if (m_Group != null && m_Group.isActiveAndEnabled && IsActive())
            {
                if (m_IsOn || (!m_Group.AnyTogglesOn() && !m_Group.allowSwitchOff))
                {
                    m_IsOn = true;
                    m_Group.NotifyToggleOn(this, sendCallback);
                }
            }
            if (sendCallback) onValueChanged.Invoke(m_IsOn);
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left && IsActive() && IsInteractable()) isOn = !isOn;
        }
    }

    /// <summary>
    /// Enabling this group does not turn its first toggle on when none is on and switching off is
    /// not allowed, unlike uGUI, which enforces that state when the group starts.
    /// </summary>
    public class ToggleGroup : UIBehaviour
    {
        [System.NonSerialized] internal readonly List<Toggle> toggles = new List<Toggle>();

        public bool allowSwitchOff { get; set; }

        IEnumerable<Toggle> Live() { return toggles.Where(t => t != null); }

        /// <summary>
        /// A toggle that is not in this group is accepted here, unlike uGUI, which throws
        /// ArgumentException for it.
        /// </summary>
        internal void NotifyToggleOn(Toggle toggle, bool sendCallback)
        {
            foreach (var t in Live().ToList())
            {
                if (t == toggle) continue;
                if (sendCallback) t.isOn = false; else t.SetIsOnWithoutNotify(false);
            }
        }

        public bool AnyTogglesOn() { return Live().Any(t => t.isOn); }
        public IEnumerable<Toggle> ActiveToggles() { return Live().Where(t => t.isOn); }
        public Toggle GetFirstActiveToggle() { return ActiveToggles().FirstOrDefault(); }

        public void SetAllTogglesOff(bool sendCallback = true)
        {
            bool oldAllowSwitchOff = allowSwitchOff;
            allowSwitchOff = true;
            foreach (var t in Live().ToList())
                if (sendCallback) t.isOn = false; else t.SetIsOnWithoutNotify(false);
            allowSwitchOff = oldAllowSwitchOff;
        }
    }

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float> { }

        float m_MinValue, m_MaxValue = 1f, m_Value;

        public SliderEvent onValueChanged { get; set; } = new SliderEvent();

        public float minValue { get { return m_MinValue; } set { if (m_MinValue == value) return; m_MinValue = value; Set(m_Value, true); } }
        public float maxValue { get { return m_MaxValue; } set { if (m_MaxValue == value) return; m_MaxValue = value; Set(m_Value, true); } }
        public float value { get { return m_Value; } set { Set(value, true); } }

        public virtual void SetValueWithoutNotify(float input) { Set(input, false); }

        /// <summary>
        /// Input is only clamped: there is no rounding to whole numbers like the rounding that
        /// uGUI's wholeNumbers option gives.
        /// </summary>
        void Set(float input, bool sendCallback)
        {
            float v = Mathf.Clamp(input, m_MinValue, m_MaxValue);
            if (m_Value == v) return;
            m_Value = v;
            if (sendCallback) onValueChanged.Invoke(v);
        }
    }
}
