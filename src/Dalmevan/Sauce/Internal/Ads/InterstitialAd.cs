/*
 * Base interstitial lifecycle shared by the mediation subclasses: a subclass sends the network
 * request in Fetch and forwards network events to the protected callbacks. Those callbacks keep
 * the _loaded flag, raise the public actions and refetch when autofetch is on. After a close,
 * Complete fires OnComplete once and starts the next fetch, so an ad is normally loading again for
 * the next Show.
 */
using System;
using Alrenix.Framework.Utility;
using UnityEngine;

namespace Dalmevan.Sauce.Internal.Ads
{
    public class InterstitialAd
    {
        public Action OnComplete;
        public Action OnAdClicked;
        public Action OnAdLoaded;
        public Action OnAdFailed;

        protected string _adUnit;

        private string _mediation;
        private bool _loaded;
        private bool _autofetch;

        public InterstitialAd(string mediation, string adUnit, bool autofetch)
        {
            Debug.Log("Creating an interstitial for ad unit " + adUnit);

            _mediation = mediation;
            _adUnit = adUnit;
            _autofetch = autofetch;
        }

        protected virtual void Fetch()
        {
            DebugLog("Fetch");
            // Cleared before the subclass sends its request, so IsLoaded reports false until the
            // load callback arrives.
            _loaded = false;
        }

        protected void AutoFetch()
        {
            if (_autofetch)
                Fetch();
            else
                DebugLog("AUTOFETCH IS DISABLED. IF THIS IS FOR TEST PURPOSES, IGNORE THIS MESSAGE");
        }

        public virtual void Show()
        {
            DebugLog("Show");
        }

        public virtual bool IsLoaded()
        {
            return _loaded;
        }

        /// <summary>
        /// OnComplete is cleared after it is invoked, so callers must subscribe again for each
        /// show, and a second Complete never calls the same handler twice.
        /// </summary>
        protected void Complete()
        {
            _loaded = false;
            OnComplete?.Invoke();
            OnComplete = null;
            AutoFetch();
        }

        public void Destroy()
        {
            DebugLog("Destroy");
            UnregisterEvents();
        }

        #region Delegates

        protected virtual void RegisterEvents()
        {
            DebugLog("RegisterEvents");
        }

        /// <summary>
        /// Also clears every public action, so Destroy drops the caller's handlers as well as the
        /// network subscriptions that subclass overrides remove.
        /// </summary>
        protected virtual void UnregisterEvents()
        {
            DebugLog("UnregisterEvents");
            OnComplete = null;
            OnAdClicked = null;
            OnAdFailed = null;
            OnAdLoaded = null;
        }

        protected void OnAdLoadedCallback()
        {
            DebugLog("OnAdLoadedCallback");
            _loaded = true;
            OnAdLoaded?.Invoke();
        }

        protected void OnAdClickedCallback()
        {
            DebugLog("OnAdClickedCallback");
            OnAdClicked?.Invoke();
        }

        protected void OnAdClosedCallback()
        {
            DebugLog("OnAdClosedCallback");
            Complete();
        }

        protected void OnAdExpiredCallback()
        {
            DebugLog("OnAdExpiredCallback");
            _loaded = false;
            AutoFetch();
        }

        /// <summary>
        /// With autofetch on and no connectivity, the retry waits one second through InvokeAfter
        /// instead of requesting at once. OnAdFailed is raised in every case, even when autofetch
        /// is off.
        /// </summary>
        protected void OnAdFailedCallback()
        {
            DebugLog("OnAdFailedCallback");
            if (_autofetch)
            {
                if (Application.internetReachability == NetworkReachability.NotReachable)
                {
                    Debug.Log("Network is not available, waiting 1 second before fetching another interstitial ...");
                    DalmevanSauceBehaviour.InvokeAfter(Fetch, 1.0f);
                }
                else
                {
                    Fetch();
                }
            }

            OnAdFailed?.Invoke();
        }

        #endregion

        protected void DebugLog(string message)
        {
            DalmevanLog.Log(TAG, string.Format("InterstitialAd - Mediation: {0} - AdUnit: {1} - {2}", _mediation, _adUnit, message));
        }

        private const string TAG = "InterstitialAd";
    }
}
