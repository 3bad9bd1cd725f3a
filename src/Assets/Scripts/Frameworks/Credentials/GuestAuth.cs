/*
 * Registers a guest provider with AuthenticationStore and answers its calls: each login, link and
 * unlink request goes to the endpoint's guest path with the credential as guest_id. The credential
 * is the one AuthenticationStore holds once it has authenticated with this provider, and a fresh
 * id before that. Register must run first, since the other members read provider.
 */
using System;
using Velrilix.Library.Web;

/*
 * Playing without a social account: the guest credential is an id made on this device the first time the player
 * signs in as a guest (kept with the other credentials once the server knows it), and the guest's name is made
 * from the account's id.
 */
public static class GuestAuth
{
    /// <summary>
    /// Set only by Register; AuthProvider returns null before that.
    /// </summary>
    static GuestAuthProvider provider;
    /// <summary>
    /// The id made for a guest not yet authenticated. It is made once and reused for the rest of
    /// the run, so a retried login sends the same id.
    /// </summary>
    static string newCredential;

    public static IAuthProvider AuthProvider
    {
        get { return provider; }
    }

    public static void Register()
    {
        provider = AuthenticationStore.RegisterAuthPlatform<GuestAuthProvider>();
        AuthenticationStore.AuthenticateWithProvidersWhenReady();
    }

    public static void Authenticate(Action<AuthenticationStore.AuthenticationStatus> callback)
    {
        // Reads the credential at call time: before the first guest authentication this is the
        // fresh id from newCredential.
        AuthenticationStore.AuthenticateWith(callback, provider, provider.Credential);
    }

    private static WebRequest WebRequest(string endpoint, Action<WebResponse, WebRequest> onComplete)
    {
        WebRequest request = new WebRequest(endpoint, onComplete);
        // Every guest request carries the credential, so the server sees the same id on login,
        // link and unlink.
        request.m_parameters["guest_id"] = provider.Credential;
        return request;
    }

    private class GuestAuthProvider : IAuthProvider
    {
        public bool IsValidForPlatform { get { return true; } }
        public bool IsInitialized { get { return true; } }
        public bool IsLoggedIn { get { return true; } }
        public bool ReadyForReAuth { get { return true; } }
        public string UserDataKey { get { return "credential_guest"; } }
        public int NamePriority { get { return 0; } }
        public int AvatarPriority { get { return 0; } }
        public string ProviderName { get { return "guest_auth"; } }
        public bool IsUnlinkable { get { return false; } }

        public string Credential
        {
            get
            {
                if (AuthenticationStore.AuthenticatedWith(this))
                {
                    return AuthenticationStore.CredentialFor(this);
                }
                // ToString("N") gives 32 hex digits with no hyphens.
                return newCredential ?? (newCredential = Guid.NewGuid().ToString("N"));
            }
        }

        public WebRequest AuthRequest(string endpoint, Action<WebResponse, WebRequest> onComplete)
        {
            // For endpoint E the login goes to E/login/guest; link and unlink differ only in the
            // path.
            return GuestAuth.WebRequest(endpoint + "/login/guest", onComplete);
        }

        public WebRequest LinkRequest(string endpoint, Action<WebResponse, WebRequest> onComplete)
        {
            return GuestAuth.WebRequest(endpoint + "/link/guest", onComplete);
        }

        public WebRequest UnlinkRequest(string endpoint, Action<WebResponse, WebRequest> onComplete)
        {
            return GuestAuth.WebRequest(endpoint + "/unlink/guest", onComplete);
        }

        public void Authenticate(Action<AuthenticationStore.AuthenticationStatus> onComplete)
        {
            GuestAuth.Authenticate(onComplete);
        }

        public void Login(Action<bool> callback)
        {
            // A guest needs no outside sign-in, so login always succeeds.
            callback.SafeInvoke(true);
        }

        // A guest has no picture: the default avatar.
        public void SetAvatarAsActive()
        {
            EventManager.Trigger(EventKeys.AvatarReset, true);
        }

        public void SetUserName()
        {
            AuthenticationStore.StorePlayerNameForPlatform(this, GuestNameHelper.GetGuestName(AuthenticationStore.UserId));
        }

        public void LinkAccount(Action<LinkStatus> callback)
        {
            // Linking needs a signed-in account. Being already authenticated with the guest
            // provider counts as linked, and no request is sent.
            if (AuthenticationStore.AuthStatus != AuthenticationStore.AuthenticationStatus.Authenticated)
            {
                callback(LinkStatus.NotLinked_Error);
                return;
            }
            if (AuthenticationStore.AuthenticatedWith(this))
            {
                callback(LinkStatus.Linked);
                return;
            }
            AuthenticationStore.LinkAccount(callback, this);
        }

        public void UnlinkAccount(Action<bool> callback = null)
        {
            // A null callback becomes a no-op, so AuthenticationStore always gets one to call.
            AuthenticationStore.UnlinkAccount(this, callback ?? (success => { }));
        }
    }
}
