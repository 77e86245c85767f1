/*
 * The game's ads over the Dalmevan SDK: the bottom banner from the start, interstitials between runs,
 * rewarded videos for a revive, and room for the banner in the menus through the challenge ad bar.
 */
using System;
using Alrenix.Framework.Utility;
using Dalmevan.Sauce.Internal.Ads;
using Dalmevan.Sauce.Internal.IAP;

namespace Alrenix.StackJump.Ads
{
    public class Ad : Singleton<Ad>
    {
        /// <summary>
        /// False once the player has premium: no banner and no interstitial.
        /// </summary>
        public bool AdsEnabled
        {
            get { return !DalmevanPremium.IsPremium(); }
        }

        void Start()
        {
            DalmevanAds.ShowBanner(null);
        }

        /// <summary>
        /// onFinished runs once, after the ad closes or at once when none is shown.
        /// </summary>
        public void PlayInterstitialAd(Action onFinished)
        {
            DalmevanAds.ShowInterstitial(onFinished);
        }

        public void PlayRewardAd(Action onWatched, Action onClosedEarly)
        {
            DalmevanAds.ShowRewardedVideo(watched =>
            {
                if (watched)
                    onWatched();
                else
                    onClosedEarly();
            });
        }

        public void SetChallengeBarHeight(float height)
        {
            if (ChallengeAdBar.Instance != null)
                ChallengeAdBar.Instance.SetHeight(height);
        }
    }
}
