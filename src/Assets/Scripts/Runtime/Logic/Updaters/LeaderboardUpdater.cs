/*
 * At game end, reports the player's soft-currency winnings to leaderboards and leagues. When the
 * whole ladder was cleared, it also reports a timestamp to the stage leaderboard.
 */
using Leagues;
//using Millionaire;
using Model;

namespace Game {
    public class LeaderboardUpdater : DefaultLogicSubscriber {
        Stage currentStage;
        
        public
        LeaderboardUpdater(Stage stage)
        {
            this.currentStage = stage;
        }

        public override void
        GameEnd(Logic logic, ResultsData resultsData)
        {
            int totalCash = resultsData.PlayerRewards.Amounts.GetTotalAmount("soft_currency");
            // Games with zero cash, and unauthenticated users, report nothing here.
            if (totalCash > 0 && AuthenticationStore.IsAuthenticated) {
                LeaderboardHelper.SendProgressSelf("win_coins", totalCash, false);
                NativeLeaderboardManager.ReportScore(totalCash);
            }
            // Requires a full climb, Facebook authentication and a stage leaderboard; the score is
            // the current seconds since epoch, cast to int.
            if (logic.GetFinalSafeIndex() >= logic.TierInfos.Count - 1 && AuthenticationStore.AuthenticatedWith(FacebookManager.AuthProvider) && this.currentStage.LeaderboardReference != null) {
                LeaderboardHelper.SendProgressSelf(this.currentStage.LeaderboardReference, (int)DateTimeExtensions.SecondsSinceEpoch(SystemTime.Now), true);
            }
            // The league score is sent whenever the user is eligible and registered, even when
            // totalCash is 0.
            if (LeaguesHelper.EligibleForLeagues(Millionaire.Instance.User.Level)
                && LeaguesHelper.UserRegistered)
            {
                LeaguesHelper.SendScoreAndRetryOnFail(totalCash, 10);
            }
        }
    }
}
