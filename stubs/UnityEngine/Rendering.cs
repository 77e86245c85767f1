// Stand-in for UnityEngine: Camera, renderers, materials, shaders, textures, sprites, TextMesh and the render settings; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        static Dictionary<string, Shader> known = new Dictionary<string, Shader>();
        Shader() { }
        /// <summary>
        /// Any name gives a shader, made on first use, unlike Unity, which returns null for a
        /// shader it does not have.
        /// </summary>
        public static Shader Find(string name)
        {
            if (!known.TryGetValue(name, out var s) || !s) known[name] = s = new Shader { name = name };
            return s;
        }
    }

    public class Material : Object
    {
        Dictionary<string, Color> colors = new Dictionary<string, Color>();
        public Shader shader { get; set; }

        public Material(Shader shader) { this.shader = shader; name = shader ? shader.name : ""; }
        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            colors = new Dictionary<string, Color>(source.colors);
        }

        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        /// <summary>
        /// True only for colours set on this material, unlike Unity, where it tells whether the
        /// shader declares the property.
        /// </summary>
        public bool HasProperty(string name) => colors.ContainsKey(name);
        public Color GetColor(string name) => colors.TryGetValue(name, out var c) ? c : Color.clear;
        public void SetColor(string name, Color value) => colors[name] = value;
    }

    public class Texture : Object { }
    public class Texture2D : Texture { }
    public sealed class Sprite : Object { }

    public class Renderer : Component
    {
        Material[] mats = new Material[0];
        [System.NonSerialized] bool own;

        public bool enabled { get; set; } = true;
        public Bounds localBounds { get; set; } = new Bounds(Vector3.zero, Vector3.one);

        public Material sharedMaterial { get => mats.Length > 0 ? mats[0] : null; set { Set(value); own = false; } }
        public Material material { get { Own(); return sharedMaterial; } set { Set(value); own = true; } }
        public Material[] materials { get { Own(); return (Material[])mats.Clone(); } set { mats = (Material[])value.Clone(); own = true; } }

        void Set(Material m) { if (mats.Length == 0) mats = new Material[1]; mats[0] = m; }
        void Own()
        {
            if (own) return;
            own = true;
            for (int i = 0; i < mats.Length; i++)
                if (mats[i]) mats[i] = new Material(mats[i]) { name = mats[i].name + " (Instance)" };
        }

        public Bounds bounds => transform.ToWorld(localBounds);
    }

    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { }
    public class ParticleSystemRenderer : Renderer { }
    public class TrailRenderer : Renderer { public void Clear() { } }

    public class SpriteRenderer : Renderer
    {
        public Color color { get; set; } = Color.white;
    }

    public class TextMesh : Component
    {
        public string text { get; set; } = "";
        public Color color { get; set; } = Color.white;
    }

    public class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;
        /// <summary>
        /// Fixed until set, unlike Unity, where it follows the screen's width over height.
        /// </summary>
        public float aspect { get; set; } = 9f / 16f;

        public static Camera main
        {
            get
            {
                foreach (var g in Engine.objects)
                    if (!g.destroyed && g.tag == "MainCamera" && g.activeInHierarchy && g.GetComponent<Camera>() is Camera c && c.enabled) return c;
                return null;
            }
        }
    }

    public static class RenderSettings
    {
        public static Material skybox { get; set; }
        public static Color fogColor { get; set; } = Color.grey;
        public static float fogStartDistance { get; set; }
        public static float fogEndDistance { get; set; } = 300f;
    }

    public static class GL { public static void InvalidateState() { } }
    public static class DynamicGI { public static void UpdateEnvironment() { } }
}
