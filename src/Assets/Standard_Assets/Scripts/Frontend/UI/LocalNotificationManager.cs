using System;
using System.Collections.Generic;
using VelrilixServices;

namespace Utilities {
    /*
     * Keeps the device's local notifications: while the game is in the background (or closed) the notifications of
     * every registered creator are scheduled, each under its creator's id; when the game comes back they are all
     * cancelled. This device has no notification centre: a scheduled notification is kept and written to the log.
     */
    public class LocalNotificationManager : SingletonMonoBehaviour<LocalNotificationManager>, INotificationScheduler {
        private Dictionary<ILocalNotificationCreator, int> creators = new Dictionary<ILocalNotificationCreator, int>();
        private Func<bool> canSchedule;
        private readonly List<string> scheduled = new List<string>();

        public void Initialize(Dictionary<ILocalNotificationCreator, int> notifications, Func<bool> canScheduleNotifications) {
            creators = notifications;
            canSchedule = canScheduleNotifications;
        }

        public void UpdateScheduledNotifications(bool inBackground) {
            CancelAll();
            if (!inBackground || canSchedule == null || !canSchedule()) {
                return;
            }
            foreach (ILocalNotificationCreator creator in creators.Keys) {
                creator.Create(this);
            }
        }

        public void CancelAll() {
            if (scheduled.Count > 0) {
                UnityEngine.Debug.Log("Local notifications cancelled: " + string.Join(", ", scheduled));
            }
            scheduled.Clear();
        }

        public void Schedule(ILocalNotificationCreator creator, string message, string key, string groupId, DateTime time) {
            int id;
            if (!creators.TryGetValue(creator, out id) || time < SystemTime.Now.AddSeconds(SettingsStore.GetInt("local_notification_min_schedule_time_seconds"))) {
                return;
            }
            scheduled.Add(id + " (" + groupId + ")");
            UnityEngine.Debug.Log("Local notification " + id + " (" + groupId + ", " + key + ") scheduled for " + time.ToString("u") + ": " + message);
        }
    }
}
