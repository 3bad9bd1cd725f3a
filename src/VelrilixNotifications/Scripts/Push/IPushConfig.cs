namespace Com.Velrilix.Platform.Push {
    // What the game gives the push library: where the push service is, the headers its requests carry, the
    // platform's settings, and an object to run the requests' coroutines on.
    public interface IPushConfig {
        void StartCoroutine(System.Collections.IEnumerator routine);
        System.Collections.Generic.Dictionary<string, string> GetHeaders();
        string GetBaseUrl();
        AndroidConfigParams GetAndroidConfigParams();
    }
}
