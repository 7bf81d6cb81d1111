/*
 * An image that acts as a toggle. Each pointer press flips IsOn, swaps the sprite and raises
 * OnToggleImageEvent with the new state. SetIsOnWithoutNotify sets the state and the sprite from
 * code without the event.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UiToggleImage : MonoBehaviour, IPointerDownHandler
{
    [SerializeField] private Image image;
    [SerializeField] private Sprite spriteOn;
    [SerializeField] private Sprite spriteOff;

    public delegate void ToggleImageEvent(bool isOn);
    public event ToggleImageEvent OnToggleImageEvent;

    public bool IsOn { get; private set; }

    public void SetIsOnWithoutNotify(bool isOn)
    {
        IsOn = isOn;
        image.sprite = isOn ? spriteOn : spriteOff;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        SetIsOnWithoutNotify(!IsOn);
        OnToggleImageEvent?.Invoke(IsOn);
    }
}
