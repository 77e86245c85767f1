// Stand-in for Unity IAP (UnityEngine.Purchasing). The store answers unpaid: initialisation fails with
// PurchasingUnavailable on the next frame, so no purchase goes through. Only test code sets
// PurchasingStandIn.Paid; then the store initialises and a listed product is bought with a Google Play
// style receipt.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine.Purchasing
{
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
    public enum PurchaseFailureReason { PurchasingUnavailable, ProductUnavailable, Unknown }
    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum PurchaseProcessingResult { Complete, Pending }

    public static class PurchasingStandIn
    {
        public static bool Paid;
    }

    public interface IPurchasingModule { }
    public interface IExtensionProvider { }

    public interface IStoreController
    {
        void InitiatePurchase(string productId);
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> Products = new List<ProductDefinition>();

        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) { return new ConfigurationBuilder(); }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            Products.Add(new ProductDefinition { id = id, type = type });
            return this;
        }
    }

    public class ProductDefinition
    {
        public string id;
        public ProductType type;
    }

    public class ProductMetadata
    {
        public decimal localizedPrice;
        public string isoCurrencyCode;
    }

    public class Product
    {
        public ProductDefinition definition;
        public ProductMetadata metadata;
        public string receipt;
        public string transactionID;
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct;
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            Debug.Log("[UnityIAP] initializing, paid: " + PurchasingStandIn.Paid);
            StoreRunner.Later(() =>
            {
                if (PurchasingStandIn.Paid)
                    listener.OnInitialized(new Store(listener, builder.Products), null);
                else
                    listener.OnInitializeFailed(InitializationFailureReason.PurchasingUnavailable);
            });
        }
    }

    class Store : IStoreController
    {
        static int _orders;
        readonly IStoreListener _listener;
        readonly List<ProductDefinition> _products;

        public Store(IStoreListener listener, List<ProductDefinition> products)
        {
            _listener = listener;
            _products = products;
        }

        public void InitiatePurchase(string productId)
        {
            StoreRunner.Later(() =>
            {
                var definition = _products.Find(p => p.id == productId);
                var product = new Product { definition = definition ?? new ProductDefinition { id = productId }, metadata = new ProductMetadata { localizedPrice = 1.99m, isoCurrencyCode = "USD" } };
                if (!PurchasingStandIn.Paid || definition == null)
                {
                    _listener.OnPurchaseFailed(product, PurchasingStandIn.Paid ? PurchaseFailureReason.ProductUnavailable : PurchaseFailureReason.PurchasingUnavailable);
                    return;
                }
                product.transactionID = "GPA." + (++_orders).ToString("0000");
                string json = string.Format("{{\"orderId\":\"{0}\",\"productId\":\"{1}\",\"purchaseState\":0}}", product.transactionID, productId);
                string signature = Convert.ToBase64String(SHA256.HashData(Encoding.UTF8.GetBytes(json)));
                product.receipt = JsonUtility.ToJson(new Receipt { Store = "GooglePlay", TransactionID = product.transactionID, Payload = JsonUtility.ToJson(new GooglePayload { json = json, signature = signature }) });
                _listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
            });
        }

        [Serializable] class Receipt { public string Store; public string TransactionID; public string Payload; }
        [Serializable] class GooglePayload { public string json; public string signature; }
    }

    class StoreRunner : MonoBehaviour
    {
        static StoreRunner _instance;
        readonly Queue<Action> _queue = new Queue<Action>();

        // Runs the action in the runner's next Update, never inside the calling method.
        internal static void Later(Action action)
        {
            if (_instance == null)
            {
                var go = new GameObject("UnityIAP");
                DontDestroyOnLoad(go);
                _instance = go.AddComponent<StoreRunner>();
            }
            _instance._queue.Enqueue(action);
        }

        void Update()
        {
            for (int n = _queue.Count; n > 0; n--)
                _queue.Dequeue()();
        }
    }
}
