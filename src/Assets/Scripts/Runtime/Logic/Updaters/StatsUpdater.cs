//using Millionaire;
using Model;
using UnityEngine;

namespace Game {
    /// <summary>
    /// Updates per-subject answer counts after each question, and cumulative stats, first-session
    /// achievements and streaks at game end.
    /// </summary>
    public class StatsUpdater : DefaultLogicSubscriber {
        public
        StatsUpdater() {}

        public override void
        QuestionComplete(Logic logic) {
            ActiveQuestion activeQuestion = logic.ActiveQuestion;
            bool ansCorrectly = activeQuestion.Result == QuestionResult.Correct;
            // Counts are keyed by subject and tier index, split by whether the answer was correct.
            PlayerStats.GetUserInstance().UpdateQuestionCountForSubject(activeQuestion.Question.Subject, activeQuestion.Index, ansCorrectly);
        }

        public override void
        GameEnd(Logic logic, ResultsData resultsData)
        {
            var playerStats = PlayerStats.GetUserInstance();
            playerStats.RecordFinalTierAndCorrectQuestions(logic.GetFinalSafeIndex() + 1, logic.TierInfos.Count, logic.NumberOfQuestionsAnsweredCorrectly);
            // Count including this game; for example, a stored 1 becomes 2, which marks the
            // second-game achievement.
            int gamesPlayed = playerStats.GameCount + 1;
            if (gamesPlayed > 1) {
                PlayerAchievementStore.MarkComplete("ftue_lobby_game_2_play");
            }
            // These three achievements are marked on every game end.
            PlayerAchievementStore.MarkComplete("ftue_lobby_introduction");
            PlayerAchievementStore.MarkComplete("ftue_stage_carousel");
            PlayerAchievementStore.MarkComplete("ftue_money_ladder_rules");
            PlayerStats.SetGameCount(gamesPlayed);
            PlayerStreaksProgress.Instance.UpdateLastGamePlayedTimeAndStreakAfterPlayingGame();
            // FinalTierCash is added to the stored running total.
            PlayerStats.SetTotalWinnings(PlayerStats.GetUserInstance().TotalWinnings + resultsData.FinalTierCash);
            // A win means the final safe index reached the last tier. The streak updates either
            // way, but the win counter only rises on a win.
            bool wonTheGame = logic.GetFinalSafeIndex() >= logic.TierInfos.Count - 1;
            PlayerStreaksProgress.Instance.UpdateMillionDollarWinStreak(wonTheGame);
            if (wonTheGame) {
                PlayerStats.SetMillionDollarWins(PlayerStats.GetUserInstance().MillionDollarWins + 1);
            }
        }
    }
}
