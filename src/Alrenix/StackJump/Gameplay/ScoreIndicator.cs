using System.Collections.Generic;
using Alrenix.StackJump.Level;
using UnityEngine;

namespace Alrenix.StackJump.Gameplay
{
    // A marker in the tower at the score it names.
    public class ScoreIndicator : MonoBehaviour
    {
        public enum IndicatorStat
        {
            AverageScore,
            PreviousScore,
            TodaysBest,
            HighScore
        }

        public static Dictionary<IndicatorStat, ScoreIndicator> indicators = new Dictionary<IndicatorStat, ScoreIndicator>();

        public IndicatorStat stat;

        public int RawScore
        {
            get
            {
                switch (stat)
                {
                    case IndicatorStat.AverageScore: return Mathf.RoundToInt(ChunksManager.instance.averageScore);
                    case IndicatorStat.PreviousScore: return ChunksManager.instance.previousScore;
                    case IndicatorStat.TodaysBest: return ChunksManager.instance.todayScore;
                    default: return ChunksManager.instance.highScore;
                }
            }
        }

        void Awake()
        {
            indicators[stat] = this;
        }

        void OnDestroy()
        {
            ScoreIndicator registered;
            if (indicators.TryGetValue(stat, out registered) && registered == this)
                indicators.Remove(stat);
        }

        public void ForceReset()
        {
            throw new System.NotImplementedException("step 8");
        }
    }
}
