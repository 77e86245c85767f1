/*
 * Drives a MoPub Android rewarded video for one ad unit on top of RewardedVideoAd. The constructor
 * loads the unit's plugins, subscribes to MoPubManager events and starts the first fetch, and
 * events that name this ad unit are forwarded to the base callbacks. A granted reward completes
 * the ad with true, while a close or a play failure completes it with false. Shown, clicked and
 * leaving-application events are only logged.
 */
namespace Dalmevan.Sauce.Internal.Ads.MopubMediation
{
    public class MopubRewardedVideo : RewardedVideoAd
    {
        public MopubRewardedVideo(string adUnit, bool autofetch) : base("Mopub", adUnit, autofetch)
        {
            MoPubWrapper.LoadRewardedVideoPluginsForAdUnits(adUnit);

            // Subscribing comes before the first request, so that request's load or failure event
            // has a handler.
            RegisterEvents();
            AutoFetch();
        }

        protected override void Fetch()
        {
            base.Fetch();
            MoPubAndroid.RequestRewardedVideo(_adUnit, null, null, null, 99999d, 99999d, null);
        }

        public override void Show()
        {
            base.Show();
            MoPubAndroid.ShowRewardedVideo(_adUnit, null);
        }

        /// <summary>
        /// Asks the MoPub plugin directly, and falls back to the base _loaded flag only if that
        /// call throws.
        /// </summary>
        public override bool IsLoaded()
        {
            try
            {
                return MoPubAndroid.HasRewardedVideo(_adUnit);
            }
            catch (System.Exception)
            {
                return base.IsLoaded();
            }
        }

        protected override void RegisterEvents()
        {
            base.RegisterEvents();
            MoPubManager.OnRewardedVideoLoadedEvent += OnMoPubLoadedEvent;
            MoPubManager.OnRewardedVideoFailedEvent += OnMoPubFailedEvent;
            MoPubManager.OnRewardedVideoFailedToPlayEvent += OnMoPubFailedToPlayEvent;
            MoPubManager.OnRewardedVideoExpiredEvent += OnMoPubExpiredEvent;
            MoPubManager.OnRewardedVideoShownEvent += OnMoPubShownEvent;
            MoPubManager.OnRewardedVideoClickedEvent += OnMoPubClickedEvent;
            MoPubManager.OnRewardedVideoClosedEvent += OnMoPubClosedEvent;
            MoPubManager.OnRewardedVideoLeavingApplicationEvent += OnMoPubLeavingApplicationEvent;
            MoPubManager.OnRewardedVideoReceivedRewardEvent += OnMoPubReceivedRewardEvent;
        }

        protected override void UnregisterEvents()
        {
            base.UnregisterEvents();
            MoPubManager.OnRewardedVideoLoadedEvent -= OnMoPubLoadedEvent;
            MoPubManager.OnRewardedVideoFailedEvent -= OnMoPubFailedEvent;
            MoPubManager.OnRewardedVideoFailedToPlayEvent -= OnMoPubFailedToPlayEvent;
            MoPubManager.OnRewardedVideoExpiredEvent -= OnMoPubExpiredEvent;
            MoPubManager.OnRewardedVideoShownEvent -= OnMoPubShownEvent;
            MoPubManager.OnRewardedVideoClickedEvent -= OnMoPubClickedEvent;
            MoPubManager.OnRewardedVideoClosedEvent -= OnMoPubClosedEvent;
            MoPubManager.OnRewardedVideoLeavingApplicationEvent -= OnMoPubLeavingApplicationEvent;
            MoPubManager.OnRewardedVideoReceivedRewardEvent -= OnMoPubReceivedRewardEvent;
        }

        private void OnMoPubLoadedEvent(string adUnit)
        {
            if (adUnit != _adUnit)
                return;
            OnAdLoadedCallback();
        }

        private void OnMoPubFailedEvent(string adUnit, string errorMsg)
        {
            if (adUnit != _adUnit)
                return;
            OnAdFailedCallback(errorMsg);
        }

        /// <summary>
        /// A play failure ends the show attempt with false instead of retrying, and Complete then
        /// autofetches when that is enabled.
        /// </summary>
        private void OnMoPubFailedToPlayEvent(string adUnit, string errorMsg)
        {
            if (adUnit != _adUnit)
                return;
            OnAdFailedToPlayCallback(errorMsg);
        }

        private void OnMoPubExpiredEvent(string adUnit)
        {
            if (adUnit != _adUnit)
                return;
            OnAdExpiredCallback();
        }

        /// <summary>
        /// The reward name and amount are ignored, so any reward for this unit counts as success.
        /// </summary>
        private void OnMoPubReceivedRewardEvent(string adunit, string reward, float amount)
        {
            if (adunit != _adUnit)
                return;
            OnAdReceivedRewardCallback();
        }

        /// <summary>
        /// If the reward event comes first, Complete(true) has already invoked and cleared
        /// OnComplete, so this Complete(false) does not reach the caller's handler. If the close
        /// comes first, the caller receives false.
        /// </summary>
        private void OnMoPubClosedEvent(string adUnit)
        {
            if (adUnit != _adUnit)
                return;
            OnAdClosedCallback();
        }

        private void OnMoPubShownEvent(string adUnit)
        {
            if (adUnit != _adUnit)
                return;
            DebugLog("OnMoPubShownEvent");
        }

        /// <summary>
        /// Only logged, because RewardedVideoAd has no click action to forward to.
        /// </summary>
        private void OnMoPubClickedEvent(string adUnit)
        {
            if (adUnit != _adUnit)
                return;
            DebugLog("OnMoPubClickedEvent");
        }

        private void OnMoPubLeavingApplicationEvent(string adUnit)
        {
            if (adUnit != _adUnit)
                return;
            DebugLog("OnMoPubLeavingApplicationEvent");
        }
    }
}
