using System.Collections.Generic;
using Dalmevan;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

namespace StackJump.Tests
{
    /// <summary>The Dalmevan SDK's front and its test scene.</summary>
    public class DalmevanTests : EngineTest
    {
        class Purchases : IPurchaseDelegate
        {
            public readonly List<string> Log = new List<string>();
            public void OnInitializeFailure(InitializationFailureReason reason) { Log.Add("init failed " + reason); }
            public void OnInitializeSuccess() { Log.Add("init"); }
            public void OnPurchaseComplete(string productId) { Log.Add("bought " + productId); }
            public void OnPurchaseFailure(string productId, PurchaseFailureReason reason) { Log.Add("failed " + productId + " " + reason); }
        }

        static void Click(string button)
        {
            GameObject.Find(button).GetComponent<Button>().onClick.Invoke();
        }

        [Fact]
        public void CohortIsDrawnOnceAndKeptOnTheNextStart()
        {
            string cohort = DalmevanSauce.GetPlayerCohort();
            Assert.Contains(cohort, new[] { null, "Currency", "LevelingProgression" });
            Restart();
            Assert.Equal(cohort, DalmevanSauce.GetPlayerCohort());

            PlayerPrefs.SetString("DalmevanSauce_Cohort", "LevelingProgression");
            Assert.Equal("LevelingProgression", DalmevanSauce.GetPlayerCohort());
        }

        [Fact]
        public void PurchaseThroughTheUnpaidStoreReachesTheDelegatesFailure()
        {
            DalmevanTestScene.Load();
            var purchases = new Purchases();
            DalmevanSauce.RegisterPurchaseDelegate(purchases);
            Assert.True(Engine.RunUntil(() => purchases.Log.Count == 1, 1));
            Assert.Equal("init failed PurchasingUnavailable", purchases.Log[0]);

            Click("Purchase");
            Assert.True(Engine.RunUntil(() => purchases.Log.Count == 3, 1));
            Assert.Equal("failed io.dalmevan.iap.nonconsumable PurchasingUnavailable", purchases.Log[2]);
        }

        [Fact]
        public void PaidPurchaseIsReportedToTenjinWithItsTransactionId()
        {
            PurchasingStandIn.Paid = true;
            DalmevanTestScene.Load();
            var purchases = new Purchases();
            DalmevanSauce.RegisterPurchaseDelegate(purchases);
            Assert.True(Engine.RunUntil(() => purchases.Log.Count == 1, 1));

            Click("Purchase");
            Assert.True(Engine.RunUntil(() => purchases.Log.Count == 2, 1));
            Assert.Equal("bought io.dalmevan.iap.nonconsumable", purchases.Log[1]);
            Assert.Contains(Object.FindObjectOfType<BaseTenjin>().Events, e => e.StartsWith("transaction io.dalmevan.iap.nonconsumable") && e.Contains("id=GPA."));
        }

        [Fact]
        public void AdsTesterRowsLoadTheirMopubAds()
        {
            DalmevanTestScene.Load();
            Engine.RunSeconds(1);
            Assert.StartsWith("Cohort : ", GameObject.Find("CohortText").GetComponent<Text>().text);

            var rows = Object.FindObjectsOfType<NetworkAdsButtons>();
            Assert.Equal(19, rows.Length);
            Assert.All(rows, r => Assert.Equal(Color.green, r.GetFSBtn().GetComponent<Image>().color));
            Assert.Equal(17, System.Array.FindAll(rows, r => r.GetRVBtn().GetComponent<Image>().color == Color.green).Length);
        }
    }
}
