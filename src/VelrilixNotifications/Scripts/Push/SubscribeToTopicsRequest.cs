/*
 * Serializable payload that JsonUtility turns into the POST body. The private fields marked
 * SerializeField are what get written, under the names platform, token, createUserTopic and
 * topics. The read-only properties only expose those values to code.
 */
namespace Com.Velrilix.Platform.Push {
    [System.Serializable]
    public class SubscribeToTopicsRequest {

        [UnityEngine.SerializeField]
        private string platform;

        [UnityEngine.SerializeField]
        private string token;

        [UnityEngine.SerializeField]
        private bool createUserTopic;

        [UnityEngine.SerializeField]
        private System.Collections.Generic.List<string> topics;

        public SubscribeToTopicsRequest(string platform, string token, bool createUserTopic, System.Collections.Generic.List<string> topics) {
            this.platform = platform;
            this.token = token;
            this.createUserTopic = createUserTopic;
            // The list is stored, not copied, so any change the caller makes to it before
            // serialization appears in the body.
            this.topics = topics;
        }

        public string Platform { get { return platform; } }
        public string Token { get { return token; } }
        public bool CreateUserTopic { get { return createUserTopic; } }
        public System.Collections.Generic.List<string> Topics { get { return topics; } }
    }

}
