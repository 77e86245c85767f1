namespace UnityEngine.UI
{
    // A two-state settings switch: a Toggle whose panel SwitchRecolour colours PanelColor[0] when on, [1] when off.
    public class Switch : Toggle
    {
        public Color[] PanelColor = new Color[2];
    }
}
