// Stand-in for More Effective Coroutines (namespace MovementEffects): Timing runs IEnumerator<float> coroutines
// on a hidden object's Update, FixedUpdate or LateUpdate; a yielded float is the LocalTime to resume at.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MovementEffects
{
    public enum Segment { Update, FixedUpdate, LateUpdate }

    public class Timing : MonoBehaviour
    {
        class Routine
        {
            public IEnumerator<float> body;
            public Segment segment;
            public string tag;
            public CoroutineHandle handle;
            public float resumeAt;
            public int lastFrame;
            public float lastFixed;
            public bool dead;
        }

        static Timing instance;
        static List<Routine> routines;
        static Segment current;

        static List<Routine> Routines { get { return routines ?? (routines = new List<Routine>()); } }

        // The time of the segment that is running (scaled; the fixed-step clock for FixedUpdate).
        public static float LocalTime { get { return current == Segment.FixedUpdate ? Time.fixedTime : Time.time; } }

        // The first step runs at once; the rest on the segment's frames.
        public static CoroutineHandle RunCoroutine(IEnumerator<float> coroutine, Segment segment = Segment.Update, string tag = null)
        {
            if (coroutine == null) return null;
            if (!instance)
            {
                GameObject go = new GameObject("[MEC Timing]");
                go.hideFlags = HideFlags.HideAndDontSave;
                DontDestroyOnLoad(go);
                instance = go.AddComponent<Timing>();
            }
            Routine r = new Routine { body = coroutine, segment = segment, tag = tag, handle = new CoroutineHandle() };
            Routines.Add(r);
            Step(r);
            return r.handle;
        }

        public static float WaitForSeconds(float waitTime)
        {
            return LocalTime + waitTime;
        }

        public static int KillCoroutines(string tag)
        {
            return Kill(r => r.tag == tag);
        }

        static int Kill(Predicate<Routine> match)
        {
            int n = 0;
            foreach (Routine r in Routines)
                if (!r.dead && match(r)) { r.dead = true; n++; }
            Routines.RemoveAll(r => r.dead);
            return n;
        }

        static void Step(Routine r)
        {
            Segment before = current;
            current = r.segment;
            r.lastFrame = Time.frameCount;
            r.lastFixed = Time.fixedTime;
            try
            {
                if (r.body.MoveNext()) r.resumeAt = r.body.Current;
                else r.dead = true;
            }
            catch (Exception e)
            {
                r.dead = true;
                Debug.LogError(e);
            }
            current = before;
            if (r.dead) Routines.Remove(r);
        }

        static void Run(Segment segment)
        {
            Segment before = current;
            current = segment;
            float now = LocalTime;
            current = before;
            foreach (Routine r in Routines.ToArray())
            {
                // A zero or past time resumes on the segment's next step, never twice in one step.
                if (r.dead || r.segment != segment) continue;
                if (segment == Segment.FixedUpdate ? r.lastFixed == Time.fixedTime : r.lastFrame == Time.frameCount) continue;
                if (r.resumeAt > now) continue;
                Step(r);
            }
        }

        void Update() { Run(Segment.Update); }
        void FixedUpdate() { Run(Segment.FixedUpdate); }
        void LateUpdate() { Run(Segment.LateUpdate); }
    }
}
