/*
 * Turns an event's accumulated progress into grants of the event's expert. ApplyPoints repeatedly
 * subtracts the current tier's BasePoints from progress, grants the expert once per pass inside a
 * transaction, and counts the loops completed; GetExpert finds that expert from the first reward
 * tier. Tier 0 is used until the expert is owned, and every later pass uses tier 1. Remaining
 * progress is then applied, and one add-points transaction is logged against the progress values
 * taken before the loop.
 */
using Model;

public static class ExpertEventHelper
{
    /// <summary>
    /// Claim rewards according to the current tier <code>evnt</code>.
    /// </summary>
    /// <returns>number of completed loop</returns>
    public static int ApplyPoints(CollectionEvent evnt)
    {
        if (evnt.Progress.UnAppliedProgress < 0)
            return 0;

        var expert = GetExpert(evnt);
        // A player who already owns the expert starts on tier 1, so the first-tier grant is
        // skipped; RewardTiers must hold at least two entries.
        var tierIndex = PlayerExpertStore.IsExpertOwned(expert.Reference) ? 1 : 0;
        var loopedCount = 0;
        
        // These values are captured before any grant so that the log call at the end can report
        // progress as it was before and after.
        var oldAppliedProgress = evnt.Progress.AppliedProgress;
        var oldUnappliedProgress = evnt.Progress.UnAppliedProgress;
        // Example: progress 250, tier 0 BasePoints 100, tier 1 BasePoints 80, expert not owned.
        // The tier 0 pass leaves 150 and counts no loop, the tier 1 pass leaves 70 and counts one
        // loop, then the loop stops because 70 < 80, and the method returns 1.
        while (evnt.Progress.Progress >= evnt.RewardTiers[tierIndex].BasePoints)
        {
            var data = new TransactionData("event_tier_reward_claim", evnt.GetLoggingReference());
            data.Data
                .SetEventClass(evnt.GetLoggingClass())
                .SetRank(1)
                .SetTier(evnt.Progress.CurrentTierLoop + 1)
                .SetRewardTier(tierIndex)
                .SetPointsEarned(evnt.RewardTiers[tierIndex].BasePoints)
                .SetTime(evnt.Progress.CurrentTierLoop + 1);
            using (var t = new Transaction())
            {
                // Only tier 1 passes count as completed loops; the one-time tier 0 unlock does
                // not.
                if (tierIndex == 1)
                {
                    evnt.Progress.CurrentTierLoop++;
                    loopedCount++;
                }

                // The remainder after this tier's cost is written back and applied in the same
                // transaction as the grant, so progress and the granted item stay in step.
                evnt.Progress.OverWriteProgressAndApply(evnt.Progress.Progress - evnt.RewardTiers[tierIndex].BasePoints);
                Millionaire.Instance.User.UnsafeGrant(expert.Reference, data);
                t.Commit();
            }

            // unlock expert at end of 1st tier, before moving to 2nd tier
            tierIndex = 1;
        }

        // Applies any progress the loop left unapplied, including the case where the loop never
        // ran.
        evnt.Progress.ApplyProgress();
        
        var dataForLogging = new TransactionData("event_add_pts", evnt.GetLoggingReference());
        dataForLogging.Data
            .SetEventClass(evnt.GetLoggingClass())
            .SetTier(evnt.CurrentRewardBucket)
            .SetRewardTier(tierIndex)
            .SetTime(evnt.Progress.CurrentTierLoop);
        VelrilixServices.SingletonMonoBehaviour<MillionaireLogger>.Instance.Transaction(evnt.CollectionPointReference, oldUnappliedProgress, oldAppliedProgress, dataForLogging);

        return loopedCount;
    }

    public static Expert GetExpert(CollectionEvent evnt)
    {
        if (evnt == null || evnt.RewardTiers == null || evnt.RewardTiers.Length < 1 || evnt.RewardTiers[0].Reward == null)
            return null;

        return ExpertStore.Get(evnt.RewardTiers[0].Reward.ItemReference);
    }
}
