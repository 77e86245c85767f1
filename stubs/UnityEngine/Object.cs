// Stand-in for UnityEngine: Object (destroyed-object semantics, Instantiate, Destroy, Find), ScriptableObject, Resources.
using System;

namespace UnityEngine
{
    public enum HideFlags { HideAndDontSave = 61 }

    public class Object
    {
        static int lastId;
        readonly int id = ++lastId;
        string m_name = "";
        internal bool destroyed, dying;
        public HideFlags hideFlags { get; set; }

        public string name
        {
            get { return this is Component c && c.go is not null ? c.go.m_name : m_name; }
            set { if (this is Component c && c.go is not null) c.go.m_name = value; else m_name = value ?? ""; }
        }

        public override int GetHashCode() => id;
        public override bool Equals(object other) => other is Object o ? this == o : other is null && destroyed;
        public override string ToString() => name + " (" + GetType().FullName + ")";

        public static implicit operator bool(Object o) => o is not null && !o.destroyed;
        public static bool operator ==(Object a, Object b)
        {
            bool an = !a, bn = !b;
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);

        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t) { if (obj) Engine.destroys.Add((obj, Time.timeD + t)); }
        public static void DestroyImmediate(Object obj) { if (obj) Engine.DestroyNow(obj); }
        /// <summary>
        /// Empty here, so nothing is marked, unlike Unity, which keeps the target alive when a new
        /// scene loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { }

        public static T Instantiate<T>(T original) where T : Object => (T)Engine.Clone(original, null, true, null, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Engine.Clone(original, parent, false, null, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Engine.Clone(original, null, true, position, rotation);

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
        public static Object FindObjectOfType(Type type) { var a = Engine.Find(type, false, true); return a.Count > 0 ? a[0] : null; }
        public static T[] FindObjectsOfType<T>() where T : Object => Engine.Find(typeof(T), false, false).ConvertAll(o => (T)o).ToArray();
    }

    public class ScriptableObject : Object
    {
        public ScriptableObject() { Engine.assets.Add(this); }
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            Engine.WakeAsset(so);
            return so;
        }
    }

    public static class Resources
    {
        public static Object[] FindObjectsOfTypeAll(Type type) => Engine.Find(type, true, false).ToArray();
    }

    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }
}
