/*
 * Sets up a PvP match on a stage against a given opponent and lists the logic subscribers that
 * react to it. The constructor starts the match in the Versus phase with no result. It keeps only
 * the events that apply to this stage and remembers the first collection event among them. It then
 * builds the question tiers and the opponent's losing question index for the user. Rewards come
 * from a PvPRewardSupplier wrapped in a PvPModeUpdater. Collection-event and rivals-event updaters
 * are added only when such an event affects the stage.
 */
using System.Collections.Generic;
using Model;

namespace Game
{
    public class PvPMode : BasePvPMode
    {
        readonly User user;

        public PvPMode(User user, Stage stage, string loggingSource, GameOpponentData opponent, List<IEvent> allActiveEvents,
                       int? overrideAILosingQuestionIndex = null)
        {
            this.user = user;

            Stage = stage;
            LoggingSource = loggingSource;
            OpponentData = opponent;
            OverrideAILosingQuestionIndex = overrideAILosingQuestionIndex;

            Result = MatchResult.None;
            Phase = PvPModePhase.Versus;

            ApplicableEvents = allActiveEvents.Safe().FindAll(evnt => evnt.AppliesToStage(stage));
            ApplicableCollectionEvent = ApplicableEvents.Find(evnt => evnt is CollectionEvent) as CollectionEvent;
            Decorator = new CampaignStageDecorator(stage);

            CreateQuestionTierInfo(user);
            CreateOpponentLosingQuestionIndex(user);
        }

        /// <summary>
        /// The entry cost is worked out from the stage's event-adjusted cost at the user's current
        /// level each time it is read.
        /// </summary>
        public override ItemAmounts Cost => Stage.GetEventAdjustedCost(user.Level);

        public override int XpReward => Stage.XpReward;

        /// <summary>
        /// The user parameter is not used here. The stats updater takes the user given to the
        /// constructor.
        /// </summary>
        public override List<ILogicSubscriber> GetLogicSubscribers(User user)
        {
            var subscribers = new List<ILogicSubscriber>();

            subscribers.Add(RewardGranter);
            subscribers.Add(new PvPModeUpdater(this, new PvPRewardSupplier(this)));
            subscribers.Add(new LeaderboardUpdater(Stage));
            subscribers.Add(new StatsUpdater());
            subscribers.Add(new VipTargetedMessagingUpdater());
            subscribers.Add(new VipModalQueuer());
            subscribers.Add(new CampaignStatsUpdater());
            subscribers.Add(new GoalUpdater());
            subscribers.Add(new AchievementUpdater());
            subscribers.Add(new PvPStatsUpdater(this.user, Stage.Reference, Cost));

            if (ApplicableCollectionEvent != null)
            {
                subscribers.Add(new CollectionEventUpdater(Stage, ApplicableCollectionEvent, LoggingRoundReference, AffectedByRivalsEvent));
            }

            // A rivals updater is added only when the stage has an affecting rivals flash event.
            FlashEvent rivalEvent = Stage.GetAffectingFlashEventOfType(FlashEvent.Types.Rivals);
            if (rivalEvent != null)
            {
                subscribers.Add(new RivalEventUpdater(rivalEvent));
            }

            subscribers.Add(new PvPGameLogger(MillionaireLogger.Instance, Stage, LoggingSource, MostImportantApplicableEventForLoggingPurposes,
                                              null, Stage.QuestionTierValues.Cash.Length, LoggingRoundReference, OpponentLosingQuestionIndex));

            return subscribers;
        }
    }
}
