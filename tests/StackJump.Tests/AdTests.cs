using System.Reflection;
using Alrenix.StackJump.Ads;
using Dalmevan.Sauce;
using Dalmevan.Sauce.Internal.Ads;
using Dalmevan.Sauce.Internal.CrossPromo.Canvas;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace StackJump.Tests
{
    /// <summary>The game's ads over the Dalmevan SDK and the MoPub stand-in, which always fills.</summary>
    public class AdTests : EngineTest
    {
        LayoutElement bar;
        Transform crossPromo;

        // The SDK object, the game's Ad and the menu's challenge ad bar, as the game scene holds them.
        void LoadGame()
        {
            Engine.LoadScene(() =>
            {
                new GameObject("DalmevanSauce").AddComponent<DalmevanSauceBehaviour>().AdUnits = new AdUnits("BANNER", "INTERSTITIAL", "REWARDED");
                new GameObject("Ad").AddComponent<Ad>();
                var camera = new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
                camera.aspect = 0.5f;
                crossPromo = new GameObject("CrossPromo", typeof(RectTransform)).AddComponent<AFormatManager>().transform;
                var adBar = new GameObject("ChallengeAdBar").AddComponent<ChallengeAdBar>();
                bar = adBar.gameObject.AddComponent<LayoutElement>();
                bar.minHeight = 0;
                typeof(ChallengeAdBar).GetField("layoutElement", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(adBar, bar);
                adBar.animationCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
            });
        }

        [Fact]
        public void InterstitialShowsOnlyWhenConditionsAreMetAndFinishesOnce()
        {
            LoadGame();
            Engine.RunSeconds(1);
            int finished = 0;

            Ad.Instance.PlayInterstitialAd(() => finished++);
            Assert.Equal(1, finished); // within the first 30 s: none shown

            Engine.RunSeconds(30);
            Ad.Instance.PlayInterstitialAd(() => finished++);
            Assert.Equal(1, finished); // shown: finishes when it closes
            Assert.True(Engine.RunUntil(() => finished == 2, 2));
            Engine.RunSeconds(6); // past the show watchdog
            Assert.Equal(2, finished);

            Ad.Instance.PlayInterstitialAd(() => finished++);
            Assert.Equal(3, finished); // within 30 s of the last one

            for (int i = 0; i < 3; i++)
                DalmevanSauce.OnGameFinished(false, 10);
            Ad.Instance.PlayInterstitialAd(() => finished++);
            Assert.Equal(3, finished); // three games since the last one make one due
            Assert.True(Engine.RunUntil(() => finished == 4, 2));
        }

        [Fact]
        public void RewardedVideoWatchedOrClosedEarly()
        {
            LoadGame();
            string result = null;
            Ad.Instance.PlayRewardAd(() => result = "watched", () => result = "closed early");
            Assert.Equal("closed early", result); // none loaded yet

            Assert.True(Engine.RunUntil(DalmevanSauce.IsRewardedVideoAvailable, 1));
            result = null;
            Ad.Instance.PlayRewardAd(() => result = "watched", () => result = "closed early");
            Assert.True(Engine.RunUntil(() => result != null, 2));
            Assert.Equal("watched", result);

            Assert.True(Engine.RunUntil(DalmevanSauce.IsRewardedVideoAvailable, 1));
            result = null;
            Ad.Instance.PlayRewardAd(() => result = "watched", () => result = "closed early");
            Engine.RunFrames(5);
            MoPubAndroid.PlayerClosesAd();
            Assert.True(Engine.RunUntil(() => result != null, 2));
            Engine.RunSeconds(1);
            Assert.Equal("closed early", result);
        }

        [Fact]
        public void LoadedBannerMakesRoomInTheChallengeAdBar()
        {
            PlayerPrefs.SetString("DalmevanSauce_Cohort", "Currency");
            LoadGame();
            float promoY = crossPromo.localPosition.y;
            Assert.Equal(0f, bar.minHeight);

            Assert.True(Engine.RunUntil(() => bar.minHeight == 180f, 2));
            Assert.Equal(promoY + 180f, crossPromo.localPosition.y, 3);
        }

        [Fact]
        public void PremiumStopsBannerAndInterstitialOnThisAndLaterStarts()
        {
            LoadGame();
            Engine.RunSeconds(31);
            DalmevanSauce.EnablePremium();
            Assert.False(Ad.Instance.AdsEnabled);
            int finished = 0;
            Ad.Instance.PlayInterstitialAd(() => finished++);
            Assert.Equal(1, finished);
            Assert.True(DalmevanSauce.IsRewardedVideoAvailable());

            Restart();
            PlayerPrefs.SetString("DalmevanSauce_Cohort", "Currency");
            LoadGame();
            Engine.RunSeconds(31);
            Assert.Equal(0f, bar.minHeight);
            Ad.Instance.PlayInterstitialAd(() => finished++);
            Assert.Equal(2, finished);
        }
    }
}
