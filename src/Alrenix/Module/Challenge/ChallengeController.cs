/*
 * Runs the active challenge. It holds the current model, binds that model's objective, condition
 * and completion-check handlers through ChallengeEventFactory, and passes challenge events on to
 * every ChallengeView. Events come back through GameEventManager into the handlers here, which
 * update the views, save the position through ChallengeManager and ES2, and swap in the next model
 * when a challenge is completed or a skip is bought. After each model swap IntializeChallengeModel
 * has to run: it resets tries, rebinds handlers, starts the challenge and re-evaluates whether
 * skipping is allowed. ChallengeManager.StartChallenges constructs it after loading tryCounter.
 */
using UnityEngine;
using Alrenix.Framework.Events;
using Alrenix.Framework.Stats;
using Alrenix.Framework.Utility;
using Alrenix.Framework.Saving;
using VoxelBusters.NativePlugins;
using VoxelBusters.NativePlugins.UI;

namespace Alrenix.Module.Challenge
{
  public class ChallengeController
  {
    #region fields
    private ChallengeManager challengeManager;
    private IChallengeModel _model;
    /// <summary>
    /// Holds the model that the last reference-changing assignment to challengeModel replaced; it
    /// stays null until a second model is set.
    /// </summary>
    private IChallengeModel previousModel;

    /// <summary>
    /// Never empty after construction, because a debug view is created when none are passed in.
    /// </summary>
    private ChallengeView[] challengeViews;
    public string RecentChallengeDescription = string.Empty;

    private int challengeCompleted; //The amount of challenges completed in the progress

    private int challengeTries; //The amount of attempts made at the current challenge (so that players don't get stuck)

    /// <summary>
    /// Skip button object handed in by the skip event, kept so it can be hidden once the purchase
    /// succeeds.
    /// </summary>
    private GameObject skipButton;
    #endregion

    #region constructor
    public ChallengeController(IChallengeModel challengeModel, ChallengeView[] challengeViews)
    {
      // Registers itself on the manager so that ChallengeManager's current-challenge and
      // completion queries reach this instance.
      challengeManager = Singleton<ChallengeManager>.Instance;
      challengeManager.challengeController = this;
      this.challengeModel = challengeModel;
      this.challengeViews = challengeViews;
      // The completed count runs one behind the current number, so loading challenge 5 gives 4
      // completed.
      SetChallengeCounter(challengeModel.GetChallengeNumber() - 1);
      // Falls back to a single debug view so that every loop over challengeViews below has at
      // least one element.
      if(challengeViews == null || challengeViews.Length == 0){
              this.challengeViews = new ChallengeView[] { new GameObject("ChallengeDebugView").AddComponent<ChallengeDebugView>() };
      }

      // These subscriptions happen before the model is initialized, so any of these events raised
      // while the first challenge starts already reach their handlers.
      GameEventManager.Instance.Subscribe(ChallengeEvents.onProgressChangedEvent, HandleProgressChangedEvent);
      GameEventManager.Instance.Subscribe(ChallengeEvents.onInGameChallengeCompleteEvent, HandleInGameCompletionEvent);
      GameEventManager.Instance.Subscribe(ChallengeEvents.onChallengeCompleteEvent, HandleCompletionEvent);
      GameEventManager.Instance.Subscribe(ChallengeEvents.onChallengeCreatedEvent, HandleChallengeCreatedEvent);
      GameEventManager.Instance.Subscribe(ChallengeEvents.onCompletionCheckEvent, HandleCompletionCheckEvent);
      GameEventManager.Instance.Subscribe(ChallengeEvents.onHandleSkipEvent, HandleSkipEvent);

      // Views are wired before the model so that the skip-button events sent in
      // IntializeChallengeModel already have their toggle handlers.
      InitializeChallengeViews();
      IntializeChallengeModel();
    }
    #endregion

    #region model changed
    /// <summary>
    /// Assigning a different model moves the old one into previousModel; assigning the same
    /// reference again leaves previousModel unchanged.
    /// </summary>
    IChallengeModel challengeModel
    {
      get { return _model; }
      set
      {
        if (_model != value)
        {
          previousModel = _model;              
        }

        _model = value;
      }
    }

    /// <summary>
    /// Rebinds and restarts the current model without replacing it; once the first initialization
    /// has cleared initFirstChallenge, this also resets the try count to zero.
    /// </summary>
    public void ResetChallengeModel()
    {
      IntializeChallengeModel();
    }
    /// <summary>
    /// Must run after every model swap. It restores or resets tries, rebinds the model handlers,
    /// starts the challenge unless the run is finished, hides every skip button, shows them again
    /// only if HandleCheckSkip passes, and finally marks the views finished when all challenges are
    /// complete.
    /// </summary>
    private void IntializeChallengeModel()
    {
      // Only the first initialization keeps the try count loaded from save, so attempts on an
      // unfinished challenge survive a restart; every later call starts a fresh count and saves
      // the zero.
      if (challengeManager.initFirstChallenge == true)
      {
        challengeTries = challengeManager.tryCounter;
        challengeManager.initFirstChallenge = false;
      }
      else
      {
        challengeTries = 0;
        challengeManager.tryCounter = 0;
        ES2.Save(challengeTries, "MGTChallengeTry");
      }

      CreateChallengeModelEvents();

      if (challengeManager.AllChallengesComplete() == false)
        challengeModel.StartChallenge();

      for (int i = 0; i < challengeViews.Length; i++)
      {
        // Hides skip buttons first; HandleCheckSkip below enables them again when the try
        // thresholds are met.
        if (!string.IsNullOrEmpty(challengeViews[i].GetSkipButtonEvent()))
        {
          GameEventManager.Instance.Notify(challengeViews[i].GetSkipButtonEvent(), new GameEventArgs(false));
        }
      }

      if (challengeManager.challengeSettings.EnableSkipChallenge)
      {
        // The skip gate is checked against the model's index, not its number.
        HandleCheckSkip(challengeModel.GetChallengeIndex());
      }

      if (challengeManager.AllChallengesComplete() == true)
        SetViewsAllChallengesComplete();
    }
    #endregion

    #region view changed
    public void InitializeChallengeViews()
    {
      CreateChallengeViewEvents();
    }
    #endregion

    #region get previous model
    public IChallengeModel GetPreviousModel()
    {
      return previousModel;
    }
    #endregion

    #region get current model
    public IChallengeModel GetCurrentModel()
    {
      return challengeModel;
    }
    #endregion

    #region model events
    /// <summary>
    /// Handlers from the factory are deleted first so that those bound to the previous model stop
    /// firing; when the model has no data, nothing new is registered.
    /// </summary>
    private void CreateChallengeModelEvents()
    {
      ChallengeEventFactory<IChallengeModel>.DeleteAll();

      ChallengeData challengeData = challengeModel.GetChallengeData();
      if (challengeData != null)
      {
        ChallengeSettings challengeSettings = challengeData.GetSettings();
        string objective = challengeSettings.GetChallengeObjectiveEvent(challengeData.GetObjective());
        ChallengeEventFactory<IChallengeModel>.CreateEvent(objective, new ObjectiveEventHandler(), challengeModel);        

        ChallengeCondition condition = challengeSettings.GetChallengeCondition(challengeData.GetCondition());
        // A During condition needs both an active and an expire handler; Failure and Required each
        // bind one condition event; other types add none.
        switch (condition.GetConditionType())
        {
          case ChallengeConditionType.During:
            ChallengeEventFactory<IChallengeModel>.CreateEvent(condition.GetActiveEvent(), new DuringActiveConditionEventHandler(), challengeModel);
            ChallengeEventFactory<IChallengeModel>.CreateEvent(condition.GetExpireEvent(), new DuringExpireConditionEventHandler(), challengeModel);
            break;
          case ChallengeConditionType.Failure:
            ChallengeEventFactory<IChallengeModel>.CreateEvent(condition.GetConditionEvent(), new FailureConditionEventHandler(), challengeModel);
            break;
          case ChallengeConditionType.Required:
            ChallengeEventFactory<IChallengeModel>.CreateEvent(condition.GetConditionEvent(), new RequiredConditionEventHandler(), challengeModel);
            break;
        }

        // The completion-check handler is created last, and RegisterAll then activates the whole
        // set together.
        ChallengeEventFactory<IChallengeModel>.CreateEvent(challengeSettings.GetCompletionCheckEvent(), new OnCompletionCheckEventHandler(challengeModel), challengeModel);

        ChallengeEventFactory<IChallengeModel>.RegisterAll();
      }
    }
    #endregion

    #region view events
    /// <summary>
    /// View toggles are subscribed directly on GameEventManager, one ToggleViewEnabled and one
    /// ToggleSkipButton handler per view that names the event; views with an empty event name are
    /// skipped.
    /// </summary>
    private void CreateChallengeViewEvents()
    {
      ChallengeEventFactory<ChallengeView>.DeleteAll();

      for (int i = 0; i < challengeViews.Length; i++)
      {
        ChallengeView challengeView = challengeViews[i];

        if (!string.IsNullOrEmpty(challengeView.GetViewEnabledEvent()))
          GameEventManager.Instance.Subscribe(challengeView.GetViewEnabledEvent(), new ToggleViewEnabledEventHandler(challengeView).ExecuteEvent);

        if (!string.IsNullOrEmpty(challengeView.GetSkipButtonEvent()))
          GameEventManager.Instance.Subscribe(challengeView.GetSkipButtonEvent(), new ToggleSkipButtonEventHandler(challengeView).ExecuteEvent);
      }

      ChallengeEventFactory<ChallengeView>.RegisterAll();
    }
    #endregion

    /// <summary>
    /// Only Buy continues to the purchase; OK, Cancel and any other label do nothing.
    /// </summary>
    private void HandleSkipEventAlert(string _buttonPressed)
    {
      switch (_buttonPressed)
      {
        case "OK":
          break;
        case "Cancel":
          break;
        case "Buy":
          HandleSkipEventContinue();
          break;
        default:
          break;
      }    
    }

    /// <summary>
    /// The price grows linearly with the skips already bought: with a base of 100, an increase of
    /// 50 and skipCounter 2, it is 100 + 50 * 2 = 200.
    /// </summary>
    private int GetChallengePrice()
    {
      return challengeManager.challengeSettings.ChallengePriceSettings.GetPrice("SkipChallengePrice") + challengeManager.challengeSettings.ChallengePriceSettings.GetPrice("SkipChallengePriceIncrease") * challengeManager.skipCounter;
    }

    /// <summary>
    /// Shows a Buy/Cancel dialog priced for the current challenge; argument 0 is taken as the skip
    /// button GameObject and kept for HandleSkipEventContinue.
    /// </summary>
    private void HandleSkipEvent(object sender, GameEventArgs args)
    {
      string title = "Skip Challenge " + (challengeModel.GetChallengeNumber()).ToString();
      string description = GetChallengePrice().ToString() + " coins";

      skipButton = args.GetArg(0) as GameObject;

      NPBinding.UI.ShowAlertDialogWithMultipleButtons(title, description, new string[]{ "Buy","Cancel"}, HandleSkipEventAlert);
    }

    /// <summary>
    /// Runs after Buy. A failed currency spend returns before any state changes; a successful one
    /// hides the stored button, resets and saves the try count, and moves to the next challenge.
    /// </summary>
    private void HandleSkipEventContinue()
    {
      int challengePrice = GetChallengePrice();
      if (Singleton<StatManager>.Instance.GetStatFromName("TotalCurrency").TrySpendCurrency(challengePrice) == false) return;
      {
        skipButton.SetActive(false);
        challengeTries = 0;
        challengeManager.tryCounter = 0;
        ES2.Save(challengeTries, "MGTChallengeTry");
        int challengeNumber = challengeModel.GetChallengeNumber();
        int challengeIndex = challengeModel.GetChallengeIndex();
        int challengeIteration = challengeModel.GetChallengeIteration();
        // The skipped challenge is saved as the previous one before the next model replaces it.
        SetPreviousChallenge(challengeModel);
        // Moves to index + 1 and number + 1 with zero dynamic value and progress;
        // GetNewChallengeModel wraps index and iteration when they run past the data.
        challengeModel = challengeManager.GetNewChallengeModel(challengeIndex + 1, challengeIteration, challengeNumber+1, 0, 0);
        // The skip count rises after the charge, so the next skip costs one more increase.
        challengeManager.skipCounter++;
        ES2.Save(challengeManager.skipCounter, "MGTChallengeSkip");
        Debug.Log("Challenge Number : " + challengeNumber);
        // Skipping challenge 7 counts it as completed, so the completed count becomes 7.
        challengeCompleted = challengeNumber;
        // Skipping the last challenge marks the run finished and saves a position one past it.
        if (challengeNumber >= challengeManager.GetChallengeTotal())
        {
          challengeManager.SetAllChallengesComplete(true);
          challengeManager.SaveChallenge(challengeIndex + 1, challengeIteration, 0, 0, challengeNumber + 1);
        }
        // Rebinds handlers for the new model and resets the try count.
        IntializeChallengeModel();
      }
    }

    #region Go to specific challenge
    /// <summary>
    /// Jumps to the challenge at index id. The number is derived as id + 1, so index 4 becomes
    /// challenge 5 with 4 completed, and dynamic value and progress start at zero.
    /// </summary>
    public void HandleGoToChallenge(int id, int iteration, bool savePreviousChallenge = true)
    {
      int challengeNumber = id + 1;
      int challengeIndex = id;
      int challengeIteration = iteration;
      challengeCompleted = id;
      // Pass false to leave the stored previous-challenge values untouched.
      if(savePreviousChallenge)
        SetPreviousChallenge(challengeModel);
      challengeModel = challengeManager.GetNewChallengeModel( challengeIndex, challengeIteration, challengeNumber, 0, 0);
      IntializeChallengeModel();
    }
    #endregion


    #region event handlers
    /// <summary>
    /// Argument layout is index, iteration, dynamic value, progress, number and description. The
    /// description goes to every view, and the full position is saved so a restart reloads this
    /// challenge.
    /// </summary>
    private void HandleChallengeCreatedEvent(object sender, GameEventArgs args)
    {
      int challengeIndex = (int)args.GetArg(0);
      int challengeIteration = (int)args.GetArg(1);
      int challengeDynamicValue = (int)args.GetArg(2);
      int challengeProgress = (int)args.GetArg(3);
      int challengeNumber = (int)args.GetArg(4);
      string challengeString = (string)args.GetArg(5);
      for(int i = 0; i < challengeViews.Length; i++)
      {
        ChallengeView challengeView = challengeViews[i];
        RecentChallengeDescription = challengeString;
        challengeView.SetChallenge(challengeString, challengeNumber);
      }  
    
      //Save Challenge
      challengeManager.SaveChallenge(
        challengeIndex, 
        challengeIteration, 
        challengeDynamicValue, 
        challengeProgress, 
        challengeNumber
      );  
    }

    private void HandleInGameCompletionEvent(object sender, GameEventArgs args)
    {
      for (int i = 0; i < challengeViews.Length; i++)
      {
        ChallengeView challengeView = challengeViews[i];
        challengeView.ShowInGameChallengeComplete();
      }
    }

    /// <summary>
    /// Arguments 1 to 3 are index, iteration and number; argument 0 is not read here.
    /// </summary>
    private void HandleCompletionEvent(object sender, GameEventArgs args)
    {
      for (int i = 0; i < challengeViews.Length; i++)
      {
        ChallengeView challengeView = challengeViews[i];
        Debug.Log( "challengecomppete " + challengeView.name );
        challengeView.ShowChallengeComplete();
      }

      int challengeIndex = (int)args.GetArg(1);
      int challengeIteration = (int)args.GetArg(2);
      int challengeNumber = (int)args.GetArg(3);  
      challengeCompleted = challengeNumber;
      // The reward is looked up by the completed challenge's number.
      challengeManager.InvokeChallengeReward(challengeNumber);

      SetPreviousChallenge(challengeModel);

      // For the last challenge, the model becomes an empty one and the saved number becomes the
      // total + 1, which a later LoadChallenge treats as a finished run.
      if (challengeNumber >= challengeManager.GetChallengeTotal())
      {
        Singleton<ChallengeManager>.Instance.SetAllChallengesComplete(true);

        SetViewsAllChallengesComplete();
        challengeModel = new EmptyChallengeModel(0, string.Empty);
        challengeManager.SaveChallenge(challengeIndex + 1, challengeIteration, 0, 0, challengeNumber + 1);
      }
      else
      {
        // Otherwise the next model takes index + 1 and number + 1, and IntializeChallengeModel
        // resets tries and rebinds its handlers.
        challengeModel = challengeManager.GetNewChallengeModel(challengeIndex + 1, challengeIteration, challengeNumber+1, 0, 0);
        IntializeChallengeModel();
      }
      // Both branches raise the Challenge event with the completed count and the maximum, followed
      // by the analytics design event Challenges:Completed:N.
      GameEventManager.Instance.Notify("Challenge", new GameEventArgs(challengeCompleted, challengeManager.challengeSettings.GetMaxChallengeAmount()));
      GameAnalyticsSDK.GameAnalytics.NewDesignEvent(string.Format("Challenges:Completed:{0}", challengeNumber));
    }

    /// <summary>
    /// Arguments are progress, target and a silent flag, passed unchanged to every view.
    /// </summary>
    private void HandleProgressChangedEvent(object sender, GameEventArgs args)
    {
      int progress = (int)args.GetArg(0);
      int target = (int)args.GetArg(1);
      bool silent = (bool)args.GetArg(2);

      for (int i = 0; i < challengeViews.Length; i++)
      {
        ChallengeView challengeView = challengeViews[i];
        challengeView.SetProgress(progress,target, silent);
      }
    }

    /// <summary>
    /// Each completion check counts as one try and is saved at once under the key that
    /// StartChallenges reads back into tryCounter.
    /// </summary>
    private void HandleCompletionCheckEvent(object sender, GameEventArgs args)
    {
      challengeTries++;
      ES2.Save(challengeTries, "MGTChallengeTry");

      int challengeIndex = (int)args.GetArg(0);
      int challengeIteration = (int)args.GetArg(1);
      int challengeDynamicValue = (int)args.GetArg(2);
      int challengeProgress = (int)args.GetArg(3);
      int challengeNumber = (int)args.GetArg(4);
      // Same argument layout as the created event, without the description; the position is saved
      // on every check.
      challengeManager.SaveChallenge(challengeIndex, challengeIteration, challengeDynamicValue, challengeProgress, challengeNumber);

      if(challengeManager.challengeSettings.EnableSkipChallenge)
      {
        HandleCheckSkip(challengeIndex);
      }
    }
    #endregion

    /// <summary>
    /// cid indexes challengeSettings.challenges, so it has to be a valid index. Checks run in
    /// order, and the first one that fails logs and returns; passing all of them shows every skip
    /// button. Thresholds stack: with AmountOfTimesChallengeTries 5 and OtherChallengeTries 3, a
    /// challenge with a positive Z value needs 5 tries.
    /// </summary>
    private void HandleCheckSkip(int cid)
    {        
      ChallengeData challenge = challengeManager.challengeSettings.challenges[cid];
      string skipCheckLog = "Challenge skip check: ";

      if(cid < challengeManager.challengeSettings.MinimumChallengeNumber)
      {
        skipCheckLog += string.Format("failed, too low challenge number {0}, required {1}", cid, challengeManager.challengeSettings.MinimumChallengeNumber);
        Debug.Log(skipCheckLog);
        return;
      }

      if(challenge.GetValueZ(0) > 0 && (challengeTries < challengeManager.challengeSettings.AmountOfTimesChallengeTries))
      {
        skipCheckLog += string.Format("failed, too low try amount number {0}, required {1}", challengeTries, challengeManager.challengeSettings.AmountOfTimesChallengeTries);
        Debug.Log(skipCheckLog);
        return;
      }

      if(challenge.IsInARow() && (challengeTries < challengeManager.challengeSettings.InARowChallengeTries))
      {
        skipCheckLog += string.Format("failed, too low in a row try number {0}, required {1}", challengeTries, challengeManager.challengeSettings.InARowChallengeTries);
        Debug.Log(skipCheckLog);
        return;
      }

      // This threshold applies to every challenge, regardless of the checks above.
      if(challengeTries < challengeManager.challengeSettings.OtherChallengeTries)
      {
        skipCheckLog += string.Format("failed, too low try number {0}, required {1}", challengeTries, challengeManager.challengeSettings.OtherChallengeTries);
        Debug.Log(skipCheckLog);
        return;
      }
      skipCheckLog += "success!";


      for (int i = 0; i < challengeViews.Length; i++)
      {
        ChallengeView challengeView = challengeViews[i];
        if (!string.IsNullOrEmpty(challengeView.GetSkipButtonEvent()))
        {
          GameEventManager.Instance.Notify(challengeView.GetSkipButtonEvent(), new GameEventArgs(true));
        }
      }

    }
    #region challenge getters
    /// <summary>
    /// Count of completed challenges, also read by ChallengeManager.GetChallengeNumber.
    /// </summary>
    public int GetChallengeCompleted()
    {
      return challengeCompleted;
    }
    #endregion

    public void SetChallengeCounter(int i)
    {
      challengeCompleted = i;
    }

    public void SetViewsAllChallengesComplete()
    {
      for (int i = 0; i < challengeViews.Length; i++)
      {
        ChallengeView challengeView = challengeViews[i];
        challengeView.ShowAllChallengesComplete();
      }
    }

    /// <summary>
    /// Saves the model's XYZ values through ChallengeManager, which skips saving in testing mode.
    /// </summary>
    public void SetPreviousChallenge(IChallengeModel challengeModel)
    {
      Singleton<ChallengeManager>.Instance.SavePreviousChallenge(challengeModel.GetXYZValues());
    }
  }
}
