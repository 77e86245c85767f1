namespace Alrenix.Framework.Rewards
{
    /// <summary>
    /// The reward type "Currency": Reward.GrantReward's "RewardTotalCurrency" event credits the stat TotalCurrency,
    /// so granting needs nothing more.
    /// </summary>
    public class CurrencyRewardType : RewardType
    {
        public override string GetRewardType { get { return "Currency"; } }
        public override TypeFlags Flags { get { return TypeFlags.AllowRanges | TypeFlags.AllowRandom; } }
    }
}
