/*
 * Rotates each notification through its text variants by counting how often it has been scheduled.
 * Load reads one JSON string per notification key from a persisted PlayerDataVariableKeyDictionary
 * into an in-memory map. Every update goes through SetTrackerAtKey, which writes to both so they
 * stay in step. GetVariantKeyAndRecordScheduled records the schedule first and then picks the
 * variant, so a new usage moves straight to the next variant. Load must run before anything is
 * recorded, since both maps are null until then.
 */
using System;
using System.Collections.Generic;

using System.Linq;
using UkenServices.LitJson;

namespace Model
{
    public static class PlayerNotificationVariantTracker
    {
        public static bool Loaded { get; private set; }

        private class NotificationUsage
        {
            [JsonInclude] // avoid just throwing away all player's last usage times if we ever rename this guy.
            [JsonAlias("schedule_time_string", false)]
            string scheduleTimeString;

            public NotificationUsage()
            {
            }

            public NotificationUsage(int usageIndex, DateTime scheduleTime)
            {
                UsageIndex = usageIndex;
                ScheduleTime = scheduleTime;
            }

            public int UsageIndex { get; private set; }

            /// <summary>
            /// Kept only through scheduleTimeString; an empty or missing string reads as
            /// DateTime.MinValue, so any real date counts as newer.
            /// </summary>
            [JsonIgnore]
            public DateTime ScheduleTime {
                get { return string.IsNullOrEmpty(scheduleTimeString) ? DateTime.MinValue : Gilbert.UTCDateFromString(scheduleTimeString); }
                private set { scheduleTimeString = Gilbert.StringFromDate(value); }
            }

            public static NotificationUsage DeserializeFrom(string data)
            {
                return JsonMapper.ToObject<NotificationUsage>(data);
            }

            public string Serialize()
            {
                return JsonMapper.ToJson(this);
            }

            public string GetHumanReadableString()
            {
                // UsageIndex is zero-based, so index 2 prints as three usages.
                return "NumUsages: " + (UsageIndex + 1) + ", ScheduleTime: " + Gilbert.StringFromDate(ScheduleTime);
            }
        }

        static PlayerDataVariableKeyDictionary<string> serializedNotificationUsages;
        static Dictionary<string, NotificationUsage> notificationUsages;

        public static void Load(bool force = false)
        {
            // With force, both maps are rebuilt from storage.
            if (Loaded && !force) { return; }

            serializedNotificationUsages = new PlayerDataVariableKeyDictionary<string>("player_notification_variant_usages", 2);
            notificationUsages = new Dictionary<string, NotificationUsage>();

            foreach (string key in serializedNotificationUsages.Keys)
            {
                notificationUsages[key] = NotificationUsage.DeserializeFrom(serializedNotificationUsages[key]);
            }

            Loaded = true;
        }

        public static void Unload()
        {
            serializedNotificationUsages = null;
            notificationUsages = null;
            Loaded = false;
        }

        public static string GetVariantKeyAndRecordScheduled(NotificationWithVariants notification, DateTime dateScheduledFor, int sameNotificationIfWithinNumHours)
        {
            RecordScheduled(notification.Reference, dateScheduledFor, sameNotificationIfWithinNumHours);
            return GetVariantKey(notification);
        }

        public static void DebugReset()
        {
            foreach (string key in notificationUsages.Keys.AsList()) {
                // Index -1 and DateTime.MinValue match a key that was never seen, so the next
                // schedule records usage 0 and selects variant 0.
                SetTrackerAtKey(key, new NotificationUsage(-1, DateTime.MinValue));
            }
        }

        public static List<string> DebugGetListOfAllNotificationUsages()
        {
            return notificationUsages.Keys.AsList().Map((key) => { return key + ": " + ReadTrackerKey(key).GetHumanReadableString(); });
        }

        static void RecordScheduled(string notificationKey, DateTime dateScheduledFor, int sameNotificationIfWithinNumHours)
        {
            // Example with 3 hours: 10:00:00.5 is stored as 13:00:00. A later call for 10:00 gives
            // 13:00, which is not after the stored time, so it is ignored. A call for 11:00 gives
            // 14:00 and counts as a new usage.
            dateScheduledFor = dateScheduledFor.TruncateMilliseconds().AddHours(Math.Max(0, sameNotificationIfWithinNumHours));

            // Default for a key that was never recorded: incrementing -1 gives usage index 0.
            NotificationUsage u = new NotificationUsage(-1, DateTime.MinValue);
            if (TrackerContainsKey(notificationKey))
            {
                u = ReadTrackerKey(notificationKey);
            }

            // Don't count things scheduled at or before the last schedule time as a "new" usage.
            if (dateScheduledFor <= u.ScheduleTime) { return; }

            SetTrackerAtKey(notificationKey, new NotificationUsage(u.UsageIndex + 1, dateScheduledFor));
        }

        static string GetVariantKey(NotificationWithVariants notification)
        {
            if (!TrackerContainsKey(notification.Reference)) {
                // Notifications with no record use variant 0.
                return notification.GetLangKey(0);
            }
            NotificationUsage u = ReadTrackerKey(notification.Reference);
            // Usage index modulo the variant count: with 3 variants, index 4 picks variant 1. The
            // -1 left by DebugReset is clamped to 0.
            int index = Math.Max(0, u.UsageIndex) % notification.NumVariants;
            return notification.GetLangKey(index);
        }

        static void SetTrackerAtKey(string key, NotificationUsage data)
        {
            serializedNotificationUsages[key] = data.Serialize();
            notificationUsages[key] = data;
        }

        static NotificationUsage ReadTrackerKey(string key)
        {
            return notificationUsages[key];
        }

        static bool TrackerContainsKey(string key)
        {
            // Returns false rather than throwing when nothing is loaded.
            return notificationUsages != null && notificationUsages.ContainsKey(key);
        }
    }
}
