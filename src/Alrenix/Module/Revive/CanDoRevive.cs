/*
 * Revive check result: refused, allowed, or allowed for a high score or challenge.
 */
namespace Alrenix.Module.Revive
{
	public enum CanDoRevive
	{
		No,
		Yes,
		YesHighScore,
		YesChallenge
	}
}
