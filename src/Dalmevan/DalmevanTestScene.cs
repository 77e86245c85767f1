/*
 * The SDK's test scene: the SDK object, the ads tester (one row per ad network, built from a row
 * prefab) and the SDK tester with its buttons, built the way the scene file would set them up.
 */
using System.Reflection;
using Alrenix.StackJump.Ads;
using Dalmevan.Sauce;
using UnityEngine;
using UnityEngine.UI;

namespace Dalmevan
{
    public static class DalmevanTestScene
    {
        public static void Load()
        {
            // All objects are made inside the callback handed to Engine.LoadScene.
            Engine.LoadScene(() =>
            {
                var sdk = new GameObject("DalmevanSauce").AddComponent<DalmevanSauceBehaviour>();
                // This is set after AddComponent has already run Awake, but before Start, which is
                // where the store reads these products.
                sdk.NonConsumableProducts = new[] { "io.dalmevan.iap.nonconsumable" };
                new GameObject("Ad").AddComponent<Ad>();

                // The row is the prefab the ads tester clones for each network. Its private label
                // and button fields are filled by reflection.
                var row = Engine.CreatePrefab("NetworkAdsButtons").AddComponent<NetworkAdsButtons>();
                Set(row, "networkName", Child<Text>(row.transform, "NetworkName"));
                Set(row, "bannerBtn", MakeButton(row.transform, "BannerButton"));
                Set(row, "fsBtn", MakeButton(row.transform, "FSButton"));
                Set(row, "rvBtn", MakeButton(row.transform, "RVButton"));

                var adsTester = new GameObject("AdsTester").AddComponent<DalmevanAdsTester>();
                var container = new GameObject("AdsContainer").transform;
                container.SetParent(adsTester.transform, false);
                Set(adsTester, "_adsContainer", container);
                Set(adsTester, "_adsPrefab", row);
                Set(adsTester, "adNetworkDebugFilter", string.Empty);

                var sauceTester = new GameObject("SauceTester").AddComponent<DalmevanSauceTester>();
                Set(sauceTester, "_cohortText", Child<Text>(sauceTester.transform, "CohortText"));
                // These buttons call the tester's public methods directly. Only its cohort text is
                // private, so only that field is set by reflection.
                MakeButton(sauceTester.transform, "StartGame").onClick.AddListener(sauceTester.StartGame);
                MakeButton(sauceTester.transform, "FinishGame").onClick.AddListener(sauceTester.FinishGame);
                MakeButton(sauceTester.transform, "CustomEvent").onClick.AddListener(sauceTester.CustomEvent);
                MakeButton(sauceTester.transform, "Purchase").onClick.AddListener(sauceTester.Purchase);
                MakeButton(sauceTester.transform, "RestorePurchases").onClick.AddListener(sauceTester.RestorePurchases);
                MakeButton(sauceTester.transform, "EnablePremium").onClick.AddListener(sauceTester.EnablePremium);
            });
        }

        static T Child<T>(Transform parent, string name) where T : Component
        {
            // Makes a named child that carries component T. SetParent with false keeps the child's
            // local position instead of its world position.
            var go = new GameObject(name);
            go.transform.SetParent(parent, false);
            return go.AddComponent<T>();
        }

        static Button MakeButton(Transform parent, string name)
        {
            // Adds a Button onto the same object as the new Image child.
            var image = Child<Image>(parent, name);
            return image.gameObject.AddComponent<Button>();
        }

        static void Set(object target, string field, object value)
        {
            // GetField looks only at private and other non-public instance fields declared on the
            // runtime type. If the name does not match, it returns null, and the SetValue call
            // throws.
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
        }
    }
}
