// Stand-in for UnityEngine.UI: Graphic, Text, Image, RawImage, Shadow, Outline; they hold their values, nothing is drawn.
using System;
using System.Collections;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    /// <summary>
    /// A plain object made on first use here, unlike Unity, where CanvasRenderer is a component
    /// fetched from the GameObject.
    /// </summary>
    public sealed class CanvasRenderer
    {
        float alpha = 1f;
        public float GetAlpha() => alpha;
        public void SetAlpha(float alpha) { this.alpha = alpha; }
    }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] Material m_Material;
        [NonSerialized] CanvasRenderer m_CanvasRenderer;
        [NonSerialized] Coroutine fade;

        public virtual Color color { get => m_Color; set => m_Color = value; }
        public virtual Material material { get => m_Material; set => m_Material = value; }
        public RectTransform rectTransform => transform as RectTransform;
        public CanvasRenderer canvasRenderer => m_CanvasRenderer ?? (m_CanvasRenderer = new CanvasRenderer());

        public virtual void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
            if (fade != null) StopCoroutine(fade);
            fade = null;
            float from = canvasRenderer.GetAlpha();
            if (from == alpha) return;
            if (duration <= 0f || !gameObject.activeInHierarchy) { canvasRenderer.SetAlpha(alpha); return; }
            fade = StartCoroutine(Fade(from, alpha, duration, ignoreTimeScale));
        }

        IEnumerator Fade(float from, float to, float duration, bool unscaled)
        {
            for (float t = 0f; t < duration;)
            {
                t += unscaled ? Time.unscaledDeltaTime : Time.deltaTime;
                canvasRenderer.SetAlpha(Mathf.Lerp(from, to, t / duration));
                yield return null;
            }
            fade = null;
        }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        [SerializeField] string m_Text = "";
        [SerializeField] int m_FontSize = 14;

        public virtual string text { get => m_Text; set => m_Text = value ?? ""; }

        public virtual float preferredWidth
        {
            get
            {
                int longest = 0;
                foreach (string line in m_Text.Split('\n')) longest = Math.Max(longest, line.Length);
                // The width is the longest line's length times half the font size, so 10
                // characters at size 14 give 70. Unity instead measures the text with its font.
                return longest * m_FontSize * 0.5f;
            }
        }
    }

    public class Image : MaskableGraphic
    {
        [SerializeField] Sprite m_Sprite;
        [SerializeField] float m_FillAmount = 1f;

        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }
    }

    public class RawImage : MaskableGraphic
    {
        [SerializeField] Texture m_Texture;
        public Texture texture { get => m_Texture; set => m_Texture = value; }
    }

    public class Shadow : UIBehaviour
    {
        [SerializeField] Color m_EffectColor = new Color(0f, 0f, 0f, 0.5f);

        public Color effectColor { get => m_EffectColor; set => m_EffectColor = value; }
    }

    public class Outline : Shadow { }
}
