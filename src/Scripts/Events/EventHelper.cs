/*
 * Holds a static registry of collection and flash events loaded from their stores and answers
 * queries over it: active, upcoming, recently ended, per stage and per point type. Initialize must
 * run first to fill the lists and prepare content. CheckForNewEvents refreshes the cached
 * activeEvents snapshot and fires EventBecameActiveOrInactive when it changes;
 * CallEventSpecificUpdateLogic and GetActiveEventByFeatureReference read only that snapshot, so
 * they see events active at the last check. Point grants go to the most recent event with a
 * matching point type, falling back to the active campaign event. The class also holds the
 * eligibility rules for ending-soon modals and notifications and clones collection events with new
 * times.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Model;
using UnityEngine.Events;

public static class EventHelper
{
    /// <summary>
    /// Union of both typed lists, rebuilt by Initialize; list order follows the store order,
    /// collection events first.
    /// </summary>
    private static List<IEvent>          events      = new List<IEvent>();
    /// <summary>
    /// Snapshot from the last CheckForNewEvents call, empty until that first runs.
    /// </summary>
    private static List<IEvent>          activeEvents = new List<IEvent>();
    private static List<CollectionEvent> collectionEvents = new List<CollectionEvent>();
    private static List<FlashEvent>      flashEvents = new List<FlashEvent>();

    public static bool EventPanelNotificationsSeenThisSession { get; set; }

    public static void Initialize()
    {
        // events is cleared and refilled in place, while the typed lists are replaced by the
        // stores' results.
        events.Clear();
        collectionEvents = CollectionEventStore.All();
        flashEvents = FlashEventStore.All();

        events.AddRange(collectionEvents.Cast<IEvent>());
        events.AddRange(flashEvents.Cast<IEvent>());

        PerformSetupForEvents();
    }

    public static void CheckForNewEvents()
    {
        var oldActiveEvents = activeEvents;
        var newActiveEvents = GetActiveEvents();

        // The notification fires only when the newly computed active set differs from the previous
        // snapshot; listeners receive false as the argument.
        if (!newActiveEvents.HasSameElementsAs(oldActiveEvents))
        {
            EventManager.Trigger(EventKeys.EventBecameActiveOrInactive, false);
        }

        activeEvents = newActiveEvents;
    }

    public static void CallEventSpecificUpdateLogic()
    {
        // Iterates the cached snapshot, not a fresh IsActive query.
        activeEvents.ForEach(evnt => CallEventSpecificUpdateLogic(evnt));
    }

    public static List<IEvent> GetActiveEvents()
    {
        return events.FindAll(e => e.IsActive());
    }

    public static List<IEvent> GetAllEvents()
    {
        // Returns the internal list itself, so a caller that changes it changes the registry.
        return events;
    }

    public static List<IEvent> GetAllFtueEvents()
    {
        // Events with FtueOrder zero or below are excluded.
        return events.FindAll(evnt => evnt.FtueOrder > 0);
    }

    public static IEnumerable<string> GetAllEventKeys()
    {
        return new List<string>(GetAllEvents().Map(e => e.Reference));
    }

    public static IEnumerable<string> GetAllActiveEventKeys()
    {
        return new List<string>(GetActiveEvents().Map(e => e.Reference));
    }

    public static IEnumerable<string> GetAllActiveCollectionEventKeys()
    {
        // Looks only at collection events, unlike GetAllActiveEventKeys.
        return new List<string>(collectionEvents.FindAll(e => e.IsActive()).Map(e => e.Reference));
    }

    public static CollectionEvent GetActiveCampaignCollectionEvent()
    {
        // Campaign events are those flagged AffectsAllCampaignStages.
        var campaignCollectionEvents = collectionEvents.FindAll(evnt => evnt.IsActive() && evnt.AffectsAllCampaignStages);

        if (campaignCollectionEvents.Count > 1)
        {
            // More than one Active Tug Of War found for skilled players!
        }

        // If several are active, the first in store order wins.
        return campaignCollectionEvents.First();
    }

    public static IEvent GetEvent(string reference)
    {
        return events.Find(e => e.Reference == reference);
    }

    public static IEvent GetActiveEventByFeatureReference(string featureReference)
    {
        // Searches the cached snapshot, so an event that became active since the last
        // CheckForNewEvents is not found.
        return activeEvents.Find(e => e.Feature.Reference == featureReference);
    }

    public static FlashEvent GetActiveFlashEventOfType(FlashEvent.Types type)
    {
        // Returns null when no flash event of this type is active; if several are, the first in
        // store order is returned.
        var activeFlashEventsOfType = flashEvents.FindAll(e => e.IsActive() && e.Type == type);

        if (activeFlashEventsOfType.IsEmpty())
        {
            return null;
        }

        if (activeFlashEventsOfType.Count > 1)
        {
            // More than one Active Flash Event of matching type found for skilled players!
        }

        return activeFlashEventsOfType.First();
    }

    public static List<IEvent> GetUpcomingEvents()
    {
        // Example: setting 60 gives a cutoff one hour from now. Events the player will be eligible
        // for, shown in upcoming and starting before that cutoff are kept, sorted by start time
        // and capped by max_upcoming_events_to_show.
        var cutoffTime = SystemTime.Now + new TimeSpan(0, SettingsStore.GetInt("upcoming_events_max_mins_in_future_to_show"), 0);
        return GetAllEvents().FindAll(evnt => evnt.PlayerWillBeEligibleFor() && evnt.ShowInUpcoming && evnt.StartTime < cutoffTime).Sorted(new EventStartTimeComparer(true)).Take(SettingsStore.GetInt("max_upcoming_events_to_show")).ToList();
    }

    public static List<IEvent> GetRecentlyEndedEvents()
    {
        // The reverse of GetUpcomingEvents: events that ended after now minus the setting, that
        // the player was eligible for and that are shown as recently ended, sorted with
        // EventEndTimeComparer(false) and capped by max_ended_events_to_show.
        var cutoffTime = SystemTime.Now - new TimeSpan(0, SettingsStore.GetInt("ended_events_max_mins_in_past_to_show"), 0);
        return GetAllEvents().FindAll(evnt => evnt.EndedAndPlayerWasEligibleFor() && evnt.ShowInRecentlyEnded && evnt.EndTime > cutoffTime).Sorted(new EventEndTimeComparer(false)).Take(SettingsStore.GetInt("max_ended_events_to_show")).ToList();
    }

    public static void CheckContentReadinessForEvents()
    {
        foreach(var evnt in events)
        {
            evnt.UpdateContentReadiness();
        }
    }

    public static void PerformSetupForEvents()
    {
        // Order matters: FTUE state is updated first, then content readiness is handed to
        // TempAssetBundle.UpdateState as a callback, then each event prepares its content.
        FtueEventManager.Update();

        TempAssetBundle.UpdateState(CheckContentReadinessForEvents);
        foreach (var evnt in events)
        {
            evnt.PrepareContent();
        }
    }

    public static List<BonusItemAmount> GetBonusItemsForGiftBox(string giftBoxReference, List<ItemAmountWithData> grantedItems)
    {
        // Bonus items come only from an active BonusDrop flash event; otherwise an empty list is
        // returned rather than null.
        var activeBonusGiftboxEvent = GetActiveFlashEventOfType(FlashEvent.Types.BonusDrop);
        if (activeBonusGiftboxEvent == null)
        {
            return new List<BonusItemAmount>();
        }
        return BonusDropFlashEventHelper.GetBonusItems(giftBoxReference, activeBonusGiftboxEvent.FlashEventDataBonusDrop, grantedItems);
    }

    public static void ModifyGiftBoxConstraintsAndItems(string giftboxReference, List<GiftBoxTypeConstraints> constraints, List<GiftBoxItem> items, int stageIndex, CollectionEvent collectionEvent)
    {
        // Nothing is modified for a null or inactive event; the player's level is passed through
        // to the event.
        if (collectionEvent == null || !collectionEvent.IsActive()) return;

        collectionEvent.ModifyGiftBoxConstraintsAndItems(giftboxReference, constraints, items, stageIndex, Millionaire.Instance.User.Level);
    }

    public static int GrantCollectionPoints(string itemReference, int quantity)
    {
        // Picks the active event whose CollectionPointReference equals the item reference, or else
        // the latest-ending match.
        var collectionPointEvent = GetMostRecentEventWithPointType(itemReference);

        // Try to apply points to the current Campaign Event, even if the Item Reference doesn't match the Collection Event's Collection Point Reference.
        if (collectionPointEvent == null)
        {
            // The fallback runs only when no event at all uses this point type, so a matching
            // event that has ended returns 0 below instead of falling back.
            collectionPointEvent = GetActiveCampaignCollectionEvent();
        }

        if (collectionPointEvent == null || !collectionPointEvent.IsActive())
        {
            return 0;
        }

        var progressBeforeGranting = collectionPointEvent.Progress.Progress;

        collectionPointEvent.GrantPoints(quantity);

        // Returns progress from before the grant, not the amount granted: with progress 40 the
        // result is 40 whatever the quantity.
        return progressBeforeGranting;
    }

    public static void GetActiveEventLeaderboards(List<LeaderboardManager.Leaderboard> leaderboards)
    {
        // Uses a fresh active query rather than the snapshot; only collection events that have
        // TugOfWarBoards add their sendable boards to the caller's list.
        var activeTugEvents = GetActiveEvents();
        foreach (var iEvent in activeTugEvents)
        {
            var activeTugEvent = iEvent as CollectionEvent;
            var boards = (activeTugEvent != null) ? activeTugEvent.TugOfWarBoards : null;
            if (boards != null)
            {
                boards.GetSendableLeaderboards(leaderboards, activeTugEvent);
            }
        }
    }

    public static IEvent GetStageRelatedEvent(Stage stage)
    {
        return GetMostRecentEvent(events.FindAll(evnt => evnt.AppliesToStage(stage)));
    }

    public static CollectionEvent GetMostRecentEventWithPointType(string reference)
    {
        // Cast to IEvent so the shared selection rule applies; the result is cast back to
        // CollectionEvent.
        return GetMostRecentEvent(collectionEvents.FindAll(evnt => evnt.CollectionPointReference == reference).Cast<IEvent>().ToList()) as CollectionEvent;
    }

    public static IEvent GetMostRecentEvent(List<IEvent> events)
    {
        // The first active event in list order wins. Otherwise the list is sorted in place by
        // EndTime descending, so for end times T1 < T2 the T2 event is returned. An empty list
        // returns null.
        var activeEvent = events.Find(e => e.IsActive());
        if (activeEvent != null)
        {
            return activeEvent;
        }

        events.Sort((a, b) => b.EndTime.CompareTo(a.EndTime));
        return events.Count > 0 ? events.First() : null;
    }

    public static Dictionary<Expert, IEvent> GetActiveLimitedTimeExperts()
    {
        var activeLimitedTimeExperts = new Dictionary<Expert, IEvent>();
        // Keyed by expert, so when two active events give the same expert, the later one in list
        // order overwrites the earlier.
        foreach (var evnt in GetActiveEvents().FindAll(evnt => evnt is CollectionEvent))
        {
            var expert = ExpertEventHelper.GetExpert((CollectionEvent)evnt);
            if (expert != null)
            {
                activeLimitedTimeExperts[expert] = evnt;
            }
        }
        return activeLimitedTimeExperts;
    }

    public static CollectionEvent DuplicateCollectionEvent(
        string oldReference, 
        string newReference,
        DateTime startTime,
        DateTime endTime)
    {
        // The source event is read from the store, not from this registry.
        var oldEvent = CollectionEventStore.Get(oldReference);
        
        var oldTugInfo = oldEvent.TugOfWarBoards;
        // The board info is rebuilt from its parts, so the new event gets its own
        // TugOfWarBoardInfo, while RewardTiers and other members are passed to the constructor
        // directly.
        var newTugInfo = oldTugInfo == null ? null : new TugOfWarBoardInfo(oldTugInfo.TeamScrambler, oldTugInfo.RewardTiers, oldTugInfo.ProgressionInfo);

        return new CollectionEvent(
            newReference, 
            oldEvent.FeatureReference, 
            oldEvent.CollectionPointReference, 
            oldEvent.NameReference,
            oldEvent.DescriptionReference,
            startTime, 
            endTime, 
            oldEvent.AssetBundleName, 
            oldEvent.AssetBundleVersion,
            oldEvent.Type, 
            oldEvent.EventViewPrefabReference,
            oldEvent.EventInfoPrefabReference,
            oldEvent.EventStartingNotificationReference,
            oldEvent.QuestionTierPoints,
            oldEvent.RewardTiers,
            affectsAllCampaignStages: oldEvent.AffectsAllCampaignStages,
            affectedStages: oldEvent.AffectedStages,
            ftueOrder: oldEvent.FtueOrder,
            usesTempAssets: oldEvent.UsesTempAssets,
            giftBoxPoints: oldEvent.GiftBoxPoints,
            guaranteeGiftBoxPoints: oldEvent.GuaranteeGiftBoxPoints,
            tugOfWarBoards: newTugInfo,
            shopEventRewardTiers: oldEvent.ShopEventRewardTiers,
            isRepeatable: oldEvent.IsRepeatable,
            maxReplay: oldEvent.MaxReplay,
            showInUpcoming: oldEvent.ShowInUpcoming,
            showInRecentlyEnded: oldEvent.ShowInRecentlyEnded,
            progressionPhraseReference: oldEvent.ProgressionPhraseReference);
    }

    public static void EventEndingSoonModalRecordShown(IEvent evnt)
    {
        // The seen flag is only recorded while the test is active, matching the check in
        // EligibleToShowEventEndingSoonModal.
        if (!ABTests.IsActive("event_ending_modals")) return;

        evnt.Progress.SetEndingSoonModalSeen();
    }

    /// <summary>
    /// Example with trigger 60 and cooldown 30: the event must last longer than the minimum, be
    /// active with server time known, not yet have shown the modal, be within 60 minutes of its
    /// user-facing end, and have had its page last viewed more than 30 minutes ago.
    /// </summary>
    public static bool EligibleToShowEventEndingSoonModal(IEvent evnt)
    {
        // Important, each event must have its own cooldown time from the others!
        return ABTests.IsActive("event_ending_modals") &&
               !evnt.Progress.EndingSoonModalSeen &&
               evnt.Duration() > SettingsStore.GetInt("event_ending_modal.min_event_time_mins").TimeSpanFromMinutes() &&
               SystemTime.HasServerTime &&
               evnt.IsActive() &&
               SystemTime.Now > evnt.UserFacingEndTime() - SettingsStore.GetInt("event_ending_modal.trigger_time_mins").TimeSpanFromMinutes() &&
               SystemTime.Now > evnt.Progress.EventPageLastViewedTime + SettingsStore.GetInt("event_ending_modal.cooldown_mins").TimeSpanFromMinutes();
    }

    public static bool EligibleToShowEventEndingSoonNotification(IEvent evnt)
    {
        // The same timing checks as the modal, without the test gate, the seen flag or the
        // page-view cooldown.
        return evnt.Duration() > SettingsStore.GetInt("event_ending_modal.min_event_time_mins").TimeSpanFromMinutes() &&
            SystemTime.HasServerTime &&
            evnt.IsActive() &&
            SystemTime.Now > evnt.UserFacingEndTime() - SettingsStore.GetInt("event_ending_modal.trigger_time_mins").TimeSpanFromMinutes();
    }

    private static void CallEventSpecificUpdateLogic(IEvent evnt)
    {
        // Only Rivals flash events have extra update logic; every other event is a no-op.
        if (evnt is FlashEvent)
        {
            var flashEvent = (FlashEvent)evnt;
            switch (flashEvent.Type)
            {
                case FlashEvent.Types.Rivals:
                    CallRivalsEventUpdateLogic(flashEvent);
                    break;

                default:
                    break;
            }
        }
    }

    private static void CallRivalsEventUpdateLogic(FlashEvent rivalsEvent)
    {
        var rivalEventHelper = RivalEventHelper.GetInstance(rivalsEvent);
        // A Rivals event still in BountySelect after its matchmaking end time is ended, provided
        // it has not expired and server time is known.
        if (!rivalsEvent.IsExpired() && rivalEventHelper.GetState() == RivalEventHelper.State.BountySelect && SystemTime.HasServerTime && SystemTime.Now > rivalsEvent.RivalEventData.MatchmakingEndTime)
        {
            rivalEventHelper.EndEvent();
        }
    }
}
