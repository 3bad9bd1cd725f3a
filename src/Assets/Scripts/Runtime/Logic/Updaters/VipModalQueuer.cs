/*
 * When the game moves to results, queues at most one VIP modal. The milestone-at-silver targeted
 * message is chosen when the player qualifies; otherwise a VIP purchase or renewal upsell is
 * queued if it applies. Qualification needs exactly three gift box tiers, used in ladder order as
 * first, second and third.
 */
using System.Collections.Generic;
//using Millionaire;
using Model;
using UnityEngine;

namespace Game {
    public class VipModalQueuer : DefaultLogicSubscriber {
        public
        VipModalQueuer() {}

        public override void
        TransitionToResults(Logic logic, ResultsData resultsData)
        {
            if (this.ShouldShowTargetedMessageForMilestoneAtSilver(logic, resultsData)) {
                this.QueueMilestoneAtSilverTargetedMessage(logic, resultsData);
            } else {
                QueueVipUpsellModalIfApplicable(ref resultsData);
            }
        }

        void
        QueueVipUpsellModalIfApplicable(ref ResultsData resultsData)
        {
            bool promptUserToPurchaseFirstVIPPeriod = VIPHelper.ShouldUpsellVIPPurchaseOnGameEnd(Millionaire.Instance.User);
            bool promptUserRenewVIP = VIPHelper.ShouldShowVIPRenewPrompt;

            // When neither prompt applies, no action is queued.
            if (!promptUserToPurchaseFirstVIPPeriod && !promptUserRenewVIP) {
                return;
            }

            Purchase purchase = VIPHelper.GetSimpleVIPPurchase();
            // Without a purchasable product, no upsell is queued even if a prompt applies.
            if (purchase == null) {
                return;
            }

            // When both prompts apply, renewal wins, setting both the Renew type and the
            // RenewPrompt reason.
            VipUpsellModalData vipUpsellModalData = new VipUpsellModalData(
                promptUserRenewVIP ? VipUpsellModal.Type.Renew : VipUpsellModal.Type.Default,
                promptUserRenewVIP ? VipUpsellModal.ShowReason.RenewPrompt : VipUpsellModal.ShowReason.UpsellPrompt,
                purchase.PriceString(),
                VIPPurchaseData.ForPaidProduct(purchase));
            
            resultsData.EnqueueAdditionalAction(new VipUpsellModalResultsAction(vipUpsellModalData));
        }

        bool
        ShouldShowTargetedMessageForMilestoneAtSilver(Logic logic, ResultsData resultsData)
        {
            if (!VIPTargetedMessagingHelper.EligibleToShowTargetedMessageForBenefitType(VIPBenefit.Types.MilestoneAtSilverBox)) {
                return false;
            }

            // Walk-aways never qualify.
            if (logic.ActiveQuestion.Result == QuestionResult.WalkAway) {
                return false;
            }

            List<QuestionTierInfo> giftboxRewardTiers = this.GetGiftboxRewardTiers(logic);
            // Ladders with more or fewer than three gift box tiers never qualify.
            if (giftboxRewardTiers.Count < 3) {
                return false;
            }

            if (giftboxRewardTiers.Count > 3) {
                return false;
            }

            // The last correct index must be at least the second gift tier's index and below the
            // third's.
            bool correctlyAnsweredAllQuestionsUpToSilverBox =
                logic.LastCorrectlyAnsweredQuestionIndex >= giftboxRewardTiers[1].TierIdx &&
                logic.LastCorrectlyAnsweredQuestionIndex < giftboxRewardTiers[2].TierIdx;

            int minTiersPastBronzeToPayoutBonus =
                SettingsStore.GetInt("vip_targeted_messaging.milestone_at_silver.min_tiers_to_drop_down_to_trigger");

            // It must also sit at least the configured number of tiers past the first gift tier.
            // For example, with tiers 4, 9 and 14 and a setting of 3, a last correct index of 11
            // qualifies, but 14 does not.
            if (correctlyAnsweredAllQuestionsUpToSilverBox &&
                logic.LastCorrectlyAnsweredQuestionIndex >= giftboxRewardTiers[0].TierIdx + minTiersPastBronzeToPayoutBonus) {
                return true;
            }
            
            return false;
        }

        void
        QueueMilestoneAtSilverTargetedMessage(Logic logic, ResultsData resultsData)
        {
            // The bonus stays null unless the player is eligible for a retroactive bonus.
            ItemAmountWithData retroactiveBonus = null;
            if (VIPTargetedMessagingHelper.EligibleForRetroactiveBonusForBenefitType(VIPBenefit.Types.MilestoneAtSilverBox)) {
                retroactiveBonus = this.GetMilestoneAtSilverRetroactiveBonusAmount(logic);
            }

            var action = new VipTargetedMessageModalResultsAction(
                VIPBenefit.Types.MilestoneAtSilverBox, retroactiveBonus, resultsData.Stage.Reference,
                VelrilixServices.SingletonMonoBehaviour<MillionaireLogger>.Instance.MatchId);
            
            resultsData.EnqueueAdditionalAction(action);
        }

        ItemAmountWithData
        GetMilestoneAtSilverRetroactiveBonusAmount(Logic logic)
        {
            List<QuestionTierInfo> giftboxRewardTiers = this.GetGiftboxRewardTiers(logic);

            // Returns null unless there are exactly three gift box tiers.
            if (giftboxRewardTiers.Count != 3) {
                return null;
            }

            // The bonus is the cumulative soft currency between the first and second gift tiers;
            // for example, 32000 minus 1000 gives 31000.
            int softCurrencyAmount = giftboxRewardTiers[1].CumulativeSoftCurrencyAmount -
                                     giftboxRewardTiers[0].CumulativeSoftCurrencyAmount;
            return new ItemAmountWithData("soft_currency", softCurrencyAmount);
        }

        /// <summary>
        /// Gift box tiers are those with a reward tier that has a non-empty gift box reference;
        /// FindAll keeps their ladder order.
        /// </summary>
        List<QuestionTierInfo>
        GetGiftboxRewardTiers(Logic logic) =>
            logic.TierInfos.FindAll(tierInfo => tierInfo.RewardTier != null && !string.IsNullOrEmpty(tierInfo.RewardTier.GiftBoxReference));
    }
}
