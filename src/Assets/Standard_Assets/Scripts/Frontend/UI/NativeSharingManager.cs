/*
 * Opens the native share sheet and reports the outcome through a stored callback when the platform
 * calls one of the two result methods.
 */
using System;
using UnityEngine;

using VelrilixServices;
using Utilities;

public class NativeSharingManager : SingletonMonoBehaviour<NativeSharingManager> {

    public struct Result {
        public readonly string Message;
        public readonly string Platform;
        public readonly string Location;

        public Result(string message, string platform, string location) {
            this.Message = message;
            this.Platform = platform;
            this.Location = location;
        }
    }

    private string location;
    private Action<Result> callback;

    public static void Share (string location, Action<Result> callback, string subject = "", string body = null) {
        // Only one pending share is stored, so a second Share before a result arrives replaces the
        // location and callback.
        Instance.location = location;
        Instance.callback = callback;
        // With no body given, the configured share URL is used, and the user id is appended as a
        // label query when the user is authenticated.
        if (body == null) {
            body = SettingsStore.GetString("native_sharing_url");
            if (AuthenticationStore.IsAuthenticated) {
                body += "?label=" + AuthenticationStore.UserId;
            }
        }
        NativeShare.Share(body, string.Empty, string.Empty, subject, "image/png", true);
    }

    public void ShareCallbackAndroid(string result) {
        // The result is comma-separated and its first field is the message; Android reports no
        // platform.
        string[] splitResult = result.Split(',');
        string message = splitResult[0];
        Instance.callback.SafeInvoke(new Result(message, "unknown", Instance.location));
        // Cleared so the callback fires at most once per share.
        Instance.callback = null;
    }

    public void ShareCallBackIOS(string result) {
        string[] splitResult = result.Split(',');
        string message = splitResult[0];
        // The iOS result carries the platform in its second field.
        string platform = splitResult[1];
        Instance.callback.SafeInvoke(new Result(message, platform, Instance.location));
        Instance.callback = null;
    }
}
