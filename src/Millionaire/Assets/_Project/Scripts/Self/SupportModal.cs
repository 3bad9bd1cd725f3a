/*
 * Drives a support modal that lets the player either open an FAQ or fill in an email, category and
 * message and submit it through SupportPlatformHelper. Initialize must run first: it picks and
 * spawns a helper portrait, fills localized text and the category dropdown, and then shows one of
 * two containers. Both containers share a single action button (contactUsButton) whose label,
 * interactivity and action are swapped by ShowOptionContainer and ShowContactUsContainer. A submit
 * validates the email and category, locks the button while sending, and then reports success or
 * failure through ShowConfirmationModal events.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using Utilities;
using DropdownMenu = UnityEngine.UI.Dropdown;
using System.Text.RegularExpressions;

/// <summary>
/// Interface that handles using a helper character to subvert a set of categories
/// to a destination outside of the game (email, FAQ) and notify the user accordingly.
/// </summary>
public class SupportModal : GenericModal
{
    #region Configurable Fields

    /// <summary>
    /// Only one of the two instantiators is active at a time; InstantiateHelperCharacter chooses
    /// which one by A/B state.
    /// </summary>
    [SerializeField] private PrefabInstantiator ftueExpertInstantiator = null;
    [SerializeField] private PrefabInstantiator gameHostInstantiator = null;
    /// <summary>
    /// Shared button: it reads "contact us" in the options view and "send" in the contact-us view,
    /// and its action is replaced on every switch.
    /// </summary>
    [SerializeField] private JButton contactUsButton = null;
    [SerializeField] private JButton faqButton = null;

    [SerializeField]
    private Text contactUsButtonText = null;

    [SerializeField] private Text title = null;
    [SerializeField] private InputField email = null;
    [SerializeField] private InputField message = null;
    [SerializeField] private View.DropdownMenuWithTitle category = null;

    [SerializeField] private Text emailPlaceholder = null;
    [SerializeField] private Text messagePlaceholder = null;
    [SerializeField] private Text promptText = null;
    [SerializeField] private Text versionText = null;

    /// <summary>
    /// These two containers are mutually exclusive; each Show method activates one and deactivates
    /// the other.
    /// </summary>
    [SerializeField] private GameObject contactUsContainer = null;
    [SerializeField] private GameObject optionsContainer = null;

    [SerializeField] private VerticalLayoutGroup supportLayoutGroup = null;
    [SerializeField] private VerticalLayoutGroup contentLayoutGroup = null;

    #endregion Configurable Fields

    /// <summary>
    /// Prepended to most translation keys below, e.g. SUPPORT_PREFIX + SEND gives "support.send".
    /// </summary>
    private const string SUPPORT_PREFIX = "support.";

    private const string SEND = "send";
    private const string TITLE = "modal_title";
    private const string MAIN_BODY = "modal_main_body";
    private const string CONTACT_US_BODY = "modal_contact_us_body";
    private const string MESSAGE_PLACEHOLDER = "message_placeholder";
    private const string EMAIL_PLACEHOLDER = "email_placeholder";
    private const string SENDING = "sending";


    /// <summary>
    /// Options passed to Initialize: the starting view, a callback run after the modal is
    /// dismissed, and an optional preselected category.
    /// </summary>
    public class Data
    {
        public readonly bool OpenContactUsSection;
        public readonly UnityEngine.Events.UnityAction OnClose;
        public readonly SupportPlatformHelper.HelpCategories? DefaultCategory;

        public Data(bool openContactUsSection, UnityEngine.Events.UnityAction onClose = null, SupportPlatformHelper.HelpCategories? defaultCategory = null)
        {
            OpenContactUsSection = openContactUsSection;
            OnClose = onClose;
            DefaultCategory = defaultCategory;
        }
    }

    public void Initialize(Data data)
    {
        InstantiateHelperCharacter();
        title.text = TranslationStore.Get(SUPPORT_PREFIX + TITLE);
        messagePlaceholder.text = TranslationStore.Get(SUPPORT_PREFIX + MESSAGE_PLACEHOLDER);
        emailPlaceholder.text = TranslationStore.Get(SUPPORT_PREFIX + EMAIL_PLACEHOLDER);
        versionText.text = string.Format(TranslationStore.Get("splash.version_id"), Application.version);
        faqButton.SetAction(SupportPlatformHelper.OpenFAQ);
        SetupCategories(data);

        // Listeners are removed before the text is cleared so that clearing does not fire
        // VerifyMessage, and so repeated Initialize calls do not stack duplicate listeners.
        message.onValueChanged.RemoveAllListeners();
        ClearInputText();
        message.onValueChanged.AddListener(VerifyMessage);

        if (data.OpenContactUsSection)
        {
            // When opened straight into contact-us, close/back dismisses the modal; there is no
            // options view to return to.
            ShowContactUsContainer(() => { Dismiss(); data.OnClose.SafeInvoke(); });
        }
        else
        {
            ShowOptionContainer(() => { Dismiss(); data.OnClose.SafeInvoke(); });
        }
    }

    private void OnEnable()
    {
        // RebuildLayoutGroup does nothing while inactive, so the layout is refreshed here when the
        // modal becomes enabled.
        RebuildLayoutGroup();
    }

    private void InstantiateHelperCharacter()
    {
        GameHost gameHost = GameHost.ChrisHarrison;
        // The host portrait is shown for any A/B state other than 0; state 0 shows the FTUE expert
        // instead.
        bool shouldShowHost = !ABTestsNonBoolean.IsState("host_portrait", 0);
        ftueExpertInstantiator.gameObject.SetActive(!shouldShowHost);
        gameHostInstantiator.gameObject.SetActive(shouldShowHost);

        if (shouldShowHost)
        {
            GameHostDisplay instantiatedHost = gameHostInstantiator.Instantiate<GameHostDisplay>();
            instantiatedHost.SetImage(gameHost, GameHostPose.HeadAndShoulders);
        }
        else
        {
            ftueExpertInstantiator.Instantiate<Transform>();
        }
    }

    private void SetupCategories(Data data)
    {
        category.DropdownComponent.ClearOptions();
        category.Initialize(TranslationStore.Get("support.category_placeholder"));
        List<string> options = new List<string>();

        // Each enum name becomes a lowercased translation key, e.g. a member Billing would look up
        // "support.billing".
        foreach (string entry in Enum.GetNames(typeof(SupportPlatformHelper.HelpCategories)))
        {
            string categoryKey = SUPPORT_PREFIX + entry.ToLowerInvariant();
            options.Add(TranslationStore.Get(categoryKey));
        }

        category.DropdownComponent.AddOptions(options);

        if (data.DefaultCategory.HasValue)
        {
            // The +1 offset skips the placeholder entry set by Initialize, so enum value 0 selects
            // dropdown index 1; this mapping holds only while enum values run from zero in
            // declaration order.
            category.DropdownComponent.value = (int)data.DefaultCategory.Value + 1;
        }
    }

    private void ShowOptionContainer(UnityEngine.Events.UnityAction onClose)
    {
        promptText.text = TranslationStore.Get(SUPPORT_PREFIX + MAIN_BODY);
        contactUsContainer.SetActive(false);
        optionsContainer.SetActive(true);
        SetCloseAndBackButtonAction(onClose);
        // In this view the button means "contact us", so it is enabled regardless of message
        // content.
        ToggleSendButton(true);
        contactUsButtonText.text = TranslationStore.Get("contact_us");
        // Back from the contact-us view returns here with the original onClose, so closing from
        // the options view still dismisses the modal.
        contactUsButton.SetAction(() => ShowContactUsContainer(() => ShowOptionContainer(onClose)));
        contactUsButton.Interactable = true;

        RebuildLayoutGroup();
    }

    private void ClearInputText()
    {
        message.text = string.Empty;
    }

    private void ToggleSendButton(bool active)
    {
        contactUsButton.Interactable = active;
    }

    private void ShowContactUsContainer(UnityEngine.Events.UnityAction onClose)
    {
        promptText.text = TranslationStore.Get(SUPPORT_PREFIX + CONTACT_US_BODY);
        contactUsContainer.SetActive(true);
        optionsContainer.SetActive(false);
        SetCloseAndBackButtonAction(onClose);
        // Send stays disabled until VerifyMessage sees non-empty message text.
        ToggleSendButton(false);
        contactUsButtonText.text = TranslationStore.Get(SUPPORT_PREFIX + SEND);
        contactUsButton.SetAction(() => SubmitAction(onClose));

        RebuildLayoutGroup();
    }

    private void RebuildLayoutGroup()
    {
        // Rebuilds are deferred to frame end so that newly set texts are measured; both groups are
        // marked so the outer and inner layouts both resize.
        if (isActiveAndEnabled)
        {
            // One frame to ensure the text objects are ready
            this.OnFrameEnd(() => LayoutRebuilder.MarkLayoutForRebuild(supportLayoutGroup.transform as RectTransform));

            this.OnFrameEnd(() => LayoutRebuilder.MarkLayoutForRebuild(contentLayoutGroup.transform as RectTransform));
        }
    }

    private void SubmitAction(UnityEngine.Events.UnityAction onComplete)
    {
        // Both checks run before branching so the combined error can be shown; message text is not
        // rechecked here because the button is only enabled when it is non-empty.
        bool missingEmail = !VerifyEmail();
        bool missingCategory = !VerifyCategory();
        string errorMessage = null;

        if (missingEmail && missingCategory)
        {
            errorMessage = TranslationStore.Get("support.missing_email_and_category");
        }
        else if (missingEmail)
        {
            errorMessage = TranslationStore.Get("support.missing_email");
        }
        else if (missingCategory)
        {
            errorMessage = TranslationStore.Get("support.missing_category");
        }

        if (errorMessage != null)
        {
            string title = TranslationStore.Get("support.error_title");
            EventManager.Trigger(EventKeys.ShowConfirmationModal, new ConfirmationModal.Data(title, errorMessage));
        }
        else
        {
            ShowSendingButton();
            // Success passes onComplete on to OnMessageSent; failure calls OnMessageFailed, which
            // restores the button so the player can retry.
            SupportPlatformHelper.SendSupportMessage(category.RectifiedSelectedValue, message.text, email.text, () => OnMessageSent(onComplete), OnMessageFailed);
        }
    }

    private bool VerifyEmail()
    {
        // This test could be "more" exact, but then we might be reject valid, esoteric email addresses.
        return Regex.IsMatch(email.text, @".+\@.+\..+");
    }

    private bool VerifyCategory()
    {
        return category.SelectedValueIsNotTitle;
    }

    private void VerifyMessage(string msg)
    {
        ToggleSendButton(StringExtensions.IsEmpty(msg) == false);
    }

    private void ShowSendingButton()
    {
        ToggleSendButton(false);
        // The button stays disabled while sending so a second tap cannot submit twice.
        contactUsButtonText.text = TranslationStore.Get(SUPPORT_PREFIX + SENDING);
    }

    private void HideSendingButton()
    {
        ToggleSendButton(true);
        contactUsButtonText.text = TranslationStore.Get(SUPPORT_PREFIX + SEND);
    }

    private void OnMessageSent(UnityEngine.Events.UnityAction onClose)
    {
        // The modal is hidden before the confirmation appears; OK and cancel both run onClose,
        // which either dismisses or returns to the options view.
        Hide();
        var successDialogData = new ConfirmationModal.Data(
           title: TranslationStore.Get("support.confirmation.title"),
           description: TranslationStore.Get("support.confirmation.description"),
           onOk: onClose,
           onCancel: onClose,
           okButtonText: TranslationStore.Get("support.confirmation.button")
        );

        EventManager.Trigger(EventKeys.ShowConfirmationModal, successDialogData);
    }

    private void OnMessageFailed()
    {
        var failureDialogData = new ConfirmationModal.Data(
           title: TranslationStore.Get("support.failure.title"),
           description: TranslationStore.Get("support.failure.description"));

        EventManager.Trigger(EventKeys.ShowConfirmationModal, failureDialogData);
        // Only the button state is reset; the entered email, category and message are kept for a
        // retry.
        HideSendingButton();
    }
}
