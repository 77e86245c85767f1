using Alrenix.Framework.Rewards;
using Alrenix.Framework.Utility;

namespace Alrenix.Module.Character
{
    public class CharacterCategoryRewardType : RewardType
    {
        private CharacterSettings cs;

        public override string GetRewardType => "CharacterCategory";

        public override bool IsTranslatable => false;

        public override TypeFlags Flags => TypeFlags.UsesSpecialEditor | TypeFlags.AllowRandom | TypeFlags.ShowAsEnum;

        public override bool IsRewardAvailable(Reward reward)
        {
            // This reward is actually granted by the Character Manager, so we can use that to check whether it can be granted
            return Singleton<CharacterManager>.Instance.GetEligibleUnlocksForCategory(reward.intValue) > 0;
        }

        public override void GrantReward(Reward reward)
        {
            // This reward is actually granted by the Character Manager
            Singleton<CharacterManager>.Instance.UnlockRandomCharacter(reward.intValue, false);
        }
    }
}
