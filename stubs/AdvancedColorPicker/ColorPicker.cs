// Stand-in for Advanced Color Picker's ColorPicker widget (AdvancedColorPicker): holds the current colour and
// raises OnColorChanged when it changes, as a pick by the person would.
using UnityEngine;
using UnityEngine.Events;

namespace AdvancedColorPicker
{
    public class ColorPicker : MonoBehaviour
    {
        Color currentColor = Color.white;

        public UnityEvent<Color> OnColorChanged = new UnityEvent<Color>();

        public Color CurrentColor
        {
            get => currentColor;
            set
            {
                if (currentColor == value) return;
                currentColor = value;
                OnColorChanged.Invoke(value);
            }
        }
    }
}
