// Stand-in for UnityEngine: Transform and RectTransform (hierarchy, local and world position/rotation/scale).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Vector3 lp;
        internal Quaternion lr = Quaternion.identity;
        internal Vector3 ls = Vector3.one;
        internal Transform p;
        internal readonly List<Transform> ch = new List<Transform>();

        internal Transform() { }

        public Vector3 localPosition { get => lp; set => lp = value; }
        public Quaternion localRotation { get => lr; set => lr = value; }
        public Vector3 localScale { get => ls; set => ls = value; }
        public Vector3 localEulerAngles { get => lr.eulerAngles; set => lr = Quaternion.Euler(value); }
        public Vector3 position { get => p is null ? lp : p.TransformPoint(lp); set => lp = p is null ? value : p.InverseTransformPoint(value); }
        public Quaternion rotation { get => p is null ? lr : p.rotation * lr; set => lr = p is null ? value : Quaternion.Inverse(p.rotation) * value; }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 lossyScale => p is null ? ls : Vector3.Scale(p.lossyScale, ls);

        public Vector3 TransformPoint(Vector3 v) => position + rotation * Vector3.Scale(lossyScale, v);
        public Vector3 InverseTransformPoint(Vector3 v)
        {
            Vector3 s = lossyScale, l = Quaternion.Inverse(rotation) * (v - position);
            return new Vector3(s.x == 0f ? 0f : l.x / s.x, s.y == 0f ? 0f : l.y / s.y, s.z == 0f ? 0f : l.z / s.z);
        }

        public void Rotate(float xAngle, float yAngle, float zAngle) => lr = lr * Quaternion.Euler(xAngle, yAngle, zAngle);
        public void Rotate(Vector3 axis, float angle) => lr = lr * Quaternion.AngleAxis(angle, axis);

        public Transform parent { get => p; set => SetParent(value, true); }
        public void SetParent(Transform parent) => SetParent(parent, true);
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (ReferenceEquals(parent, p)) return;
            for (var a = parent; a is not null; a = a.p) if (ReferenceEquals(a, this)) return;
            Vector3 wp = position, ws = lossyScale;
            Quaternion wr = rotation;
            bool was = go.activeInHierarchy;
            p?.ch.Remove(this);
            p = parent;
            p?.ch.Add(this);
            if (worldPositionStays)
            {
                position = wp;
                rotation = wr;
                Vector3 s = p is null ? Vector3.one : p.lossyScale;
                ls = new Vector3(s.x == 0f ? ws.x : ws.x / s.x, s.y == 0f ? ws.y : ws.y / s.y, s.z == 0f ? ws.z : ws.z / s.z);
            }
            if (was != go.activeInHierarchy) Engine.ActiveChanged(go, !was);
        }

        public Transform root { get { var t = this; while (t.p is not null) t = t.p; return t; } }
        public int childCount => ch.Count;
        public Transform GetChild(int index) => ch[index];
        public void SetSiblingIndex(int index)
        {
            if (p is null) return;
            p.ch.Remove(this);
            p.ch.Insert(System.Math.Clamp(index, 0, p.ch.Count), this);
        }

        public Transform Find(string n)
        {
            Transform t = this;
            foreach (var part in n.Split('/', System.StringSplitOptions.RemoveEmptyEntries))
            {
                Transform hit = null;
                foreach (var c in t.ch) if (c.name == part) { hit = c; break; }
                if (hit is null) return null;
                t = hit;
            }
            return t;
        }

        public IEnumerator GetEnumerator() => ch.ToArray().GetEnumerator();

        internal Bounds ToWorld(Bounds l)
        {
            var w = new Bounds(TransformPoint(l.center), Vector3.zero);
            for (int i = 0; i < 8; i++)
                w.Encapsulate(TransformPoint(l.center + Vector3.Scale(l.extents, new Vector3((i & 1) * 2 - 1, (i & 2) - 1, (i & 4) / 2 - 1))));
            return w;
        }

        internal virtual void CopyFrom(Transform s) { lp = s.lp; lr = s.lr; ls = s.ls; }
    }

    public sealed class RectTransform : Transform
    {
        internal Vector2 size = new Vector2(100f, 100f), pivot = new Vector2(0.5f, 0.5f);

        /// <summary>
        /// Just the x and y of localPosition here, with no anchors, unlike Unity, which measures it
        /// from the anchor reference point in the parent rectangle.
        /// </summary>
        public Vector2 anchoredPosition { get => new Vector2(lp.x, lp.y); set => lp = new Vector3(value.x, value.y, lp.z); }
        public Vector2 sizeDelta { get => size; set => size = value; }
        public Vector2 offsetMin
        {
            get => anchoredPosition - Vector2.Scale(size, pivot);
            set
            {
                Vector2 d = value - offsetMin;
                size -= d;
                anchoredPosition += Vector2.Scale(d, Vector2.one - pivot);
            }
        }

        internal void Adopt(Transform old)
        {
            go = old.go; CopyFrom(old); p = old.p;
            if (p is not null) p.ch[p.ch.IndexOf(old)] = this;
            foreach (var c in old.ch) { c.p = this; ch.Add(c); }
            go.comps[go.comps.IndexOf(old)] = this;
            go.tr = this;
            old.destroyed = true;
        }

        internal override void CopyFrom(Transform s)
        {
            base.CopyFrom(s);
            if (s is RectTransform r) { size = r.size; pivot = r.pivot; }
        }
    }
}
