/*
 * Builds and draws gift box rewards. A caller first narrows a pool of GiftBoxItem entries by
 * dropping items with no weight and items gated above the player's stage. It then either swaps out
 * entries for experts the player already has at max level (FilterRewardPoolAsSingleStep), or
 * defers that swap and applies it to the drawn reward
 * (PreFilterRewardPoolBeforeApplyingConstraints, then PostProcessRewardAfterApplyingConstraints).
 * ChooseRandomReward picks one entry by weight, rolls or forces its amount, scales soft currency,
 * and returns the entry together with the built reward. Stage index serves as the level measure
 * for gating, and GetGiftboxLevelBasedOnStage supplies it.
 */
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public static class GiftBoxHelper
{

    /// <summary>
    /// Pairs the pool entry that won the draw with the reward built from it, so callers keep both
    /// the configured entry and the reward that may have been replaced.
    /// </summary>
    public struct GiftboxChosenReward
    {
        public readonly Model.GiftBoxItem ChosenGiftBoxItem;
        public readonly Model.ItemAmountWithData Reward;
        
        public GiftboxChosenReward(Model.GiftBoxItem chosenGiftBoxItem,
                                   Model.ItemAmountWithData reward)
        {
            ChosenGiftBoxItem = chosenGiftBoxItem;
            Reward = reward;
        }
    }

    /// <summary>
    /// Doubles the base amount every softCurrencyScaleMod stages and truncates toward zero: base
    /// 100 at stage 10 with mod 5 gives 100 * 2^2 = 400, while stage 7 gives 100 * 2^1.4 ≈ 263.9,
    /// cast to 263.
    /// </summary>
    public static int ScaleSoftCurrency(int baseQuantity, int stageIndex, float softCurrencyScaleMod)
    {
        return (int)(baseQuantity * Math.Pow(2, stageIndex / softCurrencyScaleMod));
    }
    
    public static GiftboxChosenReward ChooseRandomReward(List<Model.GiftBoxItem> giftBoxItems, Random rand, System.Func<int, int> softCurrencyScaleFunction = null, System.Func<Model.GiftBoxItem, int> getForcedAmount = null)
    {
        // Each entry's Weight becomes its share of the weighted pick; entries are the dictionary
        // keys, so ToDictionary throws if the list holds the same entry twice.
        var rarityWeights = giftBoxItems.ToDictionary(item => item, item => item.Weight);
        var chosenGiftBoxItem = Gilbert.ChooseByWeight(rarityWeights, rand);
        // Random.Next excludes its upper bound, so Max + 1 makes Max reachable: Min 5 and Max 10
        // roll anything from 5 through 10.
        var amount = getForcedAmount != null ? getForcedAmount(chosenGiftBoxItem) : rand.Next(chosenGiftBoxItem.Min, chosenGiftBoxItem.Max + 1);
        int scaledAmount;
        // Only soft currency is scaled; the scale function receives the rolled or forced amount,
        // and with no function the amount stands.
        if (chosenGiftBoxItem.Reward == "soft_currency")
        {
            scaledAmount = softCurrencyScaleFunction == null ? amount : softCurrencyScaleFunction(amount);
        }
        else
        {
            scaledAmount = amount;
        }
        // The reward carries the entry's alternate reference, and whatever ReplacedByAltIfNeeded
        // returns becomes the reward, while ChosenGiftBoxItem stays the entry that was drawn.
        var reward = new Model.ItemAmountWithData(chosenGiftBoxItem.Reward, scaledAmount, null, chosenGiftBoxItem.AlternateRewardReference, null).ReplacedByAltIfNeeded();
        

        return new GiftboxChosenReward(chosenGiftBoxItem, reward);
    }

    /// <summary>
    /// All three filters run in order on a copy, leaving the caller's list untouched; the expert
    /// swap runs last, so it only touches entries that survived weight and level gating.
    /// </summary>
    public static List<Model.GiftBoxItem> FilterRewardPoolAsSingleStep(List<Model.GiftBoxItem> giftBoxItems, int stageIndex)
    {
        var filteredGiftBoxItems = new List<Model.GiftBoxItem>(giftBoxItems);
        filteredGiftBoxItems = FilterToRemoveRewardsWithWeightZeroOrLess(filteredGiftBoxItems);
        filteredGiftBoxItems = FilterToRemoveRewardsGatedByLevel(filteredGiftBoxItems, stageIndex);
        filteredGiftBoxItems = FilterRewardsToReplaceDuplicateMaxedExperts(filteredGiftBoxItems);
        return filteredGiftBoxItems;
    }

    /// <summary>
    /// Same as FilterRewardPoolAsSingleStep minus the expert swap, for callers that apply their own
    /// constraints to the pool and then pass the drawn reward to
    /// PostProcessRewardAfterApplyingConstraints.
    /// </summary>
    public static List<Model.GiftBoxItem> PreFilterRewardPoolBeforeApplyingConstraints(List<Model.GiftBoxItem> giftBoxItems, int stageIndex)
    {
        var filteredGiftBoxItems = new List<Model.GiftBoxItem>(giftBoxItems);
        filteredGiftBoxItems = FilterToRemoveRewardsWithWeightZeroOrLess(filteredGiftBoxItems);
        filteredGiftBoxItems = FilterToRemoveRewardsGatedByLevel(filteredGiftBoxItems, stageIndex);
        return filteredGiftBoxItems;
    }
    
    public static Model.ItemAmountWithData PostProcessRewardAfterApplyingConstraints(Model.ItemAmountWithData reward)
    {
        return ProcessRewardToReplaceDuplicateMaxedExperts(reward);
    }

    /// <summary>
    /// Returns the number of the stage that corresponds to a gift box, or the max unlocked stage number for non-campaign giftboxes.
    /// </summary>
    /// <param name="stageRef">The stage reference (if available) that corresponds to a gift box.</param>
    /// <param name="userLevel">The user level.</param>
    public static int GetGiftboxLevelBasedOnStage(string stageRef, int userLevel)
    {
        // A stageRef that StageStore can't find takes the same fallback as a non-campaign stage.
        var stage = StageStore.Get(stageRef);
        if (stage != null && stage.IsCampaignStage)
        {
            return StageStore.GetIndex(stageRef);
        }
        return StageStore.GetMaxUnlockedStageIndex(userLevel);
    }

    /// <summary>
    /// Non-expert rewards pass through; an expert reward is swapped via DuplicateMaxedExpertHelper
    /// only when the player already owns that expert at max level.
    /// </summary>
    private static Model.ItemAmountWithData ProcessRewardToReplaceDuplicateMaxedExperts(Model.ItemAmountWithData reward)
    {
        if (reward.Item.Type != Model.Item.Types.Expert)
        {
            return reward;
        }

        var playerExpert = PlayerExpertStore.Get(reward.ItemReference);
        if (IsDuplicateMaxedExpert(playerExpert))
        {
            return DuplicateMaxedExpertHelper.GetReplacementItemAmountWithData(reward);
        }

        return reward;
    }

    /// <summary>
    /// Works on pool entries rather than on a drawn reward; every entry's Reward is looked up in
    /// PlayerExpertStore without checking item type first, and the list keeps its count and order.
    /// </summary>
    private static List<Model.GiftBoxItem> FilterRewardsToReplaceDuplicateMaxedExperts(List<Model.GiftBoxItem> giftBoxItems)
    {
        var filteredGiftBoxItems = new List<Model.GiftBoxItem>(giftBoxItems);
        for (int i = 0; i < filteredGiftBoxItems.Count; i++)
        {
            var playerExpert = PlayerExpertStore.Get(filteredGiftBoxItems[i].Reward);
            if (IsDuplicateMaxedExpert(playerExpert))
            {
                filteredGiftBoxItems[i] = DuplicateMaxedExpertHelper.GetReplacementGiftBoxItem(filteredGiftBoxItems[i]);
            }
        }
        return filteredGiftBoxItems;
    }

    private static List<Model.GiftBoxItem> FilterToRemoveRewardsGatedByLevel(List<Model.GiftBoxItem> giftBoxItems, int stageIndex)
    {
        var filteredGiftBoxItems = new List<Model.GiftBoxItem>();
        foreach (var giftBoxItem in giftBoxItems)
        {
            // MinLevel is compared with stageIndex + 1, treating the zero-based index as a
            // one-based level: an item with MinLevel 3 is kept from stage index 2 onward.
            if (giftBoxItem.MinLevel > stageIndex + 1)
            {
                // Action is gated by user level. Here we inject "user level" (we use stage index for now) logic into chosenRewardPool
                continue;
            }
            if (giftBoxItem.Item.Type == Model.Item.Types.Expert)
            {
                // Actions that are character cards are gated by whether or not the character has been unlocked by stage level progress
                var characterUnlockStageIndex = StageStore.GetIndex(ExpertStore.Get(giftBoxItem.Reward).UnlockStageReference);
                if (characterUnlockStageIndex > stageIndex)
                {
                    continue;
                }
            }
            if (giftBoxItem.Weight == 0)
            {
                continue;
            }

            filteredGiftBoxItems.Add(giftBoxItem);
        }
        return filteredGiftBoxItems;
    }

    private static List<Model.GiftBoxItem> FilterToRemoveRewardsWithWeightZeroOrLess(List<Model.GiftBoxItem> giftBoxItems)
    {
        // Keeps only strictly positive weights, so zero and negative weights never reach the
        // weighted draw.
        return giftBoxItems.FindAll(item => item.Weight > 0);
    }

    /// <summary>
    /// An expert the player doesn't own (null) never counts as a duplicate.
    /// </summary>
    private static bool IsDuplicateMaxedExpert(Model.PlayerExpert playerExpert)
    {
        return playerExpert != null && playerExpert.IsMaxLevel;
    } 
}
