/*
 * Displays a currency stat through the Text's NumbersUpdate component and refreshes it whenever
 * that stat's event fires. SetNumber gets false as its second argument until five seconds after
 * Start, and true after that.
 */
using UnityEngine;
using Alrenix.Framework.Interface;
using UnityEngine.UI;
using Alrenix.Framework.Events;
using Alrenix.Framework.Stats;
using Alrenix.Framework.Utility;

namespace Alrenix.Framework.Menu {
    public class MenuCurrency : MonoBehaviour
    {
		public Text currencyText;
		public string currencyStatName = "Currency";
		bool firstTime = true;

        // Use this for initialization
        void Start()
        {
			firstTime = true;
			GameEventManager.Instance.Subscribe(StatManager.Instance.GetStatFromName(currencyStatName).GetStatEvent(), OnUpdateCurrencyText);
			currencyText.text = "0";
			OnUpdateCurrencyText ();
			Invoke ("DisableFirstTime", 5f);
        }

		void DisableFirstTime()
		{
			firstTime = false;
		}
        
		void OnUpdateCurrencyText(object sender = null, GameEventArgs args = null)
		{
			// Sender and args are ignored, so Start can call this directly; the stat is read as an
			// int on every call.
			currencyText.GetComponent<NumbersUpdate>().SetNumber(StatManager.Instance.GetStatValue(currencyStatName).GetValue<int>(), !firstTime);
		}
    }

}
