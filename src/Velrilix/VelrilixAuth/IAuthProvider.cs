using System;
using Velrilix.Library.Web;

/*
 * A way for the player to sign in (guest, Facebook, the native games platform). AuthenticationStore keeps one
 * credential per provider linked to the player's account on the game's server and signs in, links and unlinks
 * through the requests the provider builds for the server's sign-in routes.
 */
public interface IAuthProvider {
    // False where the provider does not exist on this platform (sign-in does not wait for it).
    bool IsValidForPlatform { get; }
    bool IsInitialized { get; }
    // Signed in with the provider's own service on this device.
    bool IsLoggedIn { get; }
    // The stored credential can be used again without asking the player.
    bool ReadyForReAuth { get; }
    // The PlayerPrefs key of the stored credential.
    string UserDataKey { get; }
    // Higher wins when choosing the player's name and avatar.
    int NamePriority { get; }
    int AvatarPriority { get; }
    string ProviderName { get; }
    bool IsUnlinkable { get; }
    // The provider's id of the player on this device; null when not known.
    string Credential { get; }

    WebRequest AuthRequest(string endpoint, Action<WebResponse, WebRequest> onComplete);
    WebRequest LinkRequest(string endpoint, Action<WebResponse, WebRequest> onComplete);
    WebRequest UnlinkRequest(string endpoint, Action<WebResponse, WebRequest> onComplete);

    void Authenticate(Action<AuthenticationStore.AuthenticationStatus> onComplete);
    void Login(Action<bool> callback);
    void SetAvatarAsActive();
    void SetUserName();
    void LinkAccount(Action<LinkStatus> callback);
    void UnlinkAccount(Action<bool> callback = null);
}
