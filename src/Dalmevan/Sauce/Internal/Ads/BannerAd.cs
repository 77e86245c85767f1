/*
 * Base banner shared by the mediation subclasses: a subclass creates and shows the network's banner and
 * forwards its events to the protected callbacks. OnAdShown gets the height each time the shown banner
 * loads; Hide and Destroy drop it together with the showing it was for.
 */
using System;
using UnityEngine;

namespace Dalmevan.Sauce.Internal.Ads
{
    public class BannerAd
    {
        public Action<float> OnAdShown;

        protected string _adUnit;

        private string _mediation;

        public BannerAd(string mediation, string adUnit)
        {
            Debug.Log("Creating a banner for ad unit " + adUnit);

            _mediation = mediation;
            _adUnit = adUnit;
        }

        public virtual void Show()
        {
            DebugLog("Show");
        }

        public virtual void Hide()
        {
            DebugLog("Hide");
            OnAdShown = null;
        }

        public virtual void Destroy()
        {
            DebugLog("Destroy");
            UnregisterEvents();
        }

        #region Delegates

        protected virtual void RegisterEvents()
        {
            DebugLog("RegisterEvents");
        }

        protected virtual void UnregisterEvents()
        {
            DebugLog("UnregisterEvents");
            OnAdShown = null;
        }

        protected void OnAdLoadedCallback(float height)
        {
            DebugLog("OnAdLoadedCallback, height: " + height);
            OnAdShown?.Invoke(height);
        }

        protected void OnAdFailedCallback(string errorMsg)
        {
            DebugLog("OnAdFailedCallback, error: " + errorMsg);
        }

        protected void OnAdClickedCallback()
        {
            DebugLog("OnAdClickedCallback");
        }

        #endregion

        protected void DebugLog(string message)
        {
            DalmevanLog.Log(TAG, string.Format("BannerAd - Mediation: {0} - AdUnit: {1} - {2}", _mediation, _adUnit, message));
        }

        private const string TAG = "BannerAd";
    }
}
