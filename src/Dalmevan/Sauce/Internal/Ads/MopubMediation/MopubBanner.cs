/*
 * Binds a banner ad unit to the MoPub Android plugin. The constructor loads the unit's plugins
 * once and subscribes to MoPubManager events, and Show creates and displays the banner at bottom
 * centre. Events are forwarded to the base only when they carry this instance's ad unit.
 */
using Alrenix.StackJump.Ads;

namespace Dalmevan.Sauce.Internal.Ads.MopubMediation
{
    public class MopubBanner : BannerAd
    {
        public MopubBanner(string adUnit) : base("Mopub", adUnit)
        {
            MoPubWrapper.LoadBannerPluginsForAdUnits(adUnit);

            // Each handler below compares the event's ad unit with _adUnit because MoPubManager
            // raises these events for every banner unit in the app.
            RegisterEvents();
        }

        public override void Show()
        {
            base.Show();
            MoPubAndroid.CreateBanner(_adUnit, MoPubBase.AdPosition.BottomCenter);
            MoPubAndroid.ShowBanner(_adUnit, true);
        }

        public override void Hide()
        {
            base.Hide();
            MoPubAndroid.ShowBanner(_adUnit, false);
        }

        public override void Destroy()
        {
            base.Destroy();
            MoPubAndroid.DestroyBanner(_adUnit);
        }

        protected override void RegisterEvents()
        {
            base.RegisterEvents();
            MoPubManager.OnAdLoadedEvent += OnMoPubAdLoaded;
            MoPubManager.OnAdFailedEvent += OnMoPubAdFailed;
            MoPubManager.OnAdClickedEvent += OnMoPubAdClicked;
        }

        protected override void UnregisterEvents()
        {
            base.UnregisterEvents();
            MoPubManager.OnAdLoadedEvent -= OnMoPubAdLoaded;
            MoPubManager.OnAdFailedEvent -= OnMoPubAdFailed;
            MoPubManager.OnAdClickedEvent -= OnMoPubAdClicked;
        }

        private void OnMoPubAdFailed(string adUnit, string errorMsg)
        {
            if (adUnit != _adUnit)
                return;

            OnAdFailedCallback(errorMsg);
        }

        /// <summary>
        /// The reported height goes both to the base callback and to SetChallengeBarHeight on
        /// Ad.Instance.
        /// </summary>
        private void OnMoPubAdLoaded(string adUnit, float height)
        {
            if (adUnit != _adUnit)
                return;

            OnAdLoadedCallback(height);

            Ad.Instance.SetChallengeBarHeight(height);
        }

        private void OnMoPubAdClicked(string adUnit)
        {
            if (adUnit != _adUnit)
                return;

            OnAdClickedCallback();
        }
    }
}
