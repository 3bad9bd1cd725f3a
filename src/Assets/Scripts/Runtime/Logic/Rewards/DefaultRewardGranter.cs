/*
 * At game end, asks the reward supplier for player and opponent rewards, stores both on the
 * results data, and then grants only the player's rewards. The grants run in this order: base
 * items, gift box, one grant per bonus source, and gift box grind progress. GrantBaseRewards
 * builds the match-end transaction record and keeps it in a field. GrantGiftBox clones that record
 * for its own log entry, so it must run after GrantBaseRewards has set the field. The round
 * reference comes from the supplied delegate once per game end and is shared by the base and bonus
 * grants.
 */
using System;

namespace Game {
    public class DefaultRewardGranter : DefaultLogicSubscriber, IGiftboxGranter {
        IRewardSupplier rewardSupplier;
        /// <summary>
        /// Optional event; when null, no event reference, class or time is written to the
        /// transaction records.
        /// </summary>
        IEvent eventForLoggingPurposes;
        Model.Stage stage;
        Func<string> getRoundReference;
        /// <summary>
        /// When combined with a rivals flash event that has a rivalry in progress, the base
        /// record's name becomes "rivalry".
        /// </summary>
        bool gameIsAffectedByRivalsEvent;
        /// <summary>
        /// Most recent base-reward record; GrantGiftBox clones it as the template for its gift box
        /// log entry.
        /// </summary>
        TransactionData lastMatchEndTransactionData = null;

        public
        DefaultRewardGranter(
            IRewardSupplier rewardSupplier,
            IEvent eventForLoggingPurposes,
            Model.Stage stage,
            Func<string> getRoundReference,
            bool gameIsAffectedByRivalsEvent)
        {
            this.rewardSupplier = rewardSupplier;
            this.eventForLoggingPurposes = eventForLoggingPurposes;
            this.stage = stage;
            this.getRoundReference = getRoundReference;
            this.gameIsAffectedByRivalsEvent = gameIsAffectedByRivalsEvent;
        }

        public override void
        GameEnd(Logic logic, ResultsData resultsData)
        {
            // Zero-based index of the last safe tier reached; the base record logs it plus one.
            int finalTierIndex = logic.GetFinalSafeIndex();
            
            // The rewards are written to resultsData before anything is granted, so the results
            // carry both sides' rewards even though only the player's are granted here.
            RewardSupplierOutput output = rewardSupplier.GetGameEndRewards(logic);
            resultsData.PlayerRewards = output.PlayerRewards;
            resultsData.OpponentRewards = output.OpponentRewards;
            // The round delegate is invoked here once, so the base and bonus records carry the
            // same round reference.
            this.GrantRewards(resultsData, output.PlayerRewards, finalTierIndex, 
                getRoundReference.Invoke(), resultsData.GiftboxAffectedByVipMilestonePerk);
        }

        /// <summary>
        /// Returns false, recording nothing, when the gift box cell store's update returns false.
        /// Otherwise it records the achievement and goal, then logs a transaction for one box.
        /// </summary>
        public bool
        GrantGiftBox(Rewards rewards, int finalTierIndex, string giftboxAffectedByVipMilestonePerk)
        {
            if (!GiftBoxCellStore.UpdateGrantedGiftboxStatusAndAssignBoxToCell(rewards.GiftBoxReference,
                    stage.Reference, VelrilixServices.SingletonMonoBehaviour<MillionaireLogger>.Instance.MatchId)) {
                return false;
            }
            PlayerAchievementStore.RecordAction(Model.Achievement.Action.EarnGiftbox);
            Utilities.PlayerGoalHelper.RecordWinGiftBox(rewards.GiftBoxReference);
            // Logged remaining count is the store count minus one; for example, a store count of 3
            // logs 2.
            int boxesRemaining = GiftBoxCellStore.GetCount(rewards.GiftBoxReference) - 1;
            // The record is cloned so that changing the location below does not alter the shared
            // base record.
            TransactionData giftBoxTransactionData = (TransactionData)(this.lastMatchEndTransactionData.Clone());
            // The location is overridden only when the perk's gift box reference is non-empty and
            // equals this box's reference.
            if (!string.IsNullOrEmpty(giftboxAffectedByVipMilestonePerk) &&
                giftboxAffectedByVipMilestonePerk == rewards.GiftBoxReference) {
                giftBoxTransactionData.Data.SetLocation("vip_milestone");
            }
            VelrilixServices.SingletonMonoBehaviour<MillionaireLogger>.Instance.Transaction(rewards.GiftBoxReference, 1, boxesRemaining, giftBoxTransactionData);
            return true;
        }

        void
        GrantRewards(ResultsData resultsData, Rewards rewards, int finalTierIndex, string round,
                     string giftboxAffectedByVipMilestonePerk)
        {
            this.GrantBaseRewards(rewards, finalTierIndex, round, 
                giftboxAffectedByVipMilestonePerk);
            this.GrantBonusRewards(rewards, round);
            this.GrantGiftBoxGrindProgress(rewards, resultsData, finalTierIndex);
        }

        void
        GrantBaseRewards(Rewards rewards, int finalTierIndex, string round, string giftboxAffectedByVipMilestonePerk)
        {
            Model.FlashEvent rivalsEvent = stage.GetAffectingFlashEventOfType(Model.FlashEvent.Types.Rivals);
            // A fresh record is created on every call, replacing the one GrantGiftBox clones from.
            lastMatchEndTransactionData = new TransactionData("match_end_reward", stage.Reference, null);

            // Question number is one-based; for example, final tier index 4 logs 5. The name is
            // "rivalry" only when the flag is set, the rivals event exists and its rivalry is in
            // progress; otherwise it is empty.
            lastMatchEndTransactionData.Data
                .SetQuestionNumber(finalTierIndex + 1)
                .SetMatchId(null)
                .SetName(this.gameIsAffectedByRivalsEvent && rivalsEvent != null && RivalEventHelper.GetInstance(rivalsEvent).ActiveRivalryInProgress ? "rivalry" : string.Empty);
            if (eventForLoggingPurposes != null) {
                lastMatchEndTransactionData.Data
                    .SetEventReference(eventForLoggingPurposes.GetLoggingReference())
                    .SetEventClass(eventForLoggingPurposes.GetLoggingClass())
                    .SetTime(eventForLoggingPurposes.Progress.CurrentTierLoop + 1);
            }
            lastMatchEndTransactionData.Data.SetRoundReference(round);

            Millionaire.Instance.User.Grant(new Model.ItemsToGrant(rewards.Amounts.BaseItemAmounts), lastMatchEndTransactionData);

            // Called for every game end; its false result is ignored here.
            this.GrantGiftBox(rewards, finalTierIndex, giftboxAffectedByVipMilestonePerk);
        }

        void
        GrantBonusRewards(Rewards rewards, string round) {
            // Each bonus amount gets its own record, keyed by its source. The record carries the
            // stage and round but no question number or name.
            foreach (var bonusItemAmount in rewards.Amounts.BonusItemAmounts) {
                TransactionData transactionData =
                    new TransactionData("match_end_reward_bonus", bonusItemAmount.Source);
                
                transactionData.Data
                    .SetMatchId(null)
                    .SetStage(stage.Reference)
                    .SetRoundReference(round);
                if (eventForLoggingPurposes != null) {
                    transactionData.Data
                        .SetEventReference(eventForLoggingPurposes.GetLoggingReference())
                        .SetEventClass(eventForLoggingPurposes.GetLoggingClass());
                }
                
                Millionaire.Instance.User.UnsafeGrant(bonusItemAmount.Item, transactionData, bonusItemAmount.Amount);
            }
        }
        
        void
        GrantGiftBoxGrindProgress(Rewards rewards, ResultsData resultsData, int finalTierIndex)
        {
            // Without a gift box in the rewards, no grind progress is computed, and
            // GiftboxGrindProgressMade keeps its prior value.
            if (!rewards.ContainsGiftBox) {
                return;
            }
            
            // Progress comes from user level, box reference and stage; AddNewProgressIfPossible's
            // return value becomes the results' grind progress.
            int giftboxProgressEarned = Model.GiftBoxGrind.ProgressEarnedIfBoxEarned(Millionaire.Instance.User.Level, 
                rewards.GiftBoxReference, stage);
            resultsData.GiftboxGrindProgressMade = 
                Model.GiftBoxGrind.AddNewProgressIfPossible(Millionaire.Instance.User.Level, stage, 
                    giftboxProgressEarned, finalTierIndex, true);
        }
    }
}
