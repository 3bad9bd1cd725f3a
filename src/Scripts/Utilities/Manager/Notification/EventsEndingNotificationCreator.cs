/*
 * For each active event, schedules a reminder a configured number of seconds before it ends, with
 * the event's name in the translated message.
 */
using System;
using System.Collections.Generic;
using Utilities;

public class EventsEndingNotificationCreator : ILocalNotificationCreator {

  private const string NOTIFICATION_GROUP_ID_PREFIX = "event_ending_";
  private const string NOTIFICATION_MESSAGE_KEY = "local_notification.event_ending";
  private const string NOTIFICATION_TIME = "local_notification_event_ending_seconds";
  private const string EVENT_MIN_DURATION = "local_notification_event_min_length_seconds";
  private const string EVENT_ACTIVITY_LIMIT = "local_notification_event_user_active_seconds";

  public EventsEndingNotificationCreator() { }

  public void Create(INotificationScheduler scheduler) {

    List<IEvent> events = EventHelper.GetActiveEvents();
    foreach (IEvent evt in events) {
      // The duration is truncated to whole seconds.
      int duration = (int)(evt.EndTime - evt.StartTime).TotalSeconds;
      ScheduleEventNotification(scheduler, (string)evt.Name, duration, evt.EndTime);
    }
  }

  /// <summary>
  /// An event qualifies when it lasts at least the configured minimum and the last play time is
  /// before its end minus the activity window. For example, an event ending at 20:00 with a 3600 s
  /// window and a last play at 18:30 gives true, since 19:00 is later than 18:30.
  /// </summary>
  private static bool Eligible(int eventSecondsDuration, DateTime endTime) {
    if (eventSecondsDuration < SettingsStore.GetInt(EVENT_MIN_DURATION)) {
      return false;
    }

    return endTime.AddSeconds(-SettingsStore.GetInt(EVENT_ACTIVITY_LIMIT)) > UserDataStore.GetDateTime("last_played_time");
  }

  private void ScheduleEventNotification(INotificationScheduler scheduler, string eventName, int eventSecondsDuration, DateTime endTime) {
    if (!Eligible(eventSecondsDuration, endTime)) {
      return;
    }

    DateTime scheduledTime = endTime.AddSeconds(-SettingsStore.GetInt(NOTIFICATION_TIME));
    var message = TranslationStore.Format(NOTIFICATION_MESSAGE_KEY, eventName);

    // Every event uses the same message key and group prefix.
    scheduler.Schedule(this, message, NOTIFICATION_MESSAGE_KEY, NOTIFICATION_GROUP_ID_PREFIX, scheduledTime);
  }
}
