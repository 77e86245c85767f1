/*
 * Builds the ad test screen and recolours its buttons every frame. Start fills a table that maps
 * each network name to its banner, interstitial and rewarded unit strings. It then creates one row
 * per network that passes the filter, builds an ad object for each non-empty unit, and records
 * which button belongs to each ad. Update walks those three ad-to-button maps and sets each
 * button's image colour from the ad's state. The table must exist before the rows are built, so
 * the two calls in Start must stay in order.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Dalmevan.Sauce.Internal.Ads;
using Dalmevan.Sauce.Internal.Ads.MopubMediation;

public class DalmevanAdsTester : MonoBehaviour
{
    [SerializeField] private Transform _adsContainer;
    /// <summary>
    /// Copied once for each network that is shown, and SetAds is called once on each copy.
    /// </summary>
    [SerializeField] private NetworkAdsButtons _adsPrefab;

    /// <summary>
    /// Matched by substring: a network is kept when its name appears anywhere in this text, so
    /// "AdMob, Vungle" keeps those two rows, and an empty value keeps every row.
    /// </summary>
    [Tooltip("If not empty, only the listed ad networks will be tested")]
    [SerializeField] private string adNetworkDebugFilter;

    /// <summary>
    /// Network name to its three unit strings, where an empty string marks a format the network
    /// does not offer; each Init...TestAdUnits method replaces the whole table.
    /// </summary>
    private Dictionary<string, AdUnits> _testAdUnits;
    /// <summary>
    /// Ad to the button that shows it; only ads that were created are added, so a network without a
    /// banner has no entry and its disabled button keeps the prefab colour.
    /// </summary>
    private Dictionary<BannerAd, Button> _banners;
    private Dictionary<InterstitialAd, Button> _interstitials;
    private Dictionary<RewardedVideoAd, Button> _rewardedVideos;

    private void Start()
    {
        // InitNetworkAdsButtons iterates _testAdUnits, so the table must be filled first or that
        // loop dereferences null.
#if UNITY_IOS
        InitIosTestAdUnits();
#else
        InitAndroidTestAdUnits();
#endif
        InitNetworkAdsButtons(); 
    }

    private void Update()
    {
        // Runs every frame, so button colours follow changes in load state without any callbacks.
        UpdateBanners();
        UpdateInterstitials();
        UpdateRewardedVideos();
    }

    private void UpdateRewardedVideos()
    {
        // The maps are created in InitNetworkAdsButtons; until then there is nothing to colour.
        if (_rewardedVideos == null)
            return;
        
        foreach (var item in _rewardedVideos)
        {
            var button = item.Value;
            // GetComponent runs for every button on every frame; the button must carry an Image or
            // the colour assignment below throws.
            var image = button.GetComponent<Image>();
            var rewardedVideo = item.Key;
            // Green when IsLoaded reports the ad ready and red otherwise; because this is
            // recomputed each frame, the button turns red again as soon as IsLoaded stops
            // reporting ready.
            if (rewardedVideo == null)
            {
                image.color = Color.white;
            }else if (rewardedVideo.IsLoaded())
            {
                image.color = Color.green;
            }
            else
            {
                image.color = Color.red; 
            }
        }
    }

    private void UpdateInterstitials()
    {
        if (_interstitials == null)
            return;
        
        foreach (var item in _interstitials)
        {
            var button = item.Value;
            var image = button.GetComponent<Image>();
            var interstitial = item.Key;
            // Same three-way colouring as for rewarded ads: white for a null key, green when
            // loaded, red otherwise.
            if (interstitial == null)
            {
                image.color = Color.white;
            }else if (interstitial.IsLoaded())
            {
                image.color = Color.green;
            }
            else
            {
                image.color = Color.red; 
            }
        }
    }

    private void UpdateBanners()
    {
        if (_banners == null)
            return;

        foreach (var item in _banners)
        {
            var button = item.Value;
            var image = button.GetComponent<Image>();
            var banner = item.Key;
            // Banners get no load check: any banner that was created shows yellow, and red is used
            // for a null key.
            if (banner == null)
            {
                image.color = Color.red;
            } 
            else
            {
                image.color = Color.yellow;
            }
        }
    }

    /// <summary>
    /// Collects the non-empty banner unit strings in the table's enumeration order; the Android
    /// table gives six, from AdMob, AppLovin, InMobi, MoPub, AOL Millennial and Fallback.
    /// </summary>
    private string[] GetBanners()
    {
        List<string> banners = new List<string>();
        foreach (var testAdUnit in _testAdUnits)
        {
            if (!testAdUnit.Value.BannerAdUnit.Equals(string.Empty))
                banners.Add(testAdUnit.Value.BannerAdUnit);
        }

        return banners.ToArray();
    }
    
    /// <summary>
    /// Same selection for interstitial units; every Android row has one, so all 19 come back.
    /// </summary>
    private string[] GetFullscreens()
    {
        List<string> fullscreens = new List<string>();
        foreach (var testAdUnit in _testAdUnits)
        {
            if (!testAdUnit.Value.InterstitialAdUnit.Equals(string.Empty))
                fullscreens.Add(testAdUnit.Value.InterstitialAdUnit);
        }

        return fullscreens.ToArray();
    }
    
    /// <summary>
    /// Same selection for rewarded units; the Android table yields 17, because AOL Millennial and
    /// Ogury have none.
    /// </summary>
    private string[] GetRewardedVideos()
    {
        List<string> rewardedVideos = new List<string>();
        foreach (var testAdUnit in _testAdUnits)
        {
            if (!testAdUnit.Value.RewardedVideoAdUnit.Equals(string.Empty))
                rewardedVideos.Add(testAdUnit.Value.RewardedVideoAdUnit);
        }

        return rewardedVideos.ToArray();
    }

    private void InitNetworkAdsButtons()
    {
        // New maps on each call, so the Update loops see only the ads from this build.
        _banners = new Dictionary<BannerAd, Button>();
        _interstitials = new Dictionary<InterstitialAd, Button>();
        _rewardedVideos = new Dictionary<RewardedVideoAd, Button>();
        
        foreach (var testAdUnit in _testAdUnits)
        {
            // A non-empty filter skips any network whose name is not a substring of it, before
            // anything is instantiated, so filtered networks get no UI at all.
            if(adNetworkDebugFilter != string.Empty && !adNetworkDebugFilter.Contains(testAdUnit.Key))
                continue;
            
            var inst = Instantiate(_adsPrefab);
            // Passing false keeps the prefab's local position, scale and anchors relative to the
            // container instead of preserving its world placement.
            inst.transform.SetParent(_adsContainer, false);

            // An empty unit string gives null, which SetAds turns into a disabled button; every ad
            // is a MoPub one, so the rows differ only by unit string.
            var banner = testAdUnit.Value.BannerAdUnit.Equals(string.Empty) ? null : new MopubBanner(testAdUnit.Value.BannerAdUnit);
            var inter = testAdUnit.Value.InterstitialAdUnit.Equals(string.Empty) ? null : new MopubInterstitial(testAdUnit.Value.InterstitialAdUnit, true);
            var video = testAdUnit.Value.RewardedVideoAdUnit.Equals(string.Empty) ? null : new MopubRewardedVideo(testAdUnit.Value.RewardedVideoAdUnit, true);

            inst.SetAds(
                testAdUnit.Key,
                banner,
                inter,
                video
            ); 
            
            // Only ads that were created are registered, so the Update loops never receive a null
            // key from here.
            if (banner != null)
            {
                _banners.Add(banner, inst.GetBannerBtn());
            }

            if (inter != null)
            {
                _interstitials.Add(inter, inst.GetFSBtn());
            }

            if (video != null)
            {
                _rewardedVideos.Add(video, inst.GetRVBtn());
            }
        }
    }

    /// <summary>
    /// Replaces the table with one row per Android network; Add throws on a repeated name, so each
    /// key must be unique. An empty banner string, as for IronSource, gives that row a disabled
    /// banner button.
    /// </summary>
    private void InitAndroidTestAdUnits()
    {
        _testAdUnits = new Dictionary<string, AdUnits>();
        _testAdUnits.Add("AdMob", new AdUnits("ANDROID_ADMOB_BANNER_AD_UNIT_ID", "ANDROID_ADMOB_INTERSTITIAL_AD_UNIT_ID", "ANDROID_ADMOB_REWARDED_AD_UNIT_ID"));
        _testAdUnits.Add("AppLovin", new AdUnits("ANDROID_APPLOVIN_BANNER_AD_UNIT_ID", "ANDROID_APPLOVIN_INTERSTITIAL_AD_UNIT_ID", "ANDROID_APPLOVIN_REWARDED_AD_UNIT_ID"));
        _testAdUnits.Add("InMobi", new AdUnits("ANDROID_INMOBI_BANNER_AD_UNIT_ID", "ANDROID_INMOBI_INTERSTITIAL_AD_UNIT_ID", "ANDROID_INMOBI_REWARDED_AD_UNIT_ID"));
        _testAdUnits.Add("IronSource", new AdUnits("", "ANDROID_IRONSOURCE_INTERSTITIAL_AD_UNIT_ID", "ANDROID_IRONSOURCE_REWARDED_AD_UNIT_ID"));
        _testAdUnits.Add("MoPub", new AdUnits("ANDROID_MOPUB_BANNER_AD_UNIT_ID", "ANDROID_MOPUB_INTERSTITIAL_AD_UNIT_ID", "ANDROID_MOPUB_REWARDED_AD_UNIT_ID"));
        _testAdUnits.Add("UnityAds", new AdUnits("", "ANDROID_UNITYADS_INTERSTITIAL_AD_UNIT_ID", "ANDROID_UNITYADS_REWARDED_AD_UNIT_ID"));
        _testAdUnits.Add("Vungle", new AdUnits("", "ANDROID_VUNGLE_INTERSTITIAL_AD_UNIT_ID", "ANDROID_VUNGLE_REWARDED_AD_UNIT_ID"));
        _testAdUnits.Add("AdColony", new AdUnits("", "ANDROID_ADCOLONY_INTERSTITIAL_AD_UNIT_ID", "ANDROID_ADCOLONY_REWARDED_AD_UNIT_ID"));
        _testAdUnits.Add("Tapjoy", new AdUnits("", "ANDROID_TAPJOY_INTERSTITIAL_AD_UNIT_ID", "ANDROID_TAPJOY_REWARDED_AD_UNIT_ID"));
        _testAdUnits.Add("Facebook", new AdUnits("", "ANDROID_FACEBOOK_INTERSTITIAL_AD_UNIT_ID", "ANDROID_FACEBOOK_REWARDED_AD_UNIT_ID"));
        _testAdUnits.Add("Chartboost", new AdUnits("", "ANDROID_CHARTBOOST_INTERSTITIAL_AD_UNIT_ID", "ANDROID_CHARTBOOST_REWARDED_AD_UNIT_ID"));
        _testAdUnits.Add("Leadbolt", new AdUnits("", "ANDROID_LEADBOLT_INTERSTITIAL_AD_UNIT_ID", "ANDROID_LEADBOLT_REWARDED_AD_UNIT_ID"));
        _testAdUnits.Add("MachineZone", new AdUnits("", "ANDROID_MACHINEZONE_INTERSTITIAL_AD_UNIT_ID", "ANDROID_MACHINEZONE_REWARDED_AD_UNIT_ID"));
        _testAdUnits.Add("AOL Millennial", new AdUnits("ANDROID_AOL_MILLENNIAL_BANNER_AD_UNIT_ID", "ANDROID_AOL_MILLENNIAL_INTERSTITIAL_AD_UNIT_ID", ""));
        _testAdUnits.Add("Mobvista", new AdUnits("", "ANDROID_MOBVISTA_INTERSTITIAL_AD_UNIT_ID", "ANDROID_MOBVISTA_REWARDED_AD_UNIT_ID"));
        _testAdUnits.Add("MyTarget", new AdUnits("", "ANDROID_MYTARGET_INTERSTITIAL_AD_UNIT_ID", "ANDROID_MYTARGET_REWARDED_AD_UNIT_ID"));
        _testAdUnits.Add("Smaato", new AdUnits("", "ANDROID_SMAATO_INTERSTITIAL_AD_UNIT_ID", "ANDROID_SMAATO_REWARDED_AD_UNIT_ID"));
        _testAdUnits.Add("Fallback", new AdUnits("ANDROID_FALLBACK_BANNER_AD_UNIT_ID", "ANDROID_FALLBACK_INTERSTITIAL_AD_UNIT_ID", "ANDROID_FALLBACK_REWARDED_AD_UNIT_ID"));
        _testAdUnits.Add("Ogury", new AdUnits("", "ANDROID_OGURY_INTERSTITIAL_AD_UNIT_ID", "")); 
    }

    /// <summary>
    /// iOS counterpart with the same shape: it drops Ogury, adds AppOnboard and uses the key
    /// "Machine Zone" with a space, which matters when the filter names that network.
    /// </summary>
    private void InitIosTestAdUnits()
    {
        _testAdUnits = new Dictionary<string, AdUnits>();
        _testAdUnits.Add("AdMob", new AdUnits("IOS_ADMOB_BANNER_AD_UNIT_ID", "IOS_ADMOB_INTERSTITIAL_AD_UNIT_ID", "IOS_ADMOB_REWARDED_AD_UNIT_ID"));
        _testAdUnits.Add("AppLovin", new AdUnits("IOS_APPLOVIN_BANNER_AD_UNIT_ID", "IOS_APPLOVIN_INTERSTITIAL_AD_UNIT_ID", "IOS_APPLOVIN_REWARDED_AD_UNIT_ID"));
        _testAdUnits.Add("InMobi", new AdUnits("IOS_INMOBI_BANNER_AD_UNIT_ID", "IOS_INMOBI_INTERSTITIAL_AD_UNIT_ID", "IOS_INMOBI_REWARDED_AD_UNIT_ID"));
        _testAdUnits.Add("IronSource", new AdUnits("", "IOS_IRONSOURCE_INTERSTITIAL_AD_UNIT_ID", "IOS_IRONSOURCE_REWARDED_AD_UNIT_ID"));
        _testAdUnits.Add("MoPub", new AdUnits("IOS_MOPUB_BANNER_AD_UNIT_ID", "IOS_MOPUB_INTERSTITIAL_AD_UNIT_ID", "IOS_MOPUB_REWARDED_AD_UNIT_ID"));
        _testAdUnits.Add("UnityAds", new AdUnits("", "IOS_UNITYADS_INTERSTITIAL_AD_UNIT_ID", "IOS_UNITYADS_REWARDED_AD_UNIT_ID"));
        _testAdUnits.Add("Vungle", new AdUnits("", "IOS_VUNGLE_INTERSTITIAL_AD_UNIT_ID", "IOS_VUNGLE_REWARDED_AD_UNIT_ID"));
        _testAdUnits.Add("AdColony", new AdUnits("", "IOS_ADCOLONY_INTERSTITIAL_AD_UNIT_ID", "IOS_ADCOLONY_REWARDED_AD_UNIT_ID"));
        _testAdUnits.Add("Tapjoy", new AdUnits("", "IOS_TAPJOY_INTERSTITIAL_AD_UNIT_ID", "IOS_TAPJOY_REWARDED_AD_UNIT_ID"));
        _testAdUnits.Add("Facebook", new AdUnits("", "IOS_FACEBOOK_INTERSTITIAL_AD_UNIT_ID", "IOS_FACEBOOK_REWARDED_AD_UNIT_ID"));
        _testAdUnits.Add("Chartboost", new AdUnits("", "IOS_CHARTBOOST_INTERSTITIAL_AD_UNIT_ID", "IOS_CHARTBOOST_REWARDED_AD_UNIT_ID"));
        _testAdUnits.Add("Leadbolt", new AdUnits("", "IOS_LEADBOLT_INTERSTITIAL_AD_UNIT_ID", "IOS_LEADBOLT_REWARDED_AD_UNIT_ID"));
        _testAdUnits.Add("Machine Zone", new AdUnits("", "IOS_MACHINEZONE_INTERSTITIAL_AD_UNIT_ID", "IOS_MACHINEZONE_REWARDED_AD_UNIT_ID"));
        _testAdUnits.Add("AOL Millennial", new AdUnits("IOS_AOL_MILLENNIAL_BANNER_AD_UNIT_ID", "IOS_AOL_MILLENNIAL_INTERSTITIAL_AD_UNIT_ID", ""));
        _testAdUnits.Add("Mobvista", new AdUnits("", "IOS_MOBVISTA_INTERSTITIAL_AD_UNIT_ID", "IOS_MOBVISTA_REWARDED_AD_UNIT_ID"));
        _testAdUnits.Add("MyTarget", new AdUnits("", "IOS_MYTARGET_INTERSTITIAL_AD_UNIT_ID", "IOS_MYTARGET_REWARDED_AD_UNIT_ID"));
        _testAdUnits.Add("Smaato", new AdUnits("", "IOS_SMAATO_INTERSTITIAL_AD_UNIT_ID", "IOS_SMAATO_REWARDED_AD_UNIT_ID"));
        _testAdUnits.Add("Fallback", new AdUnits("IOS_FALLBACK_BANNER_AD_UNIT_ID", "IOS_FALLBACK_INTERSTITIAL_AD_UNIT_ID", "IOS_FALLBACK_REWARDED_AD_UNIT_ID"));
        _testAdUnits.Add("AppOnboard", new AdUnits("", "IOS_APPONBOARD_INTERSTITIAL_AD_UNIT_ID", "IOS_APPONBOARD_REWARDED_AD_UNIT_ID"));
    }
}
