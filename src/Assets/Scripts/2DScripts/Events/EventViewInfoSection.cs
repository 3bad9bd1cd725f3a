/*
 * Fills an event's info section with its description, its icon and a ticking countdown, and sets
 * up one action button from the event's info action. The button setup runs again whenever the
 * update-action-button key is raised. Pressing the button opens the stage view focused on the
 * highest unlocked stage the event affects. If no such stage exists, a confirmation modal says the
 * event has ended.
 */
using UnityEngine;
using UnityEngine.UI;

public class EventViewInfoSection : EventListeningBehaviour
{
    public enum ActionButtonActions
    {
        ShowHighestAffectedStage,
        RivalsEventCustom,
        None
    }

    [SerializeField] private Text descriptionText;
    [SerializeField] private JButton actionButton;
    [SerializeField] private View.SimpleClock timer;
    [SerializeField] private Image eventIcon;

    protected Model.IEvent Event { get; private set; }

    public virtual void Initialize(Model.IEvent evnt)
    {
        Event = evnt;
        descriptionText.text = evnt.Description;
        eventIcon.sprite = evnt.Icon;
        timer.Initialize(evnt.UserFacingTimeRemaining);
        timer.StartTicking();
        SetUpActionButton();

        // Dropping any earlier listener first means repeated Initialize calls leave a single
        // SetUpActionButton subscription.
        Ignore(EventKeys.EventViewInfoSectionUpdateActionButton);
        Listen(EventKeys.EventViewInfoSectionUpdateActionButton, SetUpActionButton);
    }
    
    public void ToggleInput(bool toggle)
    {
        actionButton.Interactable = toggle;
    }

    private void SetUpActionButton()
    {
        
        // Needs Event set by Initialize. A value outside the three cases leaves the button's
        // visibility as it was, yet the label below is always set.
        switch (Event.EventInfoAction)
        {
            case ActionButtonActions.ShowHighestAffectedStage:
                actionButton.SetActive(true);
                actionButton.SetAction(ShowHighestAffectedStage);
                break;
            case ActionButtonActions.RivalsEventCustom:
                SetUpActionButtonForRivalsEvent();
                break;
            case ActionButtonActions.None:
                actionButton.SetActive(false);
                break;
        }

        actionButton.SetLabel(Event.EventInfoActionButtonLabel);
    }


    private void SetUpActionButtonForRivalsEvent()
    {
        // The cast throws InvalidCastException if this action is set on an event that is not a
        // FlashEvent.
        var flashEvent = (Model.FlashEvent) Event;
        var helper = RivalEventHelper.GetInstance(flashEvent);
        // Bounty selection and completed rivalries hide the button. An active rivalry shows it.
        // Any other state leaves it unchanged.
        switch (helper.GetState())
        {
            case RivalEventHelper.State.BountySelect:
            case RivalEventHelper.State.CompletedRivalry:
                actionButton.SetActive(false);
                break;
            case RivalEventHelper.State.ActiveRivalry:
                actionButton.SetActive(true);
                actionButton.SetAction(ShowHighestAffectedStage);
                break;
        }
    }

    private void ShowHighestAffectedStage()
    {
        // A null Event or no affected stage at the user's level leads to the "event ended" modal.
        // Only a successful navigation is logged.
        var highestStage = Event == null ? null : Event.HighestUnlockedAffectedStage(Millionaire.Instance.User.Level);
        if (highestStage == null)
        {
            EventManager.Trigger(EventKeys.ShowConfirmationModal, new ConfirmationModal.Data(TranslationStore.Get("event_ended.title")
              , TranslationStore.Get("event_ended.description")));
        }
        else
        {
            EventManager.Trigger(EventKeys.ShowStageViewWithSpecificFocus, highestStage.Reference);
            VelrilixServices.SingletonMonoBehaviour<MillionaireLogger>.Instance.EventUIEvent("event_go_button_click", Event);
        }

    }
}
