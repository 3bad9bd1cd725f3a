/*
 * Schedules one reminder after a configured delay when the money pot is ready and visible, a
 * non-empty giftbox cell is ready to collect, or no cell is active while a filled cell waits to
 * start. It picks a single or double message template and fills each slot with a sub-message built
 * from the matching key.
 */
using UnityEngine;

using Model;
using Utilities;

public class ReminderNotificationCreator : ILocalNotificationCreator {

    private const string NOTIFICATION_GROUP_ID = "reminder";
    private const string SINGLE_REMINDER_KEY = "local_notification.forgot_single";
    private const string DOUBLE_REMINDER_KEY = "local_notification.forgot_multiple";
    private const string POT_REMINDER_KEY = "local_notification.forgot_to_collect_pot";
    private const string COLLECT_GIFTBOX_REMINDER_KEY = "local_notification.forgot_to_collect_giftbox";
    private const string START_GIFTBOX_REMINDER_KEY = "local_notification.forgot_to_start_giftbox";

    public void Create(INotificationScheduler scheduler) {
        var readyPot = MoneyPot.IsReady && MoneyPot.IsVisible;
        var readyCell = GiftBoxCellStore.All().Find(giftBoxCell => !giftBoxCell.IsEmpty && giftBoxCell.IsReadyToCollect);
        // Can start means no cell is active and some non-empty cell is not yet ready to collect.
        var canStart = GiftBoxCellStore.Active == null && GiftBoxCellStore.All().Exists(giftBoxCell => !giftBoxCell.IsEmpty && !giftBoxCell.IsReadyToCollect);
        var needsAttention = readyCell != null || canStart;

        if (!readyPot && !needsAttention) {
            return;
        }

        string reminder;
        string notificationStateKey;
        // Pot alone uses the pot message. Pot plus a ready cell gives pot and collect; pot plus a
        // startable cell gives pot and start. A ready cell alone gives collect, and otherwise
        // start. A ready cell wins over starting when both hold.
        if (readyPot) {
            if (!needsAttention) {
                notificationStateKey = POT_REMINDER_KEY;
                reminder = SingleReminder(notificationStateKey);
            } else if (readyCell != null) {
                // Both double variants report the same state key, so the scheduler cannot tell
                // them apart by key.
                notificationStateKey = DOUBLE_REMINDER_KEY;
                reminder = DoubleReminder(POT_REMINDER_KEY, COLLECT_GIFTBOX_REMINDER_KEY, readyCell);
            } else {
                notificationStateKey = DOUBLE_REMINDER_KEY;
                reminder = DoubleReminder(POT_REMINDER_KEY, START_GIFTBOX_REMINDER_KEY);
            }
        } else {
            if (readyCell != null) {
                notificationStateKey = COLLECT_GIFTBOX_REMINDER_KEY;
                reminder = SingleReminder(notificationStateKey, readyCell);
            } else {
                notificationStateKey = START_GIFTBOX_REMINDER_KEY;
                reminder = SingleReminder(notificationStateKey);
            }
        }

        var reminderTime = SystemTime.Now.AddSeconds(SettingsStore.GetInt("local_notification_reminder_delay_seconds"));
        scheduler.Schedule(this, reminder, notificationStateKey, NOTIFICATION_GROUP_ID, reminderTime);
    }

    private string SingleReminder(string key, GiftBoxCell readyCell = null) {
        return TranslationStore.Format(SINGLE_REMINDER_KEY, ReminderString(key, readyCell));
    }

    private string DoubleReminder(string key1, string key2, GiftBoxCell readyCell = null) {
        return TranslationStore.Format(DOUBLE_REMINDER_KEY, ReminderString(key1, readyCell), ReminderString(key2, readyCell));
    }

    private string ReminderString(string key, GiftBoxCell readyCell) {
        // Only the collect key needs readyCell, filling in its giftbox name and stage name; Create
        // passes a non-null cell on every path that uses that key.
        return key == COLLECT_GIFTBOX_REMINDER_KEY ? TranslationStore.Format(key, readyCell.GetGiftBoxModel().Name, StageStore.Get(readyCell.Stage).Name) : TranslationStore.Get(key);
    }
}
