/*
 * Base rewarded video lifecycle shared by the mediation subclasses: a subclass requests the video
 * in Fetch and forwards network events to the protected callbacks. Those callbacks track _loaded,
 * raise the public actions and refetch when autofetch is on. Each show ends in Complete, which
 * passes OnComplete true for a received reward or false for a close or a play failure.
 */
using System;
using UnityEngine;
using Alrenix.Framework.Utility;

namespace Dalmevan.Sauce.Internal.Ads
{
    public class RewardedVideoAd
    {
        /// <summary>
        /// Receives true only when completion came from the reward callback. It is one-shot and is
        /// cleared after each Complete.
        /// </summary>
        public Action<bool> OnComplete;
        public Action OnAdLoaded;
        public Action OnAdFailed;

        protected string _adUnit;

        private string _mediation;
        private bool _loaded;
        private bool _autofetch;

        public RewardedVideoAd(string mediation, string adUnit, bool autofetch)
        {
            Debug.Log("Creating an rewarded video for ad unit " + adUnit);

            _mediation = mediation;
            _adUnit = adUnit;
            _autofetch = autofetch;
        }

        protected virtual void Fetch()
        {
            DebugLog("Fetch");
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
            // Cleared as soon as a show starts, so IsLoaded is false during playback even before
            // any event arrives.
            _loaded = false;
        }

        protected void Complete(bool complete)
        {
            _loaded = false;
            OnComplete?.Invoke(complete);
            OnComplete = null;
            AutoFetch();
        }

        public virtual bool IsLoaded()
        {
            return _loaded;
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
        /// Also drops the caller's public actions, so after Destroy no handler is left to call.
        /// </summary>
        protected virtual void UnregisterEvents()
        {
            DebugLog("UnregisterEvents");
            OnComplete = null;
            OnAdLoaded = null;
            OnAdFailed = null;
        }

        protected void OnAdLoadedCallback()
        {
            DebugLog("OnAdLoadedCallback");
            _loaded = true;
            OnAdLoaded?.Invoke();
        }

        /// <summary>
        /// With autofetch on and no connectivity, the retry waits one second through InvokeAfter;
        /// otherwise it refetches at once. OnAdFailed is raised even when autofetch is off.
        /// </summary>
        protected void OnAdFailedCallback(string errorMsg)
        {
            DebugLog("OnAdFailedCallback, error: " + errorMsg);
            if (_autofetch)
            {
                if (Application.internetReachability == NetworkReachability.NotReachable)
                {
                    Debug.Log("Network is not available, waiting 1 second before fetching another rewarded video ...");
                    DalmevanSauceBehaviour.InvokeAfter(Fetch, 1.0f);
                }
                else
                {
                    Fetch();
                }
            }

            OnAdFailed?.Invoke();
        }

        protected void OnAdFailedToPlayCallback(string errorMsg)
        {
            DebugLog("OnAdFailedToPlayCallback, error: " + errorMsg);
            Complete(false);
        }

        /// <summary>
        /// Refetches only when autofetch is on, and OnComplete is not invoked for an expired ad.
        /// </summary>
        protected void OnAdExpiredCallback()
        {
            DebugLog("OnAdExpiredCallback");
            _loaded = false;
            AutoFetch();
        }

        protected void OnAdClosedCallback()
        {
            DebugLog("OnAdClosedCallback");
            Complete(false);
        }

        protected void OnAdReceivedRewardCallback()
        {
            DebugLog("OnAdReceivedRewardCallback");
            Complete(true);
        }

        #endregion

        protected void DebugLog(string message)
        {
            DalmevanLog.Log(TAG, string.Format("RewardedVideoAd - Mediation: {0} - AdUnit: {1} - {2}", _mediation, _adUnit, message));
        }

        private const string TAG = "RewardedVideoAd";
    }
}
