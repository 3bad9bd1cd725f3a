/*
 * Builds EventBannerData for one event held from construction, with one method per banner state:
 * current, upcoming, recently ended and non-interactable. Each method picks the subtitle, clock
 * label, time delegate, click action and visual flags for its state. Every delegate captures the
 * same evnt field, so times and actions read the event when they run, not when the data is built.
 */
using UnityEngine.Events;

public class EventBannerDataFactory
{
    private IEvent evnt;

    public EventBannerDataFactory(IEvent evnt)
    {
        this.evnt = evnt;
    }

    /// <summary>
    /// loggingLocation is only captured by the click action and forwarded into the event view data.
    /// It is not shown on the banner.
    /// </summary>
    public EventBannerData GetForMainCurrentEventBanner(string loggingLocation)
    {
        var translatedCurrentEventName = evnt.Name;

        // Clicking first logs the click, then triggers ShowEventView for this event.
        UnityAction buttonAction = () =>
        {
            VelrilixServices.SingletonMonoBehaviour<MillionaireLogger>.Instance.EventUIEvent("event_panel_event_button_click", evnt);
            EventManager.Trigger(EventKeys.ShowEventView, new EventView.Data(evnt, loggingLocation, null));
        };

        // The badge and the promo ribbon are allowed only when the event type supports offers and
        // shop items. The other factory methods always turn both off.
        var allowNotificationBadge = evnt.Type.supportsOffers();
        var allowPromoTextRibbon = evnt.Type.supportsShopItems();

        return new EventBannerData(
            evnt,
            translatedCurrentEventName,
            TranslationStore.Get("event_banner.current"),
            showSubtitle: true,
            clockLabel: TranslationStore.Get("event_view.info_section.timer_label"),
            getTimeToDisplay: () => evnt.UserFacingTimeRemaining(),
            showClock: true,
            buttonAction: buttonAction,
            interactable: true,
            allowNotificationBadge: allowNotificationBadge,
            allowPromoTextRibbon: allowPromoTextRibbon,
            useDarkOverlay: false,
            gameObjectTag: null);
    }

    /// <summary>
    /// Clicking opens the inactive-event modal in its Upcoming state. The clock counts down to
    /// evnt.StartTime instead of the remaining time.
    /// </summary>
    public EventBannerData GetForUpcomingEventBanner()
    {
        UnityAction action = () =>
        {
            EventManager.Trigger(EventKeys.ShowInactiveEventModal,
                new InactiveEventModal.Data(evnt, InactiveEventModal.State.Upcoming));
        };

        return new EventBannerData(
            evnt,
            evnt.Name,
            TranslationStore.Get("event_banner.upcoming"),
            showSubtitle: true,
            clockLabel: TranslationStore.Get("event_banner.timer_label.starts_in"),
            getTimeToDisplay: () => Gilbert.TimeUntil(evnt.StartTime),
            showClock: true,
            buttonAction: action,
            interactable: true,
            allowNotificationBadge: false,
            allowPromoTextRibbon: false,
            useDarkOverlay: false,
            gameObjectTag: null);
    }

    /// <summary>
    /// No clock is shown, and both the label and the time delegate are null. This is the only state
    /// that sets useDarkOverlay.
    /// </summary>
    public EventBannerData GetForRecentlyEndedEventBanner()
    {
        UnityAction action = () =>
        {
            EventManager.Trigger(EventKeys.ShowInactiveEventModal,
                new InactiveEventModal.Data(evnt, InactiveEventModal.State.RecentlyEnded));
        };

        return new EventBannerData(
            evnt,
            evnt.Name,
            TranslationStore.Get("event_banner.ended"),
            showSubtitle: true,
            clockLabel: null,
            getTimeToDisplay: null,
            showClock: false,
            buttonAction: action,
            interactable: true,
            allowNotificationBadge: false,
            allowPromoTextRibbon: false,
            useDarkOverlay: true,
            gameObjectTag: null);
    }

    /// <summary>
    /// The clock counts to the start time only when showStartTimeInsteadOfEndTime is true.
    /// Otherwise it uses the remaining time, and the label is chosen to match. For example, (true,
    /// true) shows a "starts in" countdown.
    /// </summary>
    public EventBannerData GetForNonInteractableEventBanner(bool showClock, bool showStartTimeInsteadOfEndTime = false)
    {
        var getTimeToDisplay = showStartTimeInsteadOfEndTime
            ? (System.Func<System.TimeSpan>)(() => Gilbert.TimeUntil(evnt.StartTime))
            : () => evnt.UserFacingTimeRemaining();

        var clockLabel = showStartTimeInsteadOfEndTime
            ? TranslationStore.Get("event_banner.timer_label.starts_in")
            : TranslationStore.Get("event_view.info_section.timer_label");

        // Positional arguments: no subtitle and subtitle hidden, the chosen label and delegate,
        // the caller's showClock, no action, not interactable, badge, ribbon and overlay all off,
        // and no tag.
        return new EventBannerData(
            evnt, 
            evnt.Name, 
            null, 
            false, 
            clockLabel, 
            getTimeToDisplay, 
            showClock,
            null, 
            false, 
            false, 
            false, 
            false,
            null);
    }
}
