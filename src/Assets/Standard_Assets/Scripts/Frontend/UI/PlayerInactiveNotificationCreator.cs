/*
 * Schedules one of several inactivity reminders, chosen by the message index fixed at
 * construction. It fires a configured number of seconds from now, and the delay setting,
 * translation key and group id are each built from that index.
 */
using Utilities;

public class PlayerInactiveNotificationCreator : ILocalNotificationCreator  {

    private const string NOTIFICATION_GROUP_ID_PREFIX = "player_inactive_";
    private const string KEY_PREFIX = "local_notification.player_inactive_";
    private const string KEY_PREFIX_LOGIN_REWARD = "local_notification.player_inactive.daily_calendar_";
    private readonly int messageIndex;

    public PlayerInactiveNotificationCreator (int messageIndex) {
        this.messageIndex = messageIndex;
    }

    /// <summary>
    /// True only for index 1, and only while the user is eligible for the daily calendar; that
    /// message names the next calendar reward.
    /// </summary>
    private bool UseLoginRewardMessage {
        get {
            if (DailyCalendarHelper.EligibleForCalendar(Millionaire.Instance.User) !=
                DailyCalendarHelper.Eligibility.Eligible) {
                return false;
            }

            // Only the first notification draws the user back to the calendar.
            return messageIndex == 1;
        }
    }

    public void Create(INotificationScheduler scheduler) {
        // The setting name is built from the index, so index 2 reads
        // "local_notification_player_inactive_seconds_2".
        var notificationTime = SystemTime.Now.AddSeconds(SettingsStore.GetInt("local_notification_player_inactive_seconds_" + messageIndex));
        string key, value;
        if (UseLoginRewardMessage) {
            key = KEY_PREFIX_LOGIN_REWARD + messageIndex;
            value = TranslationStore.Format(key, DailyCalendarHelper.NextReward.Item.Name.ToLower());
        } else {
            key = KEY_PREFIX + messageIndex;
            value = TranslationStore.Get(key);
        }
        // Each index gets its own group id, so the instances for indices 1, 2 and 3 schedule
        // separately.
        scheduler.Schedule(this, value, key, NOTIFICATION_GROUP_ID_PREFIX + messageIndex, notificationTime);
    }
}
