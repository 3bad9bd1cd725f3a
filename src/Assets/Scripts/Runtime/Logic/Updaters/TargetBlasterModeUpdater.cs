//using Millionaire;
using Model;
using UnityEngine;

namespace Game {
    /// <summary>
    /// At game end, updates Target Blaster progress from the correct-answer count and sets the
    /// result from that update. It then appends any granted rewards, queues the results actions and
    /// sets the play-again button. QuestionComplete and PowerUpUsed do nothing for this mode.
    /// </summary>
    public class TargetBlasterModeUpdater : DefaultLogicSubscriber {
        TargetBlasterMode mode;
        User user;
        FlashEvent targetBlasterEvent;

        public
        TargetBlasterModeUpdater(TargetBlasterMode mode, User user, FlashEvent targetBlasterEvent)
        {
            this.mode = mode;
            this.user = user;
            this.targetBlasterEvent = targetBlasterEvent;
        }

        public override void
        QuestionComplete(Logic logic) {}

        public override void
        PowerUpUsed(UsedPowerUpData data, ActiveQuestion activeQuestion) {}

        public override void
        GameEnd(Logic logic, ResultsData resultsData)
        {
            var targetBlasterResults =
                TargetBlasterHelper.Update(logic.NumberOfQuestionsAnsweredCorrectly, this.targetBlasterEvent, this.user);

            // Only Won or Lost can be set; this mode never produces a tie.
            resultsData.ResultType = targetBlasterResults.Won ? ResultTypes.Won : ResultTypes.Lost;

            // Rewards granted by the update are added to the auxiliary list rather than the
            // player's rewards.
            resultsData.AuxiliaryGrantedRewardsNotYetAnimated.Append(targetBlasterResults.GrantedRewards);

            // The rank change action is always queued, and it comes before any completion action.
            resultsData.EnqueueAdditionalAction(
                new TargetBlasterRankChangeAndSaveStreakResultsAction(
                    this.mode.Stage, this.targetBlasterEvent, targetBlasterResults));

            if (targetBlasterResults.WonFinalTier) {
                EnqueueTargetBlasterCompletedResultsAction(ref resultsData, targetBlasterResults);
            }

            UpdateResultsPlayAgainButton(targetBlasterResults);
        }

        void
        EnqueueTargetBlasterCompletedResultsAction(ref ResultsData gameResults, TargetBlasterHelper.ResultsData targetBlasterResults)
        {
            // ResetProgress and EndEvent always queue a completion action. MaintainTopPosition
            // queues one only when TimesCompletedFinalTier is at most 1, so a value of 2 queues
            // nothing. Any other behaviour queues nothing.
            switch (targetBlasterResults.FinalTierCompleteBehaviour) {
                case TargetBlasterHelper.FinalTierCompleteBehaviour.ResetProgress:
                case TargetBlasterHelper.FinalTierCompleteBehaviour.EndEvent:
                    gameResults.EnqueueAdditionalAction(
                        new TargetBlasterCompleteResultsAction(targetBlasterResults.FinalTierCompleteBehaviour));
                    break;
                case TargetBlasterHelper.FinalTierCompleteBehaviour.MaintainTopPosition:
                    // Only the first time the person completes the final tier do we need to enqueue a results action.
                    if (targetBlasterResults.TimesCompletedFinalTier <= 1) {
                        gameResults.EnqueueAdditionalAction(
                            new TargetBlasterCompleteResultsAction(targetBlasterResults.FinalTierCompleteBehaviour));
                    }
                    break;
            }
        }

        /// <summary>
        /// We check the behaviour at this point because we need to know if we won the event on the game we just played
        /// to know if we can still play again.
        /// </summary>
        void
        UpdateResultsPlayAgainButton(TargetBlasterHelper.ResultsData targetBlasterResults)
        {
            // EndEvent is checked first, so it disables play again even when the tier advanced.
            if (targetBlasterResults.FinalTierCompleteBehaviour == TargetBlasterHelper.FinalTierCompleteBehaviour.EndEvent) {
                mode.UpdateResultsPlayAgainButton(false);
                return;
            }

            // For example, old tier 2 and new tier 3 give the play-next label.
            if (targetBlasterResults.NewTierIndex > targetBlasterResults.OldTierIndex) {
                mode.UpdateResultsPlayAgainButton(true, "target_blaster.play_again_button.play_next".Get());
                return; 
            }
            
            // Staying on the same tier gives the replay label.
            if (targetBlasterResults.NewTierIndex == targetBlasterResults.OldTierIndex) {
                mode.UpdateResultsPlayAgainButton(true, "target_blaster.play_again_button.replay".Get());
                return;
            }
            
            // This case should not be possible
            mode.UpdateResultsPlayAgainButton(true, "target_blaster.play_again_button.play".Get());
        }
    }
}
