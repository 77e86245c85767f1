/*
 * Holds the three ad unit identifiers, one per ad format, as a serializable settings object whose
 * fields Unity shows with tooltips; a null or empty identifier means that format is not used.
 */
using System;
using UnityEngine;

namespace Dalmevan.Sauce.Internal.Ads
{
    [Serializable]
    public class AdUnits
    {
        [Tooltip("Leave blank if you don't want banner ads in your game")]
        public string BannerAdUnit = string.Empty;

        [Tooltip("Leave blank if you don't want interstitial ads in your game")]
        public string InterstitialAdUnit = string.Empty;

        [Tooltip("Leave blank if you don't want rewarded video ads in your game")]
        public string RewardedVideoAdUnit = string.Empty;

        public AdUnits(string bannerAdUnit, string interstitialAdUnit, string rewardedVideoAdUnit)
        {
            BannerAdUnit = bannerAdUnit;
            InterstitialAdUnit = interstitialAdUnit;
            RewardedVideoAdUnit = rewardedVideoAdUnit;
        }

        /// <summary>
        /// True only when all three identifiers are null or empty; for example ("", null, "") gives
        /// true.
        /// </summary>
        public bool IsEmpty()
        {
            return string.IsNullOrEmpty(BannerAdUnit) && string.IsNullOrEmpty(InterstitialAdUnit) && string.IsNullOrEmpty(RewardedVideoAdUnit);
        }
    }
}
