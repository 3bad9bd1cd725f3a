/*
 * Entry point that picks the Android provider on Android and the editor provider everywhere else,
 * then sends topic subscriptions through APIClient. Callers must call RequestPermission before
 * SubscribeToTopics, which otherwise returns false.
 */
namespace Com.Velrilix.Platform.Push {
    public class Push {
        private APIClient apiClient;
        private bool requestedPermission = false;

        private INotificationProvider notificationProvider;

        public Push(IPushConfig config) {
            this.apiClient = new APIClient(config);
            notificationProvider = UnityEngine.Application.platform == UnityEngine.RuntimePlatform.Android ? new AndroidNotificationProvider(config) : (INotificationProvider)new EditorNotificationProvider();
        }

        public void RequestPermission() {
            notificationProvider.RequestPermission();
            requestedPermission = true;
        }

        /// <summary>
        /// Returns true only when a request was started, not when the server accepted it. It
        /// returns false if permission was never requested, if the token is null, or if the
        /// provider declines to send it.
        /// </summary>
        public bool SubscribeToTopics(bool createUserTopic, System.Collections.Generic.List<string> topics) {
            if (!requestedPermission) {
                return false;
            }

            string token = notificationProvider.RetrieveToken();
            if (token == null) {
                return false;
            }

            // The token has already been retrieved by this point, so the editor provider still
            // generates a GUID before the request is dropped.
            if (!notificationProvider.ShouldDispatchToken()) {
                return false;
            }

            SubscribeToTopicsRequest request = new SubscribeToTopicsRequest(notificationProvider.GetPlatformString(), token, createUserTopic, topics);
            apiClient.SubscribeToTopics(request);
            return true;
        }

        public void ClearNotifications() {
            notificationProvider.ClearNotifications();
        }
    }
}
