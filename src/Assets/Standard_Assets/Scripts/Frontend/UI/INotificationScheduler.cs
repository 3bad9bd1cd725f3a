using System;

namespace Utilities {
    // Takes the notifications that the creators make: the text shown, its translation key, its group and when.
    public interface INotificationScheduler {
        void Schedule(ILocalNotificationCreator creator, string message, string key, string groupId, DateTime time);
    }
}
