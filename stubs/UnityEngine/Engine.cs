// Stand-in for UnityEngine: the player loop and the host's API (frames, scene load, prefabs, Instantiate, reset).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public static class Engine
    {
        internal enum Wait { Frame, Seconds, Realtime, Fixed, EndOfFrame, Routine }
        internal class Call { public MonoBehaviour mb; public string name; public double at; }

        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<Object> assets = new List<Object>();
        internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static List<Coroutine> routines = new List<Coroutine>();
        internal static List<Call> invokes = new List<Call>();
        internal static List<(Object obj, double at)> destroys = new List<(Object, double)>();
        internal static int hold, fixedSteps;
        static List<Object> heldAssets = new List<Object>();
        static GameObject prefabs;

        const BindingFlags Inst = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();

        // ---- host API ----

        public static void Reset(string saveFolder)
        {
            hold = 0;
            foreach (var g in objects.ToArray())
                if (!g.destroyed && g.tr.p is null)
                    try { DestroyNow(g); } catch (Exception e) { Debug.LogException(e); }
            WaitForSaves(Application.persistentDataPath);
            ResetStatics();
            Application.persistentDataPath = saveFolder;
        }

        // The game's save threads outlive its objects: a new start waits until the save folder has been quiet for a moment.
        static void WaitForSaves(string folder)
        {
            if (folder == null || !System.IO.Directory.Exists(folder)) return;
            DateTime giveUp = DateTime.UtcNow.AddSeconds(2);
            do System.Threading.Thread.Sleep(50);
            while (DateTime.UtcNow < giveUp && Array.Exists(System.IO.Directory.GetFiles(folder), f => System.IO.File.GetLastWriteTimeUtc(f) > DateTime.UtcNow.AddMilliseconds(-50)));
        }

        public static void LoadScene(Action build)
        {
            hold++;
            try { build(); }
            finally { hold--; }
            if (hold > 0) return;
            foreach (var a in heldAssets.ToArray()) WakeAsset(a);
            heldAssets.Clear();
            for (int i = 0; i < objects.Count; i++)
                foreach (var c in objects[i].comps.ToArray())
                    if (c is MonoBehaviour mb) Wake(mb);
        }

        public static GameObject CreatePrefab(string name)
        {
            if (!prefabs) { prefabs = new GameObject("Prefabs"); prefabs.SetActive(false); }
            var go = new GameObject(name);
            go.tr.SetParent(prefabs.tr, false);
            return go;
        }

        public static void RunFrames(int n) { for (int i = 0; i < n; i++) Frame(); }
        public static void RunSeconds(float unscaledSeconds) => RunFrames((int)Math.Ceiling(unscaledSeconds / Time.Step - 0.001));
        public static bool RunUntil(Func<bool> cond, float maxSeconds)
        {
            double end = Time.unscaledD + maxSeconds;
            while (!cond())
            {
                if (Time.unscaledD >= end - 1e-6) return false;
                Frame();
            }
            return true;
        }

        public static void Frame()
        {
            Time.BeginFrame();
            Input.Latch();
            Starts();
            while (Time.nextFixed <= Time.timeD)
            {
                Time.fixedD = Time.nextFixed;
                Time.inFixed = true;
                fixedSteps++;
                try
                {
                    Starts();
                    Each("FixedUpdate");
                    Physics.Step();
                    Resume(Wait.Fixed);
                }
                finally { Time.inFixed = false; }
                Time.nextFixed += Time.fixedDeltaTime;
            }
            Starts();
            Each("Update");
            Resume(Wait.Frame);
            foreach (var c in invokes.ToArray())
            {
                if (c.at > Time.timeD + 1e-6 || !invokes.Contains(c)) continue;
                invokes.Remove(c);
                if (c.mb.destroyed) continue;
                if (Method(c.mb.GetType(), c.name, 0) is null) Debug.LogError("Trying to Invoke method: " + c.mb.GetType().Name + "." + c.name + " couldn't be called.");
                else Send(c.mb, c.name, null);
            }
            Each("LateUpdate");
            // Nothing is drawn here, so coroutines waiting for end of frame resume straight after
            // LateUpdate; Unity resumes them after the frame is rendered.
            Resume(Wait.EndOfFrame);
            for (int guard = 0; guard < 100; guard++)
            {
                var due = destroys.FindAll(d => d.at <= Time.timeD + 1e-6);
                if (due.Count == 0) break;
                destroys.RemoveAll(d => d.at <= Time.timeD + 1e-6);
                foreach (var d in due) DestroyNow(d.obj);
            }
            objects.RemoveAll(g => g.destroyed);
            behaviours.RemoveAll(b => b.destroyed);
            routines.RemoveAll(c => c.done);
            Input.EndFrame();
            Time.Advance();
        }

        // ---- lifecycle ----

        static void Starts()
        {
            foreach (var mb in behaviours.ToArray())
            {
                if (mb.started || !mb.enabledCalled || mb.destroyed) continue;
                mb.started = true;
                if (Invoke(mb, Method(mb.GetType(), "Start", 0), null) is IEnumerator e && mb.go.activeInHierarchy) mb.StartCoroutine(e);
            }
        }

        static void Each(string message)
        {
            foreach (var mb in behaviours.ToArray())
                if (mb.started && mb.enabledCalled && !mb.destroyed)
                {
                    var m = Method(mb.GetType(), message, 0);
                    if (m is not null) Invoke(mb, m, null);
                }
        }

        internal static void Wake(MonoBehaviour mb)
        {
            if (hold > 0 || mb.destroyed || !mb.go.activeInHierarchy) return;
            if (!mb.awoken) { mb.awoken = true; Send(mb, "Awake", null); }
            if (mb.m_enabled && !mb.enabledCalled && !mb.destroyed && mb.go.activeInHierarchy) { mb.enabledCalled = true; Send(mb, "OnEnable", null); }
        }

        internal static void WakeAsset(Object so)
        {
            if (hold > 0) { heldAssets.Add(so); return; }
            Send(so, "Awake", null);
            Send(so, "OnEnable", null);
        }

        static void Sleep(MonoBehaviour mb)
        {
            if (!mb.enabledCalled) return;
            mb.enabledCalled = false;
            Send(mb, "OnDisable", null);
        }

        internal static void EnabledChanged(MonoBehaviour mb)
        {
            if (mb.m_enabled) Wake(mb); else Sleep(mb);
        }

        internal static void ActiveChanged(GameObject go, bool nowActive)
        {
            foreach (var g in Tree(go))
                foreach (var c in g.comps.ToArray())
                    if (c is MonoBehaviour mb)
                    {
                        if (nowActive) Wake(mb);
                        else if (!g.activeInHierarchy) { Sleep(mb); StopRoutines(mb); }
                    }
        }

        internal static List<GameObject> Tree(GameObject root, List<GameObject> into = null)
        {
            into ??= new List<GameObject>();
            into.Add(root);
            foreach (var c in root.tr.ch) Tree(c.go, into);
            return into;
        }

        internal static void DestroyNow(Object o)
        {
            if (o.destroyed || o.dying) return;
            if (o is GameObject go)
            {
                var tree = Tree(go);
                foreach (var g in tree) g.dying = true;
                foreach (var g in tree) foreach (var c in g.comps.ToArray()) if (c is MonoBehaviour mb) Sleep(mb);
                foreach (var g in tree) foreach (var c in g.comps.ToArray()) if (c is MonoBehaviour mb) Gone(mb);
                go.tr.p?.ch.Remove(go.tr);
                foreach (var g in tree) { g.destroyed = true; foreach (var c in g.comps) c.destroyed = true; }
            }
            else if (o is Transform) Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            else if (o is Component c)
            {
                c.dying = true;
                if (c is MonoBehaviour mb) { Sleep(mb); Gone(mb); }
                c.go.comps.Remove(c);
                c.destroyed = true;
            }
            else { assets.Remove(o); o.destroyed = true; }
        }

        static void Gone(MonoBehaviour mb)
        {
            StopRoutines(mb);
            invokes.RemoveAll(i => i.mb == (object)mb);
            if (mb.awoken) { mb.awoken = false; Send(mb, "OnDestroy", null); }
        }

        internal static List<Object> Find(Type type, bool all, bool first)
        {
            var l = new List<Object>();
            foreach (var g in objects)
            {
                if (g.destroyed || (!all && !g.activeInHierarchy)) continue;
                if (type.IsInstanceOfType(g)) l.Add(g);
                foreach (var c in g.comps) if (type.IsInstanceOfType(c)) { l.Add(c); if (first) return l; }
                if (first && l.Count > 0) return l;
            }
            if (all) foreach (var a in assets) if (!a.destroyed && type.IsInstanceOfType(a)) l.Add(a);
            return l;
        }

        // ---- messages ----

        internal static MethodInfo Method(Type t, string name, int args)
        {
            lock (methods)
            {
                if (methods.TryGetValue((t, name, args), out var m)) return m;
                for (var b = t; m is null && b is not null && b != typeof(MonoBehaviour); b = b.BaseType)
                    foreach (var mi in b.GetMethods(Inst))
                        if (mi.Name == name && !mi.IsGenericMethodDefinition && (mi.GetParameters().Length == args || (args > 0 && mi.GetParameters().Length == 0))) { m = mi; if (mi.GetParameters().Length == args) break; }
                return methods[(t, name, args)] = m;
            }
        }

        internal static bool Send(Object target, string name, object arg)
        {
            var m = Method(target.GetType(), name, arg is null ? 0 : 1);
            if (m is null) return false;
            Invoke(target, m, m.GetParameters().Length == 0 ? null : new[] { arg });
            return true;
        }

        static object Invoke(object target, MethodInfo m, object[] args)
        {
            if (m is null) return null;
            try { return m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null); }
            catch (Exception e) { Debug.LogException(e); return null; }
        }

        // ---- coroutines ----

        internal static void StopRoutines(MonoBehaviour mb) { foreach (var c in routines) if (c.owner == (object)mb) c.done = true; }

        static void Resume(Wait phase)
        {
            foreach (var c in routines.ToArray())
            {
                if (c.done) continue;
                if (c.owner.destroyed || !c.owner.go.activeInHierarchy) { c.done = true; continue; }
                bool go;
                switch (c.wait)
                {
                    case Wait.Fixed: go = phase == Wait.Fixed && c.step < fixedSteps; break;
                    case Wait.EndOfFrame: go = phase == Wait.EndOfFrame; break;
                    default:
                        go = phase == Wait.Frame && c.frame < Time.frameCount && c.wait switch
                        {
                            Wait.Seconds => Time.timeD >= c.until - 1e-6,
                            Wait.Realtime => Time.unscaledD >= c.until - 1e-6,
                            Wait.Routine => ((Coroutine)c.on).done,
                            _ => true
                        };
                        break;
                }
                if (go) Step(c);
            }
        }

        internal static void Step(Coroutine c)
        {
            while (!c.done)
            {
                if (c.stack.Count == 0) { c.done = true; return; }
                var e = c.stack.Peek();
                bool moved;
                try { moved = e.MoveNext(); }
                catch (Exception ex) { Debug.LogException(ex); c.done = true; return; }
                if (c.done) return;
                if (!moved) { c.stack.Pop(); continue; }
                object y = e.Current;
                c.frame = Time.frameCount;
                c.step = fixedSteps;
                c.on = y as YieldInstruction;
                switch (y)
                {
                    case WaitForSeconds w: c.wait = Wait.Seconds; c.until = (Time.inFixed ? Time.fixedD : Time.timeD) + w.seconds; return;
                    case WaitForSecondsRealtime r: c.wait = Wait.Realtime; c.until = Time.unscaledD + r.seconds; return;
                    case WaitForFixedUpdate: c.wait = Wait.Fixed; return;
                    case WaitForEndOfFrame: c.wait = Wait.EndOfFrame; return;
                    case Coroutine co: if (co.done) continue; c.wait = Wait.Routine; return;
                    case IEnumerator inner: c.stack.Push(inner); continue;
                    default: c.wait = Wait.Frame; return;
                }
            }
        }

        // ---- Instantiate ----

        static Dictionary<object, object> map;

        internal static Object Clone(Object original, Transform parent, bool worldStays, Vector3? pos, Quaternion? rot)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            hold++;
            Object result;
            GameObject root = null;
            try
            {
                if (original is GameObject || original is Component)
                {
                    var src = original is Component oc ? oc.go : (GameObject)original;
                    root = CloneTree(src, parent);
                    root.name = src.name + "(Clone)";
                    if (pos.HasValue) { root.tr.position = pos.Value; root.tr.rotation = rot.Value; }
                    else if (worldStays) { root.tr.position = src.tr.position; root.tr.rotation = src.tr.rotation; }
                    foreach (var kv in new List<KeyValuePair<object, object>>(map))
                        if (kv.Key is Component from && !(from is Transform)) CopyObject(from, kv.Value);
                    result = (Object)map[original];
                }
                else
                {
                    result = (Object)Activator.CreateInstance(original.GetType(), true);
                    map[original] = result;
                    CopyObject(original, result);
                    result.name = original.name + "(Clone)";
                }
            }
            finally { hold--; map = null; }
            if (hold == 0)
            {
                if (root is not null) { foreach (var g in Tree(root)) foreach (var c in g.comps.ToArray()) if (c is MonoBehaviour mb) Wake(mb); }
                else if (result is ScriptableObject) WakeAsset(result);
            }
            return result;
        }

        static GameObject CloneTree(GameObject src, Transform parent)
        {
            var g = new GameObject(src.name, src.tr is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes) { tag = src.tag, hideFlags = src.hideFlags };
            if (!src.activeSelf) g.SetActive(false);
            g.tr.SetParent(parent, false);
            g.tr.CopyFrom(src.tr);
            map[src] = g;
            map[src.tr] = g.tr;
            foreach (var c in src.comps)
                if (!(c is Transform))
                {
                    var n = (Component)Activator.CreateInstance(c.GetType(), true);
                    n.go = g;
                    g.comps.Add(n);
                    if (n is MonoBehaviour mb) behaviours.Add(mb);
                    map[c] = n;
                }
            foreach (var ch in src.tr.ch) CloneTree(ch.go, g.tr);
            return g;
        }

        static bool EngineType(Type t) => t.Assembly == typeof(Engine).Assembly && t.Namespace is not null && t.Namespace.StartsWith("UnityEngine", StringComparison.Ordinal);

        static void CopyObject(object from, object to)
        {
            if (from is Behaviour b) ((Behaviour)to).m_enabled = b.m_enabled;
            for (var t = from.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component)
                 && t != typeof(ScriptableObject) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                bool all = EngineType(t);
                foreach (var f in t.GetFields(Inst))
                    if (all ? !f.IsLiteral && !f.IsNotSerialized : Serialized(f)) f.SetValue(to, Copy(f.GetValue(from), all));
            }
        }

        static bool Serialized(FieldInfo f)
        {
            if (f.IsLiteral || f.IsInitOnly || f.IsNotSerialized) return false;
            if (!f.IsPublic && !Attribute.IsDefined(f, typeof(SerializeField))) return false;
            return Serializable(f.FieldType);
        }

        static bool Serializable(Type t)
        {
            if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || EngineType(t)
                || (t.IsSerializable && !t.IsAbstract && !typeof(Delegate).IsAssignableFrom(t) && t.Assembly != typeof(object).Assembly);
        }

        static object Copy(object v, bool all)
        {
            if (v is null || v is string || v.GetType().IsPrimitive || v.GetType().IsEnum) return v;
            if (v is Coroutine || v is IEnumerator) return null;
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            if (v is Delegate d)
            {
                Delegate r = null;
                foreach (var x in d.GetInvocationList())
                    r = Delegate.Combine(r, x.Target is Object t && map.TryGetValue(t, out var nt) ? Delegate.CreateDelegate(x.GetType(), nt, x.Method) : x);
                return r;
            }
            var type = v.GetType();
            if (type.IsValueType) return v;
            // Through the map, an object reached twice is cloned once and shared, a subclass keeps
            // its own type, and null stays null; Unity's serializer copies plain classes inline by
            // declared type, so shared references split, subclasses are cut to the field's type,
            // and null fields of serializable classes come back as new instances.
            if (map.TryGetValue(v, out var done)) return done;
            if (v is Array a)
            {
                var na = Array.CreateInstance(type.GetElementType(), a.Length);
                map[v] = na;
                for (int i = 0; i < a.Length; i++) na.SetValue(Copy(a.GetValue(i), all), i);
                return na;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(type);
                map[v] = nl;
                foreach (var x in (IList)v) nl.Add(Copy(x, all));
                return nl;
            }
            bool engine = EngineType(type);
            if (!engine && !type.IsSerializable)
            {
                if (!all) return v;
                try { return map[v] = Activator.CreateInstance(type, v); } catch { return v; }
            }
            var n = type.GetConstructor(Inst, Type.EmptyTypes) is ConstructorInfo ci ? ci.Invoke(null) : RuntimeHelpers.GetUninitializedObject(type);
            map[v] = n;
            for (var t = type; t is not null && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(Inst))
                    if (engine ? !f.IsLiteral && !f.IsNotSerialized : Serialized(f)) f.SetValue(n, Copy(f.GetValue(v), engine));
            return n;
        }

        // ---- a fresh process ----

        static readonly List<(FieldInfo[] fields, FieldInfo[] kept, Action<object[]> init)> plan = new List<(FieldInfo[], FieldInfo[], Action<object[]>)>();

        // Zeroes the static fields of the game and the stand-ins and re-runs their type initializers, as a new process
        // would; readonly statics keep their objects (compiled code may hold them as constants).
        static void ResetStatics()
        {
            if (plan.Count == 0)
            {
                var seen = new HashSet<Type>();
                foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
                {
                    string n = asm.GetName().Name;
                    if (n != "StackJump" && n != "Stubs") continue;
                    Type[] ts;
                    try { ts = asm.GetTypes(); }
                    catch (ReflectionTypeLoadException e) { ts = Array.FindAll(e.Types, x => x is not null); }
                    foreach (var t in ts)
                        for (var b = t; b is not null && b != typeof(object); b = b.BaseType)
                            if (!b.ContainsGenericParameters && (b == t || b.IsGenericType) && seen.Add(b))
                            {
                                var all = Array.FindAll(b.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly), f => !f.IsLiteral);
                                var kept = Array.FindAll(all, f => f.IsInitOnly);
                                Action<object[]> init = null;
                                if (b.TypeInitializer is ConstructorInfo ti)
                                {
                                    var dm = new DynamicMethod("cctor", null, new[] { typeof(object[]) }, b.Module, true);
                                    var il = dm.GetILGenerator();
                                    il.Emit(OpCodes.Call, ti);
                                    for (int i = 0; i < kept.Length; i++)
                                    {
                                        il.Emit(OpCodes.Ldarg_0);
                                        il.Emit(OpCodes.Ldc_I4, i);
                                        il.Emit(OpCodes.Ldelem_Ref);
                                        il.Emit(OpCodes.Unbox_Any, kept[i].FieldType);
                                        il.Emit(OpCodes.Stsfld, kept[i]);
                                    }
                                    il.Emit(OpCodes.Ret);
                                    init = (Action<object[]>)dm.CreateDelegate(typeof(Action<object[]>));
                                }
                                plan.Add((Array.FindAll(all, f => !f.IsInitOnly), kept, init));
                            }
                }
            }
            foreach (var (fields, _, _) in plan)
                foreach (var f in fields)
                    try { f.SetValue(null, null); } catch { }
            foreach (var (_, kept, init) in plan)
                try { init?.Invoke(Array.ConvertAll(kept, f => f.GetValue(null))); } catch { }
        }
    }
}
