/*
 * Rebuilds a scroll list of event banners: active events first with the full banner, then upcoming
 * and recently ended events with the compact banner. It refreshes on show and on Initialize, and
 * on request only while active in the hierarchy.
 */
using UnityEngine;
using UnityEngine.Events;

public class EventListView : HomeSubView
{
    [SerializeField] private ScrollList scrollList;
    [SerializeField] private JButton closeButton;

    public override void OnShown()
    {
        RefreshList();
    }

    public void Initialize(UnityAction closeAction)
    {
        closeButton.SetAction(closeAction);
        RefreshList();
    }

    public void RequestEventListUpdate()
    {
        if (!gameObject.activeInHierarchy) { return; }

        RefreshList();
    }

    private void RefreshList()
    {
        if (FTUEManager.IsActive())
        {
            // While the tutorial runs, a list that already holds the item tagged for it is left as
            // is, so the highlighted banner is not destroyed and rebuilt.
            if (scrollList.Items.Exists(item => item.gameObject.CompareTag("ftue_event_carousel"))) { return; }
        }

        // Clearing before adding means each refresh starts from an empty list.
        scrollList.Clear();

        var activeEvents = EventHelper.GetActiveEvents();
        var upcomingEvents = EventHelper.GetUpcomingEvents();
        var recentlyEndedEvents = EventHelper.GetRecentlyEndedEvents();

        foreach (var evnt in activeEvents)
        {
            var listItem = scrollList.AddItem<EventBanner>(null, EventBanner.DEFAULT_PREFAB_REF);
            listItem.Initialize(new EventBannerDataFactory(evnt).GetForMainCurrentEventBanner("event_carousel"));
        }

        foreach (var evnt in upcomingEvents)
        {
            var listItem = scrollList.AddItem<EventBanner>(null, EventBanner.COMPACT_PREFAB_REF);
            listItem.Initialize(new EventBannerDataFactory(evnt).GetForUpcomingEventBanner());
        }

        foreach (var evnt in recentlyEndedEvents)
        {
            var listItem = scrollList.AddItem<EventBanner>(null, EventBanner.COMPACT_PREFAB_REF);
            listItem.Initialize(new EventBannerDataFactory(evnt).GetForRecentlyEndedEventBanner());
        }
    }
}
