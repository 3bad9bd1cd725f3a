/*
 * Runs one quiz match scene by switching between sub-views: matchmaking, then a progress view and
 * a question view in turn, with a mini store shown on top when needed. Start builds the shared
 * Logic and PowerUpTracker, hands them to the sub-controllers, and subscribes to EventManager
 * events that move control between them. When the last question completes, results are built and
 * broadcast. Then an ActionQueue shows celebration, rating and VIP modals in order before moving
 * to the Results scene. Cash for the match is charged once, either at logic setup or after
 * matchmaking. Queued mini-store requests wait until a flush event or an impulse-purchase context
 * shows them.
 */
using Game;
using Model;
using Opencoding.CommandHandlerSystem;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Utilities;

public class GameController : BaseController
{
	[SerializeField]
	private MatchMakingController matchmakingController;

	[SerializeField]
	private QuestionController questionController;

	[SerializeField]
	private List<ProgressController> progressControllers;

	[SerializeField]
	private MiniStoreController miniStoreController;

	[SerializeField]
	private View.ObtainRewardsView obtainRewardsView;

	[SerializeField]
	private GameModals gameModals;

	private Logic logic;

	private PowerUpTracker powerUpTracker;

	private bool freeGame;

	private ISubViewController previousSubView;

	private ISubViewController activeSubViewController;

	private ProgressController progressController;

	private Parameters parameters;

	private bool justLevelled;

	private bool isHighscoreOnStage;

	private MiniStoreData queuedMiniStoreData;

	private bool automaticallyShowedMiniStoreThisGame;

	private Utilities.RatingPrompt.RatingPromptTrigger qualificationsForRatingPrompt;

	/// <summary>
	/// True only once a mini store has been shown automatically in this game, and never while the
	/// "always_show_ministore_for_powerup_impulse_purchase" setting is on. The flag is set in
	/// FlushQueuedShowMiniStore.
	/// </summary>
	public bool MinistorePopupLimitReached
	{
		get
		{
			bool alwaysShowMiniStoreForPowerupImpulsePurchase = SettingsStore.GetBool("always_show_ministore_for_powerup_impulse_purchase");
			if (alwaysShowMiniStoreForPowerupImpulsePurchase)
			{
				return false;
			}
			else
			{
				return this.automaticallyShowedMiniStoreThisGame;
			}
		}
	}

	protected override string Name
	{
		get
		{
			return "game";
		}
	}

	protected override BaseModals BaseModalsHandler
	{
		get
		{
			return this.gameModals;
		}
	}

	protected override void QuitAction()
	{
		// Until the "ftue_money_ladder_rules" achievement is complete, quitting closes the
		// application; after that it returns to the Lobby scene.
		if (!PlayerAchievementStore.IsComplete("ftue_money_ladder_rules"))
		{
			this.ShowQuitOverlay("quit_modal.body", delegate
			{
				ApplicationHelper.Quit();
			});
		}
		else
		{
			this.ShowQuitOverlay("quit_modal.quit_game", delegate
			{
				this.TransitionToScene("Lobby", LevelManager.TransitionScene.Loader);
			});
		}
	}

	protected override void OnLevelUp(int level)
	{
		base.OnLevelUp(level);
		// Read when building ResultsData, so a level-up during the match appears on the results.
		this.justLevelled = true;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		base.UnregisterIAPCallbacks("game");
		CommandHandlers.UnregisterCommandHandlers(this);
	}

	protected override bool HandleBackButtonPressed()
	{
		// While the mini store is open, back closes it the same way the store's own leave event
		// does, returning to the previous sub-view.
		if (this.miniStoreController.Showing)
		{
			EventManager.Trigger(EventKeys.LeaveMiniStore, true);
			return true;
		}
		return base.HandleBackButtonPressed();
	}

	protected override void RatingPromptQualifiedAction(Utilities.RatingPrompt.RatingPromptTrigger trigger)
	{
		// Kept until FinishGame, which queues the rating prompt only if this is non-null.
		this.qualificationsForRatingPrompt = trigger;
	}

	protected override void Start()
	{
		base.Start();
		CommandHandlers.RegisterCommandHandlers(this);
		base.ObtainRewardsView = this.obtainRewardsView;
		IAPManager.Instance.Load();
		TopBar.Initialize();
		// Must run before the lookups below, because it sets parameters, logic and powerUpTracker,
		// which they all read.
		this.InitializeLogic();
		this.InitializeMiniStoreController();
		this.obtainRewardsView.Initialize();
		// List.Find returns null when no controller's Type matches the mode's
		// ProgressControllerType, so the serialized list must contain one for every mode used.
		this.progressController = this.progressControllers.Find((ProgressController controller) => controller.Type == this.parameters.Mode.ProgressControllerType);
		this.progressController.Initialize(this.logic, this.parameters.Mode, this.powerUpTracker);
		this.matchmakingController.Initialize(this.parameters.Mode);
		this.questionController.Initialize(this.gameModals, this.logic, this.parameters.Mode, this.powerUpTracker, this.logic.TierInfos.Count);
		base.Listen(EventKeys.QuestionComplete, this.OnQuestionComplete);
		base.Listen<string>(EventKeys.QuestionAnswerUiElementTapped, delegate(string answerText)
		{
			this.logic.LastTappedAnswerUiElementText = answerText;
		});
		base.Listen(EventKeys.ProgressComplete, this.OnProgressComplete);
		base.Listen<UsedPowerUpData>(EventKeys.PowerupUsed, delegate(UsedPowerUpData data)
		{
			this.logic.Notify(delegate(ILogicSubscriber s)
			{
				s.PowerUpUsed(data, this.logic.ActiveQuestion);
			});
		});
		base.Listen(EventKeys.LeaveMiniStore, this.ShowPreviousSubView);
		base.Listen<GoToStoreData>(EventKeys.GoToStore, delegate(GoToStoreData data)
		{
			this.ShowMiniStore(data.MiniStoreData);
		});
		base.Listen<MiniStoreData>(EventKeys.QueueShowMiniStore, this.QueueShowMiniStore);
		base.Listen<UnityAction>(EventKeys.FlushQueuedShowMiniStore, delegate(UnityAction onMiniStoreComplete)
		{
			this.FlushQueuedShowMiniStore(onMiniStoreComplete, false);
		});
		base.Listen(EventKeys.MatchmakingComplete, this.OnMatchmakingComplete);
		base.Listen<string>(EventKeys.HighscoreOnStage, delegate(string _)
		{
			this.isHighscoreOnStage = true;
		});
		base.Listen<PowerUp>(EventKeys.PowerupUseRequested, this.HandlePowerupUsageRequest);
		base.RegisterIAPCallbacks("game");
		LeaguesHelper.ReportScoreAndRankSeenAsMostRecentValues();
		// Called last, so every listener above is already registered before the first sub-view can
		// raise events.
		this.ShowFirstView(this.parameters.Mode);
	}

	private void ShowFirstView(IMode gameMode)
	{
		if (gameMode.UseMatchmaking)
		{
			this.ShowMatchmakingView();
		}
		else
		{
			this.ShowProgressViewForFirstTime();
		}
	}

	private void ShowMatchmakingView()
	{
		this.ShowSubView(this.matchmakingController, null);
	}

	private void OnMatchmakingComplete()
	{
		this.ChargeForMatch();
		// Charging comes before the progress view, so the cost is taken only once matchmaking has
		// succeeded.
		this.ShowProgressViewForFirstTime();
	}

	private void ShowProgressViewForFirstTime()
	{
		this.ShowSubView(this.progressController, null);
		this.progressController.OnFirstShown();
	}

	private void ShowProgressViewAfterQuestion()
	{
		this.ShowSubView(this.progressController, null);
		this.progressController.OnShownAfterQuestion();
	}

	private void ShowProgressViewBeforeGameOver()
	{
		this.ShowSubView(this.progressController, null);
		this.progressController.OnShownAfterQuestionBeforeGameOver();
	}

	private void OnProgressComplete()
	{
		// The game advances before checking GameOver, so the progress view's completion either
		// leads to the next question or ends the game.
		this.logic.NextQuestion();
		if (this.logic.GameOver)
		{
			this.FinishGame();
		}
		else
		{
			this.ShowQuestionView();
		}
	}

	private void ShowQuestionView()
	{
		this.ShowSubView(this.questionController, null);
		this.questionController.UpdateForNewQuestion(false);
	}

	private void OnQuestionComplete()
	{
		this.logic.Notify(delegate(ILogicSubscriber s)
		{
			s.QuestionComplete(this.logic);
		});
		// Reports an install-attribution event when the completed question sits on a safe tier and
		// the last safe milestone reached has index 2.
		if (this.logic.ActiveQuestion.TierInfo.IsSafe && this.logic.MilestoneIndexOfLastSafeTierReached == 2)
		{
			InstallAttribution.TrackEvent("n7baib");
		}
		if (this.logic.HasNextQuestion())
		{
			this.ShowProgressViewAfterQuestion();
		}
		else
		{
			// Results are prepared and broadcast while the progress view still plays its
			// pre-game-over display. FinishGame later reads them from Millionaire.Instance.
			this.PrepareForGameOver();
			this.ShowProgressViewBeforeGameOver();
		}
	}

	private void PrepareForGameOver()
	{
		int finalSafeIndex = this.logic.GetFinalSafeIndex();
		// A negative index means no safe tier was reached, so the cash is 0. For example, index -1
		// gives 0, and index 4 gives TierInfos[4].CashAmount.
		int cashWonOnResults = (finalSafeIndex < 0) ? 0 : this.logic.TierInfos[finalSafeIndex].CashAmount;
		ResultsData resultsData = new ResultsData(this.logic.NumberOfQuestionsAnsweredCorrectly, cashWonOnResults, this.justLevelled, this.parameters.Mode.Stage, this.parameters.Mode.ApplicableCollectionEvent, this.queuedMiniStoreData, this.parameters.Mode.GiftboxAffectedByVipMilestonePerk);
		this.logic.Notify(delegate(ILogicSubscriber s)
		{
			s.GameEnd(this.logic, resultsData);
		});
		// Assigned again after the GameEnd notification, so a justLevelled change made while
		// subscribers ran is still recorded.
		resultsData.JustLevelled = this.justLevelled;
		QuestionStore.FetchPackIfRequired();
		Millionaire.Instance.ResultsData = resultsData;
		EventManager.Trigger<ResultsData>(EventKeys.OnGameOver, Millionaire.Instance.ResultsData, true);
		if (RemoteDataUpdater.IsReadyForUpdate)
		{
			RemoteDataUpdater.UploadPlayerData(null);
		}
	}

	/// <summary>
	/// Builds one ActionQueue in which each modal step receives a resume callback to continue. A
	/// full set of correct answers (count equal to TierInfos.Count) shows the Millionaire
	/// celebration. Otherwise a high score seen this match shows the Highscore celebration. Both
	/// depend on the mode allowing celebration modals. The rating prompt follows if one qualified.
	/// </summary>
	private void FinishGame()
	{
		ActionQueue actionQueue = new ActionQueue();
		if (this.parameters.Mode.ShowCelebrationModalsOverMoneyTree)
		{
			if (this.logic.NumberOfQuestionsAnsweredCorrectly == this.logic.TierInfos.Count)
			{
				actionQueue.Enqueue(delegate(UnityAction resume)
				{
					this.gameModals.ShowCelebrationModal(CelebrationModal.CelebrationTheme.Millionaire, resume);
				}, null);
			}
			else
			{
				if (this.isHighscoreOnStage)
				{
					actionQueue.Enqueue(delegate(UnityAction resume)
					{
						this.gameModals.ShowCelebrationModal(CelebrationModal.CelebrationTheme.Highscore, resume);
					}, null);
				}
			}
		}
		if (this.qualificationsForRatingPrompt != null)
		{
			actionQueue.Enqueue(delegate(UnityAction resume)
			{
				base.ShowRatingPromptModal(this.qualificationsForRatingPrompt, resume);
			}, null);
		}
		this.QueueShowResultsAfterAllModalsClosed(actionQueue);
		actionQueue.Start();
	}

	private void QueueShowResultsAfterAllModalsClosed(ActionQueue actionQueue)
	{
		// Both branches of this step end by calling onComplete, directly or through the VIP modal,
		// so the queue always moves on.
		actionQueue.Enqueue(this.ShowVipNoAdsTargetedMessageIfEligible, null);
		// Waits 2 seconds after the modals before subscribers are told about the transition and
		// the Results scene starts loading with a possible interstitial ad.
		actionQueue.EnqueueDelay(this, 2f, null);
		actionQueue.EnqueueImmediateConsuming(delegate
		{
			this.logic.Notify(delegate(ILogicSubscriber s)
			{
				s.TransitionToResults(this.logic, Millionaire.Instance.ResultsData);
			});
		}, null);
		actionQueue.EnqueueImmediateConsuming(delegate
		{
			this.TransitionToScene("Results", LevelManager.TransitionScene.InterstitialAd);
		}, null);
	}

	private void ShowVipNoAdsTargetedMessageIfEligible(UnityAction onComplete)
	{
		// The remove-ads VIP message is offered only when the player qualifies for it and an
		// interstitial ad is ready and eligible, meaning an ad is about to play.
		if (!VIPTargetedMessagingHelper.EligibleToShowTargetedMessageForBenefitType(VIPBenefit.Types.RemoveAds))
		{
			onComplete.Invoke();
		}
		else
		{
			if (!Ads.InterstitialAdIsReady || !Ads.EligibleForInterstitialAd)
			{
				onComplete.Invoke();
			}
			else
			{
				VIPTargetedMessagingHelper.ShowTargetedMessageModalForBenefitType(VIPBenefit.Types.RemoveAds, onComplete, null, null, null);
			}
		}
	}

	private void QueueShowMiniStore(MiniStoreData data)
	{
		// The "powerup_milestone_maker" context bypasses the popup limit and is shown right away.
		// Any other data just replaces the queued data, or is dropped if the limit is reached.
		bool doesPowerupImpulsePurchase = data.ContextData.Equals("powerup_milestone_maker");
		bool blockedByPopupLimit = !doesPowerupImpulsePurchase && this.MinistorePopupLimitReached;
		if (!blockedByPopupLimit)
		{
			this.queuedMiniStoreData = data;
			if (doesPowerupImpulsePurchase)
			{
				this.FlushQueuedShowMiniStore(null, true);
			}
		}
	}

	private void ShowPreviousSubView()
	{
		if (this.previousSubView != null)
		{
			this.ShowSubView(this.previousSubView, null);
		}
	}

	/// <summary>
	/// Hides the old view only when it differs from the new one, and records it as previousSubView
	/// so that leaving the mini store can return to it. Showing the progress view also closes every
	/// open game modal.
	/// </summary>
	private void ShowSubView(ISubViewController controller, object data = null)
	{
		if (this.activeSubViewController != null && this.activeSubViewController != controller)
		{
			this.activeSubViewController.Hide();
		}
		this.previousSubView = this.activeSubViewController;
		this.activeSubViewController = controller;
		if (controller == this.progressController)
		{
			this.gameModals.CloseAll();
		}
		controller.Show(data);
	}

	private void FlushQueuedShowMiniStore(UnityAction onMiniStoreComplete, bool overrideShowLimit = false)
	{
		// The callback still runs when nothing is shown: no queued data, limit reached without
		// override, or game over. This lets callers always continue.
		if (this.queuedMiniStoreData == null || (!overrideShowLimit && this.MinistorePopupLimitReached) || this.logic.GameOver)
		{
			onMiniStoreComplete.SafeInvoke();
		}
		else
		{
			this.automaticallyShowedMiniStoreThisGame = true;
			this.queuedMiniStoreData.SetOnComplete(onMiniStoreComplete);
			this.ShowMiniStore(this.queuedMiniStoreData);
		}
	}

	private void ShowMiniStore(MiniStoreData data)
	{
		IMode mode = Millionaire.Instance.GameParameters.Mode;
		string matchId = VelrilixServices.SingletonMonoBehaviour<MillionaireLogger>.Instance.MatchId;
		// The location is logged with the currently active sub-view's name before ShowSubView
		// replaces it. Swapping these two steps would log the mini store itself.
		data.SetLoggingLocationShown(this.activeSubViewController.GetLoggingName(), mode.Stage.Reference, matchId, mode.LoggingRoundReference());
		this.ShowSubView(this.miniStoreController, data);
		// Clears the queue so the same data is not shown twice by a later flush.
		this.queuedMiniStoreData = null;
	}

	private void InitializeMiniStoreController()
	{
		// The extra-life lifeline modal is hidden and later unhidden through the two callbacks
		// given to the mini store.
		this.miniStoreController.Initialize(false, true, delegate
		{
			this.gameModals.HideExtraLifeLifeline();
		}, delegate
		{
			this.gameModals.UnhideExtraLifeLifeline();
		});
	}

	private void InitializeLogic()
	{
		User user = Millionaire.Instance.User;
		Parameters gameParameters = Millionaire.Instance.GameParameters;
		if (gameParameters == null)
		{
			// When no parameters were set before this scene loaded, a mode for the first campaign
			// stage is built with the "editor_direct_launch" source and stored globally so later
			// code finds it.
			gameParameters = new Parameters(new ModeFactory(user, StageStore.CampaignStages.First(), "editor_direct_launch", PlayerStats.GetUserInstance().GameCount, null).Get());
			Millionaire.Instance.GameParameters = gameParameters;
		}
		this.parameters = gameParameters;
		this.logic = new Logic(this.parameters.Mode, null);
		// The tracker reads the active question's index lazily through this delegate, so it always
		// sees the current question.
		this.powerUpTracker = new PowerUpTracker(() => this.logic.ActiveQuestion.Index);
		this.logic.AddSubscribers(this.parameters.Mode.GetLogicSubscribers(user));
		if (!this.parameters.Mode.UseMatchmaking)
		{
			// Modes without matchmaking pay here; matchmaking modes pay in OnMatchmakingComplete
			// instead.
			this.ChargeForMatch();
		}
	}

	private void ChargeForMatch()
	{
		if (!this.freeGame)
		{
			Stage stage = this.parameters.Mode.Stage;
			FlashEvent affectingFlashEventOfType = stage.GetAffectingFlashEventOfType(FlashEvent.Types.Rivals);
			TransactionData transactionData = new TransactionData("match_start_spend", stage.Reference, null);
			// The transaction is named "rivalry" only when the mode is affected by the rivals
			// event, a Rivals flash event affects the stage, and that event's rivalry is in
			// progress. Otherwise the name is an empty string.
			transactionData.Data.SetMatchId(null).SetLocation(this.parameters.Mode.LoggingSource).SetName((this.parameters.Mode.AffectedByRivalsEvent && affectingFlashEventOfType != null && RivalEventHelper.GetInstance(affectingFlashEventOfType).ActiveRivalryInProgress) ? "rivalry" : string.Empty);
			IEvent eventForLoggingPurposes = this.parameters.Mode.MostImportantApplicableEventForLoggingPurposes;
			if (eventForLoggingPurposes != null)
			{
				transactionData.Data.SetEventReference(eventForLoggingPurposes.GetLoggingReference()).SetEventClass(eventForLoggingPurposes.GetLoggingClass());
			}
			Millionaire.Instance.User.Consume(this.parameters.Mode.Cost, transactionData);
		}
	}

	private void HandlePowerupUsageRequest(PowerUp powerup)
	{
		// The milestone-maker power-up acts on the money ladder, so the progress controller
		// handles it. Every other power-up goes to the question controller.
		if (powerup.Reference == "powerup_milestone_maker")
		{
			this.progressController.HandlePowerupUsageRequest(powerup, this.logic);
		}
		else
		{
			this.questionController.HandlePowerupUsageRequest(powerup);
		}
	}

	[CommandHandler(Description = "Skip Questions")]
	private void SkipQuestions(int numberOfQuestions)
	{
		ActiveQuestion activeQuestion = this.logic.ActiveQuestion;
		for (int i = 0; i < numberOfQuestions; i++)
		{
			// Stops on the last tier so a debug skip never moves past the final question.
			// OnProgressComplete then continues the flow.
			if (activeQuestion.Index >= this.logic.TierInfos.Count - 1)
			{
				break;
			}
			activeQuestion.SetAnswer(activeQuestion.Answers[activeQuestion.CorrectAnswerIndex]);
			this.logic.NextQuestion();
			activeQuestion = this.logic.ActiveQuestion;
		}
		this.OnProgressComplete();
	}

	[CommandHandler(Description = "End The Game")]
	private void EndGame(int tierCompleted = 1000)
	{
		ActiveQuestion activeQuestion = this.logic.ActiveQuestion;
		// Skips up to the question just before the requested tier. For example, with tier 5 and
		// index 1, it skips 3. With the default of 1000, skipping stops on the final tier and that
		// question is answered correctly; a smaller tier times out instead.
		int numberOfQuestionsToSkip = tierCompleted - activeQuestion.Index - 1;
		this.SkipQuestions(numberOfQuestionsToSkip);
		activeQuestion = this.logic.ActiveQuestion;
		if (tierCompleted >= this.logic.TierInfos.Count)
		{
			activeQuestion.SetAnswer(activeQuestion.Answers[activeQuestion.CorrectAnswerIndex]);
		}
		else
		{
			activeQuestion.TimeOut();
		}
		this.OnQuestionComplete();
	}

	[CommandHandler(Description = "Specify the reference of the question to replace the next question with")]
	private void QuestionForce(string reference)
	{
		Question question = QuestionStore.GetQuestion(reference);
		if (question != null)
		{
			// An unanswered active question is swapped in place. Otherwise the next tier is
			// rebuilt with the new question, keeping its cash, reward tier, safe and last-question
			// flags. Nothing changes if there is no next tier or the reference is unknown.
			if (this.logic.ActiveQuestion.Result == QuestionResult.None)
			{
				this.logic.ActiveQuestion.SetQuestion(question);
			}
			else
			{
				if (this.logic.TierInfos.Count > this.logic.ActiveQuestion.Index + 1)
				{
					int nextIndex = this.logic.ActiveQuestion.Index + 1;
					QuestionTierInfo questionTierInfo = this.logic.TierInfos[nextIndex];
					this.logic.TierInfos[nextIndex] = new QuestionTierInfo(nextIndex, question, questionTierInfo.CashAmount, questionTierInfo.RewardTier, questionTierInfo.IsSafe, questionTierInfo.IsLastQuestion);
				}
			}
		}
	}
}
