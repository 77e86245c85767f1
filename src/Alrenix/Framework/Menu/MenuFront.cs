/*
 * Front menu screen that shows the current and best score stats and opens itself one second after
 * Start. It re-reads both scores when it is enabled and whenever either stat's event fires. On
 * game start and on game end it fires the score stat's event with a value of 0 and Stat.ResetCode.
 * Each reload also broadcasts OnReloadEvent to this GameObject and its children, and a missing
 * receiver is not an error.
 */
using UnityEngine;
using Alrenix.Framework.Stats;
using DG.Tweening;
using Alrenix.Framework.Utility;
using Alrenix.Framework.Events;
using UnityEngine.UI;
using Alrenix.Framework.Interface;
using Alrenix.Framework.Sounds;
using MovementEffects;

namespace Alrenix.Framework.Menu{
	public class MenuFront : MenuScreenBase
	{
		public Text scoreCurrent;
		public Text scoreBest;
		[Header("Challenge Panel")]
		public int ChallengePanelTODO;
		[Header("Score Panel")]
		public string ScoreName = "Score";
		public string ScoreBestName = "TopScore";

		bool firstUpdate = true;

		void Start ()
		{
			DoStart();
			Reload (null,null);
			Invoke ("OpenMenuFirstTime",1);
			GameEventManager.Instance.Subscribe("OnGameEnd", Reset);
			GameEventManager.Instance.Subscribe("OnGameStart", Reset);
			GameEventManager.Instance.Subscribe(StatManager.Instance.GetStatFromName(ScoreName).GetStatEvent(), Reload);
			GameEventManager.Instance.Subscribe(StatManager.Instance.GetStatFromName(ScoreBestName).GetStatEvent(), Reload);
		}

		private void OpenMenuFirstTime()
		{
			OpenMenu ();
			Reload (null, null);
		}

		void OnEnable()
		{
			// On first activation OnEnable runs before Start, so this call is normally the one
			// that uses up firstUpdate.
			Reload (null, null);
		}

		void Reset (object sender, GameEventArgs args)
		{
			StatManager.Instance.GetStatFromName(ScoreName).CallEvent(this, new GameEventArgs(0, Stat.ResetCode));
		}
		public override void CloseMenu()
		{
			base.CloseMenu ();
			NotifyCloseMenuEvents ();
		}

		public override void CloseMenuWithDelay()
		{
			base.CloseMenuWithDelay();
			NotifyCloseMenuEvents();
		}

		protected override void OnMenuOpen()
		{
            NotifyOpenMenuEvents();
        }
        
		void NotifyCloseMenuEvents()
		{
		}

		void NotifyOpenMenuEvents()
		{
        }

        void Reload(object sender, GameEventArgs args)
		{
			//Get Score values from StatManager
			int score = StatManager.Instance.GetStatValue(ScoreName).GetValue<int>();
			int bestScore = StatManager.Instance.GetStatValue(ScoreBestName).GetValue<int>();
			// After the first update, a zero score leaves the current score label unchanged, so a
			// reset to 0 keeps the last run's score on screen. The best score label refreshes on
			// every reload.
			if(score != 0 || firstUpdate)
			{
				firstUpdate = false;
				scoreCurrent.text = score.ToString();
			}
			scoreBest.text = bestScore.ToString();

			BroadcastMessage("OnReloadEvent", SendMessageOptions.DontRequireReceiver);
		
		}
	}
}
