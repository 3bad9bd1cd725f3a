/*
 * Builds the end-of-match rewards for the player and opponent from the match result and the
 * question tiers reached. It picks a gift box and a soft currency total, splits both with the
 * opponent on a tie, and then adds XP. Flash-event bonuses for soft currency and XP are added on
 * top of the player's own final amounts.
 */
using Model;

namespace Game
{
    public class PvPRewardSupplier : IRewardSupplier
    {
        BasePvPMode pvpMode;
        Stage stage;
        public PvPRewardSupplier(BasePvPMode pvpMode)
        {
            this.pvpMode = pvpMode;
            stage = pvpMode.Stage;
        }

        public RewardSupplierOutput GetGameEndRewards(Logic logic)
        {
            Rewards playerRewards = new Rewards();
            Rewards opponentRewards = new Rewards();

            string giftBoxRef = GetGiftBoxReward(logic);
            int softCurrency = GetSoftCurrencyReward(logic);

            DistributeRewards(playerRewards, opponentRewards, softCurrency, giftBoxRef);
            AddPlayerXpRewards(playerRewards);

            return new RewardSupplierOutput(playerRewards, opponentRewards);
        }

        void AddPlayerXpRewards(Rewards playerRewards)
        {
            int xp = pvpMode.XpReward;
            playerRewards.Amounts.BaseItemAmounts.Add(new ItemAmountWithData("xp", xp));
            FlashEventRewardHelper.AddBonusXpFromFlashEvent(playerRewards, stage, xp);
        }

        /// <summary>
        /// Ties give both sides the same gift box and split the soft currency by the tie portion
        /// setting. Every other result gives the player the whole box and amount, and the opponent
        /// gets nothing. The flash-event soft currency bonus is based on the player's share after
        /// any split.
        /// </summary>
        void DistributeRewards(Rewards playerRewards, Rewards opponentRewards, int softCurrencyReward, string giftBoxReward)
        {
            int finalSoftCurrencyReward = softCurrencyReward;
            switch (pvpMode.Result)
            {
                case BasePvPMode.MatchResult.VersusCorrectTieOnLastQuestion:
                case BasePvPMode.MatchResult.VersusTie:
                {
                    PvPTieGameRewardsDistributor tieGameRewardsDistributor = new PvPTieGameRewardsDistributor();

                    playerRewards.SetGiftBox(tieGameRewardsDistributor.GetPlayerPortionOfGiftBox(giftBoxReward));
                    opponentRewards.SetGiftBox(tieGameRewardsDistributor.GetOpponentPortionOfGiftBox(giftBoxReward));

                    finalSoftCurrencyReward = tieGameRewardsDistributor.GetPlayerPortionOfSoftCurrency(softCurrencyReward);
                    playerRewards.Amounts.BaseItemAmounts.Add(new ItemAmountWithData("soft_currency",
                                                                                     finalSoftCurrencyReward));
                    opponentRewards.Amounts.BaseItemAmounts.Add(
                        new ItemAmountWithData("soft_currency",
                                               tieGameRewardsDistributor.GetOpponentPortionOfSoftCurrency(softCurrencyReward)));
                    break;
                }

                case BasePvPMode.MatchResult.None:
                case BasePvPMode.MatchResult.VersusWinOnLastQuestion:
                case BasePvPMode.MatchResult.VersusLoss:
                case BasePvPMode.MatchResult.ClimbWin:
                case BasePvPMode.MatchResult.ClimbLoss:
                {
                    playerRewards.SetGiftBox(giftBoxReward);
                    playerRewards.Amounts.BaseItemAmounts.Add(new ItemAmountWithData("soft_currency",
                                                                                     finalSoftCurrencyReward));
                    break;
                }
            }

            FlashEventRewardHelper.AddBonusSoftCurrencyFromFlashEvent(playerRewards, stage, finalSoftCurrencyReward);
        }

        string GetGiftBoxReward(Logic logic)
        {
            return RewardSupplierHelper.GetPvPGiftBoxReward(pvpMode.Result, logic.LastCorrectlyAnsweredQuestionIndex, logic.TierInfos);
        }

        /// <summary>
        /// A last-question win or correct tie pays the sum of every tier's soft currency. Other
        /// known results pay the sum up to and including the final safe tier, and any other result
        /// pays 0.
        /// </summary>
        int GetSoftCurrencyReward(Logic logic)
        {
            switch (pvpMode.Result)
            {
                case BasePvPMode.MatchResult.VersusCorrectTieOnLastQuestion:
                case BasePvPMode.MatchResult.VersusWinOnLastQuestion:
                {
                    return RewardSupplierHelper.GetTopSoftCurrencyReward(logic.TierInfos);
                }

                case BasePvPMode.MatchResult.None:
                case BasePvPMode.MatchResult.VersusTie:
                case BasePvPMode.MatchResult.VersusLoss:
                case BasePvPMode.MatchResult.ClimbWin:
                case BasePvPMode.MatchResult.ClimbLoss:
                {
                    return RewardSupplierHelper.GetSoftCurrencyRewardFromTierProgress(logic.GetFinalSafeIndex(), logic.TierInfos);
                }

                default:
                    return 0;
            }
        }
    }
}
