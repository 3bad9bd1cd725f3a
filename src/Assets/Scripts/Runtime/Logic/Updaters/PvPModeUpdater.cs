/*
 * Moves the PvP mode through its phases as questions complete and sets its match result. In the
 * versus phase, the player's answer is compared with whether the question is the opponent's losing
 * index. In the climb phase, only the last question or a wrong answer sets a result. After every
 * question, both sides' guaranteed rewards are refreshed from the supplier. At game end, the
 * opponent data is copied and the match result is mapped to a results type.
 */
using System;
//using Millionaire;
using Model;

namespace Game {
    public class PvPModeUpdater : DefaultLogicSubscriber {
        BasePvPMode mode;
        IRewardSupplier rewardSupplier;

        public
        PvPModeUpdater(BasePvPMode mode, IRewardSupplier rewardSupplier)
        {
            this.mode = mode;
            this.rewardSupplier = rewardSupplier;
        }

        public override void
        QuestionComplete(Logic logic)
        {
            // Phases other than Versus and Climb set no result, but the guaranteed rewards are
            // still refreshed.
            switch (mode.Phase) {
                case PvPModePhase.Versus:
                    QuestionCompleteVersusPhase(logic.ActiveQuestion);
                    break;
                case PvPModePhase.Climb:
                    QuestionCompleteClimbPhase(logic.ActiveQuestion);
                    break;
            }

            UpdateCurrentGuaranteedRewards(logic);
        }

        public override void
        PowerUpUsed(UsedPowerUpData data, ActiveQuestion activeQuestion) { }

        public override void
        GameEnd(Logic logic, ResultsData resultsData)
        {
            resultsData.OpponentData = mode.OpponentData;

            // ClimbLoss maps to Won here; any result not listed leaves ResultType as it was.
            switch (mode.Result) {
                case BasePvPMode.MatchResult.VersusWinOnLastQuestion:
                case BasePvPMode.MatchResult.ClimbWin:
                case BasePvPMode.MatchResult.ClimbLoss:
                    resultsData.ResultType = ResultTypes.Won;
                    break;
                case BasePvPMode.MatchResult.VersusLoss:
                    resultsData.ResultType = ResultTypes.Lost;
                    break;
                case BasePvPMode.MatchResult.VersusCorrectTieOnLastQuestion:
                case BasePvPMode.MatchResult.VersusTie:
                    resultsData.ResultType = ResultTypes.Tie;
                    break;
            }
        }

        void
        UpdateCurrentGuaranteedRewards(Logic logic)
        {
            // Recomputed after every question, so the mode always holds the rewards for the
            // current state.
            mode.PlayerCurrentGuaranteedRewards = this.rewardSupplier.GetGameEndRewards(logic).PlayerRewards;
            mode.OpponentCurrentGuaranteedRewards = this.rewardSupplier.GetGameEndRewards(logic).OpponentRewards;
        }
        
        void
        QuestionCompleteVersusPhase(ActiveQuestion activeQuestion)
        {
            // True on every question except the opponent's losing index, where it is false.
            var opponentGotQuestionWrong = activeQuestion.Index == this.mode.OpponentLosingQuestionIndex ? false : true;
            var playerGotQuestionRight = activeQuestion.ResultCorrect;
            // The four branches below are mutually exclusive. A correct answer on any question
            // other than the opponent's losing index, when that question is not the last, matches
            // none of them, and the mode stays in Versus.
            if (playerGotQuestionRight && opponentGotQuestionWrong && activeQuestion.TierInfo.IsLastQuestion) {
                mode.SetResult(BasePvPMode.MatchResult.VersusCorrectTieOnLastQuestion);
                mode.ChangePhase(PvPModePhase.Climb, activeQuestion.Index); // Needed at this point to prevent more rewards from being awarded.
            }

            // A correct answer at the opponent's losing index moves the mode to Climb; it sets a
            // result only when that question is the last one.
            if (playerGotQuestionRight && !opponentGotQuestionWrong) {
                if (activeQuestion.TierInfo.IsLastQuestion) {
                    mode.SetResult(BasePvPMode.MatchResult.VersusWinOnLastQuestion);
                    mode.ChangePhase(PvPModePhase.Climb, activeQuestion.Index); // Needed at this point to prevent more rewards from being awarded.
                } else {
                    mode.ChangePhase(PvPModePhase.Climb, activeQuestion.Index);
                }
            }

            // A wrong answer on any other question records a versus loss.
            if (!playerGotQuestionRight && opponentGotQuestionWrong) {
                mode.SetResult(BasePvPMode.MatchResult.VersusLoss);
                mode.ChangePhase(PvPModePhase.Climb, activeQuestion.Index);
            }

            // A wrong answer at the opponent's losing index records a tie.
            if (!playerGotQuestionRight && !opponentGotQuestionWrong) {
                mode.SetResult(BasePvPMode.MatchResult.VersusTie);
                mode.ChangePhase(PvPModePhase.Climb, activeQuestion.Index);
            }
        }

        void
        QuestionCompleteClimbPhase(ActiveQuestion activeQuestion)
        {
            // A correct answer before the last question leaves the result unchanged.
            if (activeQuestion.TierInfo.IsLastQuestion && activeQuestion.ResultCorrect) {
                mode.SetResult(BasePvPMode.MatchResult.ClimbWin);
            } else {
                if (!activeQuestion.ResultCorrect) {
                    mode.SetResult(BasePvPMode.MatchResult.ClimbLoss);
                }
            }
        }
    }
}
