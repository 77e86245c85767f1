/*
 * Makes sure each ad unit's MoPub plugins are loaded at most once by keeping a static list of the
 * units already passed to the plugin. The three loaders share that list, so a unit used for one
 * format is skipped with a warning if it is later loaded for another.
 */
using System.Collections.Generic;
using Dalmevan.Sauce.Core;

namespace Dalmevan.Sauce.Internal.Ads
{
    public static class MoPubWrapper
    {
        public static void LoadBannerPluginsForAdUnits(string adUnit)
        {
            if (ContainsAdUnit(adUnit))
            {
                DalmevanLog.LogW(TAG, string.Format("Ad unit for banner {0} has already been loaded.", adUnit));
                return;
            }

            // The unit is recorded only after the plugin call returns, so if that call throws, the
            // unit is not marked as loaded.
            MoPubAndroid.LoadBannerPluginsForAdUnits(new[] {adUnit});
            _loadedAdUnits.Add(adUnit);
        }

        public static void LoadInterstitialPluginsForAdUnits(string adUnit)
        {
            if (ContainsAdUnit(adUnit))
            {
                DalmevanLog.LogW(TAG, string.Format("Ad unit for interstitial {0} has already been loaded.", adUnit));
                return;
            }

            MoPubAndroid.LoadInterstitialPluginsForAdUnits(new[] {adUnit});
            _loadedAdUnits.Add(adUnit);
        }

        public static void LoadRewardedVideoPluginsForAdUnits(string adUnit)
        {
            if (ContainsAdUnit(adUnit))
            {
                DalmevanLog.LogW(TAG, string.Format("Ad unit for rewarded video {0} has already been loaded.", adUnit));
                return;
            }

            MoPubAndroid.LoadRewardedVideoPluginsForAdUnits(new[] {adUnit});
            _loadedAdUnits.Add(adUnit);
        }

        /// <summary>
        /// Forces MoPubManager's static constructor to run now, if it has not run yet, without
        /// creating an instance.
        /// </summary>
        public static void InitializeMoPubManager()
        {
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(MoPubManager).TypeHandle);
        }

        private static bool ContainsAdUnit(string adUnit)
        {
            return _loadedAdUnits.Contains(adUnit);
        }

        private const string TAG = "MoPubWrapper";

        private static readonly List<string> _loadedAdUnits = new List<string>();
    }
}
