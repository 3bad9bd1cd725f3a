/*
 * Feeds gameplay events into player goals. Construction lets every placement scheduler update
 * against the user and stats. Correct answers add answer progress and raise tier-reach goals, and
 * item power-ups add lifeline progress. GameEnd adds coin, finish, stage, streak and million-win
 * progress, bumps the attempt count, and then applies pending progress to each active goal. The
 * additions come before that final apply loop, so they are included in it.
 */
using System.Linq;
//using Millionaire;
using Model;
using UnityEngine.Events;
using Utilities;

namespace Game {
    public class GoalUpdater : DefaultLogicSubscriber {
        public GoalUpdater() {
            foreach (IPlayerGoalScheduler goalScheduler in GoalPlacementSchedulerStore.All) {
                goalScheduler.UpdateIfNecessary(Millionaire.Instance.User, PlayerStats.GetUserInstance());
            }
        }

        public override void QuestionComplete(Logic logic) {
            // Player Goals
            if (logic.ActiveQuestion.Result == QuestionResult.Correct) {
                PlayerGoalHelper.AddProgressForAllApplicablePlayerGoals(Goal.FulfillmentType.CorrectAnswers, 1);

                foreach (PlayerGoal playerGoal in PlayerGoalStore.AllActiveOfFulfillmentType(Goal.FulfillmentType.ReachQuestionTier)) {
                    // Tier progress is one-based and only ever raised; for example, a correct
                    // answer at index 6 sets 7 only if progress is below 7.
                    if (logic.ActiveQuestion.Index + 1 > playerGoal.Progress) {
                        PlayerGoalHelper.SetApplyAndLogProgress(playerGoal, logic.ActiveQuestion.Index + 1);
                    }
                }
            }
        }
        
        public override void PowerUpUsed(UsedPowerUpData data, ActiveQuestion activeQuestion) {
            // Both expert references count as expert use.
            if (data.PowerUp.Reference == "powerup_expert" || data.PowerUp.Reference == "powerup_expert_item") {
                PlayerGoalHelper.RecordUseExpert(data.Expert);
            }

            // Player Goals
            if (data.PowerUp.IsItem) {
                PlayerGoalHelper.AddProgressForAllApplicablePlayerGoals(Goal.FulfillmentType.UseLifelines, 1);
            }
        }
        
        public override void GameEnd(Logic logic, ResultsData resultsData) {
            // Player Goals
            PlayerGoalHelper.AddProgressForAllApplicablePlayerGoals(Goal.FulfillmentType.WinCoins, resultsData.PlayerRewards.Amounts.GetTotalAmount("soft_currency"));
            PlayerGoalHelper.AddProgressForAllApplicablePlayerGoals(Goal.FulfillmentType.FinishGame, 1);
            PlayerGoalHelper.RecordPlayedOnStage(resultsData.Stage.Reference);
            // Streak goals are set to the current streak values rather than incremented.
            PlayerGoalHelper.SetProgressForAllApplicablePlayerGoals(Goal.FulfillmentType.CheckIn, PlayerStreaksProgress.Instance.CurrentDailyGamePlayedStreak);
            PlayerGoalHelper.SetProgressForAllApplicablePlayerGoals(Goal.FulfillmentType.MillionDollarWinStreak, PlayerStreaksProgress.Instance.CurrentMillionDollarWinStreak);

            // A full climb means the final safe index reached the last tier; for example, with 15
            // tiers, index 14.
            if (logic.GetFinalSafeIndex() >= logic.TierInfos.Count - 1) {
                PlayerGoalHelper.AddProgressForAllApplicablePlayerGoals(Goal.FulfillmentType.MillionDollarWin, 1);
            }

            PlayerGoalHelper.IncrementGoalsAttemptCount();
            
            // Applied after all additions above, so this game's progress is included.
            foreach (PlayerGoal playerGoal in PlayerGoalStore.AllActive) {
                ApplyProgress(playerGoal);
            }
        }

        void ApplyProgress(PlayerGoal playerGoal)
        {
            PlayerGoalHelper.ApplyPendingProgress(playerGoal, PlayerGoalHelper.LogAppliedProgress);
        }
    }
}
