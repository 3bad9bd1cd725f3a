/*
 * One tier of a league, holding name and icon keys and a set of reward brackets. Each bracket
 * covers a range of rank percentages. GetRewards first picks the brackets whose range, scaled to
 * the bucket size, contains the player's rank. From those, it keeps the largest amount of each
 * non-gift-box item and adds one gift box from the lowest matching bracket. It then merges
 * duplicates and applies alternates through ItemAmountWithData. A score of zero or less earns
 * nothing unless the bypass flag is set.
 */
using ModestTree.Util;
using System;
using System.Collections.Generic;
using VelrilixServices.LitJson;
using UnityEngine;

namespace Model
{
    public class LeagueTier
    {
        public LeagueTier()
        {
        }

        public LeagueTier(string reference, int index, string nameReference, string iconReference, LeagueTierReward[] rewards)
        {
            Reference = reference;
            Index = index;
            NameReference = nameReference;
            IconReference = iconReference;
            Rewards = rewards;
        }

        [JsonAlias("reference", false)]
        public readonly string Reference;

        [JsonAlias("index", false)]
        public readonly int Index;

        [JsonAlias("name", false)]
        public readonly string NameReference;

        [JsonAlias("icon_reference", false)]
        public readonly string IconReference;

        [JsonAlias("rewards", false)]
        public LeagueTierReward[] Rewards { get; set; }

        [JsonIgnore]
        public Translation Name
        {
            get { return TranslationStore.Get(NameReference); }
        }

        public Sprite Icon(SpriteDictionary leagueTierIcons)
        {
            // The icon is looked up by IconReference in the dictionary the caller passes in.
            return leagueTierIcons.Get(IconReference);
        }

        public List<ItemAmountWithData> GetRewards(long rank, long score, long numUsersInBucket, bool bypassZeroScoreRestriction = false)
        {
            if (score <= 0 && !bypassZeroScoreRestriction)
            {
                return new List<ItemAmountWithData>();
            }
            var rewardsForRank = GetRewardsForRank(rank, numUsersInBucket);
            // Gift boxes are left out here because only one is added back afterwards.
            var itemRewards = rewardsForRank
                .Map(tierReward => tierReward.ItemRewards.AsList())
                .Flatten()
                .FindAll(reward => reward.Item.Type != Model.Item.Types.GiftBox);
            // Across overlapping brackets each item appears once at its highest amount, e.g. 100
            // and 250 coins keep 250.
            var strippedItemRewards = StripDuplicateRewardsWithLowerQuantities(itemRewards);
            var bestGiftBoxReward = GetBestGiftBoxRewardRefForRank(rank, numUsersInBucket);
            if (bestGiftBoxReward != null)
            {
                // Adds exactly one gift box, with amount 1.
                strippedItemRewards.Add(new ItemAmountWithData(GetBestGiftBoxRewardRefForRank(rank, numUsersInBucket), 1));
            }
            return ItemAmountWithData.CombineDuplicatesAndReplaceByAltIfNeeded(strippedItemRewards);
        }
        
        private List<LeagueTierReward> GetRewardsForRank(long rank, long numUsersInBucket)
        {
            // Each bound is the percentage of numUsersInBucket passed through
            // Gilbert.CorrectFloatingPointImprecisionCeil and raised to at least 1. For example,
            // 50 users and a 10–20 percent bracket give bounds from products 5 and 10. A rank on a
            // shared boundary falls into both brackets.
            return Rewards.AsList().FindAll(tierReward =>
                rank >= Math.Max(1, Gilbert.CorrectFloatingPointImprecisionCeil(tierReward.RankMinPercent / 100f * numUsersInBucket)) && 
                rank <= Math.Max(1, Gilbert.CorrectFloatingPointImprecisionCeil(tierReward.RankMaxPercent / 100f * numUsersInBucket))
            );            
        }

        private string GetBestGiftBoxRewardRefForRank(long rank, long numUsersInBucket)
        {
            // Only brackets that hold a gift box are kept. LeagueTierReward orders by min then max
            // percent, so after sorting the first bracket is the lowest, and its first gift box is
            // returned.
            var rewardsForRank = GetRewardsForRank(rank, numUsersInBucket).FindAll(reward => reward.ItemRewards.AsList().Contains(itemAmt => itemAmt.Item.Type == Item.Types.GiftBox)).Sorted();
            if (rewardsForRank.IsEmpty())
            {
                return null;
            }            
            return rewardsForRank.First().ItemRewards.AsList().Find(item => item.Item.Type == Item.Types.GiftBox).ItemReference;
        }

        private List<ItemAmountWithData> StripDuplicateRewardsWithLowerQuantities(List<ItemAmountWithData> rewards)
        {
            // Keyed by item reference alone, so pool ids are not compared. A later entry replaces
            // an earlier one only when its amount is strictly larger, so on a tie the first one
            // seen stays.
            Dictionary<string, ItemAmountWithData> distinctRewards = new Dictionary<string, ItemAmountWithData>();
            foreach (var reward in rewards)
            {
                if (!distinctRewards.ContainsKey(reward.ItemReference))
                {
                    distinctRewards[reward.ItemReference] = reward;
                    continue;
                }
                if (distinctRewards[reward.ItemReference].Amount < reward.Amount)
                {
                    distinctRewards[reward.ItemReference] = reward;
                }
            }
            return distinctRewards.Values.AsList();
        }
    }
}
