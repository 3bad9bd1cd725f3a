/*
 * Turns game-logic notifications into analytics calls on a shared logger: a match-start entry on
 * construction, one outcome entry per completed question, one entry per power-up use, and a
 * match-end entry. Question numbers are logged one-based (Index + 1). The round reference is read
 * through the supplied delegate at each call, so it matches the round at that moment. When the
 * event in play is a collection event, each completed question also logs a collection-points
 * transaction, using a running total kept here.
 */
using System;
using Model;
//using PowerUps;

namespace Game
{
    public class DefaultGameLogger : DefaultLogicSubscriber
    {
        /// <summary>
        /// Running sum of collection points logged so far this match, passed as the prior balance
        /// of each per-question transaction. Example: questions worth 10 then 20 log 10 from 0,
        /// then 20 from 10. It is used only for these log entries.
        /// </summary>
        private int pretendCollectionPointsForLogging;

        protected int TotalQuestions { get; private set; }
        protected IEvent Event { get; private set; }
        protected MillionaireLogger Logger { get; private set; }
        protected Func<string> GetRoundReference { get; private set; }

        /// <summary>
        /// Event and TotalQuestions must be set before LogMatchStart, which reads them.
        /// GetRoundReference is assigned only afterwards, so an override of LogMatchStart cannot
        /// use it.
        /// </summary>
        public DefaultGameLogger(MillionaireLogger logger, Stage stage, string source, IEvent evnt, ThemedStageBet bet, int totalQuestions, Func<string> getRoundReference)
        {
            Logger = logger;
            Event = evnt;
            TotalQuestions = totalQuestions;
            LogMatchStart(stage, source, bet);
            GetRoundReference = getRoundReference;
        }

        /// <summary>
        /// At most one outcome entry is written: timeout, walk-away, or the chosen answer. A
        /// question with none of these logs no outcome, but the collection transaction below is
        /// still written.
        /// </summary>
        public override void QuestionComplete(Logic logic)
        {
            ActiveQuestion question = logic.ActiveQuestion;

            if (question.Result == QuestionResult.TimeOut)
            {
                Logger.MatchTimeout(question.Index, question.Question, TotalQuestions, GetRoundReference());
            }
            else if (question.Result == QuestionResult.WalkAway)
            {
                Logger.MatchWalk(question.Index, question.Question, TotalQuestions, GetRoundReference());
            }
            else if (question.SelectedAnswer != null)
            {
                Logger.MatchAnswerQuestion(question.Index, question.Question, question.SelectedAnswer, TotalQuestions, GetRoundReference(), logic.LastTappedAnswerUiElementText);
            }

            // log collection event transactions
            if (Event is CollectionEvent eventObj)
            {
                // This runs for every completed question, correct or not, and logs that tier's own
                // CollectionEventPoints, not its cumulative total.
                TransactionData data = new TransactionData("event_reward_receive_from_clue", eventObj.GetLoggingReference(), null);
                data.Data.SetEventClass(eventObj.GetLoggingClass()).SetQuestionNumber(question.Index + 1).SetRoundReference(GetRoundReference()).SetMatchId(null);
                Logger.Transaction(eventObj.CollectionPointReference, question.TierInfo.CollectionEventPoints,
                    pretendCollectionPointsForLogging, data);

                pretendCollectionPointsForLogging += question.TierInfo.CollectionEventPoints;
            }
        }

        /// <summary>
        /// Branches on which part of the data is set: a friend response takes precedence over an
        /// expert, and anything else is a plain power-up. The friend branch takes its round
        /// reference from the data rather than from the delegate.
        /// </summary>
        public override void PowerUpUsed(UsedPowerUpData data, ActiveQuestion activeQuestion)
        {
            // friend icon / expert
            if (data.FriendResponse != null)
            {
                int likelihoodRight = data.FriendResponse.FriendExpert[activeQuestion.Question.Subject];
                FriendManager.SocialFriend friend = FriendManager.Friends[data.FriendResponse.FriendExpert.UserId];
                // A friend without a credential under the "facebook" key is logged with an empty
                // id.
                string fbId = friend.SocialServiceCredentials.ContainsKey("facebook") ? friend.SocialServiceCredentials["facebook"] : string.Empty;
                Logger.MatchUseFriendExpert(activeQuestion.Index, activeQuestion.Question, data.LoggingRoundReference, fbId, likelihoodRight, data.FriendResponse.Response.ToString().ToLower(), data.FriendResponse.Emotion.ToString().ToLower(), TotalQuestions);
            }
            // expert icon
            else if (data.Expert != null)
            {
                Logger.MatchUseExpert(activeQuestion.Index, activeQuestion.Question, data.Expert, data.ExpertResponse.Type.ToString().ToLower(), data.ExpertResponse.Emotion.ToString().ToLower(), TotalQuestions, GetRoundReference());
                // The expert item is logged twice, as an expert use and as a power-up use; other
                // expert power-ups get only the expert entry.
                if (data.PowerUp.Reference == "powerup_expert_item")
                {
                    Logger.MatchPowerUpUsed(activeQuestion.Index, activeQuestion.Question, data.PowerUp, data.UsedPowerUpItem, data.FreePowerUp, TotalQuestions, GetRoundReference());
                }
            }
            // any other powerups
            else
            {
                Logger.MatchPowerUpUsed(activeQuestion.Index, activeQuestion.Question, data.PowerUp, data.UsedPowerUpItem, data.FreePowerUp, TotalQuestions, GetRoundReference());
            }
        }

        /// <summary>
        /// Logs the reached question and the final safe question one-based, so a final safe index
        /// of -1 becomes 0.
        /// </summary>
        public override void GameEnd(Logic logic, ResultsData resultsData)
        {
            PlayerStats stats = PlayerStats.GetUserInstance();
            Logger.MatchEnd(resultsData.Stage, logic.ActiveQuestion.Index + 1, logic.GetFinalSafeIndex() + 1, Event, stats.AverageFinalTier, stats.GlobalRtp, TotalQuestions, GetRoundReference());
        }

        /// <summary>
        /// Virtual so derived loggers can change the start entry; it runs from the base
        /// constructor, before any derived constructor body.
        /// </summary>
        protected virtual void LogMatchStart(Stage stage, string source, ThemedStageBet bet)
        {
            PlayerStats stats = PlayerStats.GetUserInstance();
            Logger.MatchStart(stage, source, Event, stats.AverageFinalTier, stats.GlobalRtp, TotalQuestions, bet);
        }
    }
}
