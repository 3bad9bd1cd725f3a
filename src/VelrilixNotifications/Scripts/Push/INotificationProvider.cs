namespace Com.Velrilix.Platform.Push {
    // The platform's push messaging: permission, the device's push token and the notifications shown.
    public interface INotificationProvider {
        string GetPlatformString();
        void RequestPermission();
        string RetrieveToken();
        bool ShouldDispatchToken();
        void ClearNotifications();
    }
}
