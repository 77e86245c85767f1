/*
 * Owns the configured ChimpLeaderBoard entries and connects them to the stats and event system.
 * TryOpenLeaderboard creates and subscribes each board not yet created, then optionally starts a
 * coroutine that opens the native leaderboard UI. LoadScore asks each board to load its scores.
 * OnAuthenticationCompletion repeats the create-and-subscribe pass after a successful sign-in.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Alrenix.Framework.Utility;
using Alrenix.Framework.Menu;
using Alrenix.Framework.Menu.MenuButtons;
using Alrenix.Framework.Events;
using Alrenix.Framework.Stats;
using Alrenix.StackJump.Gameplay;
using VoxelBusters.NativePlugins;

namespace Alrenix.Module.Leaderboard
{
    public class Leaderboards : Singleton<Leaderboards>
    {
        public ChimpLeaderBoard[] leaderboards;

        public StatsData stats;

        public Score[] scores;
        public bool pressedLeaderboard = false;

        /// <summary>
        /// Checked by ShowLeaderboardAfterSignin to drop an open request while another is marked as
        /// waiting.
        /// </summary>
        private bool isWaiting = false;

        #region PlayerPrefs
        [HideInInspector]
        private readonly string FirstStartup = "MFP18LeaderboardFirstStartup";
        #endregion

        void Start()
        {
            // Reads 1 when the key is missing, so the first launch stores 0 and later launches
            // leave it unchanged.
            int defaultValue = PlayerPrefs.GetInt(FirstStartup, 1);
            if (defaultValue == 1)
            {
                PlayerPrefs.SetInt(FirstStartup, 0);
            }

            Debug.LogWarning("NativePlugin game services are not available!");

        }

        public void TryOpenLeaderboard(bool showLeaderboard = true)
        {
            pressedLeaderboard = true;
            // Boards already created are skipped, so repeated presses do not create or subscribe
            // them twice.
            for (int i = 0; i < leaderboards.Length; i++)
            {
                if (!leaderboards[i].IsCreated)
                {
                    Debug.Log("[ComboPool-Leaderboard] Leaderboard was not created, creating...");
                    leaderboards[i].CreateLeaderBoard();
                    leaderboards[i].SubscribeToEvent(stats);
                }
            }
            if (showLeaderboard)
            {
                StartCoroutine(ShowLeaderboardAfterSignin());
            }
        }

        private IEnumerator ShowLeaderboardAfterSignin()
        {
            Debug.Log("[ComboPool-Leaderboard] Opening leaderboard, waiting for authentication...");
            if (isWaiting)
            {
                Debug.Log("[ComboPool-Leaderboard] Already queued leaderboard open, aborting this instance...");
                yield break;
            }
            isWaiting = true;
            Debug.Log("[ComboPool-Leaderboard] Authenticated, opening leaderboard.");
            isWaiting = false;
            // While a game is running the UI is not shown, and the request is dropped rather than
            // queued.
            if (!GameManager.instance.gameStarted) {

                ShowLeaderboard();
            }
            yield return null;
        }

        private void OnAuthenticationCompletion(bool _success, string _error)
        {
            if (_success)
            {
                for (int i = 0; i < leaderboards.Length; i++)
                {
                    if (!leaderboards[i].IsCreated)
                    {
                        leaderboards[i].CreateLeaderBoard();
                        leaderboards[i].SubscribeToEvent(stats);
                    }
                }
            }
            else
            {
                Debug.LogWarning(_error);
            }
        }

        public void ShowLeaderboard()
        {
            NPBinding.GameServices.ShowLeaderboardUIWithGlobalID(string.Empty, eLeaderboardTimeScope.ALL_TIME, OnShowLeaderboardCompletion);
        }

        /// <summary>
        /// Calls the plugin's ResumeUnity on this component once the leaderboard UI reports
        /// completion, whatever the error string.
        /// </summary>
        private void OnShowLeaderboardCompletion(string _error)
        {
            VoxelBusters.Utility.MonoBehaviourExtensions.ResumeUnity(this);
        }

        public void LoadScore()
        {
            for (int i = 0; i < leaderboards.Length; i++)
            {
                // Boards not yet created are subscribed here but not created, so their LoadScores
                // call creates the native handle instead of loading scores.
                if (!leaderboards[i].IsCreated)
                    leaderboards[i].SubscribeToEvent(stats);
                leaderboards[i].LoadScores();
            }
        }
    }
}
