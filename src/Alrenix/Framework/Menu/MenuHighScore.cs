/*
 * End-of-game screen. It subscribes to OnGameEnd with priority 1 and reads the run's score and the
 * high score from the event args. It then either opens to show the score or passes the game-end
 * flow straight on. The args are kept so that closing the menu later re-notifies OnGameEnd with
 * them. It can also play its animator sequence forward or backward, and it shows a screenshot that
 * arrives through an event.
 */
using Alrenix.Framework.Events;
using UnityEngine;
using I2.Loc;
using Alrenix.Framework.Stats;
using Alrenix.Framework.Utility;
using UnityEngine.UI;

namespace Alrenix.Framework.Menu{
	public class MenuHighScore : MenuScreenBase
	{
		[Header("Menu Highscore")]
		public Text highScoreValueText;
		public Localize highScoreText;
		public RawImage screenshot;
		GameEventArgs args;
		public AlrenixAnimator[] animationSequence;

		float delayShareBox = 2f;
		void Start ()
		{
			DoStart();
			GameEventManager.Instance.SubscribeWithPriority ("OnGameEnd", OnOpenMenuHighScoreEndPoint, 1);

		}

		public void ShareHighScore()
		{
			Invoke ("OpenShareBox", delayShareBox);
		}

		void OpenShareBox()
		{
			
		}

		public void PlayAnimationNormal()
		{
			for (int i = 0; i < animationSequence.Length; i++) {
				animationSequence [i].DOAnimate (true, false,0,false,null);
			}
		}

		public void PlayAnimationReverse()
		{
			for (int i = 0; i < animationSequence.Length; i++) {
				animationSequence [i].DoAnimateBackwards ();
			}
		}

		public void OnOpenMenuHighScoreEndPoint(object sender, GameEventArgs args)
		{
			this.args = args;
			// Argument 0 must be the run score and argument 1 the high score, both boxed ints; any
			// other type makes the casts throw.
			int score = (int)args.GetArg(0);
			int highscore = (int)args.GetArg(1);
			float minReqScore = highscore;
			int totalRuns = StatManager.Instance.GetStatValue ("TotalRuns").GetValue<int>();
			CheckScore((int)minReqScore, score, highscore, totalRuns);
		}

		public void OnScreenShotTakenEndPoint(object sender, GameEventArgs args)
		{
			Texture2D sprite = (Texture2D)args.GetArg (0);
			bool didPressShare = (bool)args.GetArg (1);
			Debug.Log (sprite + ", " + didPressShare);
			if (!didPressShare) {
				screenshot.texture = sprite;
			}
		}

		public void OnShareSheetClosedEndPoint(object sender, GameEventArgs args)
		{
			PlayAnimationReverse();
		}


		public override void CloseMenu()
		{
			base.CloseMenu ();
			TriggerEndGameNext ();
		}

		void CheckScore(int minReqScore, int score, int highscore, int totalRuns)
		{
			// The caller passes the high score as minReqScore, so the menu opens only for a score
			// above it. For example, 120 against 100 opens the menu, while 100 against 100 goes
			// straight to TriggerEndGameNext.
			if (score > minReqScore) {
				OpenMenu ();
				if (score > highscore) {
					highScoreText.SetTerm (ScriptLocalization.highscore);
				}
				else if (score <= highscore) {
					highScoreText.SetTerm (ScriptLocalization.greatscore);
				}
				highScoreValueText.text = score.ToString ();
			} else {
				TriggerEndGameNext ();
			}
		}

		void TriggerEndGameNext()
		{
			if (args != null) {
				GameEventManager.Instance.NotifyCallback ("OnGameEnd", args);
			}
		}

	}
}
