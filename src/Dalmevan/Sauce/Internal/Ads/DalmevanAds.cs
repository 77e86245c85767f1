/*
 * Keeps one banner, interstitial and rewarded video ad object and routes show and hide requests
 * through them on the MoPub SDK. Init stores the three ad unit ids, and InitializeMopub reads
 * them, so Init must come first. When the SDK reports ready, consent is passed on and SetAdUnit
 * builds the ad objects from the stored ids. Premium users get no banner or interstitial objects,
 * and the show calls check premium again. A banner request made before the SDK is ready is held in
 * shared static fields and replayed once initialization completes.
 */
using System;
using UnityEngine;
using Dalmevan.Sauce.Internal.Analytics;
using Dalmevan.Sauce.Internal.GDPR;
using Dalmevan.Sauce.Internal.IAP;

namespace Dalmevan.Sauce.Internal.Ads
{
    internal static class DalmevanAds
    {
        const string TAG = "DalmevanAds";

        static BannerAd _bannerAd;
        static InterstitialAd _interstitialAd;
        static RewardedVideoAd _rewardedVideoAd;
        /// <summary>
        /// Created with default limits in Init, or replaced by SetInterstitialAdsDisplayConditions.
        /// ShowInterstitial and ShowRewardedVideo use it directly, so one of those two must have
        /// run first.
        /// </summary>
        static InterstitialAdDisplayConditions _interstitialAdDisplayConditions;
        static bool _isMopubInitializing;
        /// <summary>
        /// _bannerShown tracks whether the banner is visible, so show and hide are not repeated.
        /// _bannerShouldShow and _bannerCallback hold a ShowBanner request made before the SDK was
        /// ready.
        /// </summary>
        static bool _bannerShown;
        static bool _bannerShouldShow;
        static Action<float> _bannerCallback;

        static string _bannerAdUnit;
        static string _interstitialAdUnit;
        static string _rewardedVideoAdUnit;
        static MediationType _currentMediationType;
        /// <summary>
        /// PlayerPrefs key under which the chosen mediation index is kept across launches.
        /// </summary>
        const string kMediationType = "DalmevanAds_MediationType";
        
        // Initializes the Mopub SDK
        public static void InitializeMopub()
        {
            // The SDK needs one id to start, so the first non-empty id is used in the order
            // banner, interstitial, rewarded video. For example, with no banner unit and an
            // interstitial unit set, the interstitial id is used.
            string adUnit = _bannerAdUnit;
            if (string.IsNullOrEmpty(adUnit))
                adUnit = _interstitialAdUnit;
            if (string.IsNullOrEmpty(adUnit))
                adUnit = _rewardedVideoAdUnit;
            DalmevanLog.Log(TAG, "Initializing Mopub with adUnit: " + adUnit);
            MoPubAndroid.InitializeSdk(adUnit);
            MoPubManager.OnSdkInitalizedEvent += OnSdkInitialized;
        }

        // Once the SDK has been initialized, create the ad units
        static void OnSdkInitialized(string adUnit)
        {
            // The handler detaches itself, so it runs once per InitializeMopub call.
            MoPubManager.OnSdkInitalizedEvent -= OnSdkInitialized;

            DalmevanLog.Log(TAG, "Mopub Initialized");
            DalmevanLog.Log(TAG, string.Format("Granting consent to MoPub: applicable: {0} - consent: {1}", DalmevanGDPR.IsGdprApplicable(), DalmevanGDPR.HasConsent()));
            // Consent is forwarded only where GDPR applies. Outside it, neither grant nor revoke
            // is sent to MoPub.
            if (DalmevanGDPR.IsGdprApplicable()) {
                if (DalmevanGDPR.HasConsent()) {
                    MoPubAndroid.PartnerApi.GrantConsent();
                }
                else {
                    MoPubAndroid.PartnerApi.RevokeConsent();
                }
            }

            // The SDK is initialized by now, so SetAdUnit passes its readiness check and builds ad
            // objects for the stored ids.
            SetAdUnit(AdUnitType.Banner, _bannerAdUnit);
            SetAdUnit(AdUnitType.Interstitial, _interstitialAdUnit);
            SetAdUnit(AdUnitType.RewardedVideo, _rewardedVideoAdUnit);

            // Replays a banner request that ShowBanner parked before the SDK was ready. The flag
            // and callback are cleared afterwards so the request is not replayed again.
            if (_bannerShouldShow )
            {
                DalmevanLog.Log(TAG, "Showing banner called before initialization ...");
                ShowBanner(_bannerCallback);
                _bannerShouldShow = false;
                _bannerCallback = null;
            }            
        }

        public static void Init(AdUnits adUnits)
        {
            DalmevanLog.Log(TAG, string.Format("Initializing Ads with: {0}, {1}, {2}", adUnits.BannerAdUnit, adUnits.InterstitialAdUnit, adUnits.RewardedVideoAdUnit));
            _bannerAdUnit = adUnits.BannerAdUnit;
            _interstitialAdUnit = adUnits.InterstitialAdUnit;
            _rewardedVideoAdUnit = adUnits.RewardedVideoAdUnit;

            // Keeps limits set earlier through SetInterstitialAdsDisplayConditions instead of
            // overwriting them with defaults.
            if (_interstitialAdDisplayConditions == null)
            {
                _interstitialAdDisplayConditions = new InterstitialAdDisplayConditions();
            }

            // With the mediation set here, GetCurrentMediation returns MoPub without reading or
            // writing the stored choice.
            _currentMediationType = MediationType.Mopub;
        }

        /// <summary>
        /// Returns the cached mediation when one is set. Otherwise, on first launch it draws 0 or 1
        /// at random (Range excludes the upper bound 2) and stores the result. Later launches read
        /// the stored value, so the choice stays the same from one launch to the next.
        /// </summary>
        public static MediationType GetCurrentMediation()
        {
            if (_currentMediationType == MediationType.None)
            {
                if (!PlayerPrefs.HasKey(kMediationType))
                {
                    DalmevanLog.Log(TAG, "DalmevanAds: First time app launch, selecting mediation...");
                    int rngSelection = UnityEngine.Random.Range(0, 2);
                    PlayerPrefs.SetInt(kMediationType, rngSelection);
                }

                MediationType currentMediation = (MediationType)PlayerPrefs.GetInt(kMediationType, 0);
                DalmevanLog.Log(TAG, "DalmevanAds: Current mediation: " + currentMediation.ToString());
                _currentMediationType = currentMediation;
            }

            return _currentMediationType;
        }

        /// <summary>
        /// Builds or rebuilds the ad object for one ad type, but only once the SDK is ready.
        /// Earlier calls are dropped, and OnSdkInitialized reapplies the stored ids. Banner and
        /// interstitial are skipped for premium users; rewarded video is not.
        /// </summary>
        internal static void SetAdUnit(AdUnitType adUnitType, string adUnit)
        {
            if (MoPubAndroid.IsSdkInitialized)
            {
                DalmevanLog.Log(TAG, string.Format("Mopub is initialized - Setting {0} adunit {1}", adUnitType.ToString(), adUnit));
                if (adUnitType == AdUnitType.Banner && !DalmevanPremium.IsPremium())
                {
                    UpdateBannerAdUnit(adUnit);
                }
                else if (adUnitType == AdUnitType.Interstitial && !DalmevanPremium.IsPremium())
                {
                    UpdateInterstitialAdUnit(adUnit);
                }
                else if (adUnitType == AdUnitType.RewardedVideo)
                {
                    UpdateRewardedVideoAdUnit(adUnit);
                }
            }
            else
            {
                DalmevanLog.Log(TAG, string.Format("Mopub is not initialized. Ignoring ad unit {0} {1}", adUnitType.ToString(), adUnit));
            }
        }

        /// <summary>
        /// Replaces the whole conditions object, so any state kept by the previous one is dropped.
        /// </summary>
        public static void SetInterstitialAdsDisplayConditions(int delayInSecondsBeforeFirstInterstitialAd, int delayInSecondsBetweenInterstitialAds, int maxGamesBetweenInterstitialAds)
        {
            _interstitialAdDisplayConditions = new InterstitialAdDisplayConditions(delayInSecondsBeforeFirstInterstitialAd, delayInSecondsBetweenInterstitialAds, maxGamesBetweenInterstitialAds);
        }

        /// <summary>
        /// Premium users never get a banner. Before the SDK is initialized, the request and
        /// callback are stored and replayed from OnSdkInitialized. A second early call overwrites
        /// the stored callback.
        /// </summary>
        public static void ShowBanner(Action<float> onBannerDisplayed)
        {
            if (DalmevanPremium.IsPremium())
            {
                return;
            }

            if (!MoPubAndroid.IsSdkInitialized)
            {
                DalmevanLog.Log(TAG, "Banner will show after MoPub init");
                _bannerShouldShow = true;
                _bannerCallback = onBannerDisplayed;
                return;
            }
            
            // While the banner is shown, repeated calls do nothing. The callback is attached to
            // OnAdShown only when a show actually happens.
            if (_bannerAd != null && !_bannerShown)
            {
                _bannerShown = true;
                if (onBannerDisplayed != null)
                {
                    _bannerAd.OnAdShown += onBannerDisplayed;
                }
                DalmevanLog.Log(TAG, "Showing banner ...");
                _bannerAd.Show();
            }
        }

        /// <summary>
        /// Before init, this cancels any parked ShowBanner request. After init, it hides only a
        /// banner marked as shown.
        /// </summary>
        public static void HideBanner()
        {
            if (!MoPubAndroid.IsSdkInitialized)
            {
                DalmevanLog.Log(TAG, "Banner will no longer show after MoPub init");
                _bannerShouldShow = false;
                _bannerCallback = null;
                return;
            }
            
            if (_bannerAd != null && _bannerShown)
            {
                _bannerShown = false;
                DalmevanLog.Log(TAG, "Hiding banner ...");
                _bannerAd.Hide();
            }
        }
        
        internal static bool IsInterstitialAvailable()
        {
            return _interstitialAd != null && _interstitialAd.IsLoaded();
        }

        /// <summary>
        /// The checks run in order: the ad object exists, the user is not premium, the ad is
        /// loaded, and the display conditions are met. Any failure calls onComplete at once so the
        /// caller's flow continues. On success, onComplete runs from the ad's OnComplete event
        /// instead, after the conditions object has recorded the display.
        /// </summary>
        public static void ShowInterstitial(Action onComplete)
        {
            if (_interstitialAd == null)
            {
                DalmevanLog.Log(TAG, "No registered interstitial ad unit.");
            }
            else if (DalmevanPremium.IsPremium())
            {
                DalmevanLog.Log(TAG, "User is premium, not displaying ad");
            }
            else if (!_interstitialAd.IsLoaded())
            {
                DalmevanLog.Log(TAG, "Interstitial ad is not loaded yet.");
            }
            else if (!_interstitialAdDisplayConditions.AreConditionsMet())
            {
                DalmevanLog.Log(TAG, "Interstitial ad display conditions not met.");
            }
            else
            {
                DalmevanLog.Log(TAG, "Displaying an interstitial ad ...");
                // Handlers are attached before Show, so they are in place when the ad completes.
                _interstitialAd.OnComplete += _interstitialAdDisplayConditions.InterstitialDisplayed;
                if (onComplete != null)
                {
                    _interstitialAd.OnComplete += onComplete;
                }

                DalmevanAnalytics.OnFsShown();
                
                _interstitialAd.Show();
                return;
            }
            
            if (onComplete != null) onComplete();
        }

        public static bool IsRewardedVideoAvailable()
        {
            return _rewardedVideoAd != null && _rewardedVideoAd.IsLoaded();
        }

        /// <summary>
        /// Unlike interstitials, there is no premium or display-condition check here. On failure,
        /// onComplete gets false right away. Otherwise the ad's OnComplete event supplies the bool.
        /// </summary>
        public static void ShowRewardedVideo(Action<bool> onComplete)
        {
            if (_rewardedVideoAd == null)
            {
                DalmevanLog.Log(TAG, "No registered rewarded video ad unit.");
            }
            else if (!_rewardedVideoAd.IsLoaded())
            {
                DalmevanLog.Log(TAG, "Rewarded video ad is not loaded yet.");
            }
            else
            {
                DalmevanLog.Log(TAG, "Displaying a rewarded video ad ...");
                // Reports the rewarded view to the interstitial display conditions object.
                _rewardedVideoAd.OnComplete += _interstitialAdDisplayConditions.RewardedVideoDisplayed;
                if (onComplete != null)
                {
                    _rewardedVideoAd.OnComplete += onComplete;
                }

                DalmevanAnalytics.OnRvShown();
                
                _rewardedVideoAd.Show();
                
                return;
            }
            
            if (onComplete != null)  onComplete(false);
        }

        /// <summary>
        /// Forwards each finished game to the interstitial conditions. It does nothing before Init
        /// or SetInterstitialAdsDisplayConditions has created them.
        /// </summary>
        public static void OnGamePlayed()
        {
            if (_interstitialAdDisplayConditions != null)
            {
                _interstitialAdDisplayConditions.GamePlayed();
            }
        }

        /// <summary>
        /// The old ad object is destroyed before a new one is made, so an empty id leaves no banner
        /// at all. Only the MoPub case builds an object; any other mediation value leaves the field
        /// null.
        /// </summary>
        static void UpdateBannerAdUnit(string adUnit)
        {
            if (_bannerAd != null)
            {
                _bannerAd.Destroy();
                _bannerAd = null;
                _bannerShown = false;
            }

            if (string.IsNullOrEmpty(adUnit))
            {
                DalmevanLog.Log(TAG, "Banner ad unit is empty, no banners will be fetched or displayed.");
                return;
            }
            
            switch(_currentMediationType)
            {
                case MediationType.Mopub: 
                    _bannerAd = new MopubMediation.MopubBanner(adUnit);                    
                    break;
            }
        }

        /// <summary>
        /// Same pattern as the banner: destroy the old object, stop on an empty id, and build only
        /// for MoPub.
        /// </summary>
        static void UpdateInterstitialAdUnit(string adUnit)
        {
            if (_interstitialAd != null)
            {
                _interstitialAd.Destroy();
                _interstitialAd = null;
            }

            if (string.IsNullOrEmpty(adUnit))
            {
                DalmevanLog.Log(TAG, "Interstitial ad unit is empty, no interstitial ad will be fetched or displayed.");
                return;
            }

            switch(_currentMediationType)
            {
                case MediationType.Mopub: 
                    _interstitialAd = new MopubMediation.MopubInterstitial(adUnit, true);
                    break;
            }
        }

        /// <summary>
        /// Same pattern as the other ad types, applied to rewarded video.
        /// </summary>
        static void UpdateRewardedVideoAdUnit(string adUnit)
        {
            if (_rewardedVideoAd != null)
            {
                _rewardedVideoAd.Destroy();
                _rewardedVideoAd = null;
            }

            if (string.IsNullOrEmpty(adUnit))
            {
                DalmevanLog.Log(TAG, "Rewarded video ad unit is empty, no rewarded video ad will be fetched or displayed.");
                return;
            }

            switch(_currentMediationType)
            {
                case MediationType.Mopub: 
                    _rewardedVideoAd = new MopubMediation.MopubRewardedVideo(adUnit, true);
                    break;
            }
        }

        /// <summary>
        /// Removes the banner and interstitial objects but leaves rewarded video intact. With these
        /// fields null, ShowBanner does nothing, and ShowInterstitial only calls onComplete.
        /// </summary>
        public static void DisableBannerAndInterstitial()
        {
            if(_bannerAd != null)
            {
                _bannerAd.Destroy();
                _bannerAd = null;
                _bannerShown = false;
            }

            if(_interstitialAd != null)
            {
                _interstitialAd.Destroy();
                _interstitialAd = null;
            }
        }
    }
}
