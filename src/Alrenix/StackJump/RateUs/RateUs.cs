/*
 * Keeps a request count and a rated flag in PlayerPrefs. OnRateRequest counts calls and, on each
 * requestsBeforePrompt-th one, shows a native Rate/Later alert whose answer comes back through
 * OnRateAnswer.
 */
using UnityEngine;
using VoxelBusters.NativePlugins;

namespace Alrenix.StackJump.RateUs
{
    // Asks for a store rating every requestsBeforePrompt requests until the player rates.
    public class RateUs : MonoBehaviour
    {
        public static RateUs instance;

        public int requestsBeforePrompt = 5;
        public string title = "Enjoying the game?";
        public string message = "Please take a moment to rate it.";

        const string requestsKey = "RateUsRequests";
        const string ratedKey = "RateUsRated";

        void Awake()
        {
            instance = this;
        }

        public void OnRateRequest()
        {
            if (PlayerPrefs.GetInt(ratedKey, 0) == 1)
                return;

            int requests = PlayerPrefs.GetInt(requestsKey, 0) + 1;
            // With requestsBeforePrompt 5, calls one to four store 1 to 4 and return. The fifth
            // call reaches 5, resets the count to 0 and prompts.
            if (requests < requestsBeforePrompt)
            {
                PlayerPrefs.SetInt(requestsKey, requests);
                return;
            }
            PlayerPrefs.SetInt(requestsKey, 0);
            NPBinding.UI.ShowAlertDialogWithMultipleButtons(title, message, new string[] { "Rate", "Later" }, OnRateAnswer);
        }

        void OnRateAnswer(string buttonPressed)
        {
            // Any answer but Rate, such as Later, leaves the flag unset, so a new cycle of
            // requests begins.
            if (buttonPressed != "Rate")
                return;
            PlayerPrefs.SetInt(ratedKey, 1);
            NPBinding.Utility.OpenStoreLink(NPBinding.Utility.GetBundleIdentifier());
        }
    }
}
