/*
 * Asset holding a list of Reward assets.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Alrenix.Framework.Rewards
{
    public class RewardManager : ScriptableObject
    {
        public List<Reward> Rewards;
    }
}
