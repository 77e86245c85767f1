/*
 * Whether a leaderboard ranks a statistic or the player's progress.
 */
namespace Alrenix.Module.Leaderboard
{
    public enum LeaderboardType
    {
        Statistic,
        Progress
    }
}
