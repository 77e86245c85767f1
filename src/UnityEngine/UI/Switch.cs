using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    // A two-state settings switch: a Toggle (isOn, graphic, onValueChanged) whose panel SwitchRecolour colours
    // PanelColor[0] when on, [1] when off. The SwitchRecolour beside it takes the taps (on pointer up) and the drags,
    // so the switch does not flip itself on the click that ends a tap.
    public class Switch : Toggle
    {
        public Color[] PanelColor = new Color[2];

        public override void OnPointerClick(PointerEventData eventData)
        {
        }
    }
}
