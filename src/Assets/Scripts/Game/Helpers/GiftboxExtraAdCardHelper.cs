/*
 * Decides whether a gift box offers a bonus card, and how the player can get one: by a chance
 * roll, by watching a rewarded ad, or by spending hard currency. Eligibility depends on the
 * "box_extra_card" A/B test and its settings. The spend and grant paths both build a transaction
 * tagged with the last gift box transaction's giftbox, match, box, location and event data, so
 * bonus card logs tie back to their box. If the hard currency spend fails, the mini store opens
 * and the callback reports false through the store's completion.
 */
using UnityEngine;
using UnityEngine.Events;

public static class GiftboxExtraAdCardHelper
{
    /// <summary>
    /// When set, every non-null gift box wins the bonus card roll regardless of BonusCardChance.
    /// </summary>
    public static bool DebugAlwaysRollTrueForExtraCard { get; set; }

    public static bool RollForExtraCard(Model.GiftBox giftBox)
    {
        // NextDouble falls in [0, 1), so a BonusCardChance of 0.25 wins about one roll in four; 0
        // never wins and 1 always does.
        return giftBox != null && (DebugAlwaysRollTrueForExtraCard || Gilbert.Rand.NextDouble() < giftBox.BonusCardChance);
    }

    public static bool EligibleForBonusCardFromAd(Model.User user)
    {
        return ABTests.IsActive("box_extra_card") &&
            SettingsStore.GetBool("box_extra_card.rewarded_ad_enabled") &&
            user.Level >= SettingsStore.GetInt("box_extra_card.min_level") &&
            SystemTime.HasServerTime &&
            Ads.EligibleForRewardedAd(AdPlacementStore.Get("extra_card")) &&
            Ads.RewardedAdIsReady;
    }

    public static bool EligibleForBonusCardFromHardCurrencySpend(Model.User user)
    {
        // The currency path needs its own impulse purchase setting; the test and level checks are
        // repeated here, so failing them returns early without touching the ad checks.
        if (!ABTests.IsActive("box_extra_card") || 
            !SettingsStore.GetBool("box_extra_card.impulse_purchase_enabled") || 
            user.Level < SettingsStore.GetInt("box_extra_card.min_level"))
        {
            return false;
        }
        // A player who can't get a rewarded ad is still offered the spend only if the allow_draws
        // setting is on.
        return EligibleForBonusCardFromAd(user) || SettingsStore.GetBool("box_extra_card.allow_draws_if_ineligible_for_rewarded_ad");
    }

    public static void AttemptToPurchaseBonusCardWithHardCurrency(int hardCurrencyCost, UnityAction<bool> onComplete)
    {
        var giftBoxTransaction = LoggingDataHelper.GetLastGiftBoxTransaction();
        var transactionData = new TransactionData("gift_box_bonus_card_spend", 
                                                  giftBoxTransaction.Source);
        transactionData.Data
            .SetGiftbox(giftBoxTransaction.Data.SafeGetString("giftbox"))
            .SetMatchId(giftBoxTransaction.Data.SafeGetString("match_id"))
            .SetBoxId(giftBoxTransaction.Data.SafeGetString("box_id"))
            .SetLocation(giftBoxTransaction.Data.SafeGetString("location"))
            .SetEventClass(LoggingDataHelper.GetLastGiftBoxTransactionSourceEventClass())
            .SetEventReference(LoggingDataHelper.GetLastGiftBoxTransactionSourceEventReference());
        
        // On a successful consume the callback reports true at once and no store is shown.
        if (Millionaire.Instance.User.Consume("hard_currency", transactionData, hardCurrencyCost))
        {
            onComplete.Invoke(true);
            return;
        }

        var miniStoreData = new MiniStoreData("hard_currency", 
                                              "extra_card", 
                                              TranslationStore.Get("giftbox_reveal.ad_card.mini_store.header_text"));
        miniStoreData.SetLoggingLocationShown("mystery_box", null, null, null);
        miniStoreData.SetOnComplete(() => { onComplete.Invoke(false); });
        var eventData = new GoToStoreData(miniStoreData);
        
        // With too little hard currency, the mini store opens at the "extra_card" placement, and
        // onComplete receives false from the store's completion; the purchase is not retried.
        EventManager.Trigger(EventKeys.GoToStore, eventData, true);
    }

    public static GrantedRewards GrantBonusCard(Model.ItemsToGrant adCardRewards)
    {
        var giftBoxTransaction = LoggingDataHelper.GetLastGiftBoxTransaction();
        // Uses the same transaction tagging as the spend path, but under the receive event name.
        var transactionData = new TransactionData("gift_box_bonus_card_receive", 
                                                  giftBoxTransaction.Source);
        transactionData.Data
            .SetGiftbox(giftBoxTransaction.Data.SafeGetString("giftbox"))
            .SetMatchId(giftBoxTransaction.Data.SafeGetString("match_id"))
            .SetBoxId(giftBoxTransaction.Data.SafeGetString("box_id"))
            .SetLocation(giftBoxTransaction.Data.SafeGetString("location"))
            .SetEventClass(LoggingDataHelper.GetLastGiftBoxTransactionSourceEventClass())
            .SetEventReference(LoggingDataHelper.GetLastGiftBoxTransactionSourceEventReference());
        
        return Millionaire.Instance.User.Grant(adCardRewards, transactionData);
    }
}
