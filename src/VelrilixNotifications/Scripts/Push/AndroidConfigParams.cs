/*
 * Read-only set of five Firebase settings. AndroidNotificationProvider gets it from IPushConfig
 * and passes the values, in this field order, after the context to the native helper's initialize
 * call.
 */
namespace Com.Velrilix.Platform.Push {
    public struct AndroidConfigParams {
        public readonly string FirebaseApiKey;
        public readonly string FirebaseMobileSdkAppId;
        public readonly string FirebaseProjectNumber;
        public readonly string FirebaseUrl;
        public readonly string FirebaseStorageBucket;

        public AndroidConfigParams(string firebaseApiKey, string firebaseMobileSdkAppId, string firebaseProjectNumber, string firebaseUrl, string firebaseStorageBucket) {
            FirebaseApiKey = firebaseApiKey;
            FirebaseMobileSdkAppId = firebaseMobileSdkAppId;
            FirebaseProjectNumber = firebaseProjectNumber;
            FirebaseUrl = firebaseUrl;
            FirebaseStorageBucket = firebaseStorageBucket;
        }
    }
}
