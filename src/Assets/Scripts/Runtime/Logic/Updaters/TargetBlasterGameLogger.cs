/*
 * Logs Target Blaster match ends. A game counts as won when the active question index reaches the
 * last tier, not the safe index. A win logs the reached question as the final tier and result 2;
 * otherwise it logs 0 and 0. It passes -1 and -1f where the PvP logger passes opponent and
 * win-rate values.
 */
using System;
using Model;
using UnityEngine;

namespace Game {
    public class TargetBlasterGameLogger : DefaultGameLogger {
        public
        TargetBlasterGameLogger(MillionaireLogger logger, Model.Stage stage, string source,
                      IEvent evnt, ThemedStageBet bet, int totalQuestions, Func<string> getRoundReference)
            : base(logger, stage, source, evnt, bet, totalQuestions, getRoundReference) {}

        public override void
        GameEnd(Logic logic, ResultsData resultsData)
        {
            // For example, with 10 tiers and active index 9, the log shows 10, 10 and result 2.
            bool wonFinalTier = logic.ActiveQuestion.Index >= logic.TierInfos.Count - 1;

            PlayerStats playerStats = PlayerStats.GetUserInstance();
            
            Logger.MatchEnd(resultsData.Stage, logic.ActiveQuestion.Index + 1,
                            wonFinalTier ? logic.ActiveQuestion.Index + 1 : 0, Event, playerStats.AverageFinalTier, playerStats.GlobalRtp,
                            TotalQuestions, GetRoundReference.Invoke(), wonFinalTier ? 2 : 0, -1, -1f);
        }
    }
}
