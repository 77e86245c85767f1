using UnityEngine;

namespace Alrenix.Module.Leaderboard
{
    public class LeaderboardButton : MonoBehaviour
    {
        // Start is called before the first frame update
        void Start()
        {
            this.gameObject.SetActive(false);
        }

        public void OnPress()
        {
            Leaderboards.Instance.TryOpenLeaderboard();
        }
    }
}
