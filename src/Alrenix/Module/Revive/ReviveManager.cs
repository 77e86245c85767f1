/*
 * Handles revive requests as a single instance that persists across scene loads. A request event
 * reaches DoRevive, which checks rewarded-video availability through DalmevanSauce. If no video is
 * available it raises OnReviveUnsuccessful with the same arguments; otherwise it opens the
 * ReviveScreen that Start took from reviveUIInstance. A separate pay event spends the sent price
 * from the TotalCurrency stat.
 */
using UnityEngine;
using Alrenix.Framework.Events;
using Alrenix.Framework.Ad;
using Alrenix.Framework.Utility;
using Alrenix.Framework.Inventory;
using Alrenix.Framework.Inventory.Price;
using Alrenix.Framework.Stats;
using UnityEngine.Events;

namespace Alrenix.Module.Revive
{
	public class ReviveManager : MonoBehaviour
	{
		[SerializeField] private ReviveData reviveData;

        private ReviveUIData reviveUIData;

		public GameObject reviveUIInstance;

		private bool enableAdButton = false;

		[System.NonSerialized]
		public int CurrentScore;
		[System.NonSerialized]
		public int HighScore;
		[System.NonSerialized]
		public int CurrentChallengeValue;
		[System.NonSerialized]
		public int CurrentChallengeRequired;

		public bool LoggingEnabled;

		[System.NonSerialized]
		public ReviveOverride CanReviveOverride = null;

		private ReviveScreen reviveScreen;

		#region Instance
		/// <summary>
		/// Gets/sets the Singleton instance
		/// </summary>
		private static ReviveManager _instance;

		public static ReviveManager Instance
		{
			// Logs a warning but still returns null when no instance has registered.
			get
			{
				if (_instance == null)
				{
					Debug.LogWarning("ReviveManager instance is null!");
				}
				return _instance;
			}
			// Keeps the first instance and marks it to survive scene loads; any later instance
			// destroys its own GameObject, so a duplicate manager in a reloaded scene removes
			// itself.
			set
			{
				if (_instance == null)
				{
					_instance = value;
					DontDestroyOnLoad(_instance);
				}
				else
				{
					Destroy(value.gameObject);
				}
			}
		}
		#endregion

		#region MonoBehaviour

		void Awake()
		{

			Instance = this;
		}

		void Start()
		{
			SingletonClass<GameEventManager>.Instance.Subscribe(ReviveEvent.OnReviveRequestEvent, DoRevive);
			SingletonClass<GameEventManager>.Instance.Subscribe(ReviveEvent.OnPayEvent, PayRevive);
			
			// DoOpenReviveMenu and DoCloseReviveMenu use this reference, so requests that arrive
			// before Start have no screen to open.
			reviveScreen = reviveUIInstance.GetComponent<ReviveScreen>();
			Debug.Log("Start got revivescreen:" + reviveScreen);
		}
		#endregion

		#region Public Methods

		public CanDoRevive CanDoReviveCheck(GameEventArgs args)
        {
			// Returns Yes only when a rewarded video is available, otherwise No.
			if (DalmevanSauce.IsRewardedVideoAvailable())
            {
				return CanDoRevive.Yes;
            }
            return CanDoRevive.No;
            
        }

		/// <summary>
		/// Attempts to do revive
		/// </summary>
		public void DoRevive(object sender, GameEventArgs args)
		{
			LogString("Do revive!");
			var canDo = CanDoReviveCheck(args);
			LogString("Can " + (canDo != CanDoRevive.No ? "" : "not ") + "revive!");
			if (canDo == CanDoRevive.No )
			{
				SingletonClass<GameEventManager>.Instance.Notify(ReviveEvent.OnReviveUnsuccessful, args);
			}
			else
			{
				DoOpenReviveMenu(canDo);
			}
		}
		public void DoOpenReviveMenu(CanDoRevive status)
		{
            // Does nothing while the screen reports its menu open, so repeat requests do not
            // reopen it.
            if (!reviveScreen.menuIsOpen)
            {
                reviveScreen.OpenMenu();
                reviveUIInstance.SetActive(true);
                reviveUIInstance.GetComponent<ReviveScreen>().SetVideoButton(true);
                reviveUIInstance.GetComponent<ReviveScreen>().SetStatus(status);
            }
        }
		/// <summary>
		/// Spends the revive price, sent with the pay event, from the currency.
		/// </summary>
		public void PayRevive(object sender, GameEventArgs args)
		{
			// Arg 0 must be a boxed int holding the price.
			Singleton<StatManager>.Instance.GetStatFromName("TotalCurrency").TrySpendCurrency((int)args.GetArg(0));
		}
		public void DoCloseReviveMenu()
		{
            // Stops the secondChance audio before closing the screen.
            AudioController.Stop("secondChance");
            reviveScreen.CloseMenu();
		}
		#endregion

		public int GetRevivePrice()
		{
			// Looks the price up in PriceManager under the Revive group and the RevivePrice key.
			return PriceManager.GetPrice("Revive", "RevivePrice");
		}

		public float GetReviveTime()
        {
			return reviveData.ReviveTimer;
        }

		#region Utils

		private void LogString(string str)
        {
			if (LoggingEnabled)
			{
				Debug.Log(str);
			}
        }

		#endregion
	}
}
