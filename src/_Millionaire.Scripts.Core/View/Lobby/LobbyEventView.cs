/*
 * Lobby tab that lists events as banners: active events in the default style first, then upcoming
 * and recently ended ones in the compact style. UpdateContent chooses between a locked notice, an
 * offline notice and the list, and runs again on server time state changes once InitializeEvents
 * has subscribed. Each rebuild of the list also recomputes the tab's notification, which is off at
 * -1 and on from 0 upward, carrying the count.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class LobbyEventView : LobbyNavigationPanel
{
    [SerializeField] private ScrollList scrollList;
    [SerializeField] private GameObject offlineInfoSection;
    [SerializeField] private GameObject lockedInfoSection;
    [SerializeField] private Text lockedInfoText;

    private int lockedSectionMinLevel;

    /// <summary>
    /// -1 means no notification; UpdateEventNotifications raises it to 0 or to a positive count.
    /// </summary>
    private int notificationCount = -1;

    public override NotificationStatus Notification
    {
        get
        {
            return new NotificationStatus(notificationCount > -1, notificationCount);
        }
    }

    public override bool Visible
    {
        get
        {
            return ABTests.IsActive("event_tab");
        }
    }

    public void InitializeEvents()
    {
        RefreshList();
        // UpdateContent compares the user's level with this value.
        lockedSectionMinLevel = SettingsStore.GetInt("events_unlock_screen_min_level");
        lockedInfoText.text = TranslationStore.Format("events.locked_userlevel_info", lockedSectionMinLevel);

        Listen(UtilitiesEventKeys.ServerTimeStateChange, UpdateContent);
    }

    public void OnActiveEventsChanged()
    {
        RefreshList();
    }

    public override void OnShow(bool playAnimation)
    {
        // Opening the tab marks event notifications as seen, which stops later rebuilds from
        // raising the count-0 notification for upcoming or soon-ending events.
        EventHelper.EventPanelNotificationsSeenThisSession = true;
        UpdateContent();
        base.OnShow(playAnimation);
    }

    private void UpdateContent()
    {
        List<IEvent> activeEvents = EventHelper.GetActiveEvents();
        // The locked notice shows only when the user is below the unlock level and no event is
        // active; otherwise the list shows if server time is available, and the offline notice if
        // it is not.
        bool showLocked = Millionaire.Instance.User.Level < lockedSectionMinLevel && activeEvents.Count <= 0;

        if (showLocked)
        {
            lockedInfoSection.SetActive(true);
            offlineInfoSection.SetActive(false);
            scrollList.gameObject.SetActive(false);
        }
        else if (SystemTime.HasServerTime)
        {
            lockedInfoSection.SetActive(false);
            offlineInfoSection.SetActive(false);
            scrollList.gameObject.SetActive(true);

            RefreshList();
        }
        else
        {
            lockedInfoSection.SetActive(false);
            offlineInfoSection.SetActive(true);
            scrollList.gameObject.SetActive(false);
        }
    }

    private void RefreshList()
    {
        // During the first-time flow a list that holds the item tagged "ftue_event_carousel" is
        // left untouched, which also leaves the notification count as it was.
        if (FTUEManager.IsActive())
        {
            if (scrollList.Items.Exists(item => item.gameObject.CompareTag("ftue_event_carousel")))
            {
                return;
            }
        }

        scrollList.Clear();
        notificationCount = -1;

        List<IEvent> activeEvents = EventHelper.GetActiveEvents();
        List<IEvent> upcomingEvents = EventHelper.GetUpcomingEvents();
        List<IEvent> recentlyEndedEvents = EventHelper.GetRecentlyEndedEvents();

        foreach (IEvent ev in activeEvents)
        {
            EventBanner banner = scrollList.AddItem<EventBanner>(null, "default");
            banner.Initialize(new EventBannerDataFactory(ev).GetForMainCurrentEventBanner("event_tab"));
        }

        foreach (IEvent ev in upcomingEvents)
        {
            EventBanner banner = scrollList.AddItem<EventBanner>(null, "compact");
            banner.Initialize(new EventBannerDataFactory(ev).GetForUpcomingEventBanner());
        }

        foreach (IEvent ev in recentlyEndedEvents)
        {
            EventBanner banner = scrollList.AddItem<EventBanner>(null, "compact");
            banner.Initialize(new EventBannerDataFactory(ev).GetForRecentlyEndedEventBanner());
        }

        UpdateEventNotifications();
    }

    private void UpdateEventNotifications()
    {
        List<IEvent> activeEvents = EventHelper.GetActiveEvents();
        List<IEvent> upcomingEvents = EventHelper.GetUpcomingEvents();

        foreach (IEvent ev in activeEvents)
        {
            if(ev.Feature.PromoTextType == Model.Feature.PromoTextTypes.New && !ev.Progress.Introduced)
            {
                // Each new, not yet introduced active event adds one, with -1 jumping straight to
                // 1: two such events give -1, then 1, then 2.
                notificationCount = Mathf.Max(1, notificationCount + 1); //Sets notificationCount to 1 if it is -1
            }
        }

        // With no new events, and only until the tab is opened this session, any upcoming or
        // soon-ending event turns the notification on with count 0.
        if(notificationCount < 0 && !EventHelper.EventPanelNotificationsSeenThisSession)
        {
            List<IEvent> soonToEndEvents = activeEvents.FindAll(EventHelper.EligibleToShowEventEndingSoonNotification);
            if (upcomingEvents.Count > 0 || soonToEndEvents.Count > 0)
            {
                notificationCount = 0;
            }
        }

        UpdateNotifications();
    }
}
