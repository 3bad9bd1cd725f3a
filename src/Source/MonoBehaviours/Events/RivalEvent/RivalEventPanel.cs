/*
 * Hosts a rival event and switches between bounty selection, matchmaking and active rivalry
 * content. Completed rivalries are handed off to a rewards modal. Initialize shows the content
 * that matches the helper's stored state, then listens for three broadcasts. A confirmed bounty
 * moves to matchmaking, finished matchmaking moves to an active rivalry, and time running out
 * moves to the completed flow. Before each switch the panel hides all content and tells the info
 * section to turn off its action button. The panelActive flag, cleared on disable, makes late
 * timer broadcasts do nothing.
 */
using UnityEngine;
using UnityEngine.Events;

public class RivalEventPanel : EventListeningBehaviour, IEventPanel
{
    [SerializeField]
    RivalEventPanelBountySelect bountySelectContent;
    [SerializeField]
    RivalEventPanelMatchmaking matchmakingContent;
    [SerializeField]
    RivalEventPanelActiveRivalry activeRivalryContent;

    /// <summary>
    /// The event cast from the IEvent passed to Initialize. It is null if that event is not a
    /// FlashEvent.
    /// </summary>
    Model.FlashEvent             rivalEvent;
    bool                         panelActive;

    public void Initialize(IEvent evnt, EventView view, JButton infoButton,
                           bool openedForFirstTime, UnityAction onIntroComplete)
    {
        rivalEvent = evnt as Model.FlashEvent;
        panelActive = true;

        // Restores the view for wherever the player left off, using the helper's saved state.
        InitializeForState(RivalEventHelper.GetInstance(rivalEvent).GetState());

        // There is no intro, so the callback runs at once.
        onIntroComplete.SafeInvoke();

        Listen<View.RivalEventBounty>(EventKeys.RivalBountyConfirmed, OnRivalBountyConfirmed);
        Listen<RivalEventPanelMatchmaking.MatchmakingResult>(EventKeys.RivalMatchmakingCompleted, OnRivalMatchmakingCompleted);
        Listen(EventKeys.RivalMatchupTimeUp, OnRivalMatchupTimeUp);
    }

    public void OnShown() {}

    /// <summary>
    /// Only these three states set up content. Matchmaking is entered only through
    /// OnRivalBountyConfirmed.
    /// </summary>
    void InitializeForState(RivalEventHelper.State eventState)
    {
        switch (eventState)
        {
            case RivalEventHelper.State.BountySelect:
                InitializeForBountySelect();
                break;

            case RivalEventHelper.State.ActiveRivalry:
                InitializeForActiveRivalry();
                break;

            case RivalEventHelper.State.CompletedRivalry:
                InitializeForCompletedRivalry();
                break;
        }
    }

    void InitializeForBountySelect()
    {
        OnChangeState();

        bountySelectContent.gameObject.SetActive(true);
        // When the event has ended or matchmaking is closed, the bounty list is never built and
        // the end-of-event flow runs instead.
        if (rivalEvent.IsExpired() || rivalEvent.RivalEventData.MatchmakingEndTime <= SystemTime.Now)
        {
            OnBountySelectionTimeExpiry();
            return;
        }
        // The bounty content's clock calls back into OnBountySelectionTimeExpiry when the
        // matchmaking window closes.
        bountySelectContent.Initialize(rivalEvent, OnBountySelectionTimeExpiry);
    }

    void InitializeForMatchmaking(RivalEventHelper.GeneratedBounty chosenBounty)
    {
        OnChangeState();

        matchmakingContent.gameObject.SetActive(true);
        matchmakingContent.Initialize(rivalEvent, chosenBounty);
    }

    /// <summary>
    /// OnRivalMatchmakingCompleted passes in the rivalry it just created. A restore from saved
    /// state fetches it from the helper.
    /// </summary>
    void InitializeForActiveRivalry(ActiveRivalry cachedActiveRivalry = null)
    {
        OnChangeState();
        var activeRivalry = cachedActiveRivalry ?? RivalEventHelper.GetInstance(rivalEvent).GetActiveRivalry();

        // A rivalry that ended while the panel was closed goes straight to the completed flow.
        if (activeRivalry.RivalOpponentData.RivalryEndTime <= SystemTime.Now)
        {
            OnRivalMatchupTimeUp();
            return;
        }

        activeRivalryContent.gameObject.SetActive(true);
        activeRivalryContent.Initialize(rivalEvent, activeRivalry);
    }

    void InitializeForCompletedRivalry()
    {
        OnChangeState();

        var rivalEventHelper = RivalEventHelper.GetInstance(rivalEvent);

        // The reward is granted, and the state reset to bounty selection, only through the modal's
        // callback. Closing the modal then rebuilds bounty selection.
        var data = new RivalEventRewardsModal.Data(
            rivalEventHelper.GetActiveRivalry(),
            grantRewardIfApplicableAndUpdateEventState:() => rivalEventHelper.GrantRewardIfApplicableAndResetStateToBountySelection(Millionaire.Instance.User),
            onClose:InitializeForBountySelect
        );
        
        EventManager.Trigger(EventKeys.ShowRivalEventRewardsModal, data, toQueue:true);
    }

    void OnChangeState()
    {
        DisableAllContent();
        EventManager.Trigger(EventKeys.EventViewInfoSectionUpdateActionButton, false);
    }

    void DisableAllContent()
    {
        bountySelectContent.gameObject.SetActive(false);
        matchmakingContent.gameObject.SetActive(false);
        activeRivalryContent.gameObject.SetActive(false);
    }

    void OnRivalBountyConfirmed(View.RivalEventBounty chosenViewBounty)
    {
        var chosenBounty = chosenViewBounty.Bounty;
        // The cost is checked before any state change, so a failed check leaves the helper in
        // bounty selection.
        if (!Millionaire.Instance.User.CanAfford(chosenBounty.Cost.ItemReference, chosenBounty.Cost.Amount))
        {
            var data = OutOfCurrencyModal.Data.Factory.GetDataForCurrencyCost(chosenBounty.Cost.ItemReference, OutOfCurrencyModal.Context.Rivalry, rivalEvent.Reference);
            EventManager.Trigger(EventKeys.ShowOutOfCurrencyModal, data, toQueue:true);
            return;
        }

        // The helper's state is changed before the UI, so reopening the panel restores the same
        // step.
        RivalEventHelper.GetInstance(rivalEvent).UpdateStateToMatchmaking(chosenBounty);
        InitializeForMatchmaking(chosenBounty);
    }

    void OnRivalMatchmakingCompleted(RivalEventPanelMatchmaking.MatchmakingResult matchmakingResult)
    {
        var user = Millionaire.Instance.User;
        ActiveRivalry newActiveRivalryData = RivalEventHelper.GetInstance(rivalEvent)
                                                             .UpdateStateToActiveRivalry(user, matchmakingResult.OpponentData, matchmakingResult.UserTeamColor);

        TopBar.UpdateValues(true);
        InitializeForActiveRivalry(newActiveRivalryData);
    }

    /// <summary>
    /// Raised by the active rivalry clock. It is also called directly when a rivalry is found
    /// already over.
    /// </summary>
    void OnRivalMatchupTimeUp()
    {
        // Late broadcasts after the panel was disabled must not change the event state.
        if (!panelActive)
        {
            return;
        }
        RivalEventHelper.GetInstance(rivalEvent).UpdateStateToCompletedRivalry();
        InitializeForCompletedRivalry();
    }

    void OnBountySelectionTimeExpiry()
    {
        // Acts when the panel is active and either the event has expired or the state is still
        // BountySelect. For example, an unexpired event already in ActiveRivalry is left alone.
        if (!panelActive || (!rivalEvent.IsExpired() && RivalEventHelper.GetInstance(rivalEvent).GetState() != RivalEventHelper.State.BountySelect))
        {
            return;
        }

        DisableAllContent();

        // Confirming and dismissing both call TriggerEventEnd, so the player cannot stay in this
        // event.
        var data = new ConfirmationModal.Data(
            TranslationStore.Get("rivals_event.matchmaking_over_modal.title"),
            TranslationStore.Get("rivals_event.matchmaking_over_modal.description"),
            TriggerEventEnd, TriggerEventEnd,
            TranslationStore.Get("rivals_event.matchmaking_over_modal.ok_button")
        );
        EventManager.Trigger(EventKeys.ShowConfirmationModal, data, toQueue:true);
    }

    void TriggerEventEnd()
    {
        RivalEventHelper.GetInstance(rivalEvent).EndEvent();
        EventManager.Trigger(EventKeys.CloseHomePanelSubView, true);
    }

    void OnDisable()
    {
        // Reset only by Initialize, which sets it to true again.
        panelActive = false;
    }
}
