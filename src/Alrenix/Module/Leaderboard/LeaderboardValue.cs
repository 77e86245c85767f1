/*
 * Whether a leaderboard score shows as a value or a percentage.
 */
namespace Alrenix.Module.Leaderboard
{
    public enum LeaderboardValue
    {
        Value,
        Percentage
    }
}
