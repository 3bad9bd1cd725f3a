//using Millionaire;

namespace Game {
    /// <summary>
    /// Chooses and builds the mode for a stage from the stored user, stage, source, games played
    /// and optional bet.
    /// </summary>
    public class ModeFactory {
        readonly Model.User user;
        readonly Model.Stage stage;
        readonly string source;
        readonly int gamesPlayed;
        readonly ThemedStageBet bet;
        
        public
        ModeFactory(Model.User user, Model.Stage stage, string source, int gamesPlayed, ThemedStageBet bet = null)
        {
            this.user = user;
            this.stage = stage;
            this.source = source;
            this.gamesPlayed = gamesPlayed;
            this.bet = bet;
        }

        public IMode
        Get()
        {
            // Campaign stages, and any non-campaign stage without a matching event, fall through
            // to plain PvP.
            if (!stage.IsCampaignStage) {
                IEvent evt = stage.RelatedStageEvent;
                if (evt is Model.FlashEvent && ((Model.FlashEvent)evt).Type == Model.FlashEvent.Types.TargetBlaster) {
                    Model.FlashEvent targetBlasterEvent = (Model.FlashEvent)evt;
                    // The question count is the Target of the event's current tier.
                    int numQuestions = TargetBlasterHelper.GetCurrentTier(targetBlasterEvent).Target;
                    return this.GetTargetBlasterMode(numQuestions, targetBlasterEvent);
                } else if (evt is Model.CollectionEvent && ((Model.CollectionEvent)evt).Type == Model.CollectionEvent.Types.ThemedRoom) {
                    // Get passes the stored bet, which may be null.
                    return this.GetThemedPvPMode(this.bet);
                }
            }

            return this.GetPvPMode();
        }
        
        public IMode
        GetPvPMode(int? overrideAILosingQuestionIndex = null)
        {
            // Uses tier index 0 when the player has no recent league tier. Each call builds new
            // opponent data.
            int leaderboardTierIndex = LeaguesHelper.MostRecentTier == null ? 0 : LeaguesHelper.MostRecentTier.Index;
            var opponentData = new PvPOpponentDataFactory(user.Level, leaderboardTierIndex, stage, gamesPlayed).Get();

            // The override index is passed through unchanged and stays null when omitted.
            return new PvPMode(user, stage, source, opponentData, EventHelper.GetActiveEvents(),
                               overrideAILosingQuestionIndex);
        }

        public IMode
        GetThemedPvPMode(ThemedStageBet bet)
        {
            int leaderboardTierIndex = LeaguesHelper.MostRecentTier == null ? 0 : LeaguesHelper.MostRecentTier.Index;
            var opponentData = new PvPOpponentDataFactory(user.Level, leaderboardTierIndex, stage, gamesPlayed).Get();

            // Uses the bet argument rather than the stored field.
            return new ThemedPvPMode(user, stage, source, opponentData, EventHelper.GetActiveEvents(), bet);
        }

        public IMode
        GetTargetBlasterMode(int numQuestions, Model.FlashEvent targetBlasterEvent)
        {
            return new TargetBlasterMode(this.user, this.stage, this.source, numQuestions, targetBlasterEvent);
        }
    }
}
