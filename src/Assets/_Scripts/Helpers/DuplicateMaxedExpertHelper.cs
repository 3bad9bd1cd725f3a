/*
 * Swaps expert rewards for a random lifeline powerup of the same rarity and keeps the amount. Both
 * public entry points convert their input to an ItemAmount, pass it through GetReplacementItem,
 * and rebuild their own type from the result. The input comes back unchanged when the item is not
 * an Expert, is not in ExpertStore, or no listed lifeline has its rarity. Nothing here checks
 * whether the expert is maxed.
 */
using System;
using System.Collections.Generic;
using Model;

public static class DuplicateMaxedExpertHelper
{
    public static Model.GiftBoxItem GetReplacementGiftBoxItem(Model.GiftBoxItem maxedExpertGiftBoxItem)
    {
        // The gift box item's Min is used as the amount, and both min and max of the result are
        // set to it, so the replacement always drops a fixed amount. The reference, weight, level
        // gate, id and featured flag are carried over, and the alternate reward is cleared.
        Model.ItemAmount powerupItemAmount = GetReplacementItem(new Model.ItemAmount(maxedExpertGiftBoxItem.Reward, amount: maxedExpertGiftBoxItem.Min));
        return new Model.GiftBoxItem(
            reference: maxedExpertGiftBoxItem.Reference, 
            min: powerupItemAmount.Amount, 
            max: powerupItemAmount.Amount, 
            weight: maxedExpertGiftBoxItem.Weight, 
            minLevel: maxedExpertGiftBoxItem.MinLevel, 
            reward: powerupItemAmount.ItemReference, 
            alternateRewardReference: null, 
            id: maxedExpertGiftBoxItem.Id, 
            featureInFinigachaMachine: maxedExpertGiftBoxItem.FeatureInFinigachaMachine
        );
    }

    public static Model.ItemAmountWithData GetReplacementItemAmountWithData(Model.ItemAmountWithData maxedExpertItem)
    {
        Model.ItemAmount powerupItemAmount = GetReplacementItem(new Model.ItemAmount(maxedExpertItem.ItemReference, maxedExpertItem.Amount));
        return new Model.ItemAmountWithData(powerupItemAmount.ItemReference, powerupItemAmount.Amount);
    }

    static Model.ItemAmount GetReplacementItem(Model.ItemAmount maxedExpertItem)
    {
        // Both the Expert item type and an ExpertStore entry are required before a swap takes
        // place.
        bool itemIsNotAnExpert = maxedExpertItem.Item.Type != Model.Item.Types.Expert || ExpertStore.Get(maxedExpertItem.ItemReference) == null;
        if (itemIsNotAnExpert)
        {
            return maxedExpertItem;
        }

        Model.Item replacementLifeline = GetRandomLifelineOfRarity(maxedExpertItem.Item.Rarity);
        int replacementAmount = maxedExpertItem.Amount;

        if (replacementLifeline == null)
        {
            return maxedExpertItem;
        }

        return new Model.ItemAmount(replacementLifeline.Reference, replacementAmount);
    }

    static Model.Item GetRandomLifelineOfRarity(Model.Item.Rarities rarity)
    {
        // The listed references are looked up through ItemStore.Get and filtered to the expert's
        // rarity. PickOne then chooses among the matches, so the result can differ between calls.
        List<Model.Item> lifelinesOfSameRarity = VALID_REPLACEMENT_LIFELINES.Map<string, Model.Item>(ItemStore.Get).FindAll(lifeline => lifeline.Rarity == rarity);
        if (lifelinesOfSameRarity == null || lifelinesOfSameRarity.IsEmpty())
        {
            return null;
        }
        return lifelinesOfSameRarity.PickOne();
    }

    static readonly string[] VALID_REPLACEMENT_LIFELINES = {
        "powerup_fifty_fifty",
        "powerup_audience",
        "powerup_question_swap",
        "powerup_extra_life"
    };
}
