/*
 * Receives the results of the SDK's store: its initialisation and each purchase.
 */
using UnityEngine.Purchasing;

public interface IPurchaseDelegate
{
    void OnInitializeFailure(InitializationFailureReason reason);
    void OnInitializeSuccess();
    void OnPurchaseComplete(string productId);
    void OnPurchaseFailure(string productId, PurchaseFailureReason reason);
}
