/*
 * Implements INotificationProvider on Android by calling a Java helper object through Unity's JNI
 * wrappers. The constructor reads the Android settings from the config, stores the current Unity
 * activity as the context, creates the helper and initializes it at once. Every later native call
 * passes that same context. Getting a token and clearing notifications both check for a null
 * helper and log an error instead of calling it. Permission requests do nothing, and tokens are
 * always marked for sending.
 */
namespace Com.Velrilix.Platform.Push {
    public class AndroidNotificationProvider : INotificationProvider {

        private const string PLATFORM = "android";

        private UnityEngine.AndroidJavaObject context;
        private UnityEngine.AndroidJavaObject native;
        private AndroidConfigParams androidConfigParams;

        public AndroidNotificationProvider(IPushConfig config) {
            androidConfigParams = config.GetAndroidConfigParams();
            // The class wrapper is disposed as soon as the static field has been read. The
            // activity object it returns is kept in the context field for later calls.
            using (UnityEngine.AndroidJavaClass currentPlayer = new UnityEngine.AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
                context = currentPlayer.GetStatic<UnityEngine.AndroidJavaObject>("currentActivity");
            }

            native = new UnityEngine.AndroidJavaObject("com.velrilix.platform.push.PushMessagingHelper");
            // Must run after context and native are set, because it passes the context to the
            // helper it calls.
            Initialize();
        }

        public string GetPlatformString() {
            return PLATFORM;
        }

        public void RequestPermission() {
        }

        public string RetrieveToken() {
            if (native == null) {
                UnityEngine.Debug.LogError("AndroidNotificationProvider - Native object was null when retrieving token.");
                // A null result makes Push.SubscribeToTopics stop and return false.
                return null;
            }

            return native.Call<string>("fetchToken", context);
        }

        public bool ShouldDispatchToken() {
            return true;
        }

        public void ClearNotifications() {
            if (native == null) {
                UnityEngine.Debug.LogError("AndroidNotificationProvider - Native object was null when clearing notifications.");
                return;
            }

            native.Call("clearNotifications", context);
        }

        private void Initialize() {
            // The arguments must match the Java method's parameter order: the context first, then
            // the five settings in struct order.
            native.Call(
                "initialize",
                context,
                androidConfigParams.FirebaseApiKey,
                androidConfigParams.FirebaseMobileSdkAppId,
                androidConfigParams.FirebaseProjectNumber,
                androidConfigParams.FirebaseUrl,
                androidConfigParams.FirebaseStorageBucket
            );
        }
    }
}
