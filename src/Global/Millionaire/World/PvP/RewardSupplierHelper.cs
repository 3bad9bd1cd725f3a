/*
 * Works out PvP gift box and soft currency rewards from the question tiers a player reached. Soft
 * currency adds up each tier's amount up to an index. A gift box is found by walking back from an
 * index to the nearest tier that has a reward tier. The match result chooses between the top
 * reward, the tie rule and the progress rule.
 */
using System.Collections.Generic;
using Model;

namespace Game
{
    public static class RewardSupplierHelper
    {
        public static string GetPvPGiftBoxReward(BasePvPMode.MatchResult result, int lastCorrectlyAnsweredQuestionIdx,
                                                 List<QuestionTierInfo> tierInfos)
        {
            switch (result)
            {
                case BasePvPMode.MatchResult.VersusCorrectTieOnLastQuestion:
                case BasePvPMode.MatchResult.VersusWinOnLastQuestion:
                {
                    return GetTopGiftBoxRewardReference(tierInfos);
                }

                case BasePvPMode.MatchResult.VersusTie:
                {
                    return GetTieGiftBoxRewardReference(lastCorrectlyAnsweredQuestionIdx, tierInfos);
                }

                case BasePvPMode.MatchResult.None:
                case BasePvPMode.MatchResult.VersusLoss:
                case BasePvPMode.MatchResult.ClimbWin:
                case BasePvPMode.MatchResult.ClimbLoss:
                {
                    return GetGiftBoxRewardReferenceFromRewardTierProgress(lastCorrectlyAnsweredQuestionIdx, tierInfos);
                }

                default:
                    return null;
            }
        }

        /// <summary>
        /// Adds up the soft currency of tiers 0 through tierIndex inclusive. An index of -1 gives
        /// 0, and tiers 10, 20 and 30 with index 1 give 30.
        /// </summary>
        public static int GetSoftCurrencyRewardFromTierProgress(int tierIndex, List<QuestionTierInfo> tierInfo)
        {
            int rewardsSum = 0;
            for (int i = 0; i <= tierIndex; i++)
            {
                rewardsSum += tierInfo[i].SoftCurrencyAmount;
            }
            return rewardsSum;
        }

        public static int GetTopSoftCurrencyReward(List<QuestionTierInfo> tierInfo)
        {
            return tierInfo.Map(tier => tier.SoftCurrencyAmount).Reduce((sum, amount) => sum + amount);
        }

        /// <summary>
        /// Walks back from tierIndex to tier 0 and returns the gift box of the first tier with a
        /// reward tier. It returns null if none is found or if tierIndex is below 0.
        /// </summary>
        static string GetGiftBoxRewardReferenceFromRewardTierProgress(int tierIndex, List<QuestionTierInfo> tierInfo)
        {
            string gift = null;

            for (int i = tierIndex; i >= 0; i--)
            {
                RewardTier rewardTier = tierInfo[i].RewardTier;
                if (rewardTier != null)
                {
                    gift = rewardTier.GiftBoxReference;
                    break;
                }
            }

            return gift;
        }

        static string GetTopGiftBoxRewardReference(List<QuestionTierInfo> tierInfo)
        {
            return GetGiftBoxRewardReferenceFromRewardTierProgress(tierInfo.Count - 1, tierInfo);
        }

        /// <summary>
        /// If nothing is found at or below the reached tier, it looks one tier higher. So with the
        /// last correct index at 2 and the only reward tier at 3, a tie still gets tier 3's box.
        /// </summary>
        static string GetTieGiftBoxRewardReference(int tierIndex, List<QuestionTierInfo> tierInfos)
        {
            string gift = GetGiftBoxRewardReferenceFromRewardTierProgress(tierIndex, tierInfos)
                          ?? GetGiftBoxRewardReferenceFromRewardTierProgress(tierIndex + 1, tierInfos);

            return gift;
        }
    }
}
