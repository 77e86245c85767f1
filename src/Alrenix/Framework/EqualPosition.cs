/*
 * Compares floats and vectors component by component, counting differences under 0.001 as equal,
 * so 1.0 and 1.0005 match.
 */
namespace Alrenix.Framework {
	using UnityEngine;

	/// <summary>
	/// Approximate equality of animated values.
	/// </summary>
	public static class EqualPositionExtensions {
		public static bool EqualPosition(this float a, float b) {
			return Mathf.Abs(a - b) < 0.001f;
		}

		public static bool EqualPosition(this Vector2 a, Vector2 b) {
			return a.x.EqualPosition(b.x) && a.y.EqualPosition(b.y);
		}

		public static bool EqualPosition(this Vector3 a, Vector3 b) {
			return a.x.EqualPosition(b.x) && a.y.EqualPosition(b.y) && a.z.EqualPosition(b.z);
		}
	}
}
