/*
 * Shows a number on the Text of its object, as a whole number; when animated, it counts from the number
 * shown to the new one over duration seconds (unscaled time).
 */
using UnityEngine;
using UnityEngine.UI;

namespace Alrenix.Framework.Interface
{
    public class NumbersUpdate : MonoBehaviour
    {
        public float duration = 0.5f;

        Text text;
        float shown, from, target, elapsed;

        public void SetNumber(float value, bool animate)
        {
            from = shown;
            target = value;
            elapsed = 0f;
            if (!animate)
            {
                shown = value;
                Show();
            }
        }

        void Update()
        {
            if (shown == target)
                return;
            elapsed += Time.unscaledDeltaTime;
            shown = elapsed >= duration ? target : Mathf.Lerp(from, target, elapsed / duration);
            Show();
        }

        void Show()
        {
            if (text == null)
                text = GetComponent<Text>();
            text.text = Mathf.RoundToInt(shown).ToString();
        }
    }
}
