using Facebook.MiniJSON;
using Facebook.Unity;
using System;
using System.Collections;
using System.Collections.Generic;
using Velrilix.Library.Web;
using UnityEngine;

public static class FacebookManager
{
    static FacebookAuthProvider provider;
    public static IAuthProvider AuthProvider
    {
        get{ return provider; }
    }

    public static string Credential ///< This is the UserId
    {
        get{ return AuthenticationStore.CredentialFor(provider); }
    }

    public static bool LoggedIn
    {
        get { return FB.IsLoggedIn; }
    }

    public static bool IsAuthenticated
    {
        get { return AuthenticationStore.AuthenticatedWith(provider); }
    }

    public static string Name
    {
        get { return provider.ProviderName; }
    }

	private static readonly List<string> REQUIRED_FACEBOOK_PERMISSIONS = 
		new List<string>{"public_profile", "email", "user_friends"};

    public static void Register()
    {
        provider = AuthenticationStore.RegisterAuthPlatform<FacebookAuthProvider>();
        FB.Init(() => 
        {
            provider.IsInitialized = true;
            if (AuthenticationStore.AuthenticatedWith(provider))
            {
                FB.API("me?fields=id", HttpMethod.GET, result => 
                {
                    if (result.Error != null && result.Error.Contains("400"))
                    {
                        LogIn(response => 
                        {
                            AuthenticationStore.AuthenticateWithProvidersWhenReady();
                        });
                        return;
                    }
                    AuthenticationStore.AuthenticateWithProvidersWhenReady();
                });
                return;
            }
            AuthenticationStore.AuthenticateWithProvidersWhenReady();
        });
    }

    public static void AuthenticateStandalone(Action<LinkStatus> callback = null) {
    	if (AuthenticationStore.AuthStatus != AuthenticationStore.AuthenticationStatus.Authenticated)
        {
            callback.SafeInvoke(LinkStatus.NotLinked_Error);
            return;
        }
        if (LoggedIn)
        {
            LinkAccount(callback);
            return;
        }
        LogIn(result =>
        {
            if (result.Cancelled)
            {
                callback.SafeInvoke(LinkStatus.NotLinked_Error);
                return;
            }
            if (!LoggedIn)
            {
                callback.SafeInvoke(LinkStatus.NotLinked_Error);
                return;
            }
            LinkAccount(callback);
        });
    }

    public static void Authenticate(Action<AuthenticationStore.AuthenticationStatus> callback)
    {
        if (LoggedIn)
        {
            AuthenticationStore.AuthenticateWith(callback, provider, AccessToken.CurrentAccessToken.UserId);
            return;
        }
        FacebookManager.LogIn(result => 
            {
                if (result.Cancelled) {
                    callback.SafeInvoke(AuthenticationStore.AuthenticationStatus.Cancelled);
                    return;
                }
                if (!LoggedIn) {
                    callback.SafeInvoke(AuthenticationStore.AuthenticationStatus.AuthenticationFailed);
                    return;
                }
                AuthenticationStore.AuthenticateWith(callback, provider, AccessToken.CurrentAccessToken.UserId);
                return;
            });
    }

    public static void LogIn(FacebookDelegate<ILoginResult> dispatchAuth)
    {
        FB.LogInWithReadPermissions(REQUIRED_FACEBOOK_PERMISSIONS, dispatchAuth);
    }

    public static void LogOut()
    {
        if (!LoggedIn) {
			return;
		}
		FB.LogOut();
    }

    /// Do not call before Facebook is initialized
    public static bool ValidateFacebookPermissions()
    {
		if(!AuthenticationStore.AuthenticatedWith(provider)) {
			return false;
		}

		if(!LoggedIn) {
			return false;
		}

        if (AccessToken.CurrentAccessToken == null)
        {
            return false;
        }
        List<string> permissions = new List<string>(AccessToken.CurrentAccessToken.Permissions);
        if (!REQUIRED_FACEBOOK_PERMISSIONS.IsSubsetOf(permissions))
        {
            return false;
        }
        return true;
    }

    public static void FetchFbProfilePictureUsingBestAuthToken(string facebookId, UnityEngine.Events.UnityAction<Texture2D> fetchedTextureCallback, UnityEngine.Events.UnityAction onFail = null, int pixelSize = -1)
    {
        if (!FB.IsInitialized)
        {
            onFail.SafeInvoke();
            return;
        }
        FetchFbProfilePicture(
            facebookId, 
            picture => {
                if (picture == null)
                {
                    onFail.SafeInvoke();
                }
                else 
                {
                    fetchedTextureCallback.Invoke(picture.Texture);
                }
            }, 
            AccessToken.CurrentAccessToken == null,
            pixelSize
        );
    }

    public static void FetchFbUserNameUsingBestAuthToken(string facebookId, UnityEngine.Events.UnityAction<string, string> fetchedNameCallback, UnityEngine.Events.UnityAction onFail = null)
    {
        if (!FB.IsInitialized)
        {
            onFail.SafeInvoke();
            return;
        }
        FetchFbUserName(
            facebookId, 
            name => {
                if (name == null)
                {
                    onFail.SafeInvoke();
                }
                else 
                {
                    IDictionary data = Json.Deserialize(name.RawResult) as IDictionary;
                    fetchedNameCallback.Invoke(data["first_name"].ToString(), data["last_name"].ToString());
                }
            },
            AccessToken.CurrentAccessToken == null
        );
    }

    public static void FetchFbProfilePicture(
        string id, 
        FacebookDelegate<IGraphResult> callback, 
        bool useAppToken = false,
        int pixelSize = -1
        ) 
    {
        if (string.IsNullOrEmpty(id))
        {
            callback.Invoke(null);
            return;
        }
        int size = (pixelSize <= 0) ? UtilitiesConfig.Instance.FacebookAvatarPixelSize : pixelSize;
        Dictionary<string, string> parameters = new Dictionary<string,string>();
        parameters["type"] = "square";
        parameters["width"] = size.ToString();
        parameters["height"] = size.ToString();
        if (useAppToken) {
            parameters["access_token"] = UtilitiesConfig.Instance.FacebookAppToken;
        }
        FB.API(id + "/picture", HttpMethod.GET, picture => {
            if (picture != null && string.IsNullOrEmpty(picture.Error) && !picture.Cancelled && picture.Texture.TextureIsValid())
            {
                callback(picture);
            }
            else 
            {
                callback(null);
            }
        }, parameters);
    }

    public static void FetchFbUserName(string id, FacebookDelegate<IGraphResult> callback, bool useAppToken = false)
    {
        if (string.IsNullOrEmpty(id))
        {
            callback(null);
            return;
        }
        Dictionary<string, string> parameters = new Dictionary<string,string>();
        parameters["fields"] = "name,first_name,last_name";
        if (useAppToken) {
            parameters["access_token"] = UtilitiesConfig.Instance.FacebookAppToken;
        }
        FB.API(id, HttpMethod.GET, name => {
            if (name != null && string.IsNullOrEmpty(name.Error) && !name.Cancelled)
            {
                callback(name);
            }
            else 
            {
                callback(null);
            }
        }, parameters);
    }

    public static void FetchFbFriendsCount(UnityEngine.Events.UnityAction<int> success, UnityEngine.Events.UnityAction<string> failure, UnityEngine.Events.UnityAction timeout = null) {
        FetchFbFriendsData(fbData => {
            if(!string.IsNullOrEmpty(fbData.Error)) {
                failure(fbData.Error);
                return;
            }

            var dictionaryFromJson = Json.Deserialize(fbData.RawResult) as Dictionary<string, object>;
            List<object> friends = (List<object>) dictionaryFromJson["data"];
            success(friends.Count);
        }, 
        timeout);
    }

    public static void FetchFbFriendsIds(UnityEngine.Events.UnityAction<List<string>> success, UnityEngine.Events.UnityAction<string> failure, UnityEngine.Events.UnityAction timeout = null) {
        FetchFbFriendsData(fbData => {
            if(!string.IsNullOrEmpty(fbData.Error)) {
                failure(fbData.Error);
                return;
            }

            var dictionaryFromJson = Json.Deserialize(fbData.RawResult) as Dictionary<string, object>;
            List<object> friends = (List<object>) dictionaryFromJson["data"];
            List<string> friendIds = friends.Map(friendData => {
                object fbId;
                var friendDict = (Dictionary<string, object>) friendData;
                return friendDict.TryGetValue("id", out fbId) ? (string) fbId : string.Empty;
            });
            success(friendIds);
        }, 
        timeout);
    }

    public static void FetchFbFriendsData(FacebookDelegate<IGraphResult> callback, UnityEngine.Events.UnityAction onTimeout = null) {
        const float fbRequestTimeoutLimit = 10f;
        string timeoutReference = TimeoutHelper.Instance.RegisterTimeout(fbRequestTimeoutLimit, () => onTimeout.SafeInvoke());

        Dictionary<string, string> parameters = new Dictionary<string,string>();
        parameters["fields"] = "id";
        FB.API("me/friends", HttpMethod.GET, (igraph) => {
            if (!TimeoutHelper.Instance.TimeoutPending(timeoutReference))
            {
                return;
            }
            TimeoutHelper.Instance.UnregisterTimeout(timeoutReference);
            callback(igraph);
        }, parameters);
    }

    ///
    /// Usage:
    /// graph = Json.Deserialize (fbResult.RawResult) as Dictionary<string, object>;
    /// string firstName = (string)graph ["first_name"];
    ///
    public static void FetchFbInfo(FacebookDelegate<IGraphResult> callback)
    {
        Dictionary<string, string> parameters = new Dictionary<string,string>();
        parameters["fields"] = "first_name,last_name,email";
        FB.API("me", HttpMethod.GET, callback, parameters);
    }

    public static void FetchAndStoreFbName()
    {
        FetchFbInfo(fbData => 
        {
            if (fbData != null && string.IsNullOrEmpty(fbData.Error) && !fbData.Cancelled)
            {
                IDictionary data = Json.Deserialize(fbData.RawResult) as IDictionary;
                string fname = data["first_name"].ToString();
                string lname = data["last_name"].ToString();
                string name = TextFormatter.FirstNameLastInitial(fname, lname);
                AuthenticationStore.StorePlayerNameForPlatform(provider, name);
            }
            else 
            {
                #if DEBUG || DEVELOPMENT_BUILD
                Debug.Log("Something went wrong while fetching fbpersonal name, Please try again!");
                #endif
            }
        });
    }

    public static string GenerateRandomFacebookId()
    {
        string id;
        do
        {
            id = Gilbert.Rand.Next(1000, 35000).ToString();
        }
        while (AuthenticationStore.Loaded && (id == Credential)); ///< Can't return the player's credential
        return id;
    }

    private static void LinkAccount(Action<LinkStatus> callback)
    {
        if (!AuthenticationStore.AuthenticatedWith(provider))
        {
            AuthenticationStore.LinkAccount(callback, provider);
            return;
        }
        if (AuthenticationStore.CredentialFor(provider) == provider.Credential)
        {
            callback.SafeInvoke(LinkStatus.Linked);
            return;
        }
        callback.SafeInvoke(LinkStatus.NotLinked_DoesntMatchLinkedAccount);
    }

    private static WebRequest WebRequest(string endpoint, Action<WebResponse, WebRequest> onComplete)
    {
        AccessToken fbToken = AccessToken.CurrentAccessToken;
        long facebookId = 0;
        long.TryParse(fbToken.UserId, out facebookId);
        WebRequest request = new WebRequest(endpoint, onComplete);
        request.m_parameters["access_token"] = fbToken.TokenString;
        request.m_parameters.Add("facebook_id", facebookId);
        return request;
    }
    private class FacebookAuthProvider : IAuthProvider
    {
        public FacebookAuthProvider() { }

        public bool IsValidForPlatform{ get { return true; } }
        public bool IsInitialized { get; set; }
        public bool IsLoggedIn { get { return FacebookManager.LoggedIn; } }
        public bool ReadyForReAuth { get { return FacebookManager.LoggedIn; } }
        public string UserDataKey { get { return "credential_facebook"; } }
        public int NamePriority { get { return 2; } }
        public int AvatarPriority { get { return 2; } }
        public string ProviderName { get { return "facebook"; } }
        public bool IsUnlinkable { get { return true; } }
        public string Credential
        {
            get 
            { 
                AccessToken cat = AccessToken.CurrentAccessToken; 
                return (cat == null) ? null : cat.UserId; 
            }        
        }

        public WebRequest AuthRequest(string endpoint, Action<WebResponse, WebRequest> onComplete)
        {
            return FacebookManager.WebRequest(endpoint + "/login/facebook", onComplete);
        }

        public WebRequest LinkRequest(string endpoint, Action<WebResponse, WebRequest> onComplete)
        {
            return FacebookManager.WebRequest(endpoint + "/link/facebook", onComplete);
        }

        public WebRequest UnlinkRequest(string endpoint, Action<WebResponse, WebRequest> onComplete)
        {
            return FacebookManager.WebRequest(endpoint + "/unlink/facebook", onComplete);
        }

        public void Authenticate(Action<AuthenticationStore.AuthenticationStatus> onComplete)
        {
            FacebookManager.Authenticate(onComplete);
        }

        public void Login(Action<bool> callback)
        {
            FacebookManager.LogIn(result => 
            {
                callback.SafeInvoke(!result.Cancelled && IsLoggedIn);
            });
        }

		public void SetAvatarAsActive()
		{
			FacebookManager.FetchFbProfilePictureUsingBestAuthToken(
				Credential,
				UserAvatar.WriteUserAvatarToDisk,
				/*onfail*/null,
				SettingsStore.GetInt("facebook_profile_picture_large_px"));
		}

		public void SetUserName()
		{
			FacebookManager.FetchAndStoreFbName();
		}

        public void LinkAccount(Action<LinkStatus> callback)
        {
            FacebookManager.AuthenticateStandalone(callback);
        }

        public void UnlinkAccount(Action<bool> callback = null)
        {
            Login((success) => 
            {
                if (success) 
                {
                    AuthenticationStore.UnlinkAccount(FacebookManager.provider, callback);
                    return;
                }
                callback.SafeInvoke(false);
            });
        }

    }
}
