/*
 * Pacing for interstitials. None is shown before delayInSecondsBeforeFirstInterstitialAd seconds after
 * the start. After an ad, none is shown for delayInSecondsBetweenInterstitialAds seconds, unless
 * maxGamesBetweenInterstitialAds games have been played since, which makes one due at once. A rewarded
 * video, watched to its end or not, restarts the delay but not the game count.
 */
using UnityEngine;

namespace Dalmevan.Sauce.Internal.Ads
{
    public class InterstitialAdDisplayConditions
    {
        private readonly float _delayBeforeFirstAd;
        private readonly float _delayBetweenAds;
        private readonly int _maxGamesBetweenAds;

        private float? _lastAdTime;
        private int _gamesSinceLastAd;

        public InterstitialAdDisplayConditions() : this(30, 30, 3)
        {
        }

        public InterstitialAdDisplayConditions(int delayInSecondsBeforeFirstInterstitialAd, int delayInSecondsBetweenInterstitialAds, int maxGamesBetweenInterstitialAds)
        {
            _delayBeforeFirstAd = delayInSecondsBeforeFirstInterstitialAd;
            _delayBetweenAds = delayInSecondsBetweenInterstitialAds;
            _maxGamesBetweenAds = maxGamesBetweenInterstitialAds;
        }

        public bool AreConditionsMet()
        {
            float now = Time.realtimeSinceStartup;
            if (now < _delayBeforeFirstAd)
                return false;

            return _lastAdTime == null || now - _lastAdTime.Value >= _delayBetweenAds || _gamesSinceLastAd >= _maxGamesBetweenAds;
        }

        public void InterstitialDisplayed()
        {
            _lastAdTime = Time.realtimeSinceStartup;
            _gamesSinceLastAd = 0;
        }

        public void RewardedVideoDisplayed(bool completed)
        {
            _lastAdTime = Time.realtimeSinceStartup;
        }

        public void GamePlayed()
        {
            _gamesSinceLastAd++;
        }
    }
}
