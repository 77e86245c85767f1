namespace Alrenix.Framework.Stats
{
	/// <summary>
	/// How a stat takes an event's value: Average keeps a running mean, AverageTop the mean of the best 10,
	/// Top the best value, Current a sum that the reset code clears, Total a running sum.
	/// </summary>
	public enum StatType
	{
		Average,
		AverageTop,
		Top,
		Current,
		Total
	}
}
