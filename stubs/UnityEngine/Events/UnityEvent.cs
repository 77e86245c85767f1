// Stand-in for UnityEngine.Events: UnityEvent, UnityEvent<T0> and the UnityAction delegates (runtime listeners).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract class UnityEventBase
    {
        List<Delegate> calls; // copied by Instantiate, as inspector-set listeners are
        internal List<Delegate> Calls => calls ?? (calls = new List<Delegate>());

        protected void Add(Delegate d) { if (d != null) Calls.Add(d); }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public UnityEvent() { }
        /// <summary>
        /// Unity also has RemoveListener and RemoveAllListeners; this stub has neither, so an added
        /// listener is never removed.
        /// </summary>
        public void AddListener(UnityAction call) => Add(call);
        public void Invoke() { foreach (Delegate d in Calls.ToArray()) ((UnityAction)d)(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Add(call);
        public void Invoke(T0 arg0) { foreach (Delegate d in Calls.ToArray()) ((UnityAction<T0>)d)(arg0); }
    }
}
