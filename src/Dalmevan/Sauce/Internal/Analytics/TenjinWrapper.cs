/*
 * Sends custom events, purchases, connection and consent choices to Tenjin through the instance
 * obtained with one fixed API key on every call. Purchases are unpacked from the Unity IAP receipt
 * in two JSON steps before being reported.
 */
using Dalmevan.Sauce.Internal.IAP;

namespace Dalmevan.Sauce.Internal.Analytics
{
    public class TenjinWrapper
    {
        const string TenjinApiKey = "YOUR_TENJIN_API_KEY";

        internal static void TrackTenjinCustomEvent(string eventName)
        {
            Tenjin.getInstance(TenjinApiKey).SendEvent(eventName);
        }

        /// <summary>
        /// The Unity IAP receipt is JSON whose Payload field is itself JSON holding the store's
        /// purchase data and signature. Both layers are parsed with JsonUtility into the classes
        /// below. Quantity is always 1, and the price is the localized price from the product
        /// metadata.
        /// </summary>
        internal static void TrackTenjinPurchase(UnityEngine.Purchasing.Product product)
        {
            StoreReceipt wrapper =
                UnityEngine.JsonUtility.FromJson<StoreReceipt>(product.receipt);
            
            var productId = product.definition.id;
            var currencyCode = product.metadata.isoCurrencyCode;
            var quantity = 1;
            var unitPrice = (float)product.metadata.localizedPrice;
            var receiptString = wrapper.Payload;
            var transactionId = product.transactionID;
            
            GooglePayload googlePayload =
                UnityEngine.JsonUtility.FromJson<GooglePayload>(receiptString);

            Tenjin.getInstance(TenjinApiKey).Transaction(productId, currencyCode, quantity, unitPrice, transactionId, googlePayload.json, googlePayload.signature);
        }

        internal static void Connect()
        {
            Tenjin.getInstance(TenjinApiKey).Connect();
        }

        /// <summary>
        /// true opts the user in to Tenjin tracking; false opts the user out.
        /// </summary>
        internal static void SetConsent(bool value)
        {
            if (value) {
                Tenjin.getInstance(TenjinApiKey).OptIn();
            }
            else {
                Tenjin.getInstance(TenjinApiKey).OptOut();
            }
        }
    }
    
    /// <summary>
    /// JsonUtility maps fields by exact name, so these fields must match the receipt's JSON keys,
    /// and a renamed field is left null.
    /// </summary>
    [System.Serializable]
    class StoreReceipt
    {
        public string Store;
        public string TransactionID;
        public string Payload;
    }

    [System.Serializable]
    class GooglePayload
    {
        public string json;
        public string signature;
    }
}
