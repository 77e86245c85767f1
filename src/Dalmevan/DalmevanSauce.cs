/*
 * The Dalmevan SDK's front for the game: split-test cohort, ad availability, analytics, purchases and
 * premium. Each call hands on to the SDK part that does the work.
 */
using System.Collections.Generic;
using Dalmevan.Sauce.Core;
using Dalmevan.Sauce.Internal.Ads;
using Dalmevan.Sauce.Internal.Analytics;
using Dalmevan.Sauce.Internal.IAP;

public static class DalmevanSauce
{
    /// <summary>
    /// "Currency", "LevelingProgression", or null for the control group; the same on every start.
    /// </summary>
    public static string GetPlayerCohort()
    {
        return DalmevanCohort.GetPlayerCohort();
    }

    public static bool IsRewardedVideoAvailable()
    {
        return DalmevanAds.IsRewardedVideoAvailable();
    }

    public static void OnGameStarted()
    {
        DalmevanAnalytics.OnGameStarted();
    }

    /// <summary>
    /// Also counts the game for the interstitial pacing.
    /// </summary>
    public static void OnGameFinished(bool levelCompleted, float score)
    {
        DalmevanAnalytics.OnGameFinished(levelCompleted, score);
        DalmevanAds.OnGamePlayed();
    }

    public static void TrackCustomEvent(string eventName, Dictionary<string, object> parameters)
    {
        DalmevanAnalytics.TrackCustomEvent(eventName, parameters);
    }

    public static void RegisterPurchaseDelegate(IPurchaseDelegate purchaseDelegate)
    {
        DalmevanIAP.PurchaseDelegate = purchaseDelegate;
    }

    public static void Purchase(string productId)
    {
        DalmevanIAP.Purchase(productId);
    }

    public static void RestorePurchases()
    {
        DalmevanIAP.RestorePurchases();
    }

    /// <summary>
    /// Removes banner and interstitial now and on every later start; rewarded videos stay.
    /// </summary>
    public static void EnablePremium()
    {
        DalmevanPremium.EnablePremium();
        DalmevanAds.DisableBannerAndInterstitial();
    }
}
