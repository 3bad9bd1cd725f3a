/*
 * Works out the extra rewards a bonus-drop flash event adds to a gift box opening. It gives
 * nothing if the gift box reference is not found or the event doesn't cover that box. Otherwise it
 * adds one bonus entry for each reward whose item the event covers.
 */
using System.Collections.Generic;

public static class BonusDropFlashEventHelper
{
    public static List<Model.BonusItemAmount> GetBonusItems(string giftBoxReference, Model.FlashEventDataBonusDrop bonusDropData, List<Model.ItemAmountWithData> giftBoxRewards)
    {
        List<Model.BonusItemAmount> bonusItems = new List<Model.BonusItemAmount>();

        Model.GiftBox giftBox = GiftBoxStore.Get(giftBoxReference);

        if (giftBox == null || !bonusDropData.AffectsGiftBox(giftBox))
        {
            return bonusItems;
        }

        foreach (Model.ItemAmountWithData giftBoxReward in giftBoxRewards)
        {
            if (!bonusDropData.AffectsItem(giftBoxReward.Item))
            {
                continue;
            }

            // Every entry gets the same flat BonusAmount, whatever the reward's own amount. Two
            // rewards of the same item give two entries.
            bonusItems.Add(new Model.BonusItemAmount(giftBoxReward.ItemReference, bonusDropData.BonusAmount, Model.BonusItemReason.FlashEventBonusDrop, null));
        }

        return bonusItems;
    }
}
