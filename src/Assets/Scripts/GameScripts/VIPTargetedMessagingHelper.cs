/*
 * Decides when to show a VIP message about one benefit, shows it, and can grant a retroactive
 * bonus worth what VIP would have added. Benefits always come from the configured paid VIP
 * product's tier, not from the player's own tier. Per-benefit history in
 * PlayerVIPTargetedMessagingTracker, the last shown time and the actions since then, works
 * together with the global upsell cooldown to decide eligibility. RecordGamePlayed and
 * RecordCoinPurchaseMade count actions, and the modal's first callback stamps the shown time. Both
 * the vip and vip_targeted_modals tests must be active.
 */
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using System.Linq;
using Model;

public static class VIPTargetedMessagingHelper
{
    public static bool DebugDisableAllRetroactiveBonuses { get; set; }

    /// <summary>
    /// Rebuilt on each access, so a change to the purchase setting takes effect at once.
    /// </summary>
    private static VIPPurchaseData VIPPurchaseToDisplayMessagingFor => VIPPurchaseData.ForPaidProduct(VIPHelper.GetSimpleVIPPurchase());
    
    private static bool ABEnabled => ABTests.IsActive("vip_targeted_modals") && ABTests.IsActive("vip");
    
    public static bool EligibleToShowTargetedMessageForBenefitType(VIPBenefit.Types type)
    {
        if (!ABEnabled) { return false; }
        var allBenefits = VIPPurchaseToDisplayMessagingFor.VipProduct.VIPTier.Benefits.ToList();

        // True when at least one benefit of this type passes the per-benefit check.
        return allBenefits.Map(benefit => benefit.Type == type && EligibleToShowTargetedMessageForBenefit(benefit)).AnyTrue();
    }

    public static bool EligibleForRetroactiveBonusForBenefitType(VIPBenefit.Types type)
    {
        if (!ABEnabled || DebugDisableAllRetroactiveBonuses) { return false; }
        var allBenefits = VIPPurchaseToDisplayMessagingFor.VipProduct.VIPTier.Benefits.ToList();
        
        // Also needs that same benefit's ApplyRetroactively flag; the debug switch above forces
        // false.
        return allBenefits.Map(benefit => benefit.Type == type &&
                                          EligibleToShowTargetedMessageForBenefit(benefit) &&
                                          benefit.TargetedMessagingData.ApplyRetroactively).AnyTrue();
    }

    public static VIPBenefit GetBenefitThatWillBeUsedForTargetedMessageOfType(VIPBenefit.Types type)
    {
        if (!ABEnabled) { return null; }
        
        var allBenefits = VIPPurchaseToDisplayMessagingFor.VipProduct.VIPTier.Benefits.ToList();

        var eligibleBenefits = allBenefits.FindAll(benefit => benefit.Type == type && EligibleToShowTargetedMessageForBenefit(benefit));

        // The tie-break takes the first eligible benefit in the tier's order.
        return eligibleBenefits.IsEmpty() ? null : BreakTieIfMultipleBenefitsOfSameTypeAreEligibleToShow(eligibleBenefits);
    }

    public static void ShowTargetedMessageModalForBenefitType(VIPBenefit.Types type, UnityAction onComplete = null, ItemAmountWithData retroactiveBonusAmount = null, string stageRef = null, string matchId = null)
    {
        // Each early exit still calls onComplete, so the caller's flow continues without a modal.
        if (!ABEnabled || !VIPHelper.ShouldShowVIPPurchaseInStore)
        {
            onComplete.SafeInvoke();
            return;
        }
        
        var benefit = GetBenefitThatWillBeUsedForTargetedMessageOfType(type);
        
        if (benefit == null || !EligibleToShowTargetedMessageForBenefit(benefit))
        {
            onComplete.SafeInvoke();
            return;
        }

        // The bonus reaches the modal only when the benefit allows it and the amount is positive;
        // otherwise the modal gets null.
        var entitledToRetroactiveBonus = benefit.TargetedMessagingData.ApplyRetroactively &&
                                         retroactiveBonusAmount != null &&
                                         retroactiveBonusAmount.Amount > 0;

        // The first callback records the shown time. The second grants the bonus, when the player
        // is entitled to it, before completing. The last two only complete.
        var data = new VipTargetedMessageModal.Data(benefit,
            VIPPurchaseToDisplayMessagingFor,
            entitledToRetroactiveBonus ? retroactiveBonusAmount : null, () =>
            {
                RecordMessageShownForBenefitType(type);
            }, () =>
            {
                if (entitledToRetroactiveBonus)
                {
                    GrantRetroactiveBonusAmountAndShowRewardsView(retroactiveBonusAmount, () =>
                    {
                        onComplete.SafeInvoke();
                    }, stageRef, matchId);
                }
                else
                {
                    onComplete.SafeInvoke();
                }
            }, () =>
            {
                onComplete.SafeInvoke();
            }, () =>
            {
                onComplete.SafeInvoke();
            });
        
        EventManager.Trigger(EventKeys.ShowVipTargetedMessageModal, data, true);
    }

    public static void ShowTargetedMessageModalForBonusCoinsInShopIfApplicable(Purchase purchase)
    {
        // Only purchases that aren't LTOs and whose output, with bonuses, includes soft_currency
        // get this message.
        if (!EligibleToShowTargetedMessageForBenefitType(VIPBenefit.Types.BonusCoinsFromShop)) { return; }

        var user = Millionaire.Instance.User;

        if (purchase.IsLTO || !purchase.GetOutputWithBonuses(user).ToList().Contains(item => item.ItemReference == "soft_currency"))
        {
            return;
        }

        ItemAmountWithData retroactiveBonusAmount = null;

        if (EligibleForRetroactiveBonusForBenefitType(VIPBenefit.Types.BonusCoinsFromShop))
        {
            var benefit = GetBenefitThatWillBeUsedForTargetedMessageOfType(VIPBenefit.Types.BonusCoinsFromShop);
            // Sums the soft_currency from the output with only the VIP bonus applied; e.g. entries
            // of 100 and 50 give 150, and none gives the seed 0.
            var totalBonusSoftCurrency = purchase.GetOutputWithOnlyVipBonus(user, benefit)
                .ToList().FindAll(item => item.ItemReference == "soft_currency")
                .Map(item => item.Amount).Reduce((a, b) => a + b, 0);
            
            retroactiveBonusAmount = new ItemAmountWithData("soft_currency", totalBonusSoftCurrency);
        }
        
        // Passes no onComplete, so nothing waits on the modal.
        ShowTargetedMessageModalForBenefitType(VIPBenefit.Types.BonusCoinsFromShop, null, retroactiveBonusAmount);
    }

    public static void RecordGamePlayed()
    {
        // A played game counts as one action toward the cooldown of the milestone-at-silver-box
        // message.
        RecordActionCompleteForBenefitType(VIPBenefit.Types.MilestoneAtSilverBox);
    }

    public static void RecordCoinPurchaseMade()
    {
        RecordActionCompleteForBenefitType(VIPBenefit.Types.BonusCoinsFromShop);
    }

    public static void DebugResetTargetedMessagingTracking()
    {
        PlayerVIPTargetedMessagingTracker.Reset();
    }

    private static void RecordMessageShownForBenefitType(VIPBenefit.Types type)
    {
        if (!ABEnabled) { return; }
        
        var allBenefits = VIPPurchaseToDisplayMessagingFor.VipProduct.VIPTier.Benefits.ToList();

        foreach (var benefit in allBenefits)
        {
            if (benefit.Type != type || !BenefitHasTargetedMessagingEnabled(benefit))
            {
                continue;
            }

            // Every enabled benefit of the type gets the same timestamp, not just the one the
            // modal showed.
            PlayerVIPTargetedMessagingTracker.RecordTargetedMessageShownForBenefit(benefit.Reference, SystemTime.Now);
        }
    }

    private static void RecordActionCompleteForBenefitType(VIPBenefit.Types type)
    {
        if (!ABEnabled) { return; }
        
        var allBenefits = VIPPurchaseToDisplayMessagingFor.VipProduct.VIPTier.Benefits.ToList();

        foreach (var benefit in allBenefits)
        {
            if (benefit.Type != type || !BenefitHasTargetedMessagingEnabled(benefit))
            {
                continue;
            }

            // Each enabled benefit of the type gets the action counted, so benefits of the same
            // type share progress.
            PlayerVIPTargetedMessagingTracker.RecordActionCompleteForBenefit(benefit.Reference);
        }
    }

    /// <summary>
    /// Rejects the benefit when the A/B tests are off, VIP isn't purchasable, a renew prompt is
    /// due, the benefit isn't in the configured tier, its messaging is off, or the global cooldown
    /// is running. The renew check also runs the expiry tracking with its side effects.
    /// </summary>
    private static bool EligibleToShowTargetedMessageForBenefit(VIPBenefit benefit)
    {
        if (!ABEnabled ||
            !VIPHelper.ShouldShowVIPPurchaseInStore ||
            VIPHelper.ShouldShowVIPRenewPrompt ||
            !VIPPurchaseToDisplayMessagingFor.VipProduct.VIPTier.Benefits.ToList().Contains(benefit) ||
            !BenefitHasTargetedMessagingEnabled(benefit) ||
            !VIPHelper.GlobalUpsellCooldownHasPassed)
        {
            return false;
        }
        
        DateTime lastTimeMessageShown = PlayerVIPTargetedMessagingTracker.GetMessageLastShownTimeForBenefit(benefit.Reference);
        
        // After the first showing both must hold: the cooldown time strictly passed, and at least
        // the required actions done. E.g. with a 1-day cooldown and 3 actions, a message shown two
        // days ago with 2 games since stays hidden.
        int actionsCompletedForBenefitSinceLastMessageShown = PlayerVIPTargetedMessagingTracker.GetNumActionsCompletedForBenefitSinceMessageLastShown(benefit.Reference);

        // User has never been shown the targeted message for this benefit, so it should be shown
        if (lastTimeMessageShown == DateTime.MinValue || lastTimeMessageShown == default(DateTime))
        {
            return true;
        }

        // Time since the message was last shown is greater than the time cooldown for this benefit and the player has done the required action the required amount of times
        return lastTimeMessageShown + benefit.TargetedMessagingData.CooldownTime < SystemTime.Now && !(benefit.TargetedMessagingData.CooldownActionsCompleted > actionsCompletedForBenefitSinceLastMessageShown);
    }

    private static bool BenefitHasTargetedMessagingEnabled(VIPBenefit benefit)
    {
        // A benefit without messaging data counts as disabled instead of failing on a null read.
        return benefit.TargetedMessagingData != null && benefit.TargetedMessagingData.Enabled;
    }

    private static VIPBenefit BreakTieIfMultipleBenefitsOfSameTypeAreEligibleToShow(List<VIPBenefit> eligibleBenefits)
    {
        return eligibleBenefits.First();
    }

    private static void GrantRetroactiveBonusAmountAndShowRewardsView(ItemAmountWithData bonusAmount, UnityAction onComplete, string stageRef = null, string matchId = null)
    {
        // Logged under the configured paid product's name at key_moment_modal; the stage and match
        // are added only when given.
        var transaction = new TransactionData("vip_bonus_reward", VIPPurchaseToDisplayMessagingFor.ProductNameForLogging);
        transaction.Data.SetLocation("key_moment_modal");

        if (!string.IsNullOrEmpty(stageRef))
        {
            transaction.Data.SetStage(stageRef);
        }

        if (!string.IsNullOrEmpty(matchId))
        {
            transaction.Data.SetMatchId(matchId);
        }
        
        var grantedRewards = Millionaire.Instance.User.Grant(bonusAmount, transaction);

        // Currency grants open the item claim modal with a translated title, and other items open
        // the obtain rewards view; both receive onComplete.
        if (bonusAmount.Item.Type == Item.Types.Currency)
        {
            var title = (string)TranslationStore.Get("vip.targeted_messaging.retroactive_bonus_grant.item_claim_modal.title");
            var data = new ItemClaimModal.Data(title, grantedRewards, onComplete: onComplete);
            EventManager.Trigger(EventKeys.ShowItemClaimModal, data, true);
        }
        else
        {
            var data = new View.ObtainRewardsView.Data(grantedRewards, onClose: () => onComplete.SafeInvoke());
            EventManager.Trigger(EventKeys.ShowObtainRewardsView, data, true);
        }
    }
}
