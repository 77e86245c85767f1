/*
 * Base for progress entries. On Start, a subclass's OnStart hook runs first so it can still clear
 * Enabled, and only items that are still enabled register with ProgressManager. Progress is
 * recomputed by GetProgress on every read.
 */
using UnityEngine;
using Alrenix.Framework.Utility;

namespace Alrenix.Framework.Progress
{
    public abstract class ProgressItem:MonoBehaviour
    {
		[HideInInspector]
		public bool Enabled = true;

        public string ID = "(Unnamed progress item)";

        [HideInInspector]
        public int SortPriority;

        public ProgressFraction Progress
        {
            get { return GetProgress(); }
        }

        public abstract string GetName { get; }

        void Start()
        {
            OnStart();

			if (Enabled)
            	ProgressManager.Instance.AddProgressItem(this);
        }

        protected virtual void OnStart() { }

        protected abstract ProgressFraction GetProgress();
    }
}
