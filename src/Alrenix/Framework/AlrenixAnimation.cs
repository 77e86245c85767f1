namespace Alrenix.Framework {
	using UnityEngine;

	/// <summary>
	/// Base of the animation components a menu can start: an animator or a multi-animation activator.
	/// </summary>
	public abstract class AlrenixAnimation : MonoBehaviour {
		public abstract void DoAnimate();
		public abstract void DoAnimateBackwards();
		public abstract void DoAnimateWithoutDelay();
		public abstract void DoAnimateBackwardsWithoutDelay();
		public abstract void DoAnimateBackwardsWithNewDelay(float delay);
	}
}
