/*
 * Runs a small state machine for the store-rating prompt. Initialize resets the close reason and
 * sets the state to None, then TransitionToState leaves the old state and enters the one chosen by
 * Data. Each Enter method clears the screen, then shows its own graphics, localized text and
 * button actions, and logs that its screen appeared. The trigger, state and close-reason fields
 * are shared so that, once the modal finishes hiding, LogModalClosed can report which screen was
 * open and how it was closed.
 */
using Cloud;
using UnityEngine;
using UnityEngine.UI;
using Utilities;
using static Utilities.RatingPrompt;

/// <summary>
/// This prompt displays in one of two flows:
/// Use Rating Filter:
/// - First, we ask the user if they like the game.
/// - If the user chooses yes, we ask them to rate us in the store.
/// - If the user chooses no, we ask them for feedback.
/// Do Not Use Rating Filter:
/// - We go straight to the "rate us" prompt (this flow is called "rate us standalone" for tracking purposes)
/// </summary>
public class RatingPromptModal : GenericModal
{
    #region Nested Classes

    /// <summary>
    /// Holds the settings for one showing. The constructor is private, so instances come only from
    /// Get, which turns the filter flag into the initial state: true gives RatingFilter and false
    /// gives StandaloneRateUs.
    /// </summary>
    public class Data
    {
        private Data(RatingPromptTrigger trigger, State initialState, UnityEngine.Events.UnityAction onClose)
        {
            Trigger = trigger;
            InitialState = initialState;
            OnClose = onClose;
        }

        public RatingPromptTrigger Trigger { get; private set; }
        public State InitialState { get; private set; }
        public UnityEngine.Events.UnityAction OnClose { get; private set; }

        public static Data Get(RatingPromptTrigger trigger, bool useRatingFilterFlow, UnityEngine.Events.UnityAction onClose = null)
        {
            return useRatingFilterFlow ? GetForRatingFilter(trigger, onClose) : GetForStandaloneRateUs(trigger, onClose);
        }

        private static Data GetForRatingFilter(RatingPromptTrigger trigger, UnityEngine.Events.UnityAction onClose)
        {
            return new Data(trigger, State.RatingFilter, onClose);
        }

        private static Data GetForStandaloneRateUs(RatingPromptTrigger trigger, UnityEngine.Events.UnityAction onClose)
        {
            return new Data(trigger, State.StandaloneRateUs, onClose);
        }
    }

    #endregion

    /// <summary>
    /// Stored on each close; LogModalClosed maps it to a ButtonAction for the closing log entry.
    /// </summary>
    private enum CloseReason
    {
        ClosedViaCloseButton,
        ClosedViaLaterButton,
        ClosedAfterRatingFlowCompleted
    }

    public enum State
    {
        /// <summary>
        /// Used only as the starting value, so the first transition has no screen to leave, and
        /// entering None does nothing.
        /// </summary>
        None,
        StandaloneRateUs,
        RatingFilter,
        AfterFilterRateUs,
        AfterFilterLeaveFeedback
    }

    public enum ButtonAction
    {
        Accept,
        Deny,
        Cancel
    }

    #region Configurable Fields

    [Header("Buttons")]
    [SerializeField] private JButton closeButton;
    [SerializeField] private JButton primaryButton;
    [SerializeField] private JButton secondaryButton;

    [Header("Main Graphics")]
    [SerializeField] private Animator contentAnimator;
    [SerializeField] private GameObject defaultRateUsGraphic;
    [SerializeField] private GameObject standaloneRateUsTitle;
    [SerializeField] private GameObject rateUsGraphicWithStars;
    [SerializeField] private GameObject leaveFeedbackContainer;

    [Header("Description Text")]
    [SerializeField] private Text descriptionTextLineOne;
    [SerializeField] private Text descriptionTextLineTwo;
    [SerializeField] private Color descriptionTextPrimaryColor;
    [SerializeField] private Color descriptionTextEmphasisColor;

    #endregion

    #region Private Fields

    /// <summary>
    /// Hashed once for all instances: Exit is a trigger fired when leaving the filter screen, and
    /// RateUs is a bool set true on the after-filter rate-us screen and false on the feedback
    /// screen.
    /// </summary>
    private static readonly int ExitAnimatorId = UnityEngine.Animator.StringToHash("Exit");
    private static readonly int RateUsAnimatorId = UnityEngine.Animator.StringToHash("RateUs");

    private RatingPromptTrigger trigger;
    private CloseReason closeReason;
    private State state;

    /// <summary>
    /// The caller's callback from Data. It runs after a close, or it is handed to the support modal
    /// when the user chooses to leave feedback.
    /// </summary>
    private UnityEngine.Events.UnityAction onCloseComplete;

    #endregion

    #region Public Methods

    public void Initialize(Data data)
    {
        onCloseComplete = data.OnClose;

        // The lambda reads the closeReason field when it runs, not now, so the close and back
        // buttons close with the current reason, which stays ClosedViaCloseButton unless another
        // button has changed it.
        SetCloseAndBackButtonAction(() => CloseModalAndSetCloseReasonForLogging(closeReason, onCloseComplete));

        trigger = data.Trigger;
        // Reset so a reused modal does not report the previous showing's reason.
        closeReason = CloseReason.ClosedViaCloseButton;
        state = State.None;
        TransitionToState(data.InitialState);
    }

    #endregion

    protected override void OnShowComplete()
    {
        RatingPromptTracker.IncrementRatingPromptAppearanceCount();
    }

    protected override void OnHideComplete()
    {
        // Logging here, after hiding ends, covers every way of closing, including the close and
        // back buttons.
        LogModalClosed(closeReason, state);
    }

    #region Private Methods

    private void TransitionToState(State newState)
    {
        // For every state but RatingFilter the leave step calls back at once, so EnterState runs
        // before the field below changes; leaving RatingFilter delays EnterState until its exit
        // animation has played.
        LeaveState(state, () =>
        {
            EnterState(newState);
        });

        // Set as soon as the leave starts, so a close during the filter's exit animation is
        // already logged under the new state.
        state = newState;
    }

    private void LeaveState(State stateToLeave, UnityEngine.Events.UnityAction onComplete)
    {
        switch (stateToLeave)
        {
            case State.None:
            case State.StandaloneRateUs:
            case State.AfterFilterRateUs:
            case State.AfterFilterLeaveFeedback:
                onComplete.Invoke();
                break;
            case State.RatingFilter:
                LeaveStateRatingFilter(onComplete);
                break;
        }
    }

    private void EnterState(State stateToEnter)
    {
        switch (stateToEnter)
        {
            case State.None:
                // do nothing
                break;
            case State.StandaloneRateUs:
                EnterStateStandaloneRateUs();
                break;
            case State.RatingFilter:
                EnterStateRatingFilter();
                break;
            case State.AfterFilterRateUs:
                EnterStateAfterFilterRateUs();
                break;
            case State.AfterFilterLeaveFeedback:
                EnterStateAfterFilterLeaveFeedback();
                break;
        }
    }

    private void LeaveStateRatingFilter(UnityEngine.Events.UnityAction onComplete)
    {
        // Hiding the answer buttons first means no second choice can be made while the exit
        // animation plays.
        primaryButton.SetActive(false);
        secondaryButton.SetActive(false);

        contentAnimator.SetTrigger(ExitAnimatorId);

        // The clip length is read at frame end, after the Exit trigger was set, and onComplete is
        // scheduled to run that many seconds later.
        this.OnFrameEnd(() =>
        {
            this.Schedule(contentAnimator.GetCurrentAnimatorStateInfo(0).length, onComplete);
        });
    }

    private void EnterStateStandaloneRateUs()
    {
        MillionaireLogger.Instance.RateUsPromptAppear(trigger);

        HideAllGraphicsAndButtons();
        closeButton.SetActive(true);
        defaultRateUsGraphic.SetActive(true);
        standaloneRateUsTitle.SetActive(true);
        // Passing true recolors only the first line with the emphasis color; the second line keeps
        // its own color.
        SetDescriptionText(TranslationStore.Get("rating_prompt.standalone_rate_us.description.line1"), TranslationStore.Get("rating_prompt.standalone_rate_us.description.line2"), true);
        // The close reason is recorded and the caller's callback runs before the store link opens.
        SetPrimaryButton(TranslationStore.Get("rating_prompt.standalone_rate_us.action_button"), () =>
        {
            CloseModalAndSetCloseReasonForLogging(CloseReason.ClosedAfterRatingFlowCompleted, onCloseComplete);
            RateUs();
        });
    }

    private void EnterStateRatingFilter()
    {
        MillionaireLogger.Instance.ReviewScreeningPromptAppear(trigger);

        HideAllGraphicsAndButtons();
        defaultRateUsGraphic.SetActive(true);
        SetDescriptionText(TranslationStore.Get("rating_prompt.rating_filter.description.line1"), TranslationStore.Get("rating_prompt.rating_filter.description.line2"));
        // The yes and no answers are logged here at once, because the closing log is filed under
        // the next screen's state.
        SetPrimaryButton(TranslationStore.Get("rating_prompt.rating_filter.yes_button"), () =>
        {
            MillionaireLogger.Instance.ReviewScreeningPromptButtonClick(trigger, ButtonAction.Accept);
            TransitionToState(State.AfterFilterRateUs);
        });
        SetSecondaryButton(TranslationStore.Get("rating_prompt.rating_filter.no_button"), () =>
        {
            MillionaireLogger.Instance.ReviewScreeningPromptButtonClick(trigger, ButtonAction.Deny);
            TransitionToState(State.AfterFilterLeaveFeedback);
        });
    }

    private void EnterStateAfterFilterRateUs()
    {
        MillionaireLogger.Instance.RateUsPromptAppear(trigger);

        HideAllGraphicsAndButtons();
        closeButton.SetActive(true);
        rateUsGraphicWithStars.SetActive(true);
        SetDescriptionText(TranslationStore.Get("rating_prompt.rating_filter.rate_us.description.line1"), TranslationStore.Get("rating_prompt.rating_filter.rate_us.description.line2"));
        SetPrimaryButton(TranslationStore.Get("rating_prompt.rating_filter.rate_us.action_button"), () =>
        {
            CloseModalAndSetCloseReasonForLogging(CloseReason.ClosedAfterRatingFlowCompleted, onCloseComplete);
            RateUs();
        });
        // The later button closes with ClosedViaLaterButton, which the closing log reports as
        // Deny.
        SetSecondaryButton(TranslationStore.Get("rating_prompt.rating_filter.rate_us.dismiss_button"), () =>
        {
            CloseModalAndSetCloseReasonForLogging(CloseReason.ClosedViaLaterButton, onCloseComplete);
        });
        contentAnimator.SetBool(RateUsAnimatorId, true);
    }

    private void EnterStateAfterFilterLeaveFeedback()
    {
        MillionaireLogger.Instance.ReviewFeedbackPromptAppear(trigger);

        HideAllGraphicsAndButtons();
        closeButton.SetActive(true);
        leaveFeedbackContainer.SetActive(true);
        SetDescriptionText(TranslationStore.Get("rating_prompt.rating_filter.feedback.description.line1"), TranslationStore.Get("rating_prompt.rating_filter.feedback.description.line2"));
        SetPrimaryButton(TranslationStore.Get("rating_prompt.rating_filter.feedback.action_button"), () =>
        {
            // Here the after-close step is LeaveFeedback instead of the caller's callback.
            // LeaveFeedback passes that callback on to the support modal, so it runs only when
            // that modal closes.
            CloseModalAndSetCloseReasonForLogging(CloseReason.ClosedAfterRatingFlowCompleted, LeaveFeedback);
        });
        SetSecondaryButton(TranslationStore.Get("rating_prompt.rating_filter.feedback.dismiss_button"), () =>
        {
            CloseModalAndSetCloseReasonForLogging(CloseReason.ClosedViaLaterButton, onCloseComplete);
        });
        contentAnimator.SetBool(RateUsAnimatorId, false);
    }

    /// <summary>
    /// Every Enter method starts here so that nothing from an earlier screen stays visible.
    /// </summary>
    private void HideAllGraphicsAndButtons()
    {
        closeButton.SetActive(false);
        primaryButton.SetActive(false);
        secondaryButton.SetActive(false);
        defaultRateUsGraphic.SetActive(false);
        standaloneRateUsTitle.SetActive(false);
        rateUsGraphicWithStars.SetActive(false);
        leaveFeedbackContainer.SetActive(false);
    }

    private void SetDescriptionText(string line1, string line2, bool firstLineEmphasized = false)
    {
        descriptionTextLineOne.text = line1;
        descriptionTextLineTwo.text = line2;

        descriptionTextLineOne.color = firstLineEmphasized ? descriptionTextEmphasisColor : descriptionTextPrimaryColor;
    }

    private void SetPrimaryButton(string text, UnityEngine.Events.UnityAction action)
    {
        primaryButton.SetActive(true);
        primaryButton.Label.text = text;
        primaryButton.SetAction(action);
    }

    private void SetSecondaryButton(string text, UnityEngine.Events.UnityAction action)
    {
        secondaryButton.SetActive(true);
        secondaryButton.Label.text = text;
        secondaryButton.SetAction(action);
    }

    private void RateUs()
    {
        // Opens the store link read from settings and marks the already-rated achievement as
        // complete.
        Application.OpenURL(SettingsStore.GetString("rating_prompt.android_url"));
        PlayerAchievementStore.MarkComplete("rating_prompt.already_rated");
    }

    private void LeaveFeedback()
    {
        // Raises the contact-support event so the support modal opens straight on its contact
        // section, with the feedback category preselected and onCloseComplete as its close
        // callback.
        EventManager.Trigger(EventKeys.ContactSupport, new SupportModal.Data(true, onCloseComplete, SupportPlatformHelper.HelpCategories.CategoryFeedback));
    }

    /// <summary>
    /// The reason is stored before Dismiss so OnHideComplete logs it.
    /// </summary>
    private void CloseModalAndSetCloseReasonForLogging(CloseReason reason, UnityEngine.Events.UnityAction onComplete)
    {
        closeReason = reason;
        Dismiss();
        onComplete.SafeInvoke();
    }

    private void LogModalClosed(CloseReason reason, State currentState)
    {
        // Close button gives Cancel, later button gives Deny, and a completed flow gives Accept.
        // For example, pressing later on the feedback screen logs a feedback prompt click with
        // Deny.
        ButtonAction action = ButtonAction.Accept;
        switch (reason)
        {
            case CloseReason.ClosedViaCloseButton:
                action = ButtonAction.Cancel;
                break;
            case CloseReason.ClosedViaLaterButton:
                action = ButtonAction.Deny;
                break;
            case CloseReason.ClosedAfterRatingFlowCompleted:
                action = ButtonAction.Accept;
                break;
        }

        // The log call depends on the screen open at close; StandaloneRateUs and AfterFilterRateUs
        // share the rate-us entry, and None logs nothing.
        switch (currentState)
        {
            case State.RatingFilter:
                MillionaireLogger.Instance.ReviewScreeningPromptButtonClick(trigger, action);
                break;
            case State.StandaloneRateUs:
            case State.AfterFilterRateUs:
                MillionaireLogger.Instance.RateUsPromptButtonClick(trigger, action);
                break;
            case State.AfterFilterLeaveFeedback:
                MillionaireLogger.Instance.ReviewFeedbackPromptButtonClick(trigger, action);
                break;
        }
    }

    #endregion
}
