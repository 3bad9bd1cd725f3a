/*
 * Ties a set of item amounts to one achievement tier index. Achievement.RewardsForTier collects
 * every entry whose TierIndex matches and flattens their ItemAmounts.
 */
using VelrilixServices.LitJson;

namespace Model {
    public class AchievementReward {
        [JsonAlias("tier_index")]
        public readonly int TierIndex;
        
        [JsonAlias("item_amounts")]
        public ItemAmountWithData[] ItemAmounts { get; set; }
        public AchievementReward() { }
        public AchievementReward(ItemAmountWithData[] itemAmounts, int tierIndex) {
            ItemAmounts = itemAmounts;
            TierIndex = tierIndex;
        }
    }
}
