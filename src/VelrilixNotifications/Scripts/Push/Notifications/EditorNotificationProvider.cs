/*
 * Provider used on every platform other than Android. Each call to RetrieveToken returns a new
 * random GUID string. ShouldDispatchToken returns false, so Push never sends that token. The other
 * methods do nothing.
 */
namespace Com.Velrilix.Platform.Push {
    public class EditorNotificationProvider : INotificationProvider {
        private const string PLATFORM = "editor";

        public string GetPlatformString() {
            return PLATFORM;
        }

        public void RequestPermission() {
        }

        public string RetrieveToken() {
            return System.Guid.NewGuid().ToString();
        }

        public bool ShouldDispatchToken() {
            return false;
        }

        public void ClearNotifications() {
        }
    }
}
