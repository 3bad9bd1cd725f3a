using System;
using System.Collections.Generic;
using System.Linq;
using Model;
using UnityEngine;

public class FtueEventManager
{
    public static bool Loaded { get; private set; }

    public static bool FTUECampaignCollectionActive
    {
        get { return startedCampaignCollectionEvent != null && !startedCampaignCollectionEvent.IsExpired(); }
    }

    public static bool FtueEventsComplete
    {
        get { return EventHasBeenStarted("all_complete"); }
        set
        {
            // MinValue marks the flag as unset. EventHasBeenStarted treats it as not started.
            startedEvents["all_complete"] = value ? SystemTime.Now : DateTime.MinValue;
            startedEvents.Write(true);
        }
    }

    private static PlayerDataDictionary<string, DateTime> startedEvents;
    private static CollectionEvent startedCampaignCollectionEvent;

    public static void Load(bool force = false)
    {
        // Loads once unless forced.
        if (Loaded && !force)
        {
            return;
        }
        startedEvents = PlayerData.Read("started_events", new PlayerDataDictionary<string, DateTime>("started_events"));
        Loaded = true;
    }

    public static void Unload()
    {
        Loaded = false;
    }

    public static void Update()
    {
        // Once complete, nothing runs until the flag is cleared.
        if (!Loaded || FtueEventsComplete)
        {
            return;
        }

        // Outside the A/B test, the sequence is marked finished permanently.
        if (!ABTests.IsActive("ftue_events"))
        {
            FtueEventsComplete = true;
            return;
        }
        
        // UpdateEventTimes runs first, even without server time. New events only start once server
        // time is known, because their start is taken from SystemTime.Now.
        if (UpdateEventTimes() || !SystemTime.HasServerTime)
        {
            // if UpdateEventTimes returns true, that means we have currently active events in the player's ftue sequence
            // and they should see only those events until they expire, so we don't need to start any.  In the future we could
            // start events concurrently, but the only known usecase right now is to go back-to-back with the existing ones
            return;
        }

        // Every event sharing the lowest FtueOrder starts together.
        foreach (var evnt in GetNextFtueEvents())
        {
            StartEvent(evnt);
            UpdateStartedCampaignCollectionEvent(evnt);
        }
    }

    public static void ResetAllEvents()
    {
        // Keys are copied so values can be reassigned without changing the collection being
        // enumerated.
        var keys = new List<string>(startedEvents.Keys);
        foreach (var key in keys)
        {
            startedEvents[key] = DateTime.MinValue;
            startedEvents.Write(true);
        }
    }
    
    public static bool EventHasBeenStarted(string eventReference)
    {
        // Only times later than MinValue plus one day count as started, so cleared entries holding
        // MinValue do not.
        return startedEvents.ContainsKey(eventReference) && startedEvents[eventReference] > DateTime.MinValue.AddDays(1);
    }

    private static void SetEventTime(IEvent evnt, DateTime startTime)
    {
        // Keeps the original duration. A 10:00–13:00 event moved to 15:00 ends at 18:00.
        var duration = evnt.EndTime - evnt.StartTime;
        evnt.StartTime = startTime;
        evnt.EndTime = startTime + duration;
    }

    private static void StartEvent(IEvent evnt)
    {
        // back up to the start of the current hour and use that as the new start time for the event
        // since we're allowing these events to be repeated, all start times need to be on-the-hour
        var now = SystemTime.Now;
        // For example, 14:37 becomes 14:00.
        now = now.Date.AddHours(now.Hour);
        SetEventTime(evnt, now);

        startedEvents[evnt.Reference] = now;
        startedEvents.Write(true);
    }
    
    private static List<IEvent> GetNextFtueEvents()
    {
        var events = EventHelper.GetAllFtueEvents().FindAll(evnt =>
            evnt.Feature.Enabled && evnt.Feature.FilterCriteriaMet && !EventHasBeenStarted(evnt.Reference));

        // Feature-locked events wait, but they still keep the sequence from being marked complete
        // below.
        var nextFtueEvents = events.FindAll(evnt => !evnt.FeatureLocked());

        if (nextFtueEvents.IsEmpty())
        {
            if (events.IsEmpty())
            {
                FtueEventsComplete = true;
            }
            return new List<IEvent>();
        }

        nextFtueEvents.Sort((a, b) => a.FtueOrder.CompareTo(b.FtueOrder));
        var orderIndexToActivate = nextFtueEvents.First().FtueOrder;
        return nextFtueEvents.FindAll(evnt => evnt.FtueOrder == orderIndexToActivate);
    }

    /// <summary>
    /// If there are any ftue events in progress (in-between start time and end time), this sets the end time to match start time plus the event's
    /// duration.  This way events always go back-to-back no matter when they are given out.  The only reason they'd overlap with each other
    /// is to make sure they always repeat, regardless of what time of day they were started
    /// </summary>
    private static bool UpdateEventTimes()
    {
        var hasActiveFtueEvent = false;
        // Every started event is re-anchored to its stored start. References with no matching
        // event are skipped.
        foreach (var eventReference in startedEvents.Keys)
        {
            var evnt = EventHelper.GetEvent(eventReference);
            if (evnt == null)
            {
                continue;
            }
            SetEventTime(evnt, startedEvents[eventReference]);
            if (!evnt.IsExpired())
            {
                hasActiveFtueEvent = true;
                UpdateStartedCampaignCollectionEvent(evnt);
            }
        }
        return hasActiveFtueEvent;
    }

    private static void UpdateStartedCampaignCollectionEvent(IEvent evnt)
    {
        // Only collection events affecting all campaign stages are tracked, and the last one seen
        // wins.
        var campaignCollectionEvent = evnt as CollectionEvent;
        if (campaignCollectionEvent != null && campaignCollectionEvent.AffectsAllCampaignStages)
        {
            startedCampaignCollectionEvent = campaignCollectionEvent;
        }
    }
}
