using UnityEngine;

// The device's share sheet. This device has none: the share is written to the log and reported back to
// NativeSharingManager as a dismissed sheet, as the Android plugin reports it.
public static class NativeShare {
    public static void Share(string body, string filePath, string url, string subject, string mimeType, bool chooser) {
        Debug.Log("Share (" + mimeType + ") \"" + subject + "\": " + body + (string.IsNullOrEmpty(url) ? string.Empty : " " + url));
        NativeSharingManager.Instance.ShareCallbackAndroid("cancelled");
    }
}
