// Stand-in for UnityEngine: GameObject (components, activation, hierarchy search, messages).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> comps = new List<Component>();
        internal Transform tr;
        bool active = true;

        public GameObject(string name) : this(name, Type.EmptyTypes) { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            tr = Array.IndexOf(components, typeof(RectTransform)) >= 0 ? new RectTransform() : new Transform();
            tr.go = this;
            comps.Add(tr);
            Engine.objects.Add(this);
            foreach (var t in components) if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
        }

        public Transform transform => tr;
        /// <summary>
        /// Any string is accepted here, while Unity throws when the tag is not defined in the
        /// project's tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (tr.p is null || tr.p.go.activeInHierarchy);

        /// <summary>
        /// A destroyed object is ignored silently here, while Unity throws
        /// MissingReferenceException when a destroyed GameObject is used.
        /// </summary>
        public void SetActive(bool value)
        {
            if (active == value || destroyed) return;
            bool was = activeInHierarchy;
            active = value;
            if (was != activeInHierarchy) Engine.ActiveChanged(this, !was);
        }

        public static GameObject Find(string name)
        {
            string[] path = name.Trim('/').Split('/');
            foreach (var g in Engine.objects)
                if (!g.destroyed && g.activeInHierarchy && g.name == path[0] && (!name.StartsWith("/") || g.tr.p is null)
                    && g.tr.Find(string.Join("/", path, 1, path.Length - 1)) is Transform t && t.go.activeInHierarchy)
                    return t.go;
            return null;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform) && tr.GetType() == typeof(Transform)) { var rt = new RectTransform(); rt.Adopt(tr); return rt; }
                return null;
            }
            foreach (RequireComponent a in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var req in new[] { a.m_Type0, a.m_Type1 })
                    if (req is not null && GetComponent(req) is null) AddComponent(req);
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            comps.Add(c);
            if (c is MonoBehaviour mb) { Engine.behaviours.Add(mb); Engine.Wake(mb); }
            return c;
        }

        public T GetComponent<T>() { foreach (var c in comps) if (c is T t) return t; return default; }
        public Component GetComponent(Type type) { foreach (var c in comps) if (type.IsInstanceOfType(c)) return c; return null; }
        public T[] GetComponents<T>() { var l = new List<T>(); foreach (var c in comps) if (c is T t) l.Add(t); return l.ToArray(); }
        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) { var l = new List<T>(); Collect(l, includeInactive, true); return l.Count > 0 ? l[0] : default; }
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) { var l = new List<T>(); Collect(l, includeInactive, false); return l.ToArray(); }

        // As Unity: the object it is called on is always searched; includeInactive decides which children are.
        bool Collect<T>(List<T> into, bool includeInactive, bool first, bool root = true)
        {
            if (!root && !includeInactive && !activeInHierarchy) return false;
            foreach (var c in comps) if (c is T t) { into.Add(t); if (first) return true; }
            foreach (var ch in tr.ch) if (ch.go.Collect(into, includeInactive, first, false) && first) return true;
            return false;
        }

        public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            int n = 0;
            foreach (var g in Engine.Tree(this))
                if (g.activeInHierarchy)
                    foreach (var c in g.comps.ToArray())
                        if (c is MonoBehaviour mb && Engine.Send(mb, methodName, parameter)) n++;
            if (n == 0 && options == SendMessageOptions.RequireReceiver) Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
        }
    }
}
