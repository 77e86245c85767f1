/*
 * Declares an empty sealed handle type in the MovementEffects namespace.
 */
namespace MovementEffects {
	public sealed class CoroutineHandle {
	}
}
