/*
 * Registers a Google Play Games provider with AuthenticationStore and runs its sign-in through
 * Unity's Social.localUser. Authenticate, LinkAccount and UnlinkAccount first make sure the local
 * user is signed in to the service, then hand the service's player id to AuthenticationStore. Each
 * request goes to the endpoint's google_play path with that id as google_play_id. Register must
 * run before Name, Authenticate or any request, because they read provider.
 */
using System;
using UnityEngine;
using Velrilix.Library.Web;

/*
 * Signing in with the device's own games service (Google Play Games here), through Unity's Social API: the
 * credential is the service's id of the local player, and the player's name comes from the service.
 */
public static class NativeGamesPlatform
{
    static NativeAuthProvider provider;

    public static IAuthProvider AuthProvider
    {
        get { return provider; }
    }

    // The translation key of the service's name.
    public static string Name
    {
        get { return provider.ProviderName; }
    }

    public static void Register()
    {
        provider = AuthenticationStore.RegisterAuthPlatform<NativeAuthProvider>();
        AuthenticationStore.AuthenticateWithProvidersWhenReady();
    }

    public static void Authenticate(Action<AuthenticationStore.AuthenticationStatus> callback)
    {
        // Sign-in to the service comes first; a refused or failed sign-in reports Cancelled and
        // sends nothing to the server.
        provider.Login(loggedIn =>
        {
            if (!loggedIn)
            {
                callback(AuthenticationStore.AuthenticationStatus.Cancelled);
                return;
            }
            AuthenticationStore.AuthenticateWith(callback, provider, provider.Credential);
        });
    }

    private static WebRequest WebRequest(string endpoint, Action<WebResponse, WebRequest> onComplete)
    {
        WebRequest request = new WebRequest(endpoint, onComplete);
        // The id is null while the local user is not signed in to the service.
        request.m_parameters["google_play_id"] = provider.Credential;
        return request;
    }

    private class NativeAuthProvider : IAuthProvider
    {
        public bool IsValidForPlatform { get { return true; } }
        public bool IsInitialized { get { return true; } }
        public bool IsLoggedIn { get { return Social.localUser.authenticated; } }
        public bool ReadyForReAuth { get { return true; } }
        public string UserDataKey { get { return "credential_google_play"; } }
        /// <summary>
        /// Name and avatar priority are 1 here, against 0 for the guest provider.
        /// </summary>
        public int NamePriority { get { return 1; } }
        public int AvatarPriority { get { return 1; } }
        public string ProviderName { get { return "google_play"; } }
        /// <summary>
        /// Unlike a guest account, this one can be unlinked.
        /// </summary>
        public bool IsUnlinkable { get { return true; } }

        public string Credential
        {
            // Null while signed out, so a credential read before Login has finished carries no id.
            get { return Social.localUser.authenticated ? Social.localUser.id : null; }
        }

        public WebRequest AuthRequest(string endpoint, Action<WebResponse, WebRequest> onComplete)
        {
            return NativeGamesPlatform.WebRequest(endpoint + "/login/google_play", onComplete);
        }

        public WebRequest LinkRequest(string endpoint, Action<WebResponse, WebRequest> onComplete)
        {
            return NativeGamesPlatform.WebRequest(endpoint + "/link/google_play", onComplete);
        }

        public WebRequest UnlinkRequest(string endpoint, Action<WebResponse, WebRequest> onComplete)
        {
            return NativeGamesPlatform.WebRequest(endpoint + "/unlink/google_play", onComplete);
        }

        public void Authenticate(Action<AuthenticationStore.AuthenticationStatus> onComplete)
        {
            NativeGamesPlatform.Authenticate(onComplete);
        }

        public void Login(Action<bool> callback)
        {
            // An already signed-in user skips the service's prompt and reports success at once.
            if (Social.localUser.authenticated)
            {
                callback.SafeInvoke(true);
                return;
            }
            // The result comes back from the service later, so callers continue only from the
            // callback.
            Social.localUser.Authenticate(success => callback.SafeInvoke(success));
        }

        // The service gives no picture here: the default avatar.
        public void SetAvatarAsActive()
        {
            EventManager.Trigger(EventKeys.AvatarReset, true);
        }

        public void SetUserName()
        {
            AuthenticationStore.StorePlayerNameForPlatform(this, Social.localUser.userName);
        }

        public void LinkAccount(Action<LinkStatus> callback)
        {
            // The game account must be authenticated before another account can be linked to it.
            if (AuthenticationStore.AuthStatus != AuthenticationStore.AuthenticationStatus.Authenticated)
            {
                callback(LinkStatus.NotLinked_Error);
                return;
            }
            Login(loggedIn =>
            {
                if (!loggedIn)
                {
                    callback(LinkStatus.NotLinked_Error);
                }
                else if (!AuthenticationStore.AuthenticatedWith(this))
                {
                    // Not yet linked: AuthenticationStore links the service's current player id.
                    AuthenticationStore.LinkAccount(callback, this);
                }
                else
                {
                    // Already linked: the stored id must equal the signed-in player's id, and a
                    // different Google Play account on the device gives
                    // NotLinked_DoesntMatchLinkedAccount.
                    callback(AuthenticationStore.CredentialFor(this) == Credential ? LinkStatus.Linked : LinkStatus.NotLinked_DoesntMatchLinkedAccount);
                }
            });
        }

        public void UnlinkAccount(Action<bool> callback = null)
        {
            // Unlinking also needs the service sign-in; when that fails the callback gets false
            // and nothing is unlinked.
            Login(loggedIn =>
            {
                if (loggedIn)
                {
                    // A null callback becomes a no-op for AuthenticationStore.
                    AuthenticationStore.UnlinkAccount(this, callback ?? (success => { }));
                }
                else
                {
                    callback.SafeInvoke(false);
                }
            });
        }
    }
}
