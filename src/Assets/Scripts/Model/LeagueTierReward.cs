/*
 * A reward bracket of a league tier: a rank range given as percentages of the bucket, and the
 * items granted inside it. Brackets order by lower bound, then upper bound. LeagueTier relies on
 * this order to take the gift box from the lowest bracket.
 */
using System;
using VelrilixServices.LitJson;

namespace Model
{
    public class LeagueTierReward : IComparable<LeagueTierReward>
    {
        public LeagueTierReward()
        {
        }

        public LeagueTierReward(int rankMinPercent, int rankMaxPercent, ItemAmountWithData[] itemRewards)
        {
            RankMinPercent = rankMinPercent;
            RankMaxPercent = rankMaxPercent;
            ItemRewards = itemRewards;
        }

        [JsonAlias("rank_min_percent", false)]
        public readonly int RankMinPercent;

        [JsonAlias("rank_max_percent", false)]
        public readonly int RankMaxPercent;

        [JsonAlias("item_rewards", false)]
        public ItemAmountWithData[] ItemRewards { get; set; }
    
        /// <summary>
        /// E.g. 0–10 sorts before 0–25, which sorts before 10–20; identical bounds compare as 0.
        /// </summary>
        public int CompareTo(LeagueTierReward other)
        {
            if (RankMinPercent < other.RankMinPercent)
            {
                return -1;
            }
            if (RankMinPercent > other.RankMinPercent)
            {
                return 1;
            }
            if (RankMaxPercent < other.RankMaxPercent)
            {
                return -1;
            }
            if (RankMaxPercent > other.RankMaxPercent)
            {
                return 1;
            }
            return 0;
        }
    }
}
