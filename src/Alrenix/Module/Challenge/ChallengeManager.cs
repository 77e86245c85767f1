/*
 * Scene singleton that owns the challenge settings and their persistence. It loads the saved
 * position, builds the ChallengeController with every ChallengeView found in the scene, and maps
 * positions to models. The position (index, iteration, dynamic value, progress, number) and the
 * previous challenge's XYZ go through SaveManager, while the try and skip counters use ES2 keys.
 * GetNewChallengeModel walks the challenge data by index and iteration and wraps to the next
 * iteration when the data runs out. Other code queries completion state through the current model.
 */
using Alrenix.Framework.Events;
using Alrenix.Framework.Rewards;
using Alrenix.Framework.Stats;
using Alrenix.Framework.Saving;
using Alrenix.Framework.Utility;
using Alrenix.StackJump.Effects;
using Alrenix.StackJump.Gameplay;
using UnityEngine;

namespace Alrenix.Module.Challenge
{
  public class ChallengeManager : Singleton<ChallengeManager>
  {
    public const int ChallengeReward = 15;

    [SerializeField]
    public ChallengeSettings challengeSettings;
    /// <summary>
    /// When true, save and load are bypassed, and the inspector index and iteration pick the
    /// starting challenge with number 1.
    /// </summary>
    [SerializeField]
    private bool allowChallengeTesting;
    [SerializeField]
    private int challengeIndex;
    [SerializeField]
    private int challengeIteration;
    public int challengeNumber;
    /// <summary>
    /// True until the controller's first initialization, which uses it to keep the saved try count
    /// once.
    /// </summary>
    [HideInInspector]
    public bool initFirstChallenge = true;
    /// <summary>
    /// Number of skips bought, saved under MGTChallengeSkip; it raises the skip price.
    /// </summary>
    [HideInInspector]
    public int skipCounter = 0;
    /// <summary>
    /// Try count loaded from MGTChallengeTry; it has to be set before the controller is built.
    /// </summary>
    [HideInInspector]
    public int tryCounter = 0;
    [HideInInspector]
    public int challengeRewardValue = 0;
    public ChallengeController challengeController;
    public bool useLocalization;

    private bool allChallengesComplete;
    
    #region save keys
    /// <summary>
    /// Keys for the saved position and for the previous challenge's X, Y and Z values; the try and
    /// skip counters are stored under separate ES2 keys.
    /// </summary>
    private class ChallengeSavingKeys : SaveIdentifier
    {
      public static readonly SaveKeyPair ChallengeIndex = new SaveKeyPair("Challenge_Index", SaveObjectType.Integer);
      public static readonly SaveKeyPair ChallengeIteration = new SaveKeyPair("Challenge_Iteration", SaveObjectType.Integer);
      public static readonly SaveKeyPair ChallengeDynamicValue = new SaveKeyPair("Challenge_Dynamic_Value", SaveObjectType.Integer);
      public static readonly SaveKeyPair ChallengeProgress = new SaveKeyPair("Challenge_Progress", SaveObjectType.Integer);
      public static readonly SaveKeyPair ChallengeNumber = new SaveKeyPair("Challenge_Number", SaveObjectType.Integer);
      public static readonly SaveKeyPair ChallengePreviousX_Value = new SaveKeyPair("ChallengePrevious_X", SaveObjectType.Float);
      public static readonly SaveKeyPair ChallengePreviousY_Value = new SaveKeyPair("ChallengePrevious_Y", SaveObjectType.Float);
      public static readonly SaveKeyPair ChallengePreviousZ_Value = new SaveKeyPair("ChallengePrevious_Z", SaveObjectType.Float);
    }
    #endregion


    #region setup
    protected override void AwakeSingleton()
    {
      if (challengeSettings == null)
      {
        Debug.LogError("No Challenge Settings assigned! Challenge Manager requires Challenge Settings to work!");
      }
    }

    /// <summary>
    /// Destroys the manager when challenges are disabled, so no controller is created.
    /// </summary>
    private void Start()
    {
      if (!GameManager.instance.challengesEnabled)
      {
        Destroy(gameObject);
        return;
      }

      StartChallenges();
    }

    public void StartChallenges()
    {
      // tryCounter is loaded before the controller is constructed because the controller's first
      // initialization reads it.
      if (ES2.Exists("MGTChallengeTry") == true)
      {
        tryCounter = ES2.Load<int>("MGTChallengeTry");
      }
      else
      {
        tryCounter = 0;
      }

      ChallengeView[] challengeViews = FindObjectsOfType<ChallengeView>();
      challengeController = new ChallengeController(LoadChallenge(), challengeViews);
      // Runs once per save. If the loaded challenge's data is named Challenge19 and the saved flag
      // is absent, the same index and iteration are rebuilt with number index + 1, zero progress
      // and no previous-challenge save, then initialized again. The flag is saved right after,
      // whether or not this ran.
      if (challengeController.GetCurrentModel().GetChallengeData() != null && challengeController.GetCurrentModel().GetChallengeData().name.Equals("Challenge19") && !ES2.Exists("HardcodedFixForChallenge19SaveKey"))
      {
        challengeController.HandleGoToChallenge(
          challengeController.GetCurrentModel().GetChallengeIndex(),
          challengeController.GetCurrentModel().GetChallengeIteration(), false
        );
        challengeController.ResetChallengeModel();
      }
      ES2.Save(true, "HardcodedFixForChallenge19SaveKey");
      // Marks the run finished and updates the views once the completed count has reached the
      // total; for example, a saved number of 21 with 20 challenges gives 20 completed.
      if(challengeController.GetChallengeCompleted() >= GetChallengeTotal())
      {
        SetAllChallengesComplete(true);
        challengeController.SetViewsAllChallengesComplete();
      }

      if (ES2.Exists("MGTChallengeSkip") == true)
      {
        skipCounter = ES2.Load<int>("MGTChallengeSkip");
      }
      else
      {
        skipCounter = 0;
      }
    }
    #endregion 

    private void AddReward(string s)
    {
      int challengeNumber = challengeController.GetChallengeCompleted();
      GameEventManager.Instance.Notify("RewardTotalCurrency", new GameEventArgs(20 * challengeNumber, Stat.RewardCode));
    }

    #region challenge setting and getting
    /// <summary>
    /// Starts from number 1 with zero dynamic value and progress. Outside testing mode, all five
    /// values come from save and the number is raised to at least 1. A number above the total flags
    /// the run finished before the model is built.
    /// </summary>
    public IChallengeModel LoadChallenge()
    {
      int challengeDynamicValue = 0;
      int challengeProgress = 0;
      int challengeNumber = 1;
            
      if (allowChallengeTesting == false)
      {
        challengeIndex = SaveManager.Load<int>( ChallengeSavingKeys.ChallengeIndex.identifier);
        challengeIteration = SaveManager.Load<int>( ChallengeSavingKeys.ChallengeIteration.identifier);
        challengeDynamicValue = SaveManager.Load<int>( ChallengeSavingKeys.ChallengeDynamicValue.identifier);
        challengeProgress = SaveManager.Load<int>( ChallengeSavingKeys.ChallengeProgress.identifier);
        challengeNumber = SaveManager.Load<int>( ChallengeSavingKeys.ChallengeNumber.identifier);
        challengeNumber = Mathf.Max(1, challengeNumber);
        Debug.Log("Loaded: index "+challengeIndex + ", iteration "+ challengeIteration + ", dynamicVal "+ challengeDynamicValue + ", progress "+ challengeProgress + ", number "+ challengeNumber);
      }
            
      if (challengeNumber > GetChallengeTotal())
      {
        Singleton<ChallengeManager>.Instance.SetAllChallengesComplete(true);
      }      
      return GetNewChallengeModel(challengeIndex, challengeIteration, challengeNumber, challengeDynamicValue, challengeProgress);
    }
            
    /// <summary>
    /// Returns zeros in testing mode.
    /// </summary>
    public Vector3 GetPreviousXYZ_Values()
    {
      float x=0;
      float y=0;
      float z=0;
      if (allowChallengeTesting == false)
      {
        x = SaveManager.Load<float>( ChallengeSavingKeys.ChallengePreviousX_Value.identifier);
        y = SaveManager.Load<float>( ChallengeSavingKeys.ChallengePreviousY_Value.identifier);
        z = SaveManager.Load<float>( ChallengeSavingKeys.ChallengePreviousZ_Value.identifier);
      }
      return new Vector3(x, y, z);
    }

    public void SaveChallenge(int challengeIndex, int challengeIteration, int challengeDynamicValue, int challengeProgress, int challengeNumber)
    {
      if (allowChallengeTesting == false)
      {
        SaveManager.Save(challengeIndex, ChallengeSavingKeys.ChallengeIndex.identifier);
        SaveManager.Save(challengeIteration, ChallengeSavingKeys.ChallengeIteration.identifier);
        SaveManager.Save(challengeDynamicValue, ChallengeSavingKeys.ChallengeDynamicValue.identifier);
        SaveManager.Save(challengeProgress, ChallengeSavingKeys.ChallengeProgress.identifier);
        SaveManager.Save(challengeNumber, ChallengeSavingKeys.ChallengeNumber.identifier);
      }
    }
    public void SavePreviousChallenge(Vector3 value)
    {
      if (allowChallengeTesting == false)
      {
        SaveManager.Save(value.x , ChallengeSavingKeys.ChallengePreviousX_Value.identifier);
        SaveManager.Save(value.y , ChallengeSavingKeys.ChallengePreviousY_Value.identifier);
        SaveManager.Save(value.z , ChallengeSavingKeys.ChallengePreviousZ_Value.identifier);
      }
    }

    /// <summary>
    /// Returns an empty model once the number or the iteration exceeds the maximum. Otherwise, when
    /// the challenge at index has used up its iteration count, it moves to the next index, wraps to
    /// index 0 of the next iteration if needed, and recurses with the dynamic value reset to 0.
    /// Example with 3 challenges: index 2, iteration 1, on data with iteration count 1, moves to
    /// index 3, wraps to index 0, iteration 2, and builds that challenge if its count is above 2.
    /// </summary>
    public IChallengeModel GetNewChallengeModel(int challengeIndex, int challengeIteration, int challengeNumber, int dynamicValue, int progress)
    {     
      if ((challengeNumber > challengeSettings.GetMaxChallengeAmount()) || (challengeIteration > challengeSettings.GetMaxChallengeAmount()))
      {
        return new EmptyChallengeModel(challengeNumber-1, "Challenges Completed");
      }            
      if(challengeIndex < challengeSettings.GetChallengesAmount())
      {
        ChallengeData challengeData = challengeSettings.GetChallengeData(challengeIndex);
        if (challengeIteration >= challengeData.GetValueIterationCount())
        {
          challengeIndex++;
          if(challengeIndex >= challengeSettings.GetChallengesAmount())
          {
            challengeIteration ++;
            challengeIndex = 0;
          }
          return GetNewChallengeModel(challengeIndex, challengeIteration, challengeNumber, 0, progress);
        }
        // A dynamic challenge with no stored value reads the current int value of the stat named
        // by GetDynamic; a nonzero stored value is kept, while a stored 0 is always read again.
        if(challengeData.GetChallengeType() > 0 
          && dynamicValue == 0)
        {
          Debug.Log("CHALLENGE-DYNAMIC: This is a dynamic challenge!");
          string challengeStat = challengeData.GetDynamic();
          dynamicValue = Singleton<StatManager>.Instance.GetStatValue(challengeStat).GetValue<int>();
        }

        return new ChallengeModel(challengeData, challengeIndex, challengeNumber, challengeIteration, progress, dynamicValue);
      }
      else
      {
        // An index past the data wraps to index 0 of the next iteration; the iteration cap above
        // ends the recursion.
        challengeIteration ++;
        challengeIndex = 0;
        return GetNewChallengeModel(challengeIndex, challengeIteration, challengeNumber, 0, progress);
      }
    }
    #endregion

    /// <summary>
    /// Looks up the reward for the given number and does nothing when there is none. The notify
    /// name joins RewardTotal with the reward type's name, so type Currency gives
    /// RewardTotalCurrency, and the value is kept in challengeRewardValue.
    /// </summary>
    public void InvokeChallengeReward(int challengeNumber)
    {
      Reward reward = challengeSettings.GetReward(challengeNumber);
      if (reward != null)
      {
        string rewardID = reward.GetRewardType().ToString();
        int rewardValue = reward.GetValue();
        challengeRewardValue = rewardValue;

        GameEventManager.Instance.Notify("RewardTotal"+rewardID, new GameEventArgs(rewardValue, Stat.RewardCode));      
        GameEventManager.Instance.Enqueue(ChallengeEvent.OnChallengeRewardEarned, new GameEventArgs(reward));
      }
    }

    public IChallengeModel GetCurrentChallenge()
    {
      if (challengeController == null) return null;
      return challengeController.GetCurrentModel();
    }

    /// <summary>
    /// Returns the maximum when all challenges are complete; otherwise the controller's completed
    /// count, or 0 with no controller.
    /// </summary>
    public int GetChallengeNumber()
    {
      if (allChallengesComplete == true) return challengeSettings.GetMaxChallengeAmount();
      if (challengeController != null) return (challengeController.GetChallengeCompleted());
      return 0; 
    }
    public int GetChallengeTotal()
    {
      return challengeSettings.GetMaxChallengeAmount();
    }

    private void OnDestroy()
    {
    }

    /// <summary>
    /// Goes through HandleGoToChallenge, which saves the current challenge as the previous one.
    /// </summary>
    public void SkipToChallenge(int id, int iteration)
    {
      if(challengeController != null)
        challengeController.HandleGoToChallenge(id, iteration);
      else
        Debug.LogWarning("Trying to skip challenge when the challenge controller is not initialized!");
    }

    public bool AllChallengesComplete()
    {
      return allChallengesComplete;
    }

    public void SetAllChallengesComplete(bool value)
    {
      Debug.Log("Setting all challenges complete " + value);
      allChallengesComplete = value;
    }

    /// <summary>
    /// Applies only to exact-value challenges or those whose first value has a positive Y;
    /// challengeController has to exist, and the current model has to be a ChallengeModel.
    /// </summary>
    public bool ExactChallengeIsCurrentlyComplete()
    {
      IChallengeModel challengeModel = challengeController.GetCurrentModel();
      if (challengeModel == null) return false;
      ChallengeData challengeData = challengeModel.GetChallengeData();
      if (challengeData == null) return false;
      if (challengeData.IsExactValue() || challengeData.values[0].y > 0f)
      {
        if ((challengeModel as ChallengeModel).GetTargetsReached())
        {
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// A positive Z in the first value switches the test to secondary progress against the
    /// secondary target; otherwise the model's targets-reached result decides.
    /// </summary>
    public bool ChallengeIsCurrentlyComplete()
    {
      IChallengeModel challengeModel = challengeController.GetCurrentModel();
      if (challengeModel == null) return false;
      ChallengeData challengeData = challengeModel.GetChallengeData();
      if (challengeData == null) return false;
      if(challengeData.values[0].z > 0f)
      {
        if((challengeModel as ChallengeModel).GetSecondaryProgress() >= (challengeModel as ChallengeModel).GetSecondaryTarget())
        {
          return true;
        }
      }
      else
      {
        if ((challengeModel as ChallengeModel).GetTargetsReached())
        {
          return true;
        }
      }

      return false;
    }

    /// <summary>
    /// Completable when the conditional target is reached; otherwise only a Failure condition makes
    /// it not completable.
    /// </summary>
    public bool ChallengeIsCompletable()
    { 
      ChallengeModel model = challengeController.GetCurrentModel() as ChallengeModel;
      if(model.ConditionalTargetReached())
      {
        return true;
      }
      string condition = model.GetChallengeData().GetCondition();
      if(challengeSettings.GetChallengeCondition(condition).GetConditionType() == ChallengeConditionType.Failure)
      {
        return false;
      }
      return true;
    }
  }
}
