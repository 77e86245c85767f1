/*
 * The SDK's object in the scene. It holds the SDK settings (ad units, store products), starts ads and
 * Tenjin in Awake and the store in Start, after every Awake has had the chance to register a purchase
 * delegate. It also runs the SDK's delayed calls.
 */
using System;
using System.Collections;
using Dalmevan.Sauce.Internal.Ads;
using Dalmevan.Sauce.Internal.Ads.FractionalMedia;
using Dalmevan.Sauce.Internal.Analytics;
using Dalmevan.Sauce.Internal.GDPR;
using Dalmevan.Sauce.Internal.IAP;
using UnityEngine;

namespace Dalmevan.Sauce
{
    public class DalmevanSauceBehaviour : MonoBehaviour
    {
        public AdUnits AdUnits = new AdUnits(string.Empty, string.Empty, string.Empty);
        public string[] NonConsumableProducts = new string[0];

        static DalmevanSauceBehaviour _instance;

        void Awake()
        {
            _instance = this;
            DontDestroyOnLoad(gameObject);

            DalmevanAds.Init(AdUnits);
            MoPubWrapper.InitializeMoPubManager();
            DalmevanAds.InitializeMopub();
            AdZoneInit.Initialize();

            TenjinWrapper.Connect();
            if (DalmevanGDPR.IsGdprApplicable())
                TenjinWrapper.SetConsent(DalmevanGDPR.HasConsent());
        }

        void Start()
        {
            DalmevanIAP.Init(NonConsumableProducts);
        }

        /// <summary>
        /// Runs action once after the given seconds of real time, so a paused game does not hold it.
        /// </summary>
        internal static void InvokeAfter(Action action, float seconds)
        {
            _instance.StartCoroutine(InvokeAfterRoutine(action, seconds));
        }

        static IEnumerator InvokeAfterRoutine(Action action, float seconds)
        {
            yield return new WaitForSecondsRealtime(seconds);
            action();
        }
    }
}
