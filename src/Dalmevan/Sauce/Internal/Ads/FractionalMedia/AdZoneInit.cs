using UnityEngine;

namespace Dalmevan.Sauce.Internal.Ads.FractionalMedia
{
    public static class AdZoneInit
    {
#if UNITY_ANDROID
        private const string unityActivityClass = "com.unity3d.player.UnityPlayer";
        private const string adZoneInitClass = "adzoneinit.dalmevan.io.adzoneinit.AdZoneInit";

        private static void _initializeAdZoneSDK(bool debugLog)
        {
            AndroidJavaClass jc = new AndroidJavaClass(unityActivityClass);
            AndroidJavaObject activity = jc.GetStatic<AndroidJavaObject>("currentActivity");

            AndroidJavaClass adZoneInitClassObject = new AndroidJavaClass(adZoneInitClass);
            adZoneInitClassObject.CallStatic("Initialize", activity, debugLog);
            adZoneInitClassObject.Dispose();
            activity.Dispose();
            jc.Dispose();

            DalmevanLog.Log("AdZoneInit", "Done");
        }

#endif
        public static void Initialize()
        {
#if UNITY_ANDROID
            _initializeAdZoneSDK(true);
#endif
        }
    }
}
