/*
 * Exercises the SDK's front and its test scene: the player cohort, the purchase flow and the ads
 * tester. Purchases records each callback as a line of text, so tests wait for a given number of
 * lines and then compare them. PaidStore is a store controller that buys a product the moment it
 * is asked. The paid test builds the SDK's store listener by reflection and initialises it with
 * that store, so a purchase reaches the delegate and the Tenjin events.
 */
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
        /// <summary>
        /// Each callback adds one line, so the Log count shows how many callbacks have arrived.
        /// </summary>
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
            // Invokes onClick directly, with no pointer event.
            GameObject.Find(button).GetComponent<Button>().onClick.Invoke();
        }

        [Fact]
        public void CohortIsDrawnOnceAndKeptOnTheNextStart()
        {
            string cohort = DalmevanSauce.GetPlayerCohort();
            // The cohort drawn is null, "Currency" or "LevelingProgression", and a restart returns
            // the same one.
            Assert.Contains(cohort, new[] { null, "Currency", "LevelingProgression" });
            Restart();
            Assert.Equal(cohort, DalmevanSauce.GetPlayerCohort());

            // A value written under the PlayerPrefs key is what the next call returns.
            PlayerPrefs.SetString("DalmevanSauce_Cohort", "LevelingProgression");
            Assert.Equal("LevelingProgression", DalmevanSauce.GetPlayerCohort());
        }

        [Fact]
        public void PurchaseThroughTheUnpaidStoreReachesTheDelegatesFailure()
        {
            DalmevanTestScene.Load();
            var purchases = new Purchases();
            DalmevanSauce.RegisterPurchaseDelegate(purchases);
            // With no paid store, initialisation reports PurchasingUnavailable as the first
            // callback.
            Assert.True(Engine.RunUntil(() => purchases.Log.Count == 1, 1));
            Assert.Equal("init failed PurchasingUnavailable", purchases.Log[0]);

            Click("Purchase");
            // The purchase's failure arrives as the third line and carries the product ID and the
            // reason.
            Assert.True(Engine.RunUntil(() => purchases.Log.Count == 3, 1));
            Assert.Equal("failed io.dalmevan.iap.nonconsumable PurchasingUnavailable", purchases.Log[2]);
        }

        /// <summary>A paid store: a purchase is bought at once, with a Google Play receipt whose payload holds the order and its signature.</summary>
        class PaidStore : IStoreController
        {
            readonly IStoreListener listener;
            public PaidStore(IStoreListener listener) { this.listener = listener; }

            public void InitiatePurchase(string productId)
            {
                // Hands a product straight back to the listener with a price of 1.5 USD and
                // transaction "GPA.0001". The receipt is JSON whose Payload is itself a JSON
                // string, hence the second level of escaping.
                listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = new Product
                {
                    definition = new ProductDefinition { id = productId },
                    metadata = new ProductMetadata { localizedPrice = 1.5m, isoCurrencyCode = "USD" },
                    transactionID = "GPA.0001",
                    receipt = "{\"Store\":\"GooglePlay\",\"TransactionID\":\"GPA.0001\",\"Payload\":\"{\\\"json\\\":\\\"order GPA.0001\\\",\\\"signature\\\":\\\"c2lnbmVk\\\"}\"}"
                } });
            }
        }

        [Fact]
        public void PaidPurchaseIsReportedToTenjinWithItsTransactionId()
        {
            DalmevanTestScene.Load();
            var purchases = new Purchases();
            DalmevanSauce.RegisterPurchaseDelegate(purchases);
            Assert.True(Engine.RunUntil(() => purchases.Log.Count == 1, 1));
            // the SDK's store listener, initialised by a store that takes payment
            var listener = (IStoreListener)System.Activator.CreateInstance(typeof(DalmevanSauce).Assembly.GetType("Dalmevan.Sauce.Internal.IAP.DalmevanIAP"));
            listener.OnInitialized(new PaidStore(listener), null);

            Click("Purchase");
            Assert.Equal("bought io.dalmevan.iap.nonconsumable", purchases.Log[2]);
            // The Tenjin event joins product, currency, quantity, price and transaction ID with
            // the json and signature fields read from the receipt's payload.
            Assert.Contains("transaction io.dalmevan.iap.nonconsumable USD x1 1.5 id=GPA.0001 receipt=order GPA.0001 signature=c2lnbmVk", Object.FindObjectOfType<BaseTenjin>().Events);
        }

        [Fact]
        public void AdsTesterRowsLoadTheirMopubAds()
        {
            DalmevanTestScene.Load();
            Engine.RunSeconds(1);
            // A second after loading, the cohort line has been filled in.
            Assert.StartsWith("Cohort : ", GameObject.Find("CohortText").GetComponent<Text>().text);

            var rows = Object.FindObjectsOfType<NetworkAdsButtons>();
            // The tester shows 19 network rows; every row's FS button turns green, but only 17 of
            // the RV buttons do.
            Assert.Equal(19, rows.Length);
            Assert.All(rows, r => Assert.Equal(Color.green, r.GetFSBtn().GetComponent<Image>().color));
            Assert.Equal(17, System.Array.FindAll(rows, r => r.GetRVBtn().GetComponent<Image>().color == Color.green).Length);
        }
    }
}
