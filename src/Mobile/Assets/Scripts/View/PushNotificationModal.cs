using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Modal that will explain why push notifications are useful and ask whether they should be allowed.
/// </summary>
public class PushNotificationModal : GenericModal
{
    [SerializeField]
    JButton acceptButton;

    Data data;

    /// <summary>
    /// Gets a value indicating whether this <see cref="PushNotificationModal"/> is hidden when other modal showes on top.
    /// </summary>
    /// <value>
    ///   <c>true</c> if hide when other modal shows on top; otherwise, <c>false</c>.
    /// </value>
    public override bool HideWhenOtherModalShowsOnTop
    {
        get { return false; }
    }

    /// <summary>
    /// Data that must be included when we want to show the modal
    /// </summary>
    public struct Data
    {
        /// <summary>
        /// The action to take when the user allows the app to use push notifications.
        /// </summary>
        public UnityAction OnAllow;

        /// <summary>
        /// Initializes a new instance of the <see cref="Data"/> struct.
        /// </summary>
        /// <param name="onAllow">on allow callback action, default to null.</param>
        public Data(UnityAction onAllow = null)
        {
            OnAllow = onAllow;
        }
    }

    /// <summary>
    /// Initialize this instance with data and on close action.
    /// </summary>
    /// <param name="data">The data to be set.</param>
    /// <param name="onClose">Action to take when modal closes.</param>
    public void Initialize(Data data, UnityAction onClose)
    {
        this.data = data;

        // Both accepting and closing pass onClose through Dismiss, so it runs on either path.
        acceptButton.SetAction(() => OnAccept(onClose));

        SetCloseAndBackButtonAction(() => Dismiss(onClose));
    }

    /// <summary>
    /// What happens when they user accepts push notifications.
    /// </summary>
    /// <param name="onClose">The action to take when modal closes.</param>
    void OnAccept(UnityAction onClose)
    {
        // Turning on, so make sure prefs are set.
        PlayerPrefs.SetInt("notifications_setting", 1);

        // The preference is written before permission is requested and the language topic is
        // subscribed.
        Millionaire.Instance.PushNotifications.RequestPermission();

        Millionaire.Instance.PushNotifications.SubscribeToTopics(true, new List<string> { SupportedLanguages.GetInfo(LocaleManager.LangKey).PushTopic });

        // OnAllow is null when Data was built with the default argument or as default(Data).
        this.data.OnAllow.SafeInvoke();

        Dismiss(onClose);

        // After the first accept, the button is rebound to only request permission again. Another
        // press does not resubscribe, invoke OnAllow or dismiss a second time.
        acceptButton.SetAction(Millionaire.Instance.PushNotifications.RequestPermission);
    }
}
