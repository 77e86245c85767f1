// Stand-in for the MoPub Unity plugin's MoPubManager: the object that receives the network's callbacks and
// raises them as static events. Here it also runs the stand-in network's replies on later frames.
using System;
using System.Collections.Generic;
using UnityEngine;

public class MoPubManager : MonoBehaviour
{
    public static Action<string> OnSdkInitalizedEvent;

    public static Action<string, float> OnAdLoadedEvent;
    public static Action<string, string> OnAdFailedEvent;
    public static Action<string> OnAdClickedEvent;

    public static Action<string> OnInterstitialLoadedEvent;
    public static Action<string, string> OnInterstitialFailedEvent;
    public static Action<string> OnInterstitialShownEvent;
    public static Action<string> OnInterstitialClickedEvent;
    public static Action<string> OnInterstitialDismissedEvent;
    public static Action<string> OnInterstitialExpiredEvent;

    public static Action<string> OnRewardedVideoLoadedEvent;
    public static Action<string, string> OnRewardedVideoFailedEvent;
    public static Action<string> OnRewardedVideoExpiredEvent;
    public static Action<string> OnRewardedVideoShownEvent;
    public static Action<string> OnRewardedVideoClickedEvent;
    public static Action<string, string> OnRewardedVideoFailedToPlayEvent;
    public static Action<string, string, float> OnRewardedVideoReceivedRewardEvent;
    public static Action<string> OnRewardedVideoClosedEvent;
    public static Action<string> OnRewardedVideoLeavingApplicationEvent;

    static MoPubManager _instance;
    readonly List<KeyValuePair<int, Action>> _due = new List<KeyValuePair<int, Action>>();

    // Runs the action in the Update of the frame that comes 'frames' frames after this one.
    internal static void Later(int frames, Action action)
    {
        if (_instance == null)
        {
            var go = new GameObject("MoPubManager");
            DontDestroyOnLoad(go);
            _instance = go.AddComponent<MoPubManager>();
        }
        _instance._due.Add(new KeyValuePair<int, Action>(Time.frameCount + frames, action));
    }

    internal static void Log(string message)
    {
        Debug.Log("[MoPub] " + message);
    }

    void Update()
    {
        for (int i = 0; i < _due.Count; i++)
        {
            if (_due[i].Key > Time.frameCount)
                continue;
            var action = _due[i].Value;
            _due.RemoveAt(i--);
            action();
        }
    }
}
