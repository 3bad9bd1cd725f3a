/*
 * Schedules a start notification for only the n-th upcoming event, where n is fixed at
 * construction.
 */
using System;
using System.Collections.Generic;
using Utilities;
using Model;

public class EventsStartingNotificationCreator : ILocalNotificationCreator {

  private const string NOTIFICATION_GROUP_ID = "event_starting";

  private int upcomingEventIndex;

  public EventsStartingNotificationCreator(int upcomingEventIndex) {
    this.upcomingEventIndex = upcomingEventIndex;
  }

  public void Create(INotificationScheduler scheduler) {
    // Candidates start after now and before the configured number of hours ahead, are not active,
    // will be eligible for the player, and have a start notification. They are sorted by
    // EventStartTimeComparer before indexing.
    DateTime cutoffTime = SystemTime.Now + new TimeSpan(SettingsStore.GetInt("event_starting_notification.max_hours_to_schedule_ahead_for"), 0, 0);
    List<IEvent> events = EventHelper.GetAllEvents().FindAll((evnt) => {
      return evnt.StartTime > SystemTime.Now && evnt.StartTime < cutoffTime && !evnt.IsActive() && evnt.PlayerWillBeEligibleFor() && evnt.EventStartingNotification != null;
    }).Sorted(new EventStartTimeComparer(true));

    // An index at or beyond the candidate count schedules nothing; for example, index 2 with two
    // candidates.
    if (events.Count <= upcomingEventIndex) {
      return;
    } 

    IEvent nthUpcomingEvent = events[upcomingEventIndex];
    ScheduleEventStartingNotification(scheduler, nthUpcomingEvent);
  }

  private void ScheduleEventStartingNotification(INotificationScheduler scheduler, IEvent evnt) {
    DateTime scheduledTime = evnt.StartTime;
    // The chosen variant key is also passed as the notification key, and the event name is
    // substituted only when the event requires it.
    var variantKey = PlayerNotificationVariantTracker.GetVariantKeyAndRecordScheduled(evnt.EventStartingNotification, evnt.StartTime, 0);
    var message = evnt.EventStartingNotificationNeedsEventNameSubbedIn ? TranslationStore.Format(variantKey, evnt.Name) : TranslationStore.Get(variantKey);

    scheduler.Schedule(this, message, variantKey, NOTIFICATION_GROUP_ID, scheduledTime);
  }
}
