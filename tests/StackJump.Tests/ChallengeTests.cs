/*
 * Exercises the challenge system end to end in the game's scene loaded in the "Currency" cohort.
 * Each test seeds saved challenge state, loads, fires game events and then reads the current
 * model, the manager and on-screen texts. At writes the five saved values. StartAt wraps At
 * between a restart and a load, so each block of a test begins from a known position. Run feeds a
 * run's events straight to the event manager and closes it with "OnDeath", while RealRun plays a
 * run from the menu through to the end screen. Values must be saved before the load, since a start
 * reads the challenge position from them.
 */
using System.Linq;
using Alrenix.Framework.Events;
using Alrenix.Framework.Saving;
using Alrenix.Module.Challenge;
using Alrenix.StackJump.Gameplay;
using Alrenix.StackJump.UI;
using Dalmevan.Sauce.Internal.CrossPromo.Canvas;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace StackJump.Tests
{
    /// <summary>The challenges through the game's scene in the "Currency" cohort.</summary>
    public class ChallengeTests : EngineTest
    {
        static ChallengeManager Manager => ChallengeManager.Instance;
        /// <summary>
        /// Each access calls GetCurrentModel again, so once a challenge completes this returns the
        /// next challenge's model rather than a stale one.
        /// </summary>
        static IChallengeModel Model => Manager.challengeController.GetCurrentModel();

        /// <summary>Saves the challenge position a start loads (index, iteration, number, progress, dynamic base).</summary>
        static void At(int index, int iteration, int number, int progress = 0, int dynamic = 0)
        {
            // With the defaults, progress and the dynamic base are written as 0, so a plain call
            // starts the challenge fresh.
            SaveManager.Save(index, "Challenge_Index");
            SaveManager.Save(iteration, "Challenge_Iteration");
            SaveManager.Save(number, "Challenge_Number");
            SaveManager.Save(progress, "Challenge_Progress");
            SaveManager.Save(dynamic, "Challenge_Dynamic_Value");
        }

        void StartAt(int index, int iteration, int number, int progress = 0, int dynamic = 0)
        {
            // Restart runs first, so the values At writes are the last before the load and are
            // what the loaded scene reads.
            Restart();
            At(index, iteration, number, progress, dynamic);
            RoundTests.Load("Currency");
        }

        /// <summary>The game's events of a run: each (event, amount), then the end of the run.</summary>
        static void Run(params (string name, int amount)[] events)
        {
            // Each event carries its amount, so ("OnJump", 1) twice adds two jumps; events fire in
            // the given order, which the condition tests rely on.
            foreach (var e in events)
                GameEventManager.Instance.Notify(e.name, new GameEventArgs(e.amount));
            // The run ends with "OnDeath" even when no events are given, so Run() is an empty run
            // that still counts as a try.
            GameEventManager.Instance.Notify("OnDeath", new GameEventArgs());
            // One frame lets the handlers of the run's end update the model and UI before the
            // caller asserts.
            Engine.Frame();
        }

        /// <summary>A run played from the menu with the given events in it, up to its end screen.</summary>
        static void RealRun(params (string name, int amount)[] events)
        {
            int coins = RoundTests.Stat("TotalCurrency");
            RoundTests.Click("Play");
            foreach (var e in events)
                GameEventManager.Instance.Notify(e.name, new GameEventArgs(e.amount));
            RoundTests.RefuseRevive();
            Assert.True(Engine.RunUntil(() => Shown("ChallengeEndScreen"), 10f));
            // Coins picked up during the run are taken out, leaving only the challenge reward;
            // e.g. a total going from 100 to 145 with 5 picked up gives 40.
            int paid = RoundTests.Stat("TotalCurrency") - coins - Player.Instance.currencyCount;
            Assert.InRange(paid, 30, 60);
            Assert.Equal("+" + paid, Text("ChallengeRewardText"));
        }

        /// <summary>
        /// Matches the first Text whose object has the name; First throws if there is none, which
        /// fails the test.
        /// </summary>
        static string Text(string name) => Object.FindObjectsOfType<Text>().First(t => t.name == name).text;
        /// <summary>
        /// GameObject.Find returns only active objects, so this means present and active.
        /// </summary>
        static bool Shown(string name) => GameObject.Find(name) != null;
        /// <summary>
        /// The try counter is kept by ES2 under its own key, apart from the SaveManager keys At
        /// writes.
        /// </summary>
        static int Tries => ES2.Load<int>("MGTChallengeTry");

        [Fact]
        public void ARunThatMeetsTheObjectivePaysTheRewardShowsTheEndScreenThenTheNextChallenge()
        {
            // Challenge 1 is "Jump 10 times" at 9, so the single tap below completes it mid-run;
            // two tries are seeded to see them reset to 0.
            At(0, 0, 1, progress: 9);
            ES2.Save(2, "MGTChallengeTry");
            RoundTests.Load("Currency");
            int coins = RoundTests.Stat("TotalCurrency"), handedOn = 0;
            // Counts "OnGameEnd" deliveries to a priority-1 subscriber; it stays 0 while the end
            // screen is up and reaches 1 once the screen closes.
            GameEventManager.Instance.SubscribeWithPriority("OnGameEnd", (s, a) => handedOn++, 1);
            RoundTests.Click("Play");
            RoundTests.Tap();
            Engine.Frame();
            Assert.True(Shown("ChallengeCompleteToast"));

            RoundTests.RefuseRevive();
            // The reward of 20 is already added, on top of the run's own pickups, before the end
            // screen appears.
            Assert.Equal(coins + 20 + Player.Instance.currencyCount, RoundTests.Stat("TotalCurrency"));
            Assert.True(Engine.RunUntil(() => Shown("ChallengeEndScreen"), 10f));
            Assert.False(MainMenu.instance.isOpen);
            Assert.Equal("Challenge Completed!", Text("ChallengeCompletedTitle"));
            Assert.Equal("Jump 10 times", Text("ChallengeCompletedDescription"));
            Assert.Equal("New Challenge", Text("NewChallengeTitle"));
            Assert.Equal("Score 10 points in one run", Text("NewChallengeDescription"));
            Assert.Equal("+20", Text("ChallengeRewardText"));
            Assert.Equal(0, handedOn);

            // the end of the reward's animation closes the end screen and opens the menu on the next challenge
            Assert.True(Engine.RunUntil(() => MainMenu.instance.isOpen, 5f));
            Assert.False(Shown("ChallengeEndScreen"));
            Assert.Equal(1, handedOn);
            Assert.Equal(2, Model.GetChallengeNumber());
            Assert.Equal("Score 10 points in one run", Text("ChallengeDescription"));
            Assert.Equal("0/10", Text("ChallengeProgress"));
            Assert.Equal(0, Tries);
            // After eight seconds the toast is gone and the run-end text names the new challenge.
            Engine.RunSeconds(8f);
            Assert.False(Shown("ChallengeCompleteToast"));
            Assert.Equal("Score 10 points in one run", Text("RunEndChallenge"));

            // After a restart the model reports challenge 2 while the manager's own number reads
            // one lower.
            Restart();
            RoundTests.Load("Currency");
            Assert.Equal(2, Model.GetChallengeNumber());
            Assert.Equal(1, Manager.GetChallengeNumber());
        }

        [Fact]
        public void AMissedRunKeepsOrResetsTheProgressByTheChallengesKindAndCountsATry()
        {
            // in total: kept
            StartAt(0, 0, 1, progress: 3);
            // A total challenge keeps its progress across a missed run: 3 + 1 + 1 = 5, and the
            // missed run counts one try.
            Run(("OnJump", 1), ("OnJump", 1));
            Assert.Equal(5, Model.GetProgress());
            Assert.Equal(1, Tries);
            Restart();
            RoundTests.Load("Currency");
            Assert.Equal(5, Model.GetProgress());

            // in one run: reset after each run
            StartAt(1, 0, 2);
            // A one-run challenge does not add runs together: two runs of 6 stay short and
            // progress returns to 0.
            Run(("OnScoreIncrease", 6));
            Run(("OnScoreIncrease", 6));
            Assert.Equal(0, Model.GetProgress());
            Assert.Equal(2, Model.GetChallengeNumber());

            // exactly: more is a miss, the exact value completes
            StartAt(6, 0, 7);
            // An overshoot of 13 leaves the exact challenge in place, while 12 completes it.
            Run(("OnScoreIncrease", 13));
            Assert.Equal(7, Model.GetChallengeNumber());
            Run(("OnScoreIncrease", 12));
            Assert.Equal(8, Model.GetChallengeNumber());

            // in Z runs: a short run keeps the runs made, in a row it starts over
            StartAt(9, 0, 10, progress: 2);
            // Challenge 10 already has 2 qualifying runs: a run of 9 keeps them, and a run of 10
            // completes it. The in-a-row challenge 11 drops back to 0 on a run of 9.
            Run(("OnScoreIncrease", 9));
            Assert.Equal(2, Model.GetProgress());
            Run(("OnScoreIncrease", 10));
            Assert.Equal(11, Model.GetChallengeNumber());
            StartAt(10, 0, 11, progress: 2);
            Run(("OnScoreIncrease", 9));
            Assert.Equal(0, Model.GetProgress());
            Assert.Equal(11, Model.GetChallengeNumber());
        }

        [Fact]
        public void AFailureConditionVoidsTheRunARequiredOneGatesItAndADuringOneLimitsIt()
        {
            // without collecting a coin
            StartAt(5, 0, 6);
            // A coin pickup voids the run even with the 15 points reached; the same points without
            // a pickup complete it.
            Run(("OnScoreIncrease", 15), ("OnCurrencyPickup", 1));
            Assert.Equal(6, Model.GetChallengeNumber());
            Run(("OnScoreIncrease", 15));
            Assert.Equal(7, Model.GetChallengeNumber());

            // with a perfect jump
            StartAt(13, 0, 14);
            // 15 jumps alone are not enough; the run also needs a perfect jump.
            Run(("OnJump", 15));
            Assert.Equal(14, Model.GetChallengeNumber());
            Run(("OnJump", 15), ("OnPerfectJump", 1));
            Assert.Equal(15, Model.GetChallengeNumber());

            // points after the first perfect jump
            StartAt(15, 0, 16);
            // Only points scored after the first perfect jump count, so the same events in the
            // other order decide the outcome.
            Run(("OnScoreIncrease", 10), ("OnPerfectJump", 1));
            Assert.Equal(16, Model.GetChallengeNumber());
            Run(("OnPerfectJump", 1), ("OnScoreIncrease", 10));
            Assert.Equal(17, Model.GetChallengeNumber());
        }

        [Fact]
        public void AfterEnoughTriesTheSkipButtonAppearsAndBuyingASkipSpendsThePriceAndMovesOn()
        {
            // Challenge 3 with two tries seeded; the empty run below makes the third, after which
            // the skip button shows.
            At(2, 0, 3);
            ES2.Save(2, "MGTChallengeTry");
            RoundTests.Load("Currency");
            Assert.False(Shown("SkipChallenge"));
            Run();
            Assert.True(Shown("SkipChallenge"));

            int coins = RoundTests.Stat("TotalCurrency");
            RoundTests.Click("SkipChallenge");
            // The dialog names the challenge number and the price, and Cancel leaves the challenge
            // unchanged.
            Assert.Equal("Skip Challenge 3", NPBinding.UI.OpenDialog.Title);
            Assert.Equal("50 coins", NPBinding.UI.OpenDialog.Message);
            Assert.True(NPBinding.UI.Answer("Cancel"));
            Assert.Equal(3, Model.GetChallengeNumber());

            RoundTests.Click("SkipChallenge");
            Assert.True(NPBinding.UI.Answer("Buy"));
            // Buying spends 50, moves to challenge 4, hides the button and resets the tries to 0.
            Assert.Equal(coins - 50, RoundTests.Stat("TotalCurrency"));
            Assert.Equal(4, Model.GetChallengeNumber());
            Assert.Equal("Make 3 perfect jumps", Text("ChallengeDescription"));
            Assert.False(Shown("SkipChallenge"));
            Assert.Equal(0, Tries);

            // the next skip costs more; without the coins nothing happens
            for (int i = 0; i < 3; i++)
                Run();
            RoundTests.Click("SkipChallenge");
            Assert.Equal("75 coins", NPBinding.UI.OpenDialog.Message);
            Assert.True(NPBinding.UI.Answer("Buy"));
            Assert.Equal(4, Model.GetChallengeNumber());
            Assert.Equal(coins - 50, RoundTests.Stat("TotalCurrency"));
        }

        [Fact]
        public void TheMenuBarShowsTheCurrentChallengeAndItsProgressAndFollowsTheMenu()
        {
            At(0, 0, 1, progress: 4);
            RoundTests.Load("Currency");
            // In the menu the large bar shows, not the small one, with the saved 4 of 10.
            Assert.True(Shown("ChallengeBarLarge"));
            Assert.False(Shown("ChallengeBarSmall"));
            Assert.Equal("Challenge", Text("ChallengeNumber"));
            Assert.Equal("Jump 10 times", Text("ChallengeDescription"));
            Assert.Equal("4/10", Text("ChallengeProgress"));

            RoundTests.Click("Play");
            Engine.RunSeconds(0.5f);
            // The bar is hidden half a second into a run and returns with the menu after it.
            Assert.False(Shown("ChallengeBar"));
            RoundTests.Tap();
            RoundTests.RefuseRevive();
            Assert.True(Engine.RunUntil(() => MainMenu.instance.isOpen, 10f));
            Assert.True(Shown("ChallengeBar"));
            Engine.RunSeconds(2f);
            // The progress text reaches 5/10 only after waiting in the menu.
            Assert.Equal("5/10", Text("ChallengeProgress"));
        }

        [Fact]
        public void TheLastChallengeLeavesTheAllCompleteStateThatSurvivesARestart()
        {
            At(17, 0, 18);
            // One earlier skip is saved so the test can check that the skip counter survives
            // completing every challenge.
            ES2.Save(1, "MGTChallengeSkip");
            RoundTests.Load("Currency");
            // 30 points complete challenge 18 and move on to 19.
            Run(("OnScoreIncrease", 30));
            // past the last data the second iteration starts over at the first challenge
            Assert.Equal(19, Model.GetChallengeNumber());
            Assert.Equal("Jump 40 times", Text("ChallengeDescription"));
            // the reward shown is the reward paid
            RealRun(("OnJump", 40));
            Assert.Equal(20, Model.GetChallengeNumber());
            Assert.True(Engine.RunUntil(() => MainMenu.instance.isOpen, 10f));
            // 25 points complete challenge 20, the last, which sets the all-complete state.
            RealRun(("OnScoreIncrease", 25));
            Assert.True(Manager.AllChallengesComplete());

            Restart();
            RoundTests.Load("Currency");
            Assert.True(Manager.AllChallengesComplete());
            Assert.Equal(20, Manager.GetChallengeNumber());
            Assert.Equal(1, Manager.skipCounter);
            // After a restart the all-complete panel shows in place of the progress, and a further
            // run changes nothing.
            Assert.True(Shown("AllChallengesComplete"));
            Assert.False(Shown("ChallengeProgress"));
            Run(("OnScoreIncrease", 30));
            Assert.True(Manager.AllChallengesComplete());
        }

        [Fact]
        public void ADynamicChallengeKeepsItsBaseAcrossRunsAndStarts()
        {
            // A saved dynamic base of 7 gives a target of 12 for challenge 12; the base stays 7
            // after a run and after a restart.
            At(11, 0, 12, dynamic: 7);
            RoundTests.Load("Currency");
            Assert.Equal(12, Model.GetTarget());
            Assert.Equal("Score 12 points in one run", Text("ChallengeDescription"));
            Run(("OnScoreIncrease", 3));
            Assert.Equal(7, SaveManager.Load<int>("Challenge_Dynamic_Value"));

            Restart();
            RoundTests.Load("Currency");
            Assert.Equal(12, Model.GetTarget());
        }

        [Fact]
        public void OutsideTheCurrencyCohortTheChallengesAreRemoved()
        {
            // A load without a cohort argument; one frame later every challenge component has been
            // removed from the scene.
            RoundTests.Load();
            Engine.Frame();
            Assert.Null(Object.FindObjectOfType<ChallengeManager>());
            Assert.Null(Object.FindObjectOfType<MenuChallengeBar>());
            Assert.Null(Object.FindObjectOfType<InGameChallengePopup>());
            Assert.Null(Object.FindObjectOfType<ChallengeEndGameEventManager>());
        }

        [Fact]
        public void TheLoadedBannerMakesRoomInTheMenusChallengeAdBar()
        {
            RoundTests.Load("Currency");
            // The ad bar's LayoutElement starts at a minimum height of 0 and is raised to 180 once
            // the banner loads.
            LayoutElement room = ChallengeAdBar.Instance.GetComponent<LayoutElement>();
            Transform crossPromo = Object.FindObjectOfType<AFormatManager>().transform;
            float promoY = crossPromo.localPosition.y;
            Assert.Equal(0f, room.minHeight);

            // the cross promo moves up by the room made
            Assert.True(Engine.RunUntil(() => room.minHeight == 180f, 2));
            // The cross promo's y must rise by exactly the 180 made, checked to three decimals.
            Assert.Equal(promoY + 180f, crossPromo.localPosition.y, 3);
        }
    }
}
