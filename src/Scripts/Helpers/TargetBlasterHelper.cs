/*
 * Runs a flash event's tier ladder: each round compares correct answers with the current tier's
 * target, then advances, holds or resets progress, grants a tier reward when that tier is
 * unclaimed, and applies the configured behaviour after the last tier. Update returns the outcome
 * in a ResultsData that SaveStreakProgress can take afterwards to pay the save cost and put
 * progress back at the tier that was lost. Progress holds the current tier, and AppliedProgress,
 * advanced by ApplyProgress after a grant, marks the first unclaimed reward.
 */
using System;
using Model;
using UnityEngine;

public static class TargetBlasterHelper
{
    public struct ResultsData
    {
        public int OldTierIndex;
        public int NewTierIndex;
        public int TotalTiers;
        public bool TierSaved;
        public bool Won;
        public FinalTierCompleteBehaviour FinalTierCompleteBehaviour;
        public int TimesCompletedFinalTier;

        public GrantedRewards GrantedRewards;

        /// <summary>
        /// True only for a win from the last tier index with a final-tier behaviour applied; e.g.
        /// with 5 tiers OldTierIndex must be 4 or more.
        /// </summary>
        public bool WonFinalTier { get { return Won && OldTierIndex >= TotalTiers - 1 && FinalTierCompleteBehaviour != FinalTierCompleteBehaviour.None; } }
    }

    /// <summary>
    /// Settings values matched in ApplyFinalTierCompleteLogic; any other value leaves the behaviour
    /// None.
    /// </summary>
    public const int FINAL_TIER_BEHAVIOUR_RESET_PROGRESS = 0;
    public const int FINAL_TIER_BEHAVIOUR_MAINTAIN_TOP = 1;
    public const int FINAL_TIER_BEHAVIOUR_END_EVENT = 2;

    public enum FinalTierCompleteBehaviour
    {
        None,
        ResetProgress,
        MaintainTopPosition,
        EndEvent
    }

    public const string SAVE_COST_ITEM = "hard_currency";

    public static bool ResetTierOnLoss
    {
        get
        {
            return SettingsStore.GetBool("target_blaster.reset_tier_on_loss");
        }
    }

    public static bool ResetRewardsOnLoss
    {
        get
        {
            return SettingsStore.GetBool("target_blaster.reset_rewards_on_loss");
        }
    }

    public static int FinalTierCompleteBehaviourSetting
    {
        get
        {
            return SettingsStore.GetInt("target_blaster.final_tier_complete_behaviour");
        }
    }

    public static int GetCurrentTierIndex(FlashEvent targetBlasterEvent, bool clamp = false)
    {
        // Unclamped, progress can reach the tier count after the last tier; clamping keeps a valid
        // array index, e.g. progress 5 with 5 tiers gives 4.
        return clamp ? Mathf.Clamp(targetBlasterEvent.Progress.Progress, 0, targetBlasterEvent.TargetBlasterTiers.Length - 1) : targetBlasterEvent.Progress.Progress;
    }

    public static TargetBlasterTier GetCurrentTier(FlashEvent targetBlasterEvent)
    {
        return targetBlasterEvent.TargetBlasterTiers[GetCurrentTierIndex(targetBlasterEvent, clamp: true)];
    }

    public static int FirstUnclaimedRewardIndex(FlashEvent targetBlasterEvent)
    {
        // Clamped to the tier count rather than count - 1, so a value equal to the count means
        // every reward has been claimed.
        return Mathf.Clamp(targetBlasterEvent.Progress.AppliedProgress, 0, targetBlasterEvent.TargetBlasterTiers.Length);
    }

    public static long GetSaveCost(FlashEvent targetBlasterEvent, int index)
    {
        return targetBlasterEvent.TargetBlasterTiers[index].SaveCost;
    }

    public static bool UserCanAffordSaveCost(User user, FlashEvent targetBlasterEvent, int index)
    {
        return user.CanAfford(SAVE_COST_ITEM, targetBlasterEvent.TargetBlasterTiers[index].SaveCost);
    }

    public static ResultsData Update(int numberOfQuestionsAnsweredCorrectly, FlashEvent targetBlasterEvent, User user)
    {
        var resultsData = new ResultsData();
        resultsData.FinalTierCompleteBehaviour = FinalTierCompleteBehaviour.None;
        resultsData.TotalTiers = targetBlasterEvent.TargetBlasterTiers.Length;
        // Progress must already be a valid tier index here, since it is used unclamped to index
        // the tiers.
        resultsData.OldTierIndex = GetCurrentTierIndex(targetBlasterEvent);
        var currentTier = targetBlasterEvent.TargetBlasterTiers[resultsData.OldTierIndex];
        resultsData.Won = numberOfQuestionsAnsweredCorrectly >= currentTier.Target;

        // All progress and grant changes are made inside one transaction and committed together.
        using (var transaction = new Transaction())
        {
            if (resultsData.Won)
            {
                targetBlasterEvent.Progress.AddProgress(1);
                resultsData.NewTierIndex = resultsData.OldTierIndex + 1;

                // Grants only when this tier's reward is unclaimed, so replaying tiers after a
                // reset that kept rewards grants nothing; e.g. old index 1 with AppliedProgress 3
                // skips the grant.
                if (resultsData.OldTierIndex >= FirstUnclaimedRewardIndex(targetBlasterEvent))
                {
                    var data = new TransactionData("event_tier_reward_claim", targetBlasterEvent.GetLoggingReference());
                    data.Data.SetEventClass(targetBlasterEvent.GetLoggingClass());
                    data.Data.SetPointsEarned(currentTier.Target);
                    data.Data.SetRewardTier(resultsData.OldTierIndex + 1);
                    // TimesCompletedFinalTier is filled in only after the transaction, so this
                    // logs 1; the loop count goes into SetTime.
                    data.Data.SetRank(resultsData.TimesCompletedFinalTier + 1);
                    data.Data.SetTime(targetBlasterEvent.Progress.CurrentTierLoop + 1);
                    resultsData.GrantedRewards = user.Grant(currentTier.Reward, data);
                    targetBlasterEvent.Progress.ApplyProgress();
                }

                // If won last tier, apply final tier complete logic.
                if (resultsData.NewTierIndex >= targetBlasterEvent.TargetBlasterTiers.Length)
                {
                    ApplyFinalTierCompleteLogic(ref resultsData, targetBlasterEvent);
                }
            }
            else
            {
                // A loss drops to tier 0 only when this setting is on, and ResetRewardsOnLoss then
                // picks whether claimed rewards reset too.
                if (ResetTierOnLoss)
                {
                    ResetTierProgress(ref resultsData, targetBlasterEvent, ResetRewardsOnLoss);
                }
                else
                {
                    resultsData.NewTierIndex = resultsData.OldTierIndex; // No change to tier on loss
                }
            }

            transaction.Commit();
        }

        // Read after commit so it includes any loop increment from the final-tier logic.
        resultsData.TimesCompletedFinalTier = targetBlasterEvent.Progress.CurrentTierLoop;

        return resultsData;
    }

    /// <summary>
    /// Pays the tier's save cost and puts progress back at OldTierIndex, marking TierSaved. Returns
    /// unchanged when the user can't afford the cost or when a loss does not reset the tier, since
    /// progress then already sits at OldTierIndex.
    /// </summary>
    public static void SaveStreakProgress(ref ResultsData resultsData, FlashEvent targetBlasterEvent, User user, Stage stage)
    {
        var oldIndex = resultsData.OldTierIndex;
        var currentTier = targetBlasterEvent.TargetBlasterTiers[oldIndex];

        if (!UserCanAffordSaveCost(user, targetBlasterEvent, oldIndex))
        {
            return;
        }

        if (!ResetTierOnLoss)
        {
            return;
        }

        var transactionData = new TransactionData("streak_saver_spend", stage.Reference);
        transactionData.Data.SetTier(oldIndex + 1);
        using (var transaction = new Transaction())
        {
            user.Consume(SAVE_COST_ITEM, transactionData, currentTier.SaveCost);
            targetBlasterEvent.Progress.OverWriteProgressAndApply(oldIndex);

            resultsData.NewTierIndex = oldIndex;
            resultsData.TierSaved = true;

            transaction.Commit();
        }
    }

    static void ApplyFinalTierCompleteLogic(ref ResultsData resultsData, FlashEvent targetBlasterEvent)
    {
        // Each matched case sets the behaviour that WonFinalTier checks; for an unmatched setting
        // NewTierIndex stays OldTierIndex + 1.
        switch (FinalTierCompleteBehaviourSetting)
        {
            case FINAL_TIER_BEHAVIOUR_RESET_PROGRESS:
                resultsData.FinalTierCompleteBehaviour = FinalTierCompleteBehaviour.ResetProgress;
                // Uses the same reset as a loss with ResetRewardsOnLoss on.
                ResetTierProgress(ref resultsData, targetBlasterEvent, true);
                break;

            case FINAL_TIER_BEHAVIOUR_MAINTAIN_TOP:
                resultsData.FinalTierCompleteBehaviour = FinalTierCompleteBehaviour.MaintainTopPosition;
                // Stays on the last tier, so the next win takes this final-tier path again.
                resultsData.NewTierIndex = resultsData.OldTierIndex;
                targetBlasterEvent.Progress.OverWriteProgressAndApply(resultsData.OldTierIndex);
                break;

            case FINAL_TIER_BEHAVIOUR_END_EVENT:
                resultsData.FinalTierCompleteBehaviour = FinalTierCompleteBehaviour.EndEvent;
                resultsData.NewTierIndex = resultsData.OldTierIndex;
                targetBlasterEvent.Progress.SetFinished();
                break;
        }

        // Counted for every final-tier completion, whichever behaviour applied.
        targetBlasterEvent.Progress.CurrentTierLoop++;
    }

    static void ResetTierProgress(ref ResultsData resultsData, FlashEvent targetBlasterEvent, bool resetRewards)
    {
        resultsData.NewTierIndex = 0;

        // NewTierIndex is 0 either way; resetRewards only picks between the two progress overwrite
        // calls.
        if (resetRewards)
        {
            targetBlasterEvent.Progress.OverWriteProgressAndApply(0);
        }
        else
        {
            targetBlasterEvent.Progress.OverwriteProgressToZero();
        }
    }
}
