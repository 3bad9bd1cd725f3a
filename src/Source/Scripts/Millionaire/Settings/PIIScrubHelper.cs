/*
 * Erases a player's personal data once they confirm a modal. It asks the attribution SDK to forget
 * the user, moves the account to a guest login or unlinks social logins, and sends a scrub request
 * to the active environment's endpoint. Each asynchronous step takes a key from
 * scrubServicesTracker and calls it when finished. The tracker's lock and unlock events reset
 * lastScrubSuccess and then report it. Failures are folded into that flag with &= or plain
 * assignment, so a single failed step makes the final modal show the failure text.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Model;
using Velrilix.Library.Web;
using Com.Velrilix.Adlib;

public static class PIIScrubHelper
{
    static PIIScrubHelper()
    {
        scrubServicesTracker = new GroupLock();
        // Setting the flag to true on lock means every later step can only clear it; the result is
        // shown by OnAllScrubComplete, which is wired to unlock.
        scrubServicesTracker.OnLock += () => { lastScrubSuccess = true; };
        scrubServicesTracker.OnUnlock += OnAllScrubComplete;
    }

    public static void ScrubPII()
    {
        EventManager.Trigger(
            EventKeys.ShowConfirmationModal,
            new ConfirmationModal.Data(
                TranslationStore.Get("scrub_confirm_title"),
                TranslationStore.Get("scrub_confirm_body"),
                null,
                OnConfirmation
            ),
            true
        );
    }

    private static void OnConfirmation()
    {
        Model.Environment env = BuildSettings.GetActiveEnvironment();
        EventManager.Trigger(EventKeys.ShowFullscreenOverlay, true);

        // This key is taken first and released only at the end of this method, so all the keys
        // taken below are requested while it is still outstanding.
        UnityAction onScrubServiceResponse = scrubServicesTracker.GetNewKey();
        //Have Adjust delete data and anonymize going forward
        com.adjust.sdk.Adjust.gdprForgetMe();

        // A user not signed in as a guest is first linked to a guest account, which then unlinks
        // social logins. A guest has the social logins unlinked directly.
        if (!AuthenticationStore.AuthenticatedWith(GuestAuth.AuthProvider))
        {
            GuestifyUser();
        }
        else
        {
            UnlinkFromSocialPlatform(FacebookManager.AuthProvider);
            UnlinkFromSocialPlatform(NativeGamesPlatform.AuthProvider);
        }

        UnityAction onScrubResponse = scrubServicesTracker.GetNewKey();

        // The response's Success is ANDed into the flag before the key is released, so the outcome
        // is recorded before completion handling can run.
        Action<WebResponse, WebRequest> callback = (response, req) =>
        {
            lastScrubSuccess &= response.Success;
            onScrubResponse();
        };

        // Sends the game id and the current user id to the environment's scrub URL, with its API
        // key as a header.
        WebRequest getProfileRequest = new WebRequest(env.ScrubUrl, callback)
        {
            m_headers = new Dictionary<string, object>()
            {
                { "x-api-key", env.ScrubApiKey }
            },

            m_parameters = new Dictionary<string, object>()
            {
                { "game_id", "millionaire" },
                { "user_id", AuthenticationStore.UserId }
            }
        };
        WebController.SendRequest(getProfileRequest);

        onScrubServiceResponse();
    }

    private static void GuestifyUser()
    {
        //Log out as anything else and log in as a guest
        UnityAction onGuestLinkComplete = scrubServicesTracker.GetNewKey();
        GuestAuth.AuthProvider.LinkAccount((linkStatus) =>
        {
            // Only a successful link goes on to unlink social providers and force GDPR
            // applicability in the ad SDK; any other status marks the scrub as failed.
            if (linkStatus == LinkStatus.Linked)
            {
                UnlinkFromSocialPlatform(FacebookManager.AuthProvider);
                UnlinkFromSocialPlatform(NativeGamesPlatform.AuthProvider);

                MoPubAndroid.ForceGdprApplicable();
            }
            else
            {
                lastScrubSuccess = false;
            }
            onGuestLinkComplete();
        });
    }

    private static void UnlinkFromSocialPlatform(IAuthProvider provider)
    {
        // Providers the user isn't authenticated with are skipped without taking a key.
        if (!AuthenticationStore.AuthenticatedWith(provider))
        {
            return;
        }

        UnityAction onUnlinkComplete = scrubServicesTracker.GetNewKey();

        // The provider must be logged in before unlinking. A failed login counts as a failed scrub
        // and still releases the key.
        provider.Login((loggedIn) =>
        {
            if (loggedIn)
            {
                provider.UnlinkAccount((success) =>
                {
                    lastScrubSuccess &= success;
                    onUnlinkComplete();
                });
            }
            else
            {
                lastScrubSuccess = false;
                onUnlinkComplete();
            }
        });
    }

    private static void OnAllScrubComplete()
    {
        // A snapshot of the flag, used both for the modal text and for the consent check below.
        bool scrubbedSuccessfully = lastScrubSuccess;

        ConfirmationModal.Data modalData = scrubbedSuccessfully
            ? new ConfirmationModal.Data(TranslationStore.Get("success"), TranslationStore.Get("scrub_success"))
            : new ConfirmationModal.Data(TranslationStore.Get("sorry"), TranslationStore.Get("scrub_failure"));

        EventManager.Trigger(EventKeys.AuthUpdate, true);
        EventManager.Trigger(EventKeys.HideFullscreenOverlay, true);
        EventManager.Trigger(EventKeys.ShowConfirmationModal, modalData, true);

        // Consent is requested only after a successful scrub, and only while the ad SDK's consent
        // status is still unknown.
        if (scrubbedSuccessfully && MoPubAndroid.CurrentConsentStatus == MoPubBase.Consent.Status.Unknown)
        {
            GdprHandler.GetConsentIfApplicable(true);
        }

        AuthenticationStore.SetBestAvatar();
    }

    private static GroupLock scrubServicesTracker;

    private static bool lastScrubSuccess;
}
