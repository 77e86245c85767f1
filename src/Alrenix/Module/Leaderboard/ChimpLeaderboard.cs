/*
 * Wraps one native game-services leaderboard identified by global_ID and feeds it from game
 * events. SubscribeToEvent hooks UpdateLeaderBoard either to the event raised by a named stat
 * (Statistic type) or to the event named by progress. CreateLeaderBoard builds the native handle
 * that LoadScores needs. Each reported value becomes a long after optional percentage division and
 * decimal scaling, and loaded top scores are kept in scores.
 */
using UnityEngine;
using Alrenix.Framework.Events;
using Alrenix.Framework.Stats;
using Alrenix.Framework.Utility;
using VoxelBusters.NativePlugins;

namespace Alrenix.Module.Leaderboard
{
    [System.Serializable]
    public class ChimpLeaderBoard
    {
        [Header("Global ID")]
        public string global_ID;
        [Header("Type")]
        public LeaderboardType type;
        [Header("Statistic")]
        public string stat;
        [Header("Value")]
        public LeaderboardValue value;
        [Header("Progress")]
        public string progress;

        /// <summary>
        /// Set only by CreateLeaderBoard and exposed read-only through IsCreated.
        /// </summary>
        private bool isCreated;

        [Header("Decimals")]
        public int decimals;

        public VoxelBusters.NativePlugins.Leaderboard leaderBoard;
        public Score[] scores;

        /// <summary>
        /// Sets only the ID; type keeps its enum default and stat, value and progress stay unset.
        /// </summary>
        public ChimpLeaderBoard(string global_ID)
        {
            this.global_ID = global_ID;
        }
        public ChimpLeaderBoard(string global_ID, string stat)
        {
            this.global_ID = global_ID;
            this.type = LeaderboardType.Statistic;
            this.stat = stat;
        }
        public ChimpLeaderBoard(string global_ID, LeaderboardValue value, string progress)
        {
            this.global_ID = global_ID;
            this.type = LeaderboardType.Progress;
            this.value = value;
            this.progress = progress;
        }
        public bool IsCreated
        {
            get { return isCreated; }
        }

        /// <summary>
        /// Statistic boards listen on the event their stat raises; every other type listens on the
        /// event whose name is stored in progress.
        /// </summary>
        public void SubscribeToEvent(StatsData data)
        {
            if (type == LeaderboardType.Statistic)
            {
                Stat statistic = data.GetStat(stat);
                SingletonClass<GameEventManager>.Instance.Subscribe(statistic.GetStatEvent(), UpdateLeaderBoard);
            }
            else
            {
                SingletonClass<GameEventManager>.Instance.Subscribe(progress, UpdateLeaderBoard);
            }
        }

        public void CreateLeaderBoard()
        {
            leaderBoard = NPBinding.GameServices.CreateLeaderboardWithGlobalID(global_ID);
            isCreated = true;
        }

        /// <summary>
        /// Arg 0 is the value and, for Progress boards, arg 1 is the total; both are unboxed as
        /// int. For a Percentage board with 3 of 4 and decimals set to 2, the score goes from 0.75
        /// to 75 and 75 is reported. With decimals at 0, the same score truncates to 0.
        /// </summary>
        public void UpdateLeaderBoard(object sender, GameEventArgs args)
        {
            float score = (int)args.GetArg(0);
            float total = 0f;
            if (type == LeaderboardType.Progress)
            {
                total = (int)args.GetArg(1);
                if (value == LeaderboardValue.Percentage)
                {
                    score /= total;
                }
            }
            for (int i = 0; i < decimals; i++)
            {
                score *= 10f;
            }
            NPBinding.GameServices.ReportScoreWithGlobalID(global_ID, (long)score, OnReportScoreCompletion);
        }

        private void OnReportScoreCompletion(bool _success, string _error)
        {
            if (!_success)
            {
                Debug.LogWarning("ReportScorecompletion: Things went wrong : " + _error + " for " + global_ID);
            }
        }

        /// <summary>
        /// A call before any handle exists only creates it, so scores are fetched from the second
        /// call on.
        /// </summary>
        public void LoadScores()
        {
            if (leaderBoard != null)
            {
                leaderBoard.LoadTopScores(OnLoadScoreCompletion);
            }
            else
            {
                CreateLeaderBoard();
            }
        }

        /// <summary>
        /// Stores the returned array even when it is null, then logs rank, user and value for each
        /// entry.
        /// </summary>
        private void OnLoadScoreCompletion(Score[] _scores, Score _localUserScore, string _error)
        {
            scores = _scores;
            if (scores == null)
            {
                return;
            }
            foreach (Score score in scores)
            {
                Debug.Log(score.Rank + " - " + score.User + " - " + score.Value);
            }
        }
    }
}
