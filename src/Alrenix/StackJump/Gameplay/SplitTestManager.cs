using Alrenix.Framework.Utility;

namespace Alrenix.StackJump.Gameplay
{
    // Reports the start and end of each run to the publisher SDK's split test.
    public class SplitTestManager : Singleton<SplitTestManager>
    {
        public void OnGameStarted()
        {
            DalmevanSauce.OnGameStarted();
        }

        public void OnGameFinished(bool cleared, int score)
        {
            DalmevanSauce.OnGameFinished(cleared, score);
        }
    }
}
