/*
 * Holds one tier's fixed facts, set by the constructor, plus rewards filled in afterwards. Soft
 * currency and collection event points, each with a running total, stay 0 until SetSoftCurrency or
 * SetCollectionEventPoints is called. SetIsSafe changes what GetMilestoneIndex returns for this
 * tier and for every later tier in the same ladder.
 */
using System.Collections.Generic;

namespace Model
{
    // One rung of the money ladder: its question, its prize, whether it is a safe milestone and what it rewards.
    public class QuestionTierInfo
    {
        public QuestionTierInfo(int tierIdx, Question question, int cashAmount, RewardTier rewardTier, bool isSafe, bool isLastQuestion)
        {
            TierIdx = tierIdx;
            Question = question;
            CashAmount = cashAmount;
            RewardTier = rewardTier;
            IsSafe = isSafe;
            IsLastQuestion = isLastQuestion;
        }

        public int TierIdx { get; private set; }
        public Question Question { get; private set; }
        public int CashAmount { get; private set; }
        public RewardTier RewardTier { get; private set; }
        public bool IsSafe { get; private set; }
        public bool IsLastQuestion { get; private set; }
        /// <summary>
        /// The cumulative amounts are the caller's running totals up the ladder; this class stores
        /// them and never computes them.
        /// </summary>
        public int SoftCurrencyAmount { get; private set; }
        public int CumulativeSoftCurrencyAmount { get; private set; }
        public int CollectionEventPoints { get; private set; }
        public int CumulativeCollectionEventPoints { get; private set; }

        public void SetIsSafe(bool isSafe)
        {
            IsSafe = isSafe;
        }

        public void SetRewardTier(RewardTier rewardTier)
        {
            RewardTier = rewardTier;
        }

        public void SetSoftCurrency(int amount, int cumulativeAmount)
        {
            SoftCurrencyAmount = amount;
            CumulativeSoftCurrencyAmount = cumulativeAmount;
        }

        public void SetCollectionEventPoints(int points, int cumulativePoints)
        {
            CollectionEventPoints = points;
            CumulativeCollectionEventPoints = cumulativePoints;
        }

        // Index of this tier among the ladder's safe tiers (0 for the first milestone), or -1 when it is not safe.
        public int GetMilestoneIndex(List<QuestionTierInfo> tierInfos)
        {
            if (!IsSafe)
            {
                return -1;
            }

            // Counts the safe tiers listed before this one. For example, with safe tiers at
            // positions 4 and 9, tier 9 counts tier 4 and returns 1.
            int milestoneIndex = 0;
            foreach (QuestionTierInfo tierInfo in tierInfos)
            {
                // Matching is by reference. If this tier is not in the list, the loop runs to the
                // end and returns the count of every safe tier.
                if (tierInfo == this)
                {
                    break;
                }
                if (tierInfo.IsSafe)
                {
                    milestoneIndex++;
                }
            }
            return milestoneIndex;
        }
    }
}
