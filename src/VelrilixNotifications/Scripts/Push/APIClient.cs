/*
 * Sends JSON POST requests to the base URL given by IPushConfig and runs each one as a Unity
 * coroutine started through the config. SubscribeToTopics posts its request to the tokens path.
 * PostRequest builds the URL, serializes the object with JsonUtility, adds the config's headers
 * and then the JSON content type, waits for the response, and passes the body text to either the
 * success or the error callback. The subscription success and error handlers do nothing with the
 * result.
 */
namespace Com.Velrilix.Platform.Push {
    public class APIClient {

        private const string API_TOKENS_PATH = "/api/tokens";

        private const string APPLICATION_JSON = "application/json";
        private const string CONTENT_TYPE_HEADER = "Content-Type";

        private IPushConfig config;

        public APIClient(IPushConfig config) {
            this.config = config;
        }

        public void SubscribeToTopics(SubscribeToTopicsRequest request) {
            config.StartCoroutine(PostRequest(API_TOKENS_PATH, request, SubscribeToTopicsSuccess, SubscribeToTopicsError));
        }

        private void SubscribeToTopicsSuccess(string response) {
        }

        private void SubscribeToTopicsError(long responseCode, string errorMessage) {
        }


        private System.Collections.IEnumerator PostRequest(string path, object data, System.Action<string> success, System.Action<long, string> error) {
            string url = ConstructRequestUrl(path);
            string postData = UnityEngine.JsonUtility.ToJson(data);

            // Put puts the JSON string into the request's upload body. Changing the method to POST
            // afterwards sends that same body as a POST.
            using (UnityEngine.Networking.UnityWebRequest www = UnityEngine.Networking.UnityWebRequest.Put(url, postData)) {
                www.method = "POST";
                AddAdditionalHeadersToRequest(www);
                // This is set after the config headers, so it replaces any Content-Type value the
                // config supplies.
                www.SetRequestHeader(CONTENT_TYPE_HEADER, APPLICATION_JSON);

                yield return www.SendWebRequest();

                // Transport failures and HTTP error statuses both go to the error callback, along
                // with the response code and the body text.
                if (www.isNetworkError || www.isHttpError) {
                    error(www.responseCode, www.downloadHandler.text);
                } else {
                    success(www.downloadHandler.text);
                }
            }
        }

        private void AddAdditionalHeadersToRequest(UnityEngine.Networking.UnityWebRequest www) {
            System.Collections.Generic.Dictionary<string, string> headers = config.GetHeaders();
            // A null header map is allowed and means no extra headers are added.
            if (headers == null) {
                return;
            }

            foreach (System.Collections.Generic.KeyValuePair<string, string> header in headers) {
                www.SetRequestHeader(header.Key, header.Value);
            }
        }

        /// <summary>
        /// Trims slashes so the join has exactly one slash: a base of "host/" and the path
        /// "/api/tokens" give "host/api/tokens".
        /// </summary>
        private string ConstructRequestUrl(string requestPath) {
            string cleanedUrl = config.GetBaseUrl().TrimEnd('/');
            string cleanedPath = requestPath.TrimStart('/');
            return string.Format("{0}/{1}", cleanedUrl, cleanedPath);
        }
    }
}
