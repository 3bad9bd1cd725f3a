/*
 * Three subscribers react to game-logic notifications with persistent side effects.
 * AchievementUpdater records achievement actions for correct answers, tier progress, power-up use
 * and game end. CampaignStatsUpdater stores the stage highscore and adds the final tier cash to
 * the stage total. CollectionEventUpdater grants collection-event points at game end and logs the
 * grant as a transaction. Each acts only in the hooks it overrides, reading results from the Logic
 * and ResultsData it is handed.
 */
using System;
//using Millionaire;
using Model;
using Opencoding.CommandHandlerSystem;
//using PowerUps;
using UnityEngine;

namespace Game
{
    public class AchievementUpdater : DefaultLogicSubscriber
    {
        /// <summary>
        /// Tier progress is stored as a count of questions reached. A correct answer at index 6
        /// becomes 7 and is recorded only when it beats the stored value; wrong answers record
        /// nothing.
        /// </summary>
        public override void QuestionComplete(Logic logic)
        {
            if (logic.ActiveQuestion.ResultCorrect)
            {
                PlayerAchievementStore.RecordAction(Achievement.Action.AnswerCorrect);

                int highestReachedQuestionIndex = PlayerAchievementStore.GetProgress(AchievementStore.GetByActionType(Achievement.Action.ReachQuestionTier).Reference);
                if (logic.ActiveQuestion.Index + 1 > highestReachedQuestionIndex)
                {
                    PlayerAchievementStore.RecordAction(Achievement.Action.ReachQuestionTier, amount: logic.ActiveQuestion.Index + 1);
                }
            }
        }

        /// <summary>
        /// Both expert references count as an expert use, and any item power-up also counts as a
        /// lifeline, so the expert item records both actions.
        /// </summary>
        public override void PowerUpUsed(UsedPowerUpData data, ActiveQuestion activeQuestion)
        {
            if (data.PowerUp.Reference == "powerup_expert" || data.PowerUp.Reference == "powerup_expert_item")
            {
                PlayerAchievementStore.RecordAction(Achievement.Action.UseExpert);
            }

            if (data.PowerUp.IsItem)
            {
                PlayerAchievementStore.RecordAction(Achievement.Action.UseLifeline);
            }
        }

        public override void GameEnd(Logic logic, ResultsData resultsData)
        {
            PlayerAchievementStore.RecordAction(Achievement.Action.FinishGame);
            // Coins won are the soft_currency part of the player's total rewards for the match.
            PlayerAchievementStore.RecordAction(Achievement.Action.WinCoins, amount: resultsData.PlayerRewards.Amounts.Total.Amount("soft_currency"));
        }
    }

    public class CampaignStatsUpdater : DefaultLogicSubscriber
    {
        public override void GameEnd(Logic logic, ResultsData resultsData)
        {
            // The highscore is the zero-based final safe index, which can be -1 when nothing was
            // kept. The cash total is added to across games, not replaced.
            PlayerStageDataManager.SetHighscoreForStageIfApplicable(resultsData.Stage.Reference, logic.GetFinalSafeIndex());
            PlayerStageDataManager.SetCashTotalForStage(resultsData.Stage.Reference, PlayerStageDataManager.GetCashTotalForStage(resultsData.Stage.Reference) + resultsData.FinalTierCash);
        }
    }

    public class CollectionEventUpdater : DefaultLogicSubscriber
    {
        private Stage stage;
        private CollectionEvent evnt;
        private Func<string> getRoundReference;
        /// <summary>
        /// Set only when this game counts toward a rivals event; below it is also checked against
        /// the stage's rivals event being in an active rivalry.
        /// </summary>
        private bool gameIsAffectedByRivalsEvent;

        public CollectionEventUpdater(Stage stage, CollectionEvent evnt, Func<string> getRoundReference, bool gameIsAffectedByRivalsEvent)
        {
            this.stage = stage;
            this.evnt = evnt;
            this.getRoundReference = getRoundReference;
            this.gameIsAffectedByRivalsEvent = gameIsAffectedByRivalsEvent;
        }

        public override void GameEnd(Logic logic, ResultsData resultsData)
        {
            int questionIndex = logic.GetFinalSafeIndex();

            // uppon timeout or correct tie during climb, the user was safe during the current question so we calculate stage points based on their current question
            int activeQuestionTierIndex = Math.Min(logic.TierInfos.Count - 1, Math.Max(logic.QuestionIndexOfLastSafeTierReached, logic.ActiveQuestion.Index - 1));

            // Points come from the cumulative total at the later of the last safe tier and the
            // question before the active one, capped at the last tier. Example: active index 7
            // with last safe tier 4 uses tier 6. At index 0 with no safe tier the index is -1, so
            // no points are earned.
            int eventPointsEarned = 0;
            if (activeQuestionTierIndex >= 0)
            {
                eventPointsEarned += logic.TierInfos[activeQuestionTierIndex].CumulativeCollectionEventPoints;
            }

            resultsData.CollectionEventPoints = eventPointsEarned;

            // Read before GrantPoints so the transaction logs the balance the points were added
            // to.
            int oldProgress = evnt.Progress.Progress;

            evnt.GrantPoints(eventPointsEarned);

            // we need to log whether a game is affected by a rivals event
            // so we can include that info in event rewards (`collection_event_tier_complete` for the event reward piggy)
            // and as such also the event results chest received after the rivals event is over
            FlashEvent rivalsEvent = stage.GetAffectingFlashEventOfType(FlashEvent.Types.Rivals);
            // Empty unless the game is flagged as affected, the stage has a rivals event, and that
            // event's rivalry is in progress.
            string rivalryName = gameIsAffectedByRivalsEvent && rivalsEvent != null && RivalEventHelper.GetInstance(rivalsEvent).ActiveRivalryInProgress ? "rivalry" : string.Empty;

            TransactionData transactionData = new TransactionData("match_end_reward", stage.Reference, null);
            // The question number is the final safe index plus one. The tier loop is read after
            // GrantPoints, so it reflects progress with these points included.
            transactionData.Data.SetQuestionNumber(questionIndex + 1).SetMatchId(null).SetEventReference(evnt.Reference).SetRoundReference(getRoundReference()).SetStage(stage.Reference).SetTime(evnt.Progress.CurrentTierLoop + 1).SetName(rivalryName);
            VelrilixServices.SingletonMonoBehaviour<MillionaireLogger>.Instance.Transaction(evnt.CollectionPointReference, eventPointsEarned, oldProgress, transactionData);
        }
    }
}
