// Stand-in for Unity IAP (UnityEngine.Purchasing). The store answers unpaid: initialisation fails with
// PurchasingUnavailable on the next frame, so no purchase goes through.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum InitializationFailureReason { PurchasingUnavailable }
    public enum PurchaseFailureReason { PurchasingUnavailable }
    public enum ProductType { NonConsumable }
    public enum PurchaseProcessingResult { Complete }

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
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) { return new ConfigurationBuilder(); }

        /// <summary>
        /// Ignores the product id and type and returns the builder unchanged, whereas Unity IAP
        /// adds the product to the builder's set.
        /// </summary>
        public ConfigurationBuilder AddProduct(string id, ProductType type) { return this; }
    }

    public class ProductDefinition
    {
        public string id;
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
            Debug.Log("[UnityIAP] initializing");
            StoreRunner.Later(() => listener.OnInitializeFailed(InitializationFailureReason.PurchasingUnavailable));
        }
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
