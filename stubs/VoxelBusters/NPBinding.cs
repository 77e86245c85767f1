// Stand-in for VoxelBusters Native Plugins (NPBinding and VoxelBusters.NativePlugins): alert dialogs stay open
// until the host answers with a button (NPBinding.UI.Answer); store links are logged; game services keep the
// local player's best reported score in memory per leaderboard and show and load it.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using VoxelBusters.NativePlugins;
using VoxelBusters.NativePlugins.UI;

public static class NPBinding
{
    static NativeUI ui;
    static NativeUtility utility;
    static GameServices gameServices;

    public static NativeUI UI { get { return ui ?? (ui = new NativeUI()); } }
    public static NativeUtility Utility { get { return utility ?? (utility = new NativeUtility()); } }
    public static GameServices GameServices { get { return gameServices ?? (gameServices = new GameServices()); } }
}

namespace VoxelBusters.NativePlugins.UI
{
    public delegate void AlertDialogCompletion(string buttonPressed);
}

namespace VoxelBusters.NativePlugins
{
    public class AlertDialog
    {
        public string Title;
        public string Message;
        public string[] Buttons;
        internal AlertDialogCompletion OnCompletion;
    }

    public class NativeUI
    {
        readonly List<AlertDialog> open = new List<AlertDialog>();

        // The dialog on top, or null when none is open.
        public AlertDialog OpenDialog { get { return open.Count > 0 ? open[open.Count - 1] : null; } }

        public void ShowAlertDialogWithMultipleButtons(string title, string message, string[] buttons, AlertDialogCompletion onCompletion)
        {
            open.Add(new AlertDialog { Title = title, Message = message, Buttons = buttons ?? new string[0], OnCompletion = onCompletion });
            Debug.Log("[Dialog] " + title + ": " + message + " [" + string.Join("|", buttons ?? new string[0]) + "]");
        }

        // The host presses a button of the open dialog; false when there is no such dialog or button.
        public bool Answer(string button)
        {
            AlertDialog d = OpenDialog;
            if (d == null || Array.IndexOf(d.Buttons, button) < 0) return false;
            open.Remove(d);
            Debug.Log("[Dialog] " + d.Title + " -> " + button);
            if (d.OnCompletion != null) d.OnCompletion(button);
            return true;
        }
    }

    public class NativeUtility
    {
        public string LastOpenedStoreLink { get; private set; }

        public string GetBundleIdentifier() { return Application.identifier; }

        public void OpenStoreLink(string applicationID)
        {
            LastOpenedStoreLink = applicationID;
            Debug.Log("[Store] open store page of " + applicationID);
        }
    }

    public enum eLeaderboardTimeScope { ALL_TIME = 2 }

    public delegate void ReportScoreCompletion(bool success, string error);
    public delegate void LoadScoreCompletion(Score[] scores, Score localUserScore, string error);
    public delegate void GameServiceViewClosed(string error);

    [Serializable]
    public class User
    {
        public string Name;
        public override string ToString() { return Name; }
    }

    [Serializable]
    public class Score
    {
        public int Rank;
        public User User;
        public long Value;
    }

    public class Leaderboard
    {
        public string GlobalID;

        public void LoadTopScores(LoadScoreCompletion onCompletion)
        {
            Score[] top = NPBinding.GameServices.TopScores(GlobalID);
            if (onCompletion != null) onCompletion(top, top.FirstOrDefault(), null);
        }
    }

    public class GameServices
    {
        readonly Dictionary<string, long> reported = new Dictionary<string, long>();
        readonly User localUser = new User { Name = "Player" };

        public Leaderboard CreateLeaderboardWithGlobalID(string globalID)
        {
            return new Leaderboard { GlobalID = globalID };
        }

        public void ReportScoreWithGlobalID(string globalID, long score, ReportScoreCompletion onCompletion)
        {
            long best;
            if (!reported.TryGetValue(globalID, out best) || score > best) reported[globalID] = score;
            Debug.Log("[GameServices] report " + score + " to " + globalID);
            if (onCompletion != null) onCompletion(true, null);
        }

        // The scores of a leaderboard, ranked from 1: the local player's best, the only player here.
        internal Score[] TopScores(string globalID)
        {
            long best;
            if (!reported.TryGetValue(globalID ?? string.Empty, out best)) return new Score[0];
            return new[] { new Score { Rank = 1, User = localUser, Value = best } };
        }

        // Opens the leaderboard view as a dialog listing its scores; it closes when the host answers "Close".
        public void ShowLeaderboardUIWithGlobalID(string globalID, eLeaderboardTimeScope timeScope, GameServiceViewClosed onCompletion)
        {
            IEnumerable<string> boards = string.IsNullOrEmpty(globalID) ? reported.Keys.ToList() : new List<string> { globalID };
            string text = string.Join("\n", boards.SelectMany(b => TopScores(b).Select(s => b + " " + s.Rank + ". " + s.User + " " + s.Value)));
            NPBinding.UI.ShowAlertDialogWithMultipleButtons("Leaderboard", text, new[] { "Close" }, b => { if (onCompletion != null) onCompletion(null); });
        }
    }
}

namespace VoxelBusters.Utility
{
    public static class MonoBehaviourExtensions
    {
        // Called when a native view closes and the game takes over again.
        public static void ResumeUnity(this MonoBehaviour monoBehaviour)
        {
            Debug.Log("[NativePlugins] resume " + (monoBehaviour ? monoBehaviour.name : "Unity"));
        }
    }
}
