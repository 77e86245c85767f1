namespace Alrenix.Framework.Stats
{
	/// <summary>
	/// When a stat clears itself: never, or on the first load of a new day.
	/// </summary>
	public enum StatResetPeriod
	{
		Never,
		Daily
	}
}
