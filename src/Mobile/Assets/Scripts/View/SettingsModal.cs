/*
 * Builds the settings screen and wires each control to the store it changes: sound and music flags
 * on SoundManager, the notifications flag in PlayerPrefs under the same key PushNotificationModal
 * writes, sign-in state through AuthenticationStore, and the game language through a confirmation
 * modal. Awake registers the language dropdown listener, and Initialize fills the dropdown, binds
 * the buttons and paints each toggle icon from the current state. The auth buttons are rebuilt on
 * every AuthUpdate event as well as during Initialize.
 */
using Controller;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The modal that displays the settings for the current user.
/// </summary>
public class SettingsModal : GenericModal
{
    [SerializeField]
    Sprite enabledButtonSprite;

    [SerializeField]
    Sprite disabledButtonSprite;

    [SerializeField]
    JButton facebookButton;

    [SerializeField]
    Text facebookButtonText;

    [SerializeField]
    JButton gamePlatformButton;

    [SerializeField]
    Text gamePlatformButtonText;

    [SerializeField]
    Dropdown languageDropDown;

    [SerializeField]
    JButton toggleMusic;

    [SerializeField]
    JButton toggleSound;

    [SerializeField]
    JButton toggleNotifications;

    [SerializeField]
    Image toggleMusicImage;

    [SerializeField]
    Image toggleSoundImage;

    [SerializeField]
    Image toggleNotificationsImage;

    [SerializeField]
    JButton supportFAQsButton;

    [SerializeField]
    JButton contactUsButton;

    [SerializeField]
    JButton termsOfServiceButton;

    [SerializeField]
    JButton forgetMeButton;

    [SerializeField]
    JButton privacyPolicyButton;

    /// <summary>
    /// Local copy of the notifications preference; it is read from PlayerPrefs in Initialize and
    /// written back on each toggle.
    /// </summary>
    bool notificationsEnabled;

    /// <summary>
    /// Initialize this instance.
    /// </summary>
    public void Initialize()
    {
        SetCloseAndBackButtonAction(Dismiss);

        // A missing preference counts as enabled, because the default passed is 1.
        notificationsEnabled = PlayerPrefs.GetInt("notifications_setting", 1) == 1;

        supportFAQsButton.SetAction(EventManager.Action(EventKeys.ShowSupportFAQ));

        contactUsButton.SetAction(EventManager.Action<SupportModal.Data>(EventKeys.ContactSupport, new SupportModal.Data(
            openContactUsSection: true,
            onClose: null,
            defaultCategory: null)));

        forgetMeButton.SetAction(PIIScrubHelper.ScrubPII);

        // Options are rebuilt in SupportedLanguages.AllKeys order, so a dropdown index is also an
        // index into AllKeys; ShowLanguageConfirmationModal and OnLanguageChangeConfirmed rely on
        // this.
        languageDropDown.options.Clear();
        foreach (var key in SupportedLanguages.AllKeys)
        {
            languageDropDown.options.Add(new Dropdown.OptionData(SupportedLanguages.GetInfo(key).Name));
        }

        // Setting the value can raise onValueChanged, but ShowLanguageConfirmationModal returns
        // early because the index equals the current language.
        languageDropDown.value = SupportedLanguages.AllKeys.IndexOf(LocaleManager.LangKey);
        languageDropDown.captionText.text = SupportedLanguages.GetInfo(LocaleManager.LangKey).Name;

        toggleMusic.SetAction(ToggleMusic);
        toggleSound.SetAction(ToggleSound);
        toggleNotifications.SetAction(ToggleNotifications);

        privacyPolicyButton.SetAction(EventManager.Action(EventKeys.ShowPrivacyPolicy));

        termsOfServiceButton.SetAction(EventManager.Action(EventKeys.ShowTermsOfService));

        Listen(EventKeys.AuthUpdate, SetUpAuthButtons);
        SetUpAuthButtons();

        UpdateButtonIcon(SoundManager.SoundEnabled, toggleSoundImage);
        UpdateButtonIcon(SoundManager.MusicEnabled, toggleMusicImage);
        UpdateButtonIcon(notificationsEnabled, toggleNotificationsImage);
    }

    /// <summary>
    /// Updates the button icon.
    /// </summary>
    /// <param name="enabled">If set to <c>true</c> the button has to be enabled.</param>
    /// <param name="buttonImage">Button image.</param>
    void UpdateButtonIcon(bool enabled, Image buttonImage)
    {
        buttonImage.sprite = enabled
            ? enabledButtonSprite
            : disabledButtonSprite;
    }

    /// <summary>
    /// Reads the current flag, stores its inverse and repaints from the new value, so the icon
    /// follows SoundManager rather than a local copy; ToggleMusic works the same way.
    /// </summary>
    void ToggleSound()
    {
        var newValue = !SoundManager.SoundEnabled;
        SoundManager.SoundEnabled = newValue;
        UpdateButtonIcon(newValue, toggleSoundImage);
    }

    void ToggleMusic()
    {
        var newValue = !SoundManager.MusicEnabled;
        SoundManager.MusicEnabled = newValue;
        UpdateButtonIcon(newValue, toggleMusicImage);
    }

    void ToggleNotifications()
    {
        this.notificationsEnabled = !this.notificationsEnabled;
        PlayerPrefs.SetInt("notifications_setting", this.notificationsEnabled ? 1 : 0);
        UpdateButtonIcon(this.notificationsEnabled, toggleNotificationsImage);
    }

    /// <summary>
    /// Each provider's button is given the other provider as secondary, so a sign-out button shows
    /// only while both providers are fully authenticated.
    /// </summary>
    void SetUpAuthButtons()
    {
        this.SetUpAuthButton(facebookButton, facebookButtonText, FacebookManager.AuthProvider, NativeGamesPlatform.AuthProvider);
        this.SetUpAuthButton(gamePlatformButton, gamePlatformButtonText, NativeGamesPlatform.AuthProvider, FacebookManager.AuthProvider);
    }

    /// <summary>
    /// When not authenticated, the button shows connect and signs in. When fully authenticated with
    /// this provider and the secondary, it shows sign out. When fully authenticated with only this
    /// provider, the button is hidden, so the last provider cannot be signed out from here. The
    /// button is reactivated first because an earlier call may have hidden it.
    /// </summary>
    void SetUpAuthButton(JButton button, Text buttonText, IAuthProvider authProvider, IAuthProvider secondaryAuthProvider)
    {
        var fullyAuthenticated = AuthenticationStore.FullyAuthenticatedWith(authProvider);
        buttonText.text = TranslationStore.Get(
            fullyAuthenticated
                ? "sign_out"
                : "connect");
        button.gameObject.SetActive(true);
        if (fullyAuthenticated)
        {
            if (AuthenticationStore.FullyAuthenticatedWith(secondaryAuthProvider))
            {
                button.SetAction(() => StandAloneAuthHelper.SignOut(authProvider));
            }
            else
            {
                button.gameObject.SetActive(false);
            }
        }
        else
        {
            button.SetAction(() => StandAloneAuthHelper.SignIn(authProvider));
        }
    }

    void ShowLanguageConfirmationModal(int langKeyIndex)
    {
        var currentLangKeyIndex = SupportedLanguages.AllKeys.IndexOf(LocaleManager.LangKey);
        if (currentLangKeyIndex == langKeyIndex)
        {
            return;
        }

        // The option text is the language's display name from SupportedLanguages, and it is what
        // the confirmation description shows.
        var langKey = this.languageDropDown.options[langKeyIndex].text;

        var confirmationData = new ConfirmationModal.Data(
            title: (string) TranslationStore.Get("settings_modal.language"),
            description: TranslationStore.Format("settings_modal.language_confirmation_body", langKey),
            onCancel: OnlanguageChangeCancelled,
            onOk: () => this.OnLanguageChangeConfirmed(langKeyIndex),
            okButtonText: TranslationStore.Get("confirm"));
        EventManager.Trigger(EventKeys.ShowConfirmationModal, confirmationData);
    }

    /// <summary>
    /// Logs the confirmed key and then applies it through LanguageUpdater.
    /// </summary>
    void OnLanguageChangeConfirmed(int langKeyIndex)
    {
        var langKey = SupportedLanguages.AllKeys[langKeyIndex];
        VelrilixServices.SingletonMonoBehaviour<MillionaireLogger>.Instance.LanguageModalDismiss(langKey, true);
        LanguageUpdater.SetLanguage(langKey);
    }

    void OnlanguageChangeCancelled()
    {
        VelrilixServices.SingletonMonoBehaviour<MillionaireLogger>.Instance.LanguageModalDismiss(LocaleManager.LangKey, false);
        // Resets the dropdown to the current language; the resulting onValueChanged call returns
        // early on the equal index instead of asking again.
        this.languageDropDown.value = SupportedLanguages.AllKeys.IndexOf(LocaleManager.LangKey);
    }

    /// <summary>
    /// Awake runs once per instance, so the listener is registered once however often Initialize is
    /// called.
    /// </summary>
    void Awake()
    {
        this.languageDropDown.onValueChanged.AddListener(ShowLanguageConfirmationModal);
    }
}
