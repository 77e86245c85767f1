/*
 * Drives a MoPub Android interstitial for one ad unit on top of the InterstitialAd base. The
 * constructor loads the unit's plugins, subscribes to MoPubManager events and starts the first
 * fetch, and each event reaches the matching base callback only when it names this ad unit. Show
 * also starts a five-second watchdog that completes the ad if MoPub never reports it as shown.
 */
namespace Dalmevan.Sauce.Internal.Ads.MopubMediation
{
    public class MopubInterstitial : InterstitialAd
    {
        /// <summary>
        /// Reset at each Show and set by the shown event; ShowTimeout reads it to tell whether the
        /// display actually started.
        /// </summary>
        private bool _shown;

        public MopubInterstitial(string adUnit, bool autofetch) : base("Mopub", adUnit, autofetch)
        {
            MoPubWrapper.LoadInterstitialPluginsForAdUnits(adUnit);

            RegisterEvents();
            // Events are subscribed before the first request, so the load or failure event for
            // that request has a handler.
            AutoFetch();
        }

        protected override void Fetch()
        {
            base.Fetch();
            MoPubAndroid.RequestInterstitialAd(_adUnit, string.Empty, string.Empty);
        }

        public override void Show()
        {
            _shown = false;
            base.Show();
            MoPubAndroid.ShowInterstitialAd(_adUnit);
            
            // If no shown event has set _shown within five seconds, Complete runs so the caller's
            // OnComplete still fires and a new fetch starts. For example, after Show at t=0 with
            // no shown event, at t=5 Complete clears _loaded, invokes OnComplete once and
            // autofetches.
            DalmevanSauceBehaviour.InvokeAfter(ShowTimeout, 5f);
        }

        private void ShowTimeout()
        {
            DebugLog("Interstitial show timeout: " + !_shown);
            if (!_shown)
            {
                DebugLog("Interstitial forced to complete after timeout");
                Complete();
            }
        }

        /// <summary>
        /// Does not call base, so only the MoPub subscriptions are made here.
        /// </summary>
        protected override void RegisterEvents()
        {
            MoPubManager.OnInterstitialShownEvent += OnMoPubShownEvent;
            MoPubManager.OnInterstitialLoadedEvent += OnMoPubLoadedEvent;
            MoPubManager.OnInterstitialClickedEvent += OnMoPubClickedEvent;
            MoPubManager.OnInterstitialDismissedEvent += OnMoPubClosedEvent;
            MoPubManager.OnInterstitialExpiredEvent += OnMoPubExpiredEvent;
            MoPubManager.OnInterstitialFailedEvent += OnMoPubFailedEvent;
        }

        protected override void UnregisterEvents()
        {
            base.UnregisterEvents();
            MoPubManager.OnInterstitialShownEvent -= OnMoPubShownEvent;
            MoPubManager.OnInterstitialLoadedEvent -= OnMoPubLoadedEvent;
            MoPubManager.OnInterstitialClickedEvent -= OnMoPubClickedEvent;
            MoPubManager.OnInterstitialDismissedEvent -= OnMoPubClosedEvent;
            MoPubManager.OnInterstitialExpiredEvent -= OnMoPubExpiredEvent;
            MoPubManager.OnInterstitialFailedEvent -= OnMoPubFailedEvent;
        }

        private void OnMoPubShownEvent(string adUnit)
        {
            if (adUnit != _adUnit)
                return;
            _shown = true;
            DebugLog("OnMoPubShownEvent");
        }

        private void OnMoPubLoadedEvent(string adUnit)
        {
            if (adUnit != _adUnit)
                return;
            OnAdLoadedCallback();
        }

        private void OnMoPubClickedEvent(string adUnit)
        {
            if (adUnit != _adUnit)
                return;
            OnAdClickedCallback();
        }

        private void OnMoPubClosedEvent(string adUnit)
        {
            if (adUnit != _adUnit)
                return;
            OnAdClosedCallback();
        }

        private void OnMoPubExpiredEvent(string adUnit)
        {
            if (adUnit != _adUnit)
                return;
            OnAdExpiredCallback();
        }

        private void OnMoPubFailedEvent(string adUnit, string errorMsg)
        {
            if (adUnit != _adUnit)
                return;
            // The MoPub error text is dropped because this base callback takes no message.
            OnAdFailedCallback();
        }
    }
}
