using Alrenix.Framework.Utility;
using Alrenix.StackJump.Level;
using UnityEngine;
using UnityEngine.UI;

namespace Alrenix.StackJump.Gameplay
{
    // Owns the score indicators in the tower: stands them for the next run and names the one passed on the HUD.
    public class ScoreIndicatorManager : Singleton<ScoreIndicatorManager>
    {
        public Text passedText;
        public float passedTextTime = 1.5f;

        void Start()
        {
            OnEnd();
        }

        // The next run starts from the score the leveling carries over, else from 0.
        public void OnEnd()
        {
            LevelingManager leveling = LevelingManager.Instance;
            int start = leveling && leveling.IsStillAlive ? ChunksManager.instance.Score : 0;
            foreach (ScoreIndicator indicator in ScoreIndicator.indicators.Values)
                indicator.Place(start, leveling ? leveling.BaseScore : 1);
        }

        public void ShowPassed(ScoreIndicator indicator)
        {
            passedText.text = indicator.title;
            passedText.gameObject.SetActive(true);
            CancelInvoke("HidePassed");
            Invoke("HidePassed", passedTextTime);
        }

        void HidePassed()
        {
            passedText.gameObject.SetActive(false);
        }
    }
}
