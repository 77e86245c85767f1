/*
 * Wraps a float-yielding coroutine so it ends once any watched GameObject is destroyed or inactive
 * in the hierarchy, passing on each value the inner routine yields.
 */
using System.Collections.Generic;
using UnityEngine;

public static class MECExtensionMethods {
	public static IEnumerator<float> CancelWith(this IEnumerator<float> coroutine, GameObject gameObject) {
		// The object checks run before MoveNext, so a hidden or destroyed object stops the inner
		// routine before its next step; Unity's GameObject truth test is false for destroyed
		// objects as well as null.
		while (gameObject && gameObject.activeInHierarchy && coroutine.MoveNext()) {
			yield return coroutine.Current;
		}
	}

	public static IEnumerator<float> CancelWith(this IEnumerator<float> coroutine, GameObject gameObject1,
		GameObject gameObject2) {
		while (gameObject1 && gameObject1.activeInHierarchy && gameObject2 && gameObject2.activeInHierarchy &&
		       coroutine.MoveNext()) {
			yield return coroutine.Current;
		}
	}

	public static IEnumerator<float> CancelWith(this IEnumerator<float> coroutine, GameObject gameObject1,
		GameObject gameObject2,
		GameObject gameObject3) {
		while (gameObject1 && gameObject1.activeInHierarchy && gameObject2 && gameObject2.activeInHierarchy &&
		       gameObject3 && gameObject3.activeInHierarchy && coroutine.MoveNext()) {
			yield return coroutine.Current;
		}
	}
}
