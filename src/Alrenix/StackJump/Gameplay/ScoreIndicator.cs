using System.Collections.Generic;
using Alrenix.StackJump.Audio;
using Alrenix.StackJump.Level;
using UnityEngine;

namespace Alrenix.StackJump.Gameplay
{
    // A marker in the tower at the score it names; passing it in an endless run hides it and names it on the HUD.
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
        public string title;
        public GameObject content;
        public TextMesh label;

        bool shown;
        bool forcedReset;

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

        // Stands at the height the next run reaches this score, starting from startScore at scorePerStack a stack.
        public void Place(int startScore, int scorePerStack)
        {
            if (forcedReset)
            {
                forcedReset = false;
                return;
            }
            int score = RawScore;
            Vector3 position = transform.localPosition;
            position.y = (float)(score - startScore) / scorePerStack;
            transform.localPosition = position;
            label.text = title + " " + score;
            shown = score > startScore;
        }

        // Too close to where the next run starts: left out of that run.
        public void ForceReset()
        {
            forcedReset = true;
            shown = false;
        }

        void Update()
        {
            if (shown && GameManager.instance.gameStarted && GameManager.instance.isEndless() && ChunksManager.instance.Score >= RawScore)
            {
                shown = false;
                if (AudioControllerCustom._) AudioControllerCustom._.SoundIndicator(stat);
                ScoreIndicatorManager.Instance.ShowPassed(this);
            }
            content.SetActive(shown && GameManager.instance.isEndless());
        }
    }
}
