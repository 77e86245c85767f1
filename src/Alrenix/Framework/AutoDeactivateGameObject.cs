/*
 * Deactivates its GameObject activateAfterSeconds after each enable, so the object acts as a timed
 * one-shot.
 */
using UnityEngine;

namespace Alrenix.Framework
{
	public class AutoDeactivateGameObject : MonoBehaviour {

		public float activateAfterSeconds;

		private void OnEnable()
		{
			Invoke("Disable", activateAfterSeconds);
		}

		private void OnDisable()
		{
			// Cancelling stops a timer from an earlier enable from firing after the object is
			// re-enabled.
			CancelInvoke("Disable");
			if (this.gameObject.activeInHierarchy)
				this.gameObject.SetActive(false);
		}

		private void Disable()
		{
			this.gameObject.SetActive(false);
		}

	}
}
