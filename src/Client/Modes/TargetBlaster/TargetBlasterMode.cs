/*
 * Solo game mode for a target blaster flash event, with no matchmaking, opponent, walk-away or
 * giftbox. Its question tiers are built once in the constructor from the default picker. Rewards
 * flow through TargetBlasterRewardSupplier inside DefaultRewardGranter. The play-again state is
 * stored by UpdateResultsPlayAgainButton and read back through EligibleToPlayAgain and
 * PlayAgainButtonLabel.
 */
using Model;
using System.Collections.Generic;

namespace Game
{
	public class TargetBlasterMode : IMode
	{
		User user;
		int numQuestions;
		FlashEvent targetBlasterEvent;
		Stage highestUnlockedStage;
		TargetBlasterRewardSupplier rewardSupplier;

		bool eligibleToPlayAgain;
		string playAgainButtonLabel;

		public TargetBlasterMode(User user, Stage stage, string loggingSource, int numQuestions, FlashEvent targetBlasterEvent)
		{ 
			this.user = user;
			Stage = stage;
			Decorator = new ThemedStageDecorator(stage, targetBlasterEvent);
			LoggingSource = loggingSource;
			this.targetBlasterEvent = targetBlasterEvent;
			this.numQuestions = numQuestions;
			highestUnlockedStage = StageStore.GetMaxUnlockedStage(user.Level);
			// Stage has to be assigned before the reward supplier is built from it, and
			// numQuestions before the tier list is picked.
			rewardSupplier = new TargetBlasterRewardSupplier(Stage, highestUnlockedStage);

			//Create question tier info with default picker
			CreateQuestionTierInfo(user);
		}

		#region IMode

		public bool UseMatchmaking { get { return false; } }
		public bool ShowCelebrationModalsOverMoneyTree { get { return false; } }
		public ProgressControllerType ProgressControllerType { get { return ProgressControllerType.TargetBlaster; } }
		public bool WalkAwayEnabled { get { return false; } }
		public List<QuestionTierInfo> TierInfos { get; private set; }

		public bool EligibleToPlayAgain { get { return eligibleToPlayAgain; } }
		/// <summary>
		/// A null label falls back to the translated default play text.
		/// </summary>
		public string PlayAgainButtonLabel { get { return playAgainButtonLabel ?? TranslationStore.Get("target_blaster.play_again_button.play"); } }

		public ItemAmounts Cost { get { return Stage.GetEventAdjustedCost(user.Level); } }
		public GameOpponentData OpponentData { get { return null; } }
		public Stage Stage { get; private set; }
		public IDecorator Decorator { get; private set; }
		public LevelManager.TransitionScene TransitionSceneWhenComingInFromLobby { get { return LevelManager.TransitionScene.Loader; } }

		public bool AffectedByRivalsEvent { get { return false; } }
		public string GiftboxAffectedByVipMilestonePerk { get { return null; } }
		public string LoggingSource { get; private set; }
		public IEvent MostImportantApplicableEventForLoggingPurposes { get { return targetBlasterEvent; } }
		public CollectionEvent ApplicableCollectionEvent { get { return null; } }

		/// <summary>
		/// Ends on the last safe tier reached and ignores the other arguments.
		/// </summary>
		public int GetFinalSafeIndex(ActiveQuestion activeQuestion, int questionIndexOfLastSafeTierReached, int lastCorrectlyAnsweredQuestionIndex)
		{
			return questionIndexOfLastSafeTierReached;
		}

		public Question GetNewQuestion(int difficulty)
		{
			return QuestionStore.PickOne(difficulty, false);
		}

		public List<Question> PickQuestions(int amount)
		{
			return SharedModeLogic.DefaultPickQuestions(amount);
		}

		public List<ILogicSubscriber> GetLogicSubscribers(User user)
		{
			return new List<ILogicSubscriber>
			{
				new TargetBlasterModeUpdater(this, user, targetBlasterEvent),
				new DefaultRewardGranter(rewardSupplier, MostImportantApplicableEventForLoggingPurposes, Stage, LoggingRoundReference, AffectedByRivalsEvent),
				new StatsUpdater(),
				new GoalUpdater(),
				new AchievementUpdater(),
				new TargetBlasterGameLogger(VelrilixServices.SingletonMonoBehaviour<MillionaireLogger>.Instance, Stage, LoggingSource, MostImportantApplicableEventForLoggingPurposes, null, numQuestions, LoggingRoundReference)
			
			};
		}

		public IGiftboxGranter GetGiftboxGranter()
		{
			return null;
		}

		/// <summary>
		/// A limit of zero or less means no limit; otherwise the uses so far must stay below it.
		/// With a per-game limit of 2, a third extra life in a match is refused. The per-game and
		/// per-question checks must both pass.
		/// </summary>
		public bool CanUseExtraLifeLifeline(int extraLifeUsesThisQuestion, int extraLifeUsesThisMatch, bool isInFTUESafeZone)
		{
			int maxExtraLivesPerGame = SettingsStore.GetInt("target_blaster.extra_lives_per_game");
			int maxExtraLivesPerQuestion = SettingsStore.GetInt("target_blaster.extra_lives_per_question");
			return (maxExtraLivesPerGame <= 0 || extraLifeUsesThisMatch < maxExtraLivesPerGame) && (maxExtraLivesPerQuestion <= 0 || extraLifeUsesThisQuestion < maxExtraLivesPerQuestion);
		}

		public string LoggingRoundReference()
		{
			return "target_blaster";
		}

		/// <summary>
		/// Passing no label restores the default label.
		/// </summary>
		public void UpdateResultsPlayAgainButton(bool enabled, string label = null)
		{
			eligibleToPlayAgain = enabled;
			playAgainButtonLabel = label;
		}

		#endregion

		/// <summary>
		/// Builds one tier per picked question in pick order, so the tier index matches the
		/// question's position. Only the last tier gets true as its final argument.
		/// </summary>
		void CreateQuestionTierInfo(User user)
		{
			var tierQuestions = PickQuestions(numQuestions);
			TierInfos = new List<QuestionTierInfo>();
			for( var i = 0; i < tierQuestions.Count; i++ )
			{
				TierInfos.Add(new QuestionTierInfo(i, tierQuestions[i], 0, null, false, i == tierQuestions.Count - 1));
			}
		}
	}
}
