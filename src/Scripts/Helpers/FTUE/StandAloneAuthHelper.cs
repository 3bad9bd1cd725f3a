/*
 * Decides when to offer account-linking prompts and runs sign-in and sign-out through an auth
 * provider. Persistent flags live in per-user data, while the two session flags are static
 * properties held only in memory. SignIn and SignOut raise a fullscreen overlay before the
 * provider's asynchronous callback, and each callback shown ends in ShowResult, which hides the
 * overlay and shows a confirmation modal. The Facebook sign-in reward goes to the mailbox only on
 * the first successful Facebook link.
 */
using System;

using Model;
public static class StandAloneAuthHelper
{
    private static Action<bool> _onUnlinkComplete;

    public static bool ShouldShowFBIncentiveModal
    {
        get
        {
            // While FTUEManager reports active the modal is suppressed, even when
            // PhoneFriendFBModalQueued is set.
            if (FTUEManager.IsActive())
            {
                return false;
            }

            if (PhoneFriendFBModalQueued)
            {
                return true;
            }
            else
            {
                // Otherwise every condition must hold: the user level is at or above the settings
                // threshold, no Facebook sign-in is recorded or currently authenticated, and the
                // modal has not been seen.
                return Millionaire.Instance.User.Level >= SettingsStore.GetInt("fb_incentive_popup_min_level") && !HasSignedIntoFacebook && !AuthenticationStore.AuthenticatedWith(FacebookManager.AuthProvider) && !HasSeenFBIncentiveModal;
            }
        }
    }

    public static bool ShouldShowConnectModal
    {
        get
        {
            // All conditions must hold: the A/B test is active, FTUEManager is not active, no
            // Facebook sign-in or authentication exists, the incentive modal is unseen, the native
            // platform is not authenticated, and the modal has not been shown this session.
            return ABTests.IsActive("reduced_launch_new_users")
            && !FTUEManager.IsActive()
            && !HasSignedIntoFacebook
            && !AuthenticationStore.AuthenticatedWith(FacebookManager.AuthProvider)
            && !HasSeenFBIncentiveModal
            && !AuthenticationStore.AuthenticatedWith(NativeGamesPlatform.AuthProvider)
            && !HasSeenConnectModalInCurrentSession;
        }
    }

    public static bool HasSeenFBIncentiveModal
    {
        get { return UserDataStore.GetBool("seen_facebook_incentive_popup", false); }
        set { UserDataStore.Set("seen_facebook_incentive_popup", value); }
    }

    public static bool HasSignedIntoFacebook
    {
        get { return UserDataStore.GetBool("signed_into_facebook", false); }
        set { UserDataStore.Set("signed_into_facebook", value); }
    }

    public static bool HasSignedIntoNative
    {
        get { return UserDataStore.GetBool("signed_into_native", false); }
        set { UserDataStore.Set("signed_into_native", value); }
    }

    /// <summary>
    /// Unlike the flags above, these two are not persisted, so they start false in each run.
    /// </summary>
    public static bool HasSeenConnectModalInCurrentSession { get; set; }
    public static bool PhoneFriendFBModalQueued { get; set; }

    public static void SignIn(IAuthProvider provider)
    {
        EventManager.Trigger(EventKeys.ShowFullscreenOverlay, true);
        provider.LinkAccount(linkStatus =>
        {
            // Only a Linked status sets any flag; every other status goes straight to the error
            // modal below.
            if (linkStatus == LinkStatus.Linked)
            {
                // The reward and flag are set only once, because HasSignedIntoFacebook stays true
                // after the first successful Facebook link.
                if (!HasSignedIntoFacebook && provider == FacebookManager.AuthProvider)
                {
                    MailboxMessageStore.AddNewMessage(MailboxMessage.NewFacebookSignInReward());
                    HasSignedIntoFacebook = true;
                }
                else if (!HasSignedIntoNative && provider == NativeGamesPlatform.AuthProvider)
                {
                    HasSignedIntoNative = true;
                }
            }
            // Runs for every status, so the overlay raised before LinkAccount is hidden whether or
            // not the link succeeded.
            ShowResult(GetModalDataForSignInStatus(linkStatus));

            AuthenticationStore.SetBestAvatar();
        });
    }

    public static void SignOut(IAuthProvider provider)
    {
        // When the provider can't be unlinked, the error modal is shown directly and no overlay is
        // raised, so none needs hiding.
        if (!AuthenticationStore.CanUnlink(provider))
        {
            EventManager.Trigger(EventKeys.ShowConfirmationModal, new ConfirmationModal.Data(
                                     title: TranslationStore.Get("auth.sign_out_error_title"),
                                     description: TranslationStore.Get("auth.sign_out_error_one_account")), true);
        }
        else
        {
            EventManager.Trigger(EventKeys.ShowFullscreenOverlay, true);
            provider.UnlinkAccount(success =>
            {
                if (success)
                {
                    ShowResult(new ConfirmationModal.Data(
                                                    title: TranslationStore.Get("success"),
                                                    description: TranslationStore.Get("auth.sign_out_success")));
                }
                else
                {
                    ShowResult(new ConfirmationModal.Data(
                                                    title: TranslationStore.Get("auth.sign_out_error_title"),
                                                    description: TranslationStore.Get("generic_error")));
                }
            });
        }
    }

    /// <summary>
    /// Only Linked maps to a success message; DoesntMatchLinkedAccount gets the same generic error
    /// text as any unlisted status.
    /// </summary>
    static ConfirmationModal.Data GetModalDataForSignInStatus(LinkStatus linkStatus)
    {
        switch (linkStatus)
        {
            case LinkStatus.Linked:
                return new ConfirmationModal.Data(
                                                    title: TranslationStore.Get("success"),
                                                    description: TranslationStore.Get("auth.sign_in_success"));
            case LinkStatus.NotLinked_AccountAlreadyLinked:
                return new ConfirmationModal.Data(
                                                    title: TranslationStore.Get("auth.sign_in_error_title"),
                                                    description: TranslationStore.Get("auth.conflict"));
            case LinkStatus.NotLinked_DoesntMatchLinkedAccount:
                return new ConfirmationModal.Data(
                                                    title: TranslationStore.Get("auth.sign_in_error_title"),
                                                    description: TranslationStore.Get("generic_error"));
            default:
                return new ConfirmationModal.Data(
                                                    title: TranslationStore.Get("auth.sign_in_error_title"),
                                                    description: TranslationStore.Get("generic_error"));
        }
    }

    /// <summary>
    /// Hides the overlay first, so the modal is not left covered by it.
    /// </summary>
    static void ShowResult(ConfirmationModal.Data modalData)
    {
        EventManager.Trigger(EventKeys.HideFullscreenOverlay, true);
        EventManager.Trigger(EventKeys.ShowConfirmationModal, modalData, true);
    }
}
