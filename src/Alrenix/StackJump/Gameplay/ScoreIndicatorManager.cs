using Alrenix.Framework.Utility;

namespace Alrenix.StackJump.Gameplay
{
    // Owns the score indicators in the tower.
    public class ScoreIndicatorManager : Singleton<ScoreIndicatorManager>
    {
        public void OnEnd()
        {
            throw new System.NotImplementedException("step 8");
        }
    }
}
