/*
 * Runs a single quiz question screen. QuestionController wires the active question, the game mode
 * and the power-up tracker into its view, reacts to answer, timeout and walk-away events, and
 * applies lifeline effects: fifty-fifty, audience, question swap, ask-a-friend, experts and extra
 * life. Initialize must run before any handler fires, because every handler reads the
 * activeQuestion, mode and powerUpTracker fields it sets; Start registers the listeners. Removed
 * answers are merged into the question's disabled set by DisableAnswers before they are hidden.
 * The four small IResultsAction classes at the end each report Priority 1, and each Play opens a
 * modal that receives the caller's onComplete.
 */
using System.Collections.Generic;
using Opencoding.CommandHandlerSystem;
using VelrilixServices;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using Game;
using static Game.PowerUps;
using Model;

public class QuestionController : EventListeningBehaviour, ISubViewController {
    [SerializeField]
    QuestionView view;

    GameModals gameModals;
    ActiveQuestion activeQuestion;
    IMode mode;
    PowerUpTracker powerUpTracker;
    int totalQuestions;

    /// <summary>
    /// Counts successful extra-life uses on the current question and across the match. Both counts
    /// go to the mode's limit check in CanUseExtraLife.
    /// </summary>
    int extraLifeUsesThisQuestion;
    int extraLifeUsesThisMatch;

    /// <summary>
    /// An extra life is offered only when the A/B test is active and the mode allows it, given both
    /// use counts and whether the question is in the safe zone.
    /// </summary>
    bool CanUseExtraLife {
        get {
            return ABTests.IsActive("extra_life_lifeline")
                && mode.CanUseExtraLifeLifeline(extraLifeUsesThisQuestion, extraLifeUsesThisMatch, InSafeZone);
        }
    }
    private bool InSafeZone { get { return activeQuestion.InSafeZone; } }

    /// <summary>
    /// Caches the collaborators that the event handlers use and resets the per-question extra-life
    /// count. It also starts loading friend experts in the background, so they may not be ready
    /// when the screen first shows.
    /// </summary>
    public void Initialize(GameModals gameModals, Logic logic, IMode mode, PowerUpTracker powerUpTracker, int totalQuestions) {
        this.gameModals = gameModals;
		this.activeQuestion = logic.ActiveQuestion;
		this.mode = mode;
		this.powerUpTracker = powerUpTracker;
		this.totalQuestions = totalQuestions;
        this.extraLifeUsesThisQuestion = 0;

		this.gameModals.SetupUseExpertModal(PlayerExpertStore.All());

        this.view.Initialize(mode.Decorator, this.powerUpTracker, mode.Stage.GetAffectingCollectionEvent());

        InitializeFriendExperts();
    }

    public string GetLoggingName() {
        return "question_view";
    }

	/// <summary>
	/// The data argument is ignored. The top bar is set to the question state before the view
	/// appears.
	/// </summary>
	public void Show(object data = null) {
        GameTopBarHelper.ConfigureTopBarForViewState(GameTopBarHelper.ViewState.Question);
        view.Show();
	}

	/// <summary>
	/// Stops any coroutines running on this behaviour before hiding, so none keep running against a
	/// hidden view.
	/// </summary>
	public void Hide() {
		StopAllCoroutines();
		view.Hide();
	}

    /// <summary>
    /// A normal new question always resets the per-question extra-life count. A swap via power-up
    /// resets it only when the setting is on. For example, after two extra lives and a swap with
    /// the setting off, the count stays at 2 and still counts toward the mode's limit.
    /// </summary>
    public void UpdateForNewQuestion(bool isViaPowerup)
    {
        if (!isViaPowerup || SettingsStore.GetBool("question_swap_extra_life_question_count_reset")) {
            this.extraLifeUsesThisQuestion = 0;
        }
        QuestionStore.MarkSeen(this.activeQuestion.Question);

		this.view.UpdateForNewQuestion(this.activeQuestion, this.mode.WalkAwayEnabled, isViaPowerup);
		// FTUE triggers get a one-based question number, so Index 0 is sent as 1. The two trigger
		// results are OR-ed, so either trigger alone pauses the timer.
		var shouldPauseTimer = FTUEManager.Trigger(Model.FTUE.Trigger.QuestionReached, this.activeQuestion.Index + 1);
		if(this.mode.UnsafeQuestionReachedAfterMilestone(this.activeQuestion.Index)) {
			shouldPauseTimer |= FTUEManager.Trigger(Model.FTUE.Trigger.UnsafeQuestionReached, this.activeQuestion.Index + 1);
		}

		if (shouldPauseTimer) {
			view.PauseTimer();
			// The timer stays paused until the FTUE flow completes and calls ResumeTimer.
			FTUEManager.SetOnComplete(view.ResumeTimer);
		}
	}

	/// <summary>
	/// Expert and friend-expert requests only open a selection modal and return. The actual use
	/// comes back later through the QuestionUseExpert or QuestionUseFriendExpert events. Every
	/// other power-up is checked for affordability here and applied immediately.
	/// </summary>
	public void HandlePowerupUsageRequest(Model.PowerUp powerup) {
		if (powerup.Reference == "powerup_expert" || powerup.Reference == "powerup_expert_item") {
            this.gameModals.ShowUseExpertModal(new UseExpertModal.Data(PlayerExpertStore.All(), this.activeQuestion, this.totalQuestions, this.mode.Stage.Reference));
            return;
          } else if (powerup.Reference == "powerup_friend_expert") {
            var friends = FriendExpertManager.SortedFriendExperts(this.activeQuestion.Question.Subject);
            var data = new UseFriendExpertModal.Data(friends, this.activeQuestion, this.totalQuestions, this.mode.Stage.Reference);
            // When no friend experts are available, or the user is not fully authenticated with
            // Facebook, a Facebook modal is flagged as queued. The friend-expert modal is still
            // shown either way.
            if (FriendExpertManager.AvailableCount == 0 || !AuthenticationStore.FullyAuthenticatedWith(FacebookManager.AuthProvider)) {
              StandAloneAuthHelper.PhoneFriendFBModalQueued = true;
            }
            gameModals.ShowUseFriendExpertModal(data);
            return;
        }
        var user = Millionaire.Instance.User;
        var cost = this.powerUpTracker.CalcInGameCostForPowerup(powerup);
        var canBuyPowerup = Game.PowerUps.CanConsumePowerupItem(powerup, user, cost);
        var powerupUsageInfo = new PowerupUsageLogInfo(mode.Stage.Reference, activeQuestion.Index, mode.LoggingRoundReference());
        // The order is: apply the effect, record the power-up on the question, consume the item,
        // then notify. The effect runs first so the audience case can write its result into the
        // log info before consumption logs it. If the player cannot pay, only the buttons are
        // refreshed.
        if (canBuyPowerup) {
            PerformPowerupEffect(powerup, ref powerupUsageInfo);
            this.activeQuestion.UsePowerUp(powerup);
            var demandResource = Game.PowerUps.ConsumePowerupItemInGame(powerup, this.powerUpTracker, user, cost, powerupUsageInfo);
            OnQuestionPowerupUsed(new UsedPowerUpData(powerup, demandResource, cost, mode.LoggingRoundReference()));
        } else {
            this.view.RefreshPowerupButtons();
        }
    }

    protected override void OnDestroy() {
        base.OnDestroy();
        CommandHandlers.UnregisterCommandHandlers(this);
    }

    /// <summary>
    /// References not listed here have no effect.
    /// </summary>
    void PerformPowerupEffect(PowerUp powerup, ref PowerupUsageLogInfo powerupUsageInfo) {
        switch (powerup.Reference) {
            case "powerup_fifty_fifty": {
                    List<int> removedIndices = GetFiftyFiftyAnswerIndices(activeQuestion);
                    DisableAnswers(removedIndices);
                    return;
                }
            case "powerup_audience": {
                    List<float> data = GetAudienceData(activeQuestion, totalQuestions);
                    // Records whether the audience's highest percentage falls on the correct
                    // answer.
                    powerupUsageInfo.SetAudiencePowerupResult(data.MaxElementIdx() == activeQuestion.CorrectAnswerIndex);
                    view.ShowPercentages(data);
                    gameModals.ShowAskAudienceModal(data);
                    return;
                }
            case "powerup_question_swap": {
                    // Swaps in a question of the same difficulty and clears the shown results. It
                    // then reruns the new-question flow with isViaPowerup set, which decides
                    // whether the extra-life count resets.
                    Question newQuestion = this.mode.GetNewQuestion(this.activeQuestion.Question.Difficulty);
                    this.activeQuestion.SetQuestion(newQuestion);
                    this.view.ResetQuestionResults();
                    this.UpdateForNewQuestion(isViaPowerup: true);
                    return;
                }
            case "powerup_ask_friend": {
                    string subject = TranslationStore.Get("ask_friend_share_message_subject");
                    string message = TranslationStore.Get("ask_friend_share_message");
                    List<string> args = new List<string> {
                        subject,
                        this.activeQuestion.Question.Text
                    };
                    foreach (var answer in this.activeQuestion.Answers) {
                        args.Add(answer.Text);
                    }
                    string shareURL = SettingsStore.GetString("native_sharing_url");
                    args.Add(shareURL);
                    // Format placeholders are filled in this order: {0} subject, {1} question
                    // text, then each answer in order, then the share URL. With four answers, {2}
                    // to {5} are the answers and {6} is the URL.
                    message = string.Format(message, args.ToArray());
                    // The share result is logged together with the question index and the
                    // question.
                    NativeSharingManager.Share("mailbox", result => {
                        MillionaireLogger logger = SingletonMonoBehaviour<MillionaireLogger>.Instance;
                        logger.MatchAskFriends(this.activeQuestion.Index, this.activeQuestion.Question, result, this.totalQuestions);
                    }, subject, message);
                    return;
                }
        }
    }

    /// <summary>
    /// Command handlers registered here are unregistered in OnDestroy.
    /// </summary>
    void Start() {
        CommandHandlers.RegisterCommandHandlers(this);

        Listen<ExpertResponse>(EventKeys.QuestionUseExpert, UseExpert);
        Listen<FriendExpertResponse>(EventKeys.QuestionUseFriendExpert, UseFriendExpert);
        Listen<ExtraLifeLifelineModal.Data>(EventKeys.QuestionUseExtraLifeLifeline, UseExtraLifeLifeline);
        Listen<Answer>(EventKeys.QuestionAnswer, OnQuestionClick);
		Listen(EventKeys.QuestionTimeOut, OnTimeOut);
        Listen(EventKeys.QuestionWalkAway, OnWalkAway);
    }

    /// <summary>
    /// The first queued step waits until the Facebook friends load calls resume. The second step
    /// then runs, and rebuilds friend-expert stats if there are more friends than friend experts.
    /// </summary>
    void InitializeFriendExperts() {
        ActionQueue queue = new ActionQueue();
        queue.Enqueue((UnityAction resume) => {
            FriendManager.LoadFacebookFriendsIfAvailable(() => { resume(); }, null);
        });
        queue.EnqueueImmediateConsuming(() => {
            if (FriendManager.Friends.Count > FriendExpertManager.FriendExperts.Count) {
                // FriendExperts haven't been generated yet.
                FriendExpertManager.UpdateFriendStats();
            }
        });
    }

    void OnQuestionClick(Answer answer) {
        if (answer.Correct) {
            // For example, with 15 questions, Index 13 leaves 2 and plays the 500K sound, Index 12
            // plays 250K, Index 11 plays 100K, and earlier indices play the generic sound.
            int remainingQuestions = totalQuestions - activeQuestion.Index;
            if (remainingQuestions <= 2) {
                SoundManager.PlaySound("CorrectAnswer_500K");
            } else if (remainingQuestions == 3) {
                SoundManager.PlaySound("CorrectAnswer_250K");
            } else if (remainingQuestions == 4) {
                SoundManager.PlaySound("CorrectAnswer_100K");
            } else {
                SoundManager.PlaySound("CorrectAnswer");
            }
        } else {
            SoundManager.PlaySound("WrongAnswer");
        }
        // The answer is stored on the question before the extra-life decision is made.
        activeQuestion.SetAnswer(answer);
        ShowExtraLifelineModalOrResult(answer.Correct, false);
    }

    /// <summary>
    /// A wrong answer or a timeout, when an extra life is allowed, pauses the timer and shows the
    /// lifeline modal. Cancelling that modal shows the result, and closing it goes to
    /// OnCloseExtraLifeModal. Otherwise the result shows right away.
    /// </summary>
    void ShowExtraLifelineModalOrResult(bool correct, bool timeout) {
        if (!correct && CanUseExtraLife) {
            int extraLifeCount = (int)Millionaire.Instance.User.ItemCount("powerup_extra_life");
            PowerUp powerup = PowerUpStore.Get("powerup_extra_life");

            view.PauseTimer();
            var data = new ExtraLifeLifelineModal.Data(powerup, this.powerUpTracker, extraLifeCount, this.InSafeZone, timeout ? ExtraLifeLifelineModal.Data.TriggerTypes.Timeout : ExtraLifeLifelineModal.Data.TriggerTypes.Incorrect, cancelCallback: ShowQuestionResult, onClose: OnCloseExtraLifeModal);
            this.gameModals.ShowExtraLifeLifeline(data);

            if (this.InSafeZone) {
                FTUEManager.Trigger(Model.FTUE.Trigger.IncorrectAnswerInSafeZone);
            }

            SingletonMonoBehaviour<MillionaireLogger>.Instance.ExtraLifeModalAppear(this.activeQuestion.Index);
        } else {
            ShowQuestionResult();
        }
    }

    /// <summary>
    /// Resets the timer. In the safe zone, on the first game or when any expert is ready, it tries
    /// the RetryInSafeZone FTUE with the game count plus one. If that FTUE fires, the timer resumes
    /// only after all FTUE steps complete; otherwise it resumes at once.
    /// </summary>
    void OnCloseExtraLifeModal() {
        view.ResetTimer();
        int gameCount = PlayerStats.GetUserInstance().GameCount;
        if (InSafeZone && (gameCount == 0 || PlayerExpertStore.All().FindAll(expert => expert.IsReady).Count > 0)) {
            if (FTUEManager.Trigger(Model.FTUE.Trigger.RetryInSafeZone, PlayerStats.GetUserInstance().GameCount + 1, true)) {
                FTUEManager.SetOnAllComplete(view.ResumeTimer);
                return;
            }
        }
        view.ResumeTimer();
    }

    void ShowQuestionResult() {
        view.ShowResult();
    }

    /// <summary>
    /// A timeout follows the same path as a wrong answer, with the timeout trigger type.
    /// </summary>
    void OnTimeOut() {
		SoundManager.PlaySound("WrongAnswer");
		this.activeQuestion.TimeOut();
        ShowExtraLifelineModalOrResult(false, true);
    }

    void OnWalkAway() {
        // Keeps a persistent count of walk-away presses across sessions.
        PlayerPrefs.SetInt("game.walk_away_times_pressed", PlayerPrefs.GetInt("game.walk_away_times_pressed", 0) + 1);
        this.activeQuestion.WalkAway();
        this.view.ShowResult();
    }

    /// <summary>
    /// Without the expert_item test, the expert counts as consumed, with cost 0, no item consumed,
    /// and the powerup_expert reference. With the test on, an unaffordable expert refreshes the
    /// buttons and returns before the expert is marked used.
    /// </summary>
    void UseExpert(ExpertResponse expertResponse) {
        bool didConsume = true;
        bool didConsumeItem = false;
        int expertCost = 0;
        PowerUp expertPowerup = PowerUpStore.Get("powerup_expert");
        if (ABTests.IsActive("expert_item")) {
            User user = Millionaire.Instance.User;
            expertPowerup = PowerUpStore.Get("powerup_expert_item");
            expertCost = this.powerUpTracker.CalcInGameCostForPowerup(expertPowerup);
            didConsume = Game.PowerUps.CanConsumePowerupItem(expertPowerup, user, expertCost);
            // The short-circuit && means the item is consumed only when it is affordable.
            didConsumeItem = didConsume && Game.PowerUps.ConsumePowerupItemInGame(expertPowerup, this.powerUpTracker, user, expertCost,
                new Game.PowerUps.PowerupUsageLogInfo(this.mode.Stage.Reference, this.activeQuestion.Index, this.mode.LoggingRoundReference(), expertResponse.Expert));
        }
        if (!didConsume) {
            this.view.RefreshPowerupButtons();
            return;
        }
        expertResponse.Expert.Use();
        List<int> showIndices = new List<int>();
        List<int> wrongIndices = this.activeQuestion.GetWrongAnswerIndices();
        List<int> removeIndices = new List<int>();

        // CORRECT shows the expert on the correct answer. REMOVE1 and REMOVE2 pick one or two
        // random wrong answers to show in the modal and disable. NO_ANSWER changes nothing on the
        // board.
        switch (expertResponse.Type) {
            case ExpertResponseType.CORRECT:
                int correctIdx = this.activeQuestion.CorrectAnswerIndex;
                showIndices.Add(correctIdx);
                view.ShowExpertOnAnswer(expertResponse.Expert.Expert, correctIdx);
                break;
            case ExpertResponseType.REMOVE1:
                int removedIdx = ListExtensions.PickOne<int>(wrongIndices);
                showIndices.Add(removedIdx);
                removeIndices.Add(removedIdx);
                break;
            case ExpertResponseType.REMOVE2:
                List<int> removed = ListExtensions.Pick<int>(wrongIndices, 2);
                showIndices.AddRange(removed);
                removeIndices.AddRange(removed);
                break;
            case ExpertResponseType.NO_ANSWER:
                break;
        }

        DisableAnswers(removeIndices);

        this.gameModals.ShowExpertAnswerModal(new ExpertAnswerModal.Data(expertResponse.Expert, showIndices, expertResponse.Type));

        this.activeQuestion.UsePowerUp(expertPowerup);
        OnQuestionPowerupUsed(new UsedPowerUpData(expertPowerup, expertResponse.Expert, expertResponse, didConsumeItem, expertCost, this.mode.LoggingRoundReference()));
    }

    /// <summary>
    /// Follows the same flow as UseExpert but has no cost check. The friend lookup uses the
    /// expert's UserId, and a null friend gives a null avatar.
    /// </summary>
    void UseFriendExpert(FriendExpertResponse friendResponse) {
        friendResponse.FriendExpert.MarkUsed();
        var showIndices = new List<int>();
        var wrongIndices = this.activeQuestion.GetWrongAnswerIndices();
        var removeIndices = new List<int>();
        switch (friendResponse.Response) {
            case ExpertResponseType.CORRECT:
                int correctIdx = this.activeQuestion.CorrectAnswerIndex;
                showIndices.Add(correctIdx);
                FriendManager.SocialFriend friend = FriendManager.Friends[friendResponse.FriendExpert.UserId];
                view.ShowFriendExpertOnAnswer(friend?.DisplayAvatar, correctIdx);
                break;
            case ExpertResponseType.REMOVE1:
                int removedIdx = ListExtensions.PickOne<int>(wrongIndices);
                showIndices.Add(removedIdx);
                removeIndices.Add(removedIdx);
                break;
            case ExpertResponseType.REMOVE2:
                List<int> removed = ListExtensions.Pick<int>(wrongIndices, 2);
                showIndices.AddRange(removed);
                removeIndices.AddRange(removed);
                break;
            case ExpertResponseType.NO_ANSWER:
                break;
        }

        DisableAnswers(removeIndices);

        this.gameModals.ShowExpertAnswerModal(new ExpertAnswerModal.Data(friendResponse.FriendExpert, showIndices, friendResponse.Response));

        var friendPU = PowerUpStore.Get("powerup_friend_expert");
        this.activeQuestion.UsePowerUp(friendPU);
        OnQuestionPowerupUsed(new UsedPowerUpData(friendPU, friendResponse, this.mode.LoggingRoundReference()));
    }

    /// <summary>
    /// Only a Success status counts a use and removes wrong answers. A free use raises PowerupUsed
    /// directly with cost 0, while a paid use asks for purchase through PowerupUseRequested. The
    /// click is logged for every status.
    /// </summary>
    void UseExtraLifeLifeline(ExtraLifeLifelineModal.Data lifelineData) {
        if (lifelineData.UseStatus == ExtraLifeLifelineModal.Data.UseStatuses.Success) {
            extraLifeUsesThisQuestion++;
            extraLifeUsesThisMatch++;

            if (lifelineData.Free) {
                OnQuestionPowerupUsed(new UsedPowerUpData(lifelineData.Powerup, true, 0, mode.LoggingRoundReference(), true));
                SingletonMonoBehaviour<MillionaireLogger>.Instance.FTUEIncorrectFreeContinue(this.extraLifeUsesThisQuestion, this.extraLifeUsesThisMatch);
            }
            else {
                EventManager.Trigger(EventKeys.PowerupUseRequested, lifelineData.Powerup, true);
            }
            
            // Answers already chosen wrongly are disabled and the view's wrong list is cleared, so
            // the retry is among the remaining answers.
            DisableAnswers(this.view.GetWrongAnswers());
            this.view.ResetWrongAnswers();
        }
        
        SingletonMonoBehaviour<MillionaireLogger>.Instance.ExtraLifeButtonClick(this.activeQuestion.Index, lifelineData.UseStatus.ToString(), lifelineData.UseType);
    }

    /// <summary>
    /// AddDisabledAnswers returns the combined disabled set, so answers removed by earlier
    /// lifelines stay hidden too.
    /// </summary>
    void DisableAnswers(List<int> disabledIndices) {
        List<int> allDisabled = activeQuestion.AddDisabledAnswers(disabledIndices);
        view.HideAnswers(allDisabled);
    }

    /// <summary>
    /// The view is updated before the PowerupUsed event is raised.
    /// </summary>
    void OnQuestionPowerupUsed(UsedPowerUpData data) {
        this.view.OnUsePowerup(data.PowerUp);
        EventManager.Trigger(EventKeys.PowerupUsed, data);
    }

    void OnGUI() {}

    /// <summary>
    /// Debug command. When there are no friend experts, it adds the current user as one, so the
    /// friend-expert flow always has a candidate.
    /// </summary>
    [CommandHandler(Description = "Uses friend expert")]
    void UseFriendExpert() {
        if (FriendExpertManager.Count == 0) {
            var friend = new FriendExpertManager.FriendExpertInfo(AuthenticationStore.UserId, PlayerStats.GetUserInstance());
            FriendExpertManager.FriendExperts.Add(AuthenticationStore.UserId, friend);
        }
        this.HandlePowerupUsageRequest(PowerUpStore.Get("powerup_friend_expert"));
    }
}

public class TargetBlasterCompleteResultsAction : IResultsAction {

    TargetBlasterHelper.FinalTierCompleteBehaviour finalTierCompleteBehaviour;

    public TargetBlasterCompleteResultsAction(TargetBlasterHelper.FinalTierCompleteBehaviour finalTierCompleteBehaviour) {
        this.finalTierCompleteBehaviour = finalTierCompleteBehaviour;
    }

    public int Priority => 1;

    /// <summary>
    /// The onComplete callback travels inside the modal data, so the results sequence continues
    /// only when that modal calls it.
    /// </summary>
    public void Play(UnityAction onComplete) {
        var completeData = new TargetBlasterCompleteModal.Data(this.finalTierCompleteBehaviour, onComplete);
        EventManager.Trigger(EventKeys.ShowTargetBlasterCompleteModal, completeData);
    }
}

public class TargetBlasterRankChangeAndSaveStreakResultsAction : IResultsAction {

    Model.Stage stage;
    Model.FlashEvent targetBlasterEvent;
    TargetBlasterHelper.ResultsData targetBlasterResults;

    public TargetBlasterRankChangeAndSaveStreakResultsAction(Model.Stage stage, Model.FlashEvent targetBlasterEvent, TargetBlasterHelper.ResultsData targetBlasterResults) {
        this.stage = stage;
        this.targetBlasterEvent = targetBlasterEvent;
        this.targetBlasterResults = targetBlasterResults;
    }

    public int Priority => 1;

    public void Play(UnityAction onComplete) {
        // The streak saver appears only on a loss that dropped the tier, with tier reset on loss
        // enabled and the setting on. For example, losing from tier 3 to tier 0 qualifies. The
        // saver then passes its possibly changed results on to the rank-change modal.
        bool showStreakSaverModal = (
            !targetBlasterResults.Won &&
            targetBlasterResults.NewTierIndex < targetBlasterResults.OldTierIndex &&
            TargetBlasterHelper.ResetTierOnLoss &&
            SettingsStore.GetBool("target_blaster.streak_saver_enabled")
        );
        if (showStreakSaverModal) {
            ShowStreakSaverModal(this.stage, this.targetBlasterResults, newResults => {
                ShowRankChangeModal(newResults, onComplete);
            });
        } else {
            ShowRankChangeModal(targetBlasterResults, onComplete);
        }
    }

    void ShowRankChangeModal(TargetBlasterHelper.ResultsData targetBlasterResults, UnityAction onComplete) {
        var modalData = new TargetBlasterRankChangeModal.Data(this.targetBlasterEvent, targetBlasterResults, onComplete);
        EventManager.Trigger(EventKeys.ShowTargetBlasterRankChangeModal, modalData);
    }

    void ShowStreakSaverModal(Model.Stage stage, TargetBlasterHelper.ResultsData targetBlasterResults, UnityAction<TargetBlasterHelper.ResultsData> onComplete) {
        var modalData = new TargetBlasterStreakSaverModal.Data(this.targetBlasterEvent, targetBlasterResults, stage, onComplete);
        EventManager.Trigger(EventKeys.ShowTargetBlasterStreakSaverModal, modalData);
    }
}

public class VipTargetedMessageModalResultsAction : IResultsAction {

    Model.VIPBenefit.Types type;
    Model.ItemAmountWithData retroactiveBonusAmount;
    string stageRef;
    string matchId;

    public VipTargetedMessageModalResultsAction(Model.VIPBenefit.Types type, Model.ItemAmountWithData retroactiveBonusAmount = null, string stageRef = null, string matchId = null) {
        this.type = type;
        this.retroactiveBonusAmount = retroactiveBonusAmount;
        this.stageRef = stageRef;
        this.matchId = matchId;
    }

    public int Priority => 1;

    /// <summary>
    /// The optional bonus, stage and match values default to null and are passed through unchanged.
    /// </summary>
    public void Play(UnityAction onComplete) {
        VIPTargetedMessagingHelper.ShowTargetedMessageModalForBenefitType(this.type, onComplete, this.retroactiveBonusAmount, this.stageRef, this.matchId);
    }
}

public class VipUpsellModalResultsAction : IResultsAction {

    VipUpsellModalData upsellModalData;

    public VipUpsellModalResultsAction(VipUpsellModalData upsellModalData) {
        this.upsellModalData = upsellModalData;
    }

    public int Priority => 1;

    public void Play(UnityAction onComplete) {
        // The same onComplete is used for all three callbacks, so any outcome of the modal
        // continues the results sequence.
        upsellModalData.SetCallbacks(onComplete, onComplete, onComplete);
        EventManager.Trigger(EventKeys.ShowVipUpsellModal, upsellModalData);
    }
}
