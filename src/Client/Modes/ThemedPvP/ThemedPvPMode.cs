/*
 * PvP mode for a themed stage, where a ThemedStageBet scales the entry cost, the XP reward and the
 * per-tier payouts. The constructor keeps only the active events that apply to the stage and
 * resets the theme's question pack once per collection event. It then builds the tiers and the
 * opponent's losing question index. Collection event and rivals updaters join the subscriber list
 * only when those events are present.
 */
using Model;
using System;
using System.Collections.Generic;

namespace Game
{
	public class ThemedPvPMode : BasePvPMode
	{
		User user;
		ThemedStageBet bet;
		Stage highestUnlockedStage;

		public ThemedPvPMode(User user, Stage stage, string loggingSource, GameOpponentData opponent, List<IEvent> allActiveEvents, ThemedStageBet bet, int? overrideAILosingQuestionIndex = null)
		{
			this.user = user;
			Stage = stage;
			LoggingSource = loggingSource;
			OpponentData = opponent;
			OverrideAILosingQuestionIndex = overrideAILosingQuestionIndex;
			Result = MatchResult.None;
			Phase = PvPModePhase.Versus;
			ApplicableEvents = allActiveEvents.Safe().FindAll(evnt => evnt.AppliesToStage(stage));
			ApplicableCollectionEvent = Stage.ThemedEvent;
			Decorator = new ThemedStageDecorator(stage, ApplicableCollectionEvent);
			highestUnlockedStage = StageStore.GetMaxUnlockedStage(user.Level);
			this.bet = bet;

			// The pack is reset until the event progress records it; the reset and the flag are
			// committed in one transaction.
			if( !ApplicableCollectionEvent.Progress.QuestionsReset && stage.ThemedQuestionInfo != null )
			{
				using( var transaction = new Transaction() )
				{
					QuestionStore.ResetQuestions(stage.ThemedQuestionInfo.PackReferenceForLang);
					ApplicableCollectionEvent.Progress.SetQuestionsReset();

					transaction.Commit();
				}
			}

			//Create question tier info with default picker
			CreateQuestionTierInfo(user);
			// Tiers are built after bet is assigned, because the overridden CreateQuestionTierInfo
			// scales them with it.
			CreateOpponentLosingQuestionIndex(user);
		}

		public override ItemAmounts Cost { get { return bet.GetCost(Stage, user.Level); } }
		/// <summary>
		/// Applies the bet multiplier to the highest unlocked stage's XP, truncated to int.
		/// </summary>
		public override int XpReward { get { return bet.ModifiedValue(highestUnlockedStage.XpReward); } }

		public override List<ILogicSubscriber> GetLogicSubscribers(User user)
		{
			var subscribers = new List<ILogicSubscriber>();
			subscribers.Add(RewardGranter);
			subscribers.Add(new PvPModeUpdater(this, new PvPRewardSupplier(this)));
			subscribers.Add(new LeaderboardUpdater(Stage));
			subscribers.Add(new StatsUpdater());
			subscribers.Add(new VipTargetedMessagingUpdater());
			subscribers.Add(new VipModalQueuer());
			subscribers.Add(new GoalUpdater());
			subscribers.Add(new AchievementUpdater());
			subscribers.Add(new PvPStatsUpdater(this.user, Stage.Reference, Cost));
			if( ApplicableCollectionEvent != null )
			{
				subscribers.Add(new CollectionEventUpdater(Stage, ApplicableCollectionEvent, LoggingRoundReference, AffectedByRivalsEvent));
			}

			FlashEvent rivalsEvent = Stage.GetAffectingFlashEventOfType(FlashEvent.Types.Rivals);
			if( rivalsEvent != null )
			{
				subscribers.Add(new RivalEventUpdater(rivalsEvent));
			}

			// The count passed to the logger is the number of cash tier values on the stage.
			subscribers.Add(new PvPGameLogger(VelrilixServices.SingletonMonoBehaviour<MillionaireLogger>.Instance, Stage, LoggingSource, MostImportantApplicableEventForLoggingPurposes, bet, Stage.QuestionTierValues.Cash.Length, LoggingRoundReference, OpponentLosingQuestionIndex));
			return subscribers;
		}

		#region Question Tiers

		protected override void CreateQuestionTierInfo(User user)
		{
			base.CreateQuestionTierInfo(user);
			bet.ScaleTierInfos(TierInfos);
		}

		#endregion
	}
}
