// Stand-in for the MoPub Unity plugin's MoPubBase and MoPubAndroid: an ad network that always fills.
// The SDK initialises on the next frame and a request loads on the next frame. A fullscreen ad raises
// shown on the next frame, then (rewarded) the reward, then closed on later frames. A created banner
// reports its height on the next frame. Nothing is raised inside the calling method.
using System;
using System.Collections.Generic;

public class MoPubBase
{
    public enum AdPosition { BottomCenter }
}

public class MoPubAndroid : MoPubBase
{
    const int AdFrames = 30;          // a fullscreen ad plays for half a second
    const float BannerHeight = 50f;   // a 320x50 banner

    static HashSet<string> _loaded = new HashSet<string>();
    static Dictionary<string, bool> _bannerVisible = new Dictionary<string, bool>();
    static int _show;                 // number of the fullscreen ad on screen; replies of earlier ones are dropped
    static Action _closeShown;

    public static bool IsSdkInitialized { get; private set; }

    public static class PartnerApi
    {
        public static void GrantConsent() { MoPubManager.Log("consent granted"); }
        public static void RevokeConsent() { MoPubManager.Log("consent revoked"); }
    }

    public static void InitializeSdk(string adUnitId)
    {
        MoPubManager.Log("initializing with " + adUnitId);
        MoPubManager.Later(1, () =>
        {
            IsSdkInitialized = true;
            if (MoPubManager.OnSdkInitalizedEvent != null) MoPubManager.OnSdkInitalizedEvent(adUnitId);
        });
    }

    public static void LoadBannerPluginsForAdUnits(string[] adUnitIds) { MoPubManager.Log("banner plugins for " + string.Join(", ", adUnitIds)); }
    public static void LoadInterstitialPluginsForAdUnits(string[] adUnitIds) { MoPubManager.Log("interstitial plugins for " + string.Join(", ", adUnitIds)); }
    public static void LoadRewardedVideoPluginsForAdUnits(string[] adUnitIds) { MoPubManager.Log("rewarded video plugins for " + string.Join(", ", adUnitIds)); }

    public static void CreateBanner(string adUnitId, AdPosition position)
    {
        MoPubManager.Log("banner " + adUnitId + " at " + position);
        _bannerVisible[adUnitId] = true;
        MoPubManager.Later(1, () =>
        {
            if (_bannerVisible.ContainsKey(adUnitId) && MoPubManager.OnAdLoadedEvent != null)
                MoPubManager.OnAdLoadedEvent(adUnitId, BannerHeight);
        });
    }

    public static void ShowBanner(string adUnitId, bool shouldShow)
    {
        if (_bannerVisible.ContainsKey(adUnitId))
            _bannerVisible[adUnitId] = shouldShow;
    }

    public static void DestroyBanner(string adUnitId)
    {
        _bannerVisible.Remove(adUnitId);
    }

    public static void RequestInterstitialAd(string adUnitId, string keywords, string userDataKeywords)
    {
        MoPubManager.Later(1, () =>
        {
            _loaded.Add(adUnitId);
            if (MoPubManager.OnInterstitialLoadedEvent != null) MoPubManager.OnInterstitialLoadedEvent(adUnitId);
        });
    }

    public static void ShowInterstitialAd(string adUnitId)
    {
        if (!_loaded.Remove(adUnitId))
        {
            MoPubManager.Log("no interstitial ready for " + adUnitId);
            return;
        }
        Play(() => MoPubManager.OnInterstitialShownEvent, null, () => MoPubManager.OnInterstitialDismissedEvent, adUnitId);
    }

    public static void RequestRewardedVideo(string adUnitId, object mediationSettings, string keywords, string userDataKeywords, double latitude, double longitude, string customerId)
    {
        MoPubManager.Later(1, () =>
        {
            _loaded.Add(adUnitId);
            if (MoPubManager.OnRewardedVideoLoadedEvent != null) MoPubManager.OnRewardedVideoLoadedEvent(adUnitId);
        });
    }

    public static bool HasRewardedVideo(string adUnitId)
    {
        return _loaded.Contains(adUnitId);
    }

    public static void ShowRewardedVideo(string adUnitId, string customData)
    {
        if (!_loaded.Remove(adUnitId))
        {
            MoPubManager.Later(1, () =>
            {
                if (MoPubManager.OnRewardedVideoFailedToPlayEvent != null) MoPubManager.OnRewardedVideoFailedToPlayEvent(adUnitId, "No video ready");
            });
            return;
        }
        Play(() => MoPubManager.OnRewardedVideoShownEvent, () =>
        {
            if (MoPubManager.OnRewardedVideoReceivedRewardEvent != null) MoPubManager.OnRewardedVideoReceivedRewardEvent(adUnitId, "Reward", 1f);
        }, () => MoPubManager.OnRewardedVideoClosedEvent, adUnitId);
    }

    /// <summary>The player closes the fullscreen ad on screen now, before it has played to its end.</summary>
    public static void PlayerClosesAd()
    {
        var close = _closeShown;
        if (close != null)
            MoPubManager.Later(1, close);
    }

    static void Play(Func<Action<string>> shown, Action reward, Func<Action<string>> closed, string adUnitId)
    {
        MoPubManager.Log("showing " + adUnitId);
        int show = ++_show;
        Action close = () =>
        {
            if (_show != show) return;
            _show++;
            _closeShown = null;
            if (closed() != null) closed()(adUnitId);
        };
        _closeShown = close;
        MoPubManager.Later(1, () => { if (_show == show && shown() != null) shown()(adUnitId); });
        if (reward != null)
            MoPubManager.Later(AdFrames, () => { if (_show == show) reward(); });
        MoPubManager.Later(AdFrames + 1, close);
    }
}
