/*
 * Tells the scene's ManagerUI which TextMeshPro input field has focus: selecting the field stores
 * it in InputFieldSelected, and deselecting it sets that back to null. Both references are looked
 * up once in Awake.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using TalteTix;

namespace TalteTix
{
    public class InputFieldFocusEvents : MonoBehaviour, ISelectHandler, IDeselectHandler
    {
        private ManagerUI managerUI;
        private TMP_InputField inputField;

        private void Awake()
        {
            managerUI = FindObjectOfType<ManagerUI>();
            inputField = GetComponent<TMP_InputField>();
        }

        public void OnSelect(BaseEventData data)
        {
            managerUI.InputFieldSelected = inputField;
        }

        public void OnDeselect(BaseEventData eventData)
        {
            managerUI.InputFieldSelected = null;
        }
    }
}
