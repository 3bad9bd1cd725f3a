using System.Collections.Generic;
using UnityEngine;
using VelrilixServices;
using Utilities;

/// <summary>
/// We use local notifications to remind players that their box is complete, or
/// their pot is full.
/// </summary>
public static class LocalNotifications
{
    /// <summary>
    /// Every creator needs its own ID, built as base plus offset. The highest offset in use is 11,
    /// so 600011 is the highest ID.
    /// </summary>
    public const int BASE_NOTIFICATION_ID = 600000;
    public const string NotificationsSetting = "notifications_setting";

    public static void Initialize () {
        var notificationManager = SingletonMonoBehaviour<LocalNotificationManager>.Instance;

        // The same creator class appears more than once with different constructor arguments. Each
        // instance is a separate entry with its own ID.
        var notifications = new Dictionary<ILocalNotificationCreator, int> {
            { new PlayerInactiveNotificationCreator(1), BASE_NOTIFICATION_ID + 0 }, // Player Inactive 1
            { new MoneyPotNotificationCreator(), BASE_NOTIFICATION_ID + 1 }, // Money Pot full
            { new EventsStartingNotificationCreator(0), BASE_NOTIFICATION_ID + 2 }, // Event Starting
            { new GiftBoxReadyNotificationCreator(), BASE_NOTIFICATION_ID + 3 }, // Giftbox is ready
            { new PlayerInactiveNotificationCreator(2), BASE_NOTIFICATION_ID + 4 }, // Player Inactive 2
            { new PlayerInactiveNotificationCreator(3), BASE_NOTIFICATION_ID + 5 }, // Player Inactive 3
            { new ReminderNotificationCreator(), BASE_NOTIFICATION_ID + 6 }, // Reminder For Relaunching
            { new LeaguesEndingNotificationCreator(), BASE_NOTIFICATION_ID + 7 }, // Leagues Ending
            { new EventsEndingNotificationCreator(), BASE_NOTIFICATION_ID + 8 }, // Event Ending
            { new DebugNotificationCreator(), BASE_NOTIFICATION_ID + 9 }, // Debug Notification
            { new EventsStartingNotificationCreator(1), BASE_NOTIFICATION_ID + 10 }, // Event Starting
            { new EventsStartingNotificationCreator(2), BASE_NOTIFICATION_ID + 11 }, // Event Starting
        };

        notificationManager.Initialize(notifications, CanScheduleNotifications);
    }

    /// <summary>
    /// All five conditions must hold. The player setting defaults to 1 when it was never saved, so
    /// notifications stay on unless it holds another value.
    /// </summary>
    private static bool CanScheduleNotifications () {
        return ReferenceDataStore.Loaded && AuthenticationStore.IsAuthenticated && Millionaire.Instance.User != null && SystemTime.HasServerTime && PlayerPrefs.GetInt(NotificationsSetting, 1) == 1;
    }
}
