// Stand-in for TextMesh Pro's TMPro.TMP_InputField: keeps its text, raises its events on change, selection and focus loss.
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_InputField : Selectable
    {
        public class OnChangeEvent : UnityEvent<string> { }
        public class SubmitEvent : UnityEvent<string> { }
        public class SelectionEvent : UnityEvent<string> { }

        string m_Text = "";
        bool focused;

        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
        /// <summary>
        /// This stub never raises onSubmit, while TextMesh Pro raises it when Enter is pressed in
        /// the field.
        /// </summary>
        public SubmitEvent onSubmit { get; set; } = new SubmitEvent();
        public SelectionEvent onSelect { get; set; } = new SelectionEvent();
        public SelectionEvent onDeselect { get; set; } = new SelectionEvent();
        public bool readOnly { get; set; }

        public string text { get { return m_Text; } set { SetText(value, true); } }
        public void SetTextWithoutNotify(string input) { SetText(input, false); }
        void SetText(string value, bool sendCallback)
        {
            value = value ?? "";
            if (m_Text == value) return;
            m_Text = value;
            if (sendCallback) onValueChanged.Invoke(m_Text);
        }

        // Focuses the field for typing; the event system's selection moves to it.
        public void ActivateInputField()
        {
            if (!IsActive() || !IsInteractable()) return;
            var system = EventSystem.current;
            if (system != null && system.currentSelectedGameObject != gameObject) system.SetSelectedGameObject(gameObject);
            focused = true;
        }

        // Losing the focus ends the edit.
        public void DeactivateInputField()
        {
            if (!focused) return;
            focused = false;
            onEndEdit.Invoke(m_Text);
        }

        public override void OnSelect(BaseEventData eventData)
        {
            onSelect.Invoke(m_Text);
            if (IsActive() && IsInteractable()) focused = true;
        }

        public override void OnDeselect(BaseEventData eventData)
        {
            DeactivateInputField();
            onDeselect.Invoke(m_Text);
        }
    }
}
