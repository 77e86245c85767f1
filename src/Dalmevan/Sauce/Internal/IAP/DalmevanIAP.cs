/*
 * The SDK's store glue over Unity IAP. Init starts the store with the SDK's non-consumable products.
 * A purchase made while the store is not ready waits for a new initialisation and fails with it.
 * Results go to the registered IPurchaseDelegate, and bought products are reported to Tenjin.
 */
using Dalmevan.Sauce.Internal.Analytics;
using UnityEngine.Purchasing;

namespace Dalmevan.Sauce.Internal.IAP
{
    /// <summary>
    /// Unity IAP is driven from static calls (Init, Purchase, RestorePurchases). A new instance of
    /// this class is passed to each UnityPurchasing.Initialize and receives the store callbacks,
    /// which write the shared static controller and flags. Init stores the product list that every
    /// later initialisation registers; before Init that list is empty. Until a controller exists,
    /// Purchase queues one product ID and starts an initialisation unless one is already running.
    /// Each callback reports to PurchaseDelegate when one is set.
    /// </summary>
    internal class DalmevanIAP : IStoreListener
    {
        const string TAG = "DalmevanIAP";

        internal static IPurchaseDelegate PurchaseDelegate;

        static string[] _products = new string[0];
        static IStoreController _controller;
        /// <summary>
        /// Prevents a second UnityPurchasing.Initialize while one is running. Both init callbacks
        /// clear it, so after a failure the next Purchase or RestorePurchases tries again.
        /// </summary>
        static bool _initializing;
        /// <summary>
        /// Holds only one ID, so a second Purchase before the store is ready overwrites the first.
        /// </summary>
        static string _pendingPurchase;

        internal static void Init(string[] products)
        {
            _products = products;
            Initialize();
        }

        static void Initialize()
        {
            _initializing = true;
            var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
            foreach (var product in _products)
                builder.AddProduct(product, ProductType.NonConsumable);
            // Unity IAP calls this new instance back. Its methods use only the static state.
            UnityPurchasing.Initialize(new DalmevanIAP(), builder);
        }

        internal static void Purchase(string productId)
        {
            if (_controller != null)
            {
                _controller.InitiatePurchase(productId);
                return;
            }

            _pendingPurchase = productId;
            if (!_initializing)
                Initialize();
        }

        /// <summary>
        /// Google Play hands the owned products back to ProcessPurchase while the store initialises.
        /// </summary>
        internal static void RestorePurchases()
        {
            if (_controller == null && !_initializing)
                Initialize();
        }

        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            DalmevanLog.Log(TAG, "Store initialized");
            _initializing = false;
            _controller = controller;
            if (PurchaseDelegate != null) PurchaseDelegate.OnInitializeSuccess();

            // Starts the purchase that Purchase queued while the store was not ready, now that
            // _controller is stored.
            if (_pendingPurchase != null)
            {
                controller.InitiatePurchase(_pendingPurchase);
                _pendingPurchase = null;
            }
        }

        public void OnInitializeFailed(InitializationFailureReason error)
        {
            DalmevanLog.Log(TAG, "Store initialization failed: " + error);
            _initializing = false;
            if (PurchaseDelegate != null) PurchaseDelegate.OnInitializeFailure(error);

            if (_pendingPurchase != null)
            {
                // No store exists to take the queued purchase, so it is reported as
                // PurchasingUnavailable after OnInitializeFailure.
                if (PurchaseDelegate != null) PurchaseDelegate.OnPurchaseFailure(_pendingPurchase, PurchaseFailureReason.PurchasingUnavailable);
                _pendingPurchase = null;
            }
        }

        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
        {
            var product = e.purchasedProduct;
            DalmevanLog.Log(TAG, "Purchased " + product.definition.id);
            TenjinWrapper.TrackTenjinPurchase(product);
            if (PurchaseDelegate != null) PurchaseDelegate.OnPurchaseComplete(product.definition.id);
            // Complete tells Unity IAP that the purchase is finished, so it is not handed back
            // again as pending.
            return PurchaseProcessingResult.Complete;
        }

        public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
        {
            DalmevanLog.Log(TAG, "Purchase of " + product.definition.id + " failed: " + reason);
            if (PurchaseDelegate != null) PurchaseDelegate.OnPurchaseFailure(product.definition.id, reason);
        }
    }
}
