/*
 * PvP variant of DefaultGameLogger whose match start and end logs add the player's PvP win rate.
 * The end log also adds an opponent-derived question count. The opponent's losing question index
 * is fixed at construction.
 */
using System;
using Model;

namespace Game {
    public class PvPGameLogger : DefaultGameLogger {
        readonly int opponentLosingQuestionIndex;
        
        public
        PvPGameLogger(MillionaireLogger logger, Model.Stage stage, string source,
                      IEvent evnt, ThemedStageBet bet, int totalQuestions, Func<string> getRoundReference,
                      int opponentLosingQuestionIndex)
            : base(logger, stage, source, evnt, bet, totalQuestions, getRoundReference)
        {
            this.opponentLosingQuestionIndex = opponentLosingQuestionIndex;
        }

        public override void
        GameEnd(Logic logic, ResultsData resultsData)
        {
            // Maps Won to 2, Tie to 1, and Lost or anything else to 0.
            int result = GetResultAsInt(resultsData.ResultType);
            
            PlayerStats playerStats = PlayerStats.GetUserInstance();
            PvpData statsData = PvpData.GetUserInstance();
            
            // Logs the reached question as the active index plus one and the safe tier as its
            // index plus one. The opponent value is min(opponent losing index + 1, last correct
            // index + 2); for example, losing index 5 and last correct 2 log 4.
            Logger.MatchEnd(resultsData.Stage, logic.ActiveQuestion.Index + 1,
                            logic.GetFinalSafeIndex() + 1, Event, playerStats.AverageFinalTier, playerStats.GlobalRtp, 
                            TotalQuestions, GetRoundReference.Invoke(), result, Math.Min(opponentLosingQuestionIndex + 1, logic.LastCorrectlyAnsweredQuestionIndex + 2),
                            statsData.PvpPlayerWinRate);
        }

        /// <summary>
        /// Replaces the base start log so that it includes the bet and the PvP win rate.
        /// </summary>
        protected override void
        LogMatchStart(Stage stage, string source, ThemedStageBet bet)
        {
            PlayerStats playerStats = PlayerStats.GetUserInstance();
            PvpData statsData = PvpData.GetUserInstance();
            Logger.MatchStart(stage, source, Event, playerStats.AverageFinalTier,
                              playerStats.GlobalRtp, TotalQuestions, bet, statsData.PvpPlayerWinRate);
        }

        int
        GetResultAsInt(ResultTypes resultType)
        {
            switch (resultType) {
                case ResultTypes.Won:
                    return 2;
                case ResultTypes.Tie:
                    return 1;
                default:
                    return 0;
            }
        }
    }
}
