/*
 * Schedules a single debug notification with Message at TimeScheduled, only when that time is set
 * and not already past.
 */
using System;
using Utilities;

public class DebugNotificationCreator : ILocalNotificationCreator {
  public static DateTime TimeScheduled { get; set; }

  public static string Message { get; set; }

  public void Create(INotificationScheduler scheduler) {
    if (TimeScheduled == default(DateTime) || TimeScheduled < SystemTime.Now) {
      return;
    }
    scheduler.Schedule(this, Message, "debug", "debug", TimeScheduled);
  }
}
