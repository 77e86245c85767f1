/*
 * Sends DalmevanSauce analytics and purchase calls from the test screen, one call per public method.
 * Awake registers a purchase delegate that logs, before any Start runs, and Start writes the
 * player's cohort to a label.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public class DalmevanSauceTester : MonoBehaviour {

    [SerializeField] private Text _cohortText;

    private void Awake()
    {
        DalmevanSauce.RegisterPurchaseDelegate(new TestPurchaseDelegate());
    }

    private void Start ()
    {
        // A null cohort is shown as "None / Control"; otherwise the cohort string itself is shown.
        _cohortText.text = "Cohort : " + (DalmevanSauce.GetPlayerCohort() == null ? "None / Control" : DalmevanSauce.GetPlayerCohort());
    }

    public void StartGame()
    {
        DalmevanSauce.OnGameStarted();
    }

    public void FinishGame()
    {
        // Two independent draws: the first sets the win flag with about even odds, the second a
        // score from 0 to 100; for example, draws of 0.73 and 0.2 report true with a score of 20.
        DalmevanSauce.OnGameFinished(Random.value > 0.5f, Random.value * 100);
    }

    public void CustomEvent()
    {
        var map = new Dictionary<string, object>();
        map["Test Int"] = 123;
        map["Test String"] = "A string value";
        map["Test Float"] = 123.456f;
        DalmevanSauce.TrackCustomEvent("My custom event", map);
    }

    public void Purchase() {
        DalmevanSauce.Purchase("io.dalmevan.iap.nonconsumable");
    }

    public void RestorePurchases() {
        DalmevanSauce.RestorePurchases();
    }

    public void EnablePremium() {
        DalmevanSauce.EnablePremium();
    }
}

/// <summary>
/// Purchase callbacks that only write to the Unity log; initialization success does nothing.
/// </summary>
class TestPurchaseDelegate : IPurchaseDelegate
{

    public void OnInitializeFailure(InitializationFailureReason reason)
    {
        Debug.Log("Initialize failure : " + reason);
    }

    public void OnInitializeSuccess()
    {
    }

    public void OnPurchaseComplete(string productId)
    {
        Debug.Log("Purchase is complete for product : " + productId );
    }

    public void OnPurchaseFailure(string productId, PurchaseFailureReason reason)
    {
        Debug.Log("Purchase failed for product : " + productId + " (reason : " + reason + ")");
    }
}
