// Stand-in for the Tenjin Unity SDK's instance classes (BaseTenjin and its Android implementation):
// each call is recorded in Events and logged; nothing is sent anywhere.
using System.Collections.Generic;
using UnityEngine;

public abstract class BaseTenjin : MonoBehaviour
{
    public readonly List<string> Events = new List<string>();

    public void Init(string apiKey) { Record("init " + apiKey); }
    public void Init(string apiKey, string sharedSecret) { Record("init " + apiKey + " with shared secret"); }
    public void Connect() { Record("connect"); }
    public void OptIn() { Record("opt in"); }
    public void OptOut() { Record("opt out"); }
    public void SendEvent(string eventName) { Record("event " + eventName); }

    public void Transaction(string productId, string currencyCode, int quantity, double unitPrice, string transactionId, string receipt, string signature)
    {
        Record(string.Format("transaction {0} {1} x{2} {3} id={4} receipt={5} signature={6}", productId, currencyCode, quantity, unitPrice, transactionId, receipt, signature));
    }

    void Record(string entry)
    {
        Events.Add(entry);
        Debug.Log("[Tenjin] " + entry);
    }
}

public class AndroidTenjin : BaseTenjin
{
}
