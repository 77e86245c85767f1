using Alrenix.Framework.Events;
using Alrenix.Module.Revive;
using Alrenix.StackJump.Ads;
using Alrenix.StackJump.Gameplay;
using Alrenix.StackJump.UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace StackJump.Tests
{
    /// <summary>The game's ads over the Dalmevan SDK and the MoPub stand-in, which always fills, through the game's scene.</summary>
    public class AdTests : EngineTest
    {
        static GameObject Spinner => LoadingIndicatorController.Instance.indicator;

        [Fact]
        public void ARewardedVideoClosedEarlyOrNotLoadedYetIsNotWatched()
        {
            RoundTests.Load();
            RoundTests.Click("Play");
            LevelsTests.WaitForReviveOffer();
            RoundTests.Click("Video");
            Engine.RunFrames(5);
            // the player closes the revive video before its end: no revive, the run ends at once
            MoPubAndroid.PlayerClosesAd();
            Assert.True(Engine.RunUntil(() => !Spinner.activeSelf, 0.5f));

            // as it closes the next one is not loaded yet
            string result = null;
            Ad.Instance.PlayRewardAd(() => result = "watched", () => result = "closed early");
            Assert.Equal("closed early", result);

            Assert.True(Engine.RunUntil(() => !GameManager.instance.gameStarted, 0.5f));
            Assert.True(Engine.RunUntil(() => MainMenu.instance.isOpen, 10f));
            Assert.False(Object.FindObjectOfType<ReviveScreen>().menuScreen.activeInHierarchy);
        }

        [Fact]
        public void PremiumStopsBannerAndInterstitialOnThisAndLaterStarts()
        {
            RoundTests.Load();
            int shown = 0;
            MoPubManager.OnInterstitialShownEvent += id => shown++;
            GameEventManager.Instance.Notify("UpdateRuns", new GameEventArgs(4));
            Engine.RunSeconds(31f);
            DalmevanSauce.EnablePremium();
            Assert.False(Ad.Instance.AdsEnabled);
            LevelsTests.EndRun(); // the revive video stays: it is offered
            Assert.Equal(0, shown);

            Restart();
            RoundTests.Load("Currency");
            MoPubManager.OnInterstitialShownEvent += id => shown++;
            Engine.RunSeconds(31f);
            Assert.Equal(0f, ChallengeAdBar.Instance.GetComponent<LayoutElement>().minHeight);
            LevelsTests.EndRun();
            Assert.Equal(0, shown);
        }
    }
}
