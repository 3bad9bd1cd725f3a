/*
 * Coordinates sign-in across the registered auth providers. It keeps the shared provider list, one
 * AuthState of linked credentials and the current access token, and pushes the token's user id and
 * access token into WebController for outgoing requests. Callers register providers first, then
 * call Load with the endpoint and a request sender. Once every platform-valid provider is
 * initialized, the stored token and credentials are read from PlayerPrefs: the first linked
 * provider that is ready re-authenticates, and the rest log in. Auth, link, unlink and refresh
 * requests go out through the stored request sender, and their callbacks update AuthStatus,
 * RefreshStatus and the credential state and raise events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Opencoding.CommandHandlerSystem;
using VelrilixServices.LitJson;

using WebController = Velrilix.Library.Web.WebController;

/*
 * This is the class that manages all Authentication from the very top level. This class manages several things.
 * 
 * 1. It manages all of the IAuthProviders, used for API authentication as well as group authentication (for leaderboards)
 * 
 * 2. It loads the Token acquired from the backend auth server and stores new ones.
 * 
 * 3. It also manages a potential set of "Other Credentials." Velrilix's current auth scheme allows for our backend account to be LINKED
 * with one or more of these other credentials. An IAuthProvider has a property called IsUnlinkable; a credential can only be unlinked
 * while another unlinkable credential stays attached to the backend account.
 * 
 * 4. AuthenticationStore is also responsible for managing the credentials for network requests made to the backend
 */
public static class AuthenticationStore {

    /// <summary>
    /// Load moves this to WaitingForProviderInit, then to Initializing or Unauthenticated;
    /// AuthenticateWith moves it through Authenticating to Authenticated or AuthenticationFailed.
    /// </summary>
    public enum AuthenticationStatus {
        None,
        WaitingForProviderInit,
        Initializing,
        Unauthenticated,
        Authenticating,
        AuthenticationFailed,
        Authenticated,
        Cancelled
    }

    public enum AuthRefreshStatus {
        Initializing,
        Refreshing,
        RefreshFailed,
        Refreshed
    }

    /// <summary>
    /// Carries the refresh token as its refresh_token parameter; RefreshAuthToken sends it to the
    /// endpoint plus the refresh route.
    /// </summary>
    public class VelrilixAuthRefreshRequest : Velrilix.Library.Web.WebRequest {
        public VelrilixAuthRefreshRequest( string endpoint, string refresh_token, Action<Velrilix.Library.Web.WebResponse, Velrilix.Library.Web.WebRequest> onComplete ) : base( endpoint, onComplete ) {
            this.m_parameters[ "refresh_token" ] = refresh_token;
        }
    }

	/// <summary>
	/// A signed-in credential that the state did not hold yet; StoreAuthInfo records it, and
	/// UpdateAuthStateAfterSignIn adds it to AuthState and clears it.
	/// </summary>
	private struct PendingCredential {
		public readonly IAuthProvider Platform;
		public readonly string CredentialId;

		public PendingCredential(IAuthProvider provider, string credentialId) {
			Platform = provider;
			CredentialId = credentialId;
		}
	}

	/// <summary>
	/// PlayerPrefs key holding the token as JSON; an empty value there counts as no token.
	/// </summary>
	private const string TOKEN_PREF = "auth_token";
    private const string REFRESH_ROUTE = "/refresh";

	/// <summary>
	/// Starts in registration order, but SetBestUserName and SetBestAvatar sort this list in place,
	/// so later loops such as AuthenticateWithProviders see whichever priority order was applied
	/// last.
	/// </summary>
	static List<IAuthProvider> providers = new List<IAuthProvider>();
	static PendingCredential? pendingSignInCredential;

	static Action successCallback, failureCallback, onProvidersLoadedCallback;
	/// <summary>
	/// Created lazily by LoadAuthStateIfNull; members that read it without that call, such as
	/// AuthenticatedWith, need a Load to have run first.
	/// </summary>
	static AuthState state = null;
	static string endpoint;
	static Action<Velrilix.Library.Web.WebRequest> webInterface;
	static VelrilixAuthToken authToken;

	//	Whether the store has been loaded
	public static bool Loaded { get; private set; }
	//	The name associated with the player, this is the most preferred name we can find
	public static string UserName { get; private set; }
	//  The environment that is specific to this build
	public static string ActiveEnvironment { get; set; }

	//	For external managers to key on, this is what is right now tied to the AuthToken on our server
	public static string UserId { get { return authToken == null ? "-1" : authToken.Id; } }
	//	Managers keying off of the auth need to know the lifetime of the token to refresh it in time
	public static int TokenDuration { get { return authToken == null ? 0 : (int)(authToken.ExpirationTime - authToken.IssueTime); } }
	//	If we have an auth token, or if we have a short lived auth token that can be refreshed with a refreshToken
	public static bool IsAuthenticated { get { return (authToken != null) && (authToken.IsValid || authToken.ValidRefreshToken); } }
	//	Unlike IsAuthenticated, this is only true while the auth token itself is still valid
	public static bool TokenIsValid { get { return authToken != null && authToken.IsValid; } }
	//	If the player is authenticated as a Guest.
	public static bool AuthenticatedAsGuest  { get { return state.Credentials.ContainsKey(GuestAuth.AuthProvider); } }
	// True when the guest credential is the only one linked to the player's account.
	public static bool AuthenticatedAsGuestOnly { get { return AuthenticatedAsGuest && state.Credentials.Keys.Count == 1; } }

	//	For watching the refresh process.
	public static AuthRefreshStatus RefreshStatus { get; private set; }
	/// <summary>
	/// Both count seconds against SystemTime, which StoreAuthInfo syncs to the server; the expiry
	/// count is clamped at 0 once the token has expired.
	/// </summary>
	public static long SecondsSinceAuthTokenIssued { get { return authToken == null ? 0 : SystemTime.Now.SecondsSinceEpoch() - authToken.IssueTime; } }
	public static long SecondsUntilTokenExpires { get { return authToken == null ? 0 : Math.Max( authToken.ExpirationTime - SystemTime.Now.SecondsSinceEpoch(), 0 ); } }
	public static bool ValidRefreshToken { get { return authToken != null && authToken.ValidRefreshToken; } }

	//	To keep up with the process of authentication
	public static AuthenticationStatus AuthStatus { get; private set; }


	#region Provider Interface
	public static bool AuthenticatedWith( IAuthProvider provider ) {
	    return state.Credentials.ContainsKey( provider );
	}

    /// <summary>
    /// Needs both a live provider login and a stored credential whose id equals the provider's
    /// current credential, so a provider signed in as another account does not count.
    /// </summary>
    public static bool FullyAuthenticatedWith( IAuthProvider provider ) {
        return provider.IsLoggedIn && AuthenticatedWithTypeAndIdentifier( provider, provider.Credential );
    }

    public static string CredentialFor( IAuthProvider provider ) {
        return AuthenticatedWith( provider ) ? state.Credentials[ provider ].Id : string.Empty;
    }

    public static string StoredPlayerNameFor( IAuthProvider provider ) {
        return AuthenticatedWith( provider ) ? state.Credentials[ provider ].PlayerName : string.Empty;
    }

	public static IAuthProvider GetMostRecentCredential() {
		LoadAuthStateIfNull();

		return state.GetMostRecentCredential();
	}

	public static bool AuthenticatedWithTypeAndIdentifier(IAuthProvider provider, string credentialIdentifier) {
		LoadAuthStateIfNull();

		return state.AuthenticatedWithTypeAndIdentifier(provider, credentialIdentifier);
	}

	public static void SetBestUserName() {
		LoadAuthStateIfNull();

		UserName = "Player 1";

		// Sorts the shared list in place, highest NamePriority first, so the first provider with a
		// non-empty stored name wins; if none is found, the default name stays.
		providers.Sort((a, b) => a.NamePriority > b.NamePriority ? -1 : 1);

		foreach (var provider in providers) {
                string name = state.TryToGetPlayerNameForProvider( provider );
                if (name != null) {
                    UserName = name;
                    break;
                }
            }

	    // Raised even when the default name is kept, so listeners always get the current value.
	    EventManager.Trigger<string>( UtilitiesEventKeys.UserNameUpdate, UserName, false );
	}

	public static void SetBestAvatar() {
		LoadAuthStateIfNull();
		
		// Highest AvatarPriority first; the first linked provider sets its avatar and returns, so
		// the avatar-reset event fires only when no provider is linked.
		providers.Sort((a, b) => a.AvatarPriority > b.AvatarPriority ? -1 : 1);
		foreach (var provider in providers) {
			if (!AuthenticatedWith(provider)) {
				continue;
			}

			provider.SetAvatarAsActive();
			return;
		}

		EventManager.Trigger(EventKeys.AvatarReset, true);
	}
	#endregion

	#region Credential Interface
	public static void StorePlayerNameForPlatform( IAuthProvider provider, string playerName ) {
		LoadAuthStateIfNull();

        // AuthState ignores this when the provider has no credential, but the best name is
        // recomputed either way.
        state.SetPlayerNameForProvider( provider, playerName );
        SetBestUserName();
    }

    public static bool CanUnlink( IAuthProvider providerToUnlink ) {
        foreach( var provider in providers ) {
            // Example: unlinking A while an unlinkable provider B is linked returns A's own
            // IsUnlinkable; with no other linked, unlinkable provider the answer is false whatever
            // A is.
            if( provider != providerToUnlink && provider.IsUnlinkable && AuthenticatedWith( provider ) ) return providerToUnlink.IsUnlinkable;
        }

        return false;
    }

    public static void UnlinkAccount( IAuthProvider provider, Action< bool > callback ) {
        // Fails at once, with no request and no events, when no credential is stored for the
        // provider.
        if( !AuthenticatedWith( provider ) ) {
            callback( false );

            return;
        }

        var request = provider.UnlinkRequest( endpoint, ( response, _ ) => {
            bool success = VelrilixUnlinkResponse.ParseResponse( response );
            
			// The credential is dropped from memory and disk before avatar and name are
			// recomputed, so neither falls back to the unlinked provider.
			if( success ) {
				state.RemoveCredential( provider );
				SetBestAvatar();
				SetBestUserName();

				EventManager.Trigger(UtilitiesEventKeys.AuthUpdate, false);
				EventManager.Trigger(UtilitiesEventKeys.UnlinkSuccess, provider, false);
            }
		    else {
				EventManager.Trigger(UtilitiesEventKeys.UnlinkFail, provider, false);
            }

            callback( success );
        } );

        webInterface( request );
    }
    #endregion

	#region Store Interface
	/// <summary>
	/// The token is cleared first, so WebController stops sending it, and that also sets the
	/// status. Then the stored token and the listed providers' credentials are removed, and a fresh
	/// AuthState reads the now emptied prefs.
	/// </summary>
	public static void SignOutOfAllAccounts() {
		AuthStatus = AuthenticationStatus.Unauthenticated;
		SetupToken( null );
		DeleteAuthInfo();
		state = new AuthState( providers );
	}

	/// <summary>
	/// AuthState only reads stored credentials for providers that are in this list when it loads.
	/// </summary>
	public static T RegisterAuthPlatform<T>() where T : IAuthProvider, new() {
        var instance = new T();
        providers.Add( instance );

        return instance;
    }

	// Loads the stored credentials and, once all providers are initialized, the token from disk,
	// then re-authenticates with the providers the player is signed in with.
	public static void Load( 
		string endpoint, 
		Action<Velrilix.Library.Web.WebRequest> webInterface,
		Action success,
		Action failure,
		Action onProvidersLoaded
    ) {
        AuthenticationStore.endpoint = endpoint;
	    AuthenticationStore.webInterface = webInterface;
        successCallback = success;
	    failureCallback = failure;
	    onProvidersLoadedCallback = onProvidersLoaded;

	    // Credentials are read now; the token waits until the providers are ready, which may
	    // happen in this call or in a later call to AuthenticateWithProvidersWhenReady.
	    LoadAuthStateIfNull();
	    AuthStatus = AuthenticationStatus.WaitingForProviderInit;
		AuthenticateWithProvidersWhenReady();
		Loaded = true;
	}

	/// <summary>
	/// Takes no endpoint or request sender: stored credentials feed the avatar and the name, but no
	/// token is read and the status stays Unauthenticated.
	/// </summary>
	public static void Load() {
		LoadAuthStateIfNull();
		AuthStatus = AuthenticationStatus.Unauthenticated;
		SetBestAvatar();
		SetBestUserName();
		Loaded = true;
	}

	public static void AuthenticateWithProvidersWhenReady() {
		// Does nothing unless Load has set the waiting state, so calls after one full run return
		// early.
		if (AuthStatus != AuthenticationStatus.WaitingForProviderInit) {
			return;
		}


		foreach (var provider in providers) {
			// Returns while any provider valid for this platform is still uninitialized; providers
			// not valid for the platform are not waited on.
			if (!provider.IsInitialized && provider.IsValidForPlatform) {
				return;
			}
		}
		
        // Initializing means a token and credentials were found and at least one linked provider
        // started re-authenticating; missing either gives Unauthenticated.
        AuthStatus = LoadTokenFromDisk()
            ? (AuthenticateWithProviders() ? AuthenticationStatus.Initializing : AuthenticationStatus.Unauthenticated)
            : AuthenticationStatus.Unauthenticated;

		// When the online check fails, the success callback runs at once with status
		// Unauthenticated, and the providers-loaded callback is skipped.
		if (!Gilbert.IsOnline()) {
			AuthStatus = AuthenticationStatus.Unauthenticated;
			successCallback.SafeInvoke();
			return;
		}

		onProvidersLoadedCallback.SafeInvoke();
	}

	public static void LinkAccount( Action<LinkStatus> callback, IAuthProvider provider ) {
		var request = provider.LinkRequest( endpoint, ( response, _ ) => {
			// The second argument tells the parser whether the provider has no credential of its
			// own.
			var linkResponse = VelrilixLinkResponse.ParseResponse( response, string.IsNullOrEmpty( provider.Credential ) );
			switch (linkResponse.Status) {
				case LinkStatus.Linked:
					// Prefers the credential from the server and falls back to the provider's own;
					// AddNewCredential keeps any credential already stored for this provider.
					AddCredentialStandalone( provider, linkResponse.Credential ?? provider.Credential );
					EventManager.Trigger(UtilitiesEventKeys.AuthSuccess, provider, false);

					break;
				default:
					EventManager.Trigger(UtilitiesEventKeys.AuthFail, provider, false);
					break;
			}

			callback( linkResponse.Status );
		} );
		
		webInterface( request );
	}

	public static void AddCredentialStandalone( IAuthProvider provider, string credential ) {
		state.AddNewCredential( provider, credential );
		provider.SetUserName();
        EventManager.Trigger( UtilitiesEventKeys.AuthUpdate, false );
    }

	public static void AuthenticateWith( Action<AuthenticationStatus> callback, IAuthProvider provider, string credential = null ) {
		var request = provider.AuthRequest( endpoint, ( response, _ ) => {
			// StoreAuthInfo runs only on a successful response and can still return false when the
			// body does not parse, which counts as a failed authentication.
			if( response.Success && StoreAuthInfo( response, provider, credential ) ) {
				AuthStatus = AuthenticationStatus.Authenticated;
                RefreshStatus = AuthRefreshStatus.Refreshed;

				EventManager.Trigger(UtilitiesEventKeys.AuthSuccess, provider, false);
			} else {
				AuthStatus = AuthenticationStatus.AuthenticationFailed;

				EventManager.Trigger(UtilitiesEventKeys.AuthFail, provider, false);
			}

			callback.SafeInvoke( AuthStatus );
		} );

		// Set before sending, so a callback that fires synchronously still overwrites it with the
		// final status.
		AuthStatus = AuthenticationStatus.Authenticating;
		webInterface( request );
	}

	public static bool CredentialTokenExists() {
		var authTokenCheck = PlayerPrefs.GetString( TOKEN_PREF );
		return !string.IsNullOrEmpty( authTokenCheck );
	}

	/// <summary>
	/// A token with no environment is stamped with the active one and saved again, which counts as
	/// a match; otherwise the two strings must be equal. It expects authToken to be set.
	/// </summary>
	public static bool CredentialEnvironmentMatches() {
		if( string.IsNullOrEmpty( authToken.Environment ) ) {
            authToken.Environment = ActiveEnvironment;
		    PlayerPrefs.SetString( TOKEN_PREF, JsonMapper.ToJson( authToken ) );

            return true;
        }

        return authToken.Environment == ActiveEnvironment;
    }

	public static void DeleteAuthInfo() {
		LoadAuthStateIfNull();

		PlayerPrefs.DeleteKey( TOKEN_PREF );
		state.RemoveAllCredentials( providers );
	}

	public static void UpdateAuthStateAfterSignIn() {
		// Reloads state from prefs before adding the pending credential, then clears it, so a
		// second call only recomputes the name.
		if (pendingSignInCredential.HasValue) {
			var newCredential = pendingSignInCredential.Value;
			state.Load(providers);
			state.AddNewCredential(newCredential.Platform, newCredential.CredentialId);
			newCredential.Platform.SetUserName();
			pendingSignInCredential = null;
		}
		else {
            	SetBestUserName();
			}

		SetBestAvatar();
	}

	public static void LoadAuthStateIfNull() {
		if (state != null) {
			return;
		}

		state = new AuthState(providers);
	}

	public static void RefreshAuthToken( Action< AuthRefreshStatus > onComplete ) {
	    // Returns without calling onComplete when there is no token or its refresh token is
	    // unusable.
	    if( authToken == null || !authToken.ValidRefreshToken ) return;

		// Captured before the request, so the repaired event fires only when the access token had
		// already lapsed before this refresh.
		var wasValid = authToken.IsValid;
		var request = new VelrilixAuthRefreshRequest( endpoint + REFRESH_ROUTE, authToken.RefreshToken, ( response, _ ) => {
            // On failure, if the refresh token is no longer usable, a full re-authentication
            // through the providers starts with no callbacks.
            RefreshStatus = VelrilixAuthRefreshResponse.RefreshToken( response, authToken ) ? AuthRefreshStatus.Refreshed : AuthRefreshStatus.RefreshFailed;

            if( RefreshStatus == AuthRefreshStatus.Refreshed ) {
                // Only the access token is handed to WebController; the user id set earlier is
                // kept.
                WebController.AccessToken = authToken.AccessToken;

				if (!wasValid) {
					EventManager.Trigger(EventKeys.AuthTokenRepaired, false);
				}
            }
            else if( !authToken.ValidRefreshToken ) ReattemptAuth( null, null );

            // onComplete runs after any re-authentication has started, not after it finishes.
            onComplete.SafeInvoke( RefreshStatus );
		} );

        RefreshStatus = AuthRefreshStatus.Refreshing;
        webInterface( request );
	}
    #endregion

	#region Attempt Auth
	public static void ReattemptAuth( Action successCallback, Action failureCallback ) {
		AuthenticationStore.successCallback = successCallback;
		AuthenticationStore.failureCallback = failureCallback;

		// With no request sender, or with no linked provider ready for re-auth, the new failure
		// callback runs at once.
		if( webInterface == null || !AuthenticateWithProviders() ) failureCallback.SafeInvoke();
	}

	public static void Unauthenticate() {
		AuthStatus = AuthenticationStatus.Unauthenticated;
	}

	public static void InvalidateAuthToken( bool invalidateRefreshTokenAsWell = false ) {
        if( authToken != null ) authToken.Invalidate( invalidateRefreshTokenAsWell );
	}

	private static bool CredentialTokenExistsForPlatform( IAuthProvider provider ) {
		return CredentialTokenExists() && state.Credentials.ContainsKey( provider );
	}


	private static bool StoreAuthInfo( Velrilix.Library.Web.WebResponse webResponse, IAuthProvider provider, string credential ) {
        var response = VelrilixAuthLoginResponse.ParseResponse( webResponse.ResponseText );
		if( response == null ) return false;
		// A sign-in from the signed-out state first drops the in-memory credentials; prefs keep
		// them until the next Load.
		if( AuthStatus == AuthenticationStatus.Unauthenticated ) state.Reset();

        // The server's credential wins over the caller's when present; if the state does not hold
        // it for this provider, it waits as pending for UpdateAuthStateAfterSignIn.
        credential = string.IsNullOrEmpty( response.Credential ) ? credential : response.Credential;
        if( !AuthenticatedWithTypeAndIdentifier( provider, credential ) ) {
            pendingSignInCredential = new PendingCredential( provider, credential );
        }

        // The token is saved and installed through SetupToken, which also runs and clears the
        // success callback, before the clock is synced to the server time from the response.
        authToken = new VelrilixAuthToken( ActiveEnvironment, response );
		PlayerPrefs.SetString( TOKEN_PREF, JsonMapper.ToJson( authToken ) );
		SetupToken( authToken );
		SystemTime.SetServerTime( SystemTime.ConvertMillisToDateTimeUtc( response.GetServerTime() ) );

		return true;
	}

	private static bool LoadTokenFromDisk() {
		// Credentials are read again first, so the token is kept only while at least one provider
		// still has a stored credential.
		state.Load( providers );

        var tokenJson = PlayerPrefs.GetString( TOKEN_PREF );
		var token = string.IsNullOrEmpty( tokenJson ) ? null : JsonMapper.ToObject<VelrilixAuthToken>( tokenJson );
        if( token != null && state.Authenticated ) {
			//  The web requests need the user id of the stored token.
			WebController.UserId = token.Id;
			return true;
		}

        // A stored token with no credential behind it is deleted, together with the listed
        // providers' credentials.
        if( CredentialTokenExists() ) {
			DeleteAuthInfo();
			state.Reset();
		}

		return false;
	}
    
	private static bool AuthenticateWithProviders() {
		// Example: with linked, ready providers A then B in list order, A gets Authenticate with a
		// failure hook and B only Login(null); the result says whether any attempt started.
		var attemptedWithProvider = false;
		foreach (var provider in providers) {	
			if (AuthenticatedWith(provider) && provider.ReadyForReAuth && !attemptedWithProvider) {
				provider.Authenticate((status) => {
					// Only a status other than Authenticated is handled here, by calling the
					// stored failure callback.
					if (status != AuthenticationStatus.Authenticated) {
						failureCallback.SafeInvoke();
					}
				});

				attemptedWithProvider = true;
			}
			else if( AuthenticatedWith(provider) && provider.ReadyForReAuth && attemptedWithProvider) {
				provider.Login( null );
			}
		}

		return attemptedWithProvider;
	}
	#endregion

	#region Authtoken State Management
	/// <summary>
	/// WebController's user id and access token follow the token; a null token clears them and
	/// marks the store unauthenticated without touching the callbacks.
	/// </summary>
	private static void SetupToken(VelrilixAuthToken token) {
		authToken = token;
		WebController.UserId = token == null ? string.Empty : token.Id;
		WebController.AccessToken = token == null ? null : token.AccessToken;

		if (token == null) {
			AuthStatus = AuthenticationStatus.Unauthenticated;
			return;
		}

		// The user id is also kept under its own prefs key, apart from the token JSON.
		PlayerPrefs.SetString("auth_user_id", token.Id );

		AuthStatus = AuthenticationStatus.Authenticated;
		// The callbacks are one-shot: they are cleared after success, so a later token setup does
		// not fire them again.
		successCallback.SafeInvoke();
		successCallback = null;
		failureCallback = null;
	}
	#endregion
}
