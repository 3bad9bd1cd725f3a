/*
 * Schedules a single local notification a configured number of seconds before the current league
 * season ends, with a message naming the player's most recent tier. Players who fail the
 * eligibility check get nothing scheduled.
 */
using System;
using Utilities;

public class LeaguesEndingNotificationCreator : ILocalNotificationCreator  {

    private const string NOTIFICATION_GROUP_ID_PREFIX = "league_ending_";

    private const string NOTIFICATION_MESSAGE_KEY = "local_notification.league_ending";
    private const string NOTIFICATION_TIME = "local_notification_league_ending_seconds";
    private const string LEAGUE_ACTIVITY_LIMIT = "local_notification_league_user_active_seconds";

    public void Create(INotificationScheduler scheduler) {
        DateTime endTime = Gilbert.DateTimeUtcFromSecondsSinceEpoch(LeaguesHelper.CurSeasonEndTime);
        if (!Eligible(endTime)) {
            return;
        }

        // The offset comes from settings, so with a 3600-second setting and a season ending at
        // 20:00 UTC the notification fires at 19:00 UTC.
        DateTime notifyTime = endTime.AddSeconds(-SettingsStore.GetInt(NOTIFICATION_TIME));

        string replaceMessage = TranslationStore.Format(NOTIFICATION_MESSAGE_KEY, LeaguesHelper.MostRecentTier.Name);

        scheduler.Schedule(this, replaceMessage, NOTIFICATION_MESSAGE_KEY, NOTIFICATION_GROUP_ID_PREFIX, notifyTime);
    }

    private bool Eligible(DateTime endTime) {
        // True when the stored last-played time is earlier than the season end minus
        // LEAGUE_ACTIVITY_LIMIT seconds. For example, with a 3600 limit and a 20:00 end, a last
        // play at 18:30 passes and one at 19:30 fails.
        bool  activeRecently = endTime.AddSeconds(-SettingsStore.GetInt(LEAGUE_ACTIVITY_LIMIT)) > UserDataStore.GetDateTime("last_played_time");
        return activeRecently && LeaguesHelper.EligibleForLeagues(Millionaire.Instance.User.Level) && FeatureManager.Introduced("leagues");
    }
}
