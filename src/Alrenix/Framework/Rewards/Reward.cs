/*
 * Asset describing a reward: either a fixed amount or a random range with optional rounding, plus
 * a reward type name resolved through RewardType's reflection lookup. GrantReward rolls one value,
 * broadcasts it through GameEventManager, hands this Reward to the matching RewardType subclass
 * and reports to analytics. GetValueString builds display text from the type's flags.
 */
using UnityEngine;
using System.Collections.Generic;
using Alrenix.Framework.Utility;
using Alrenix.Framework.Analytics;
using Alrenix.Framework.Events;
using Alrenix.Framework.Stats;
using System;


namespace Alrenix.Framework.Rewards
{
    [CreateAssetMenu(fileName = "Reward1", menuName = "Alrenix Template/Reward")]
    public class Reward : ScriptableObject
    {
        public int rewardEventInt = 0;
        /// <summary>
        /// The new modifier hides UnityEngine.Object.name, so code that reads name through an
        /// Object reference gets the asset name rather than this field.
        /// </summary>
        public new string name = null;
        public string rewardTerm = null;
        public int selectionIndex = 0;

        /// <summary>
        /// Static and shared by every Reward asset; it is overwritten on each GrantReward.
        /// </summary>
        public static Reward LastReward = null;

        [SerializeField]
        public bool isFixed = false;
        [SerializeField]
        public bool isOrdered = false;
        [SerializeField]
        public int intValue = 0;
        [SerializeField]
        public int minValue = 0;
        [SerializeField]
        public int maxValue = 0;
        [SerializeField]
        public int roundTo = 0;
        [SerializeField]
        public bool boolValue = false;

        public List<int> intListValue = null;

        [SerializeField]
        public RewardType rewardType = new RewardType();

        /// <summary>
        /// A fixed reward returns intValue; otherwise a new random value is rolled on each call.
        /// </summary>
        public int GetValue()
        {
            int value = intValue;

            if (!isFixed)
            {
                value = RandomRewardValue(minValue, maxValue, roundTo);
            }

            return value;
        }

        public string GetRewardType()
        {
            return rewardType.RewardTypeString; 
        }

        public string GetValueString()
        {
            // These flags come from the type class through reflection on every call, while the
            // range check further down uses the serialized rewardType.flag instead.
            RewardType.TypeFlags flags = RewardType.GetFlags(rewardType.RewardTypeString);

            if ((flags & RewardType.TypeFlags.ShowNothing) !=0)
            {
                return string.Empty;
            }
            if ((flags & RewardType.TypeFlags.ShowAsTime) != 0)
            {
                // intValue counts seconds: 3725 shows as "1:02:05" and 125 as "2:05"; t.Hours is
                // only the hours component from 0 to 23.
                TimeSpan t = new TimeSpan(0, 0, intValue);

                if (t.Hours > 0)
                {
                    return string.Format("{0:0}:{1:00}:{2:00}", t.Hours, t.Minutes, t.Seconds);
                }
                else
                {
                    return string.Format("{0:0}:{1:00}", t.Minutes, t.Seconds);
                }
            }
            if ((flags & RewardType.TypeFlags.ShowAsEnum) != 0 && rewardType.enumString != null)
            {
                // intValue is used as an index, so it must lie within enumString.
                return rewardType.enumString[intValue];
            }
            else if (isFixed || (rewardType.flag & (RewardType.TypeFlags.AllowRanges)) == 0)
            {
                return intValue.ToString();
            }
            else
            {
                return RoundValue(minValue).ToString() + "-" + RoundValue(maxValue).ToString();
            }
        }

        /// <summary>
        /// Example: min 15, max 100, roundTo 10 gives CeilToInt(1.5) = 2 and FloorToInt(10) = 10,
        /// and the exclusive upper bound of Range(2, 11) yields 20 through 100 in steps of 10.
        /// </summary>
        int RandomRewardValue(int min, int max, int roundTo) // roundTo is used to only have values % roundTo == 0
        {
            if (roundTo == 0) // Avoid division by zero
            {
                return UnityEngine.Random.Range(min, max + 1);
            }

            int roundMin = Mathf.CeilToInt((float)min / roundTo);
            int roundMax = Mathf.FloorToInt((float)max / roundTo);

            return UnityEngine.Random.Range(roundMin, roundMax + 1) * roundTo;
        }

        int GetValueFromRange()
        {
            int result = UnityEngine.Random.Range(minValue, maxValue + 1);
            return result;
        }

        /// <summary>
        /// Integer division truncates toward zero, so 47 with roundTo 10 becomes 40; a roundTo of 0
        /// or less returns the value unchanged.
        /// </summary>
        int RoundValue(int value)
        {
            int newValue = value;

            if (roundTo > 0)
            {
                newValue = value = value / roundTo;
                newValue *= roundTo;
                value = newValue;
            }

            return newValue;
        }

        public static string[] GetRewardTypeStrings()
        {
            return RewardType.GetRewardTypes();
        }

        public void GrantReward()
        {
            // Set before the event fires, so listeners reached through Notify can already read
            // this Reward from LastReward.
            LastReward = this;
            int value = GetValue();

            // The event name is "RewardTotal" followed by the type name, and its arguments are the
            // rolled value and Stat.RewardCode.
            GameEventManager.Instance.Notify("RewardTotal" + rewardType.RewardTypeString, new GameEventArgs(new object[] { value, Stat.RewardCode }));

            // A new subclass instance is made for each grant and receives this Reward, not the
            // rolled value. An unknown type name makes GetTypeFromName return null, and
            // Activator.CreateInstance then throws ArgumentNullException before analytics runs.
            RewardType.GetRewardTypeFromName(GetRewardType()).GrantReward(this);

            // Only NullReferenceException is caught here; any other exception propagates.
            try
            {
                AnalyticsManager.RewardActivated(this, value);
            }
            catch (NullReferenceException)
            {
                Debug.LogError("Error in AnalyticsManager! (RewardActivated)");
            }
        }
    }
}
