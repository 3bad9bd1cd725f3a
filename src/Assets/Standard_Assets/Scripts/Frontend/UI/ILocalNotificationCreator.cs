namespace Utilities {
    // Makes one kind of local notification: Create schedules it with the scheduler when it applies now.
    public interface ILocalNotificationCreator {
        void Create(INotificationScheduler scheduler);
    }
}
