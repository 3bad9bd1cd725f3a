using System;
using System.IO;
using System.Linq;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;
using Velrilix.Library.Web;
using Xunit;
using Object = UnityEngine.Object;

// Signing in and out: the splash's sign-in buttons, a returning player, the Lobby's connect prompt and the settings
// modal's account actions, against the server stand-in, on-line and off-line.
public class SignInTests
{
	[Fact]
	public void FacebookOnTheSplashSignsInAndNamesThePlayer()
	{
		SplashView splash = PlatformUi.ToSignInButtons();

		PlatformUi.Click(splash, "facebookButton");
		Play.UntilLobby();

		Assert.Equal(AuthenticationStore.AuthenticationStatus.Authenticated, AuthenticationStore.AuthStatus);
		Assert.True(AuthenticationStore.AuthenticatedWith(FacebookManager.AuthProvider));
		Assert.False(AuthenticationStore.AuthenticatedWith(GuestAuth.AuthProvider));
		Assert.Equal("Local P.", AuthenticationStore.UserName);
	}

	[Fact]
	public void CancelledSignInKeepsTheSplashWithTheErrorUntilThePlayerSignsIn()
	{
		SplashView splash = PlatformUi.ToSignInButtons();
		try
		{
			Social.SignInCancelled = true;
			PlatformUi.Click(splash, "nativeButton");
			Play.Frames(30);
			Assert.Equal("Sign-in failed", PlatformUi.Confirmation().title);
			FB.SignInCancelled = true;
			PlatformUi.Click(splash, "facebookButton");
			Play.Frames(30);
			Assert.Equal("Splash", Play.Scene);
			Assert.Equal(AuthenticationStore.AuthenticationStatus.Unauthenticated, AuthenticationStore.AuthStatus);
			Assert.True(((GameObject)Scenes.Get(splash, "preAuthContent")).activeInHierarchy);
		}
		finally
		{
			Social.SignInCancelled = FB.SignInCancelled = false;
		}

		PlatformUi.Click(splash, "nativeButton");
		Play.UntilLobby();
		Assert.True(AuthenticationStore.AuthenticatedWith(NativeGamesPlatform.AuthProvider));
		Assert.Equal("Local Player", AuthenticationStore.UserName);
	}

	[Fact]
	public void ReturningPlayerSignsInAgainFromTheStoredCredential()
	{
		PlatformUi.ToLobby();
		string userId = AuthenticationStore.UserId;
		string accessToken = WebController.AccessToken;

		PlatformUi.Relaunch();
		Play.UntilLobby();

		Assert.Equal(AuthenticationStore.AuthenticationStatus.Authenticated, AuthenticationStore.AuthStatus);
		Assert.Equal(userId, AuthenticationStore.UserId);
		Assert.NotEqual(accessToken, WebController.AccessToken);
		Assert.True(SystemTime.HasServerTime);
	}

	[Fact]
	public void ConnectPromptLinksFacebookToTheGuestAndGrantsTheReward()
	{
		PlatformUi.ToLobby();
		// the offer comes first
		GamePlay.CloseModals();
		Play.Frames(30);
		string userId = AuthenticationStore.UserId;
		ConnectModal connect = PlatformUi.Shown<ConnectModal>();

		PlatformUi.Click(connect, "facebookButton");
		Play.Frames(30);

		Assert.False(connect.gameObject.activeInHierarchy);
		Assert.Equal("You are signed in.", PlatformUi.Confirmation().description);
		Assert.Equal(userId, AuthenticationStore.UserId);
		Assert.True(AuthenticationStore.AuthenticatedWith(FacebookManager.AuthProvider));
		Assert.True(AuthenticationStore.AuthenticatedWith(GuestAuth.AuthProvider));
		Assert.Equal("Local P.", AuthenticationStore.UserName);
		Assert.Contains(MailboxMessageStore.All(), message => message.ItemReference == "hard_currency");
	}

	[Fact]
	public void SettingsSignsOutOfFacebookOnlyWhileThePlatformStaysLinked()
	{
		PlatformUi.ToLobby();
		SettingsModal settings = PlatformUi.FacebookFromSettings();
		// Facebook and the guest: Facebook cannot be signed out of
		Assert.False(((JButton)Scenes.Get(settings, "facebookButton")).gameObject.activeSelf);

		PlatformUi.Click(settings, "gamePlatformButton");
		Play.Frames(30);
		PlatformUi.CloseConfirmation();
		Assert.True(AuthenticationStore.AuthenticatedWith(NativeGamesPlatform.AuthProvider));
		Assert.Equal("Sign out", ((Text)Scenes.Get(settings, "facebookButtonText")).text);

		PlatformUi.Click(settings, "facebookButton");
		Play.Frames(30);

		Assert.Equal("You are signed out.", PlatformUi.Confirmation().description);
		Assert.False(AuthenticationStore.AuthenticatedWith(FacebookManager.AuthProvider));
		Assert.Equal("Local Player", AuthenticationStore.UserName);
		// the server's account holds the guest and the platform only
		Assert.Equal(new[] { "google_play", "guest" }, SyncTests.ServerAccount()["Credentials"].Children<Newtonsoft.Json.Linq.JProperty>().Select(p => p.Name).OrderBy(n => n));
	}

	[Fact]
	public void LinkingAFacebookAccountOfAnotherPlayerIsRefused()
	{
		SplashView splash = PlatformUi.ToSignInButtons();
		PlatformUi.Click(splash, "facebookButton");
		Play.UntilLobby();
		string facebookPlayer = AuthenticationStore.UserId;

		// the player starts over on this device: a new guest, still signed in to Facebook
		PlatformUi.Command("DeleteLocalData");
		Play.UntilLobby();
		Assert.NotEqual(facebookPlayer, AuthenticationStore.UserId);
		PlatformUi.Click(PlatformUi.OpenSettings(), "facebookButton");
		Play.Frames(30);

		Assert.Equal("This account is already linked to another player.", PlatformUi.Confirmation().description);
		Assert.False(AuthenticationStore.AuthenticatedWith(FacebookManager.AuthProvider));
	}

	[Fact]
	public void ForgetMeUnlinksTheSocialAccountsAndKeepsTheGuest()
	{
		PlatformUi.ToLobby();
		SettingsModal settings = PlatformUi.FacebookFromSettings();

		PlatformUi.Click(settings, "forgetMeButton");
		Play.Frames(10);
		PlatformUi.Click(PlatformUi.Shown<ConfirmationModal>(), "okButton");
		Play.Frames(30);

		Assert.Equal("Your data was removed.", PlatformUi.Confirmation().description);
		Assert.False(AuthenticationStore.AuthenticatedWith(FacebookManager.AuthProvider));
		Assert.True(AuthenticationStore.AuthenticatedWith(GuestAuth.AuthProvider));
		Assert.StartsWith("Guest", AuthenticationStore.UserName);
	}

	[Fact]
	public void ContactUsSendsTheMessageOrSaysItWasNotSentWhenOffline()
	{
		PlatformUi.ToLobby();
		SettingsModal settings = PlatformUi.OpenSettings();
		PlatformUi.Click(settings, "contactUsButton");
		Play.Frames(10);
		SupportModal support = PlatformUi.Shown<SupportModal>();
		((InputField)Scenes.Get(support, "email")).text = "player@example.com";
		((InputField)Scenes.Get(support, "message")).text = "The studio lights flicker.";
		((View.DropdownMenuWithTitle)Scenes.Get(support, "category")).DropdownComponent.value = 1;

		PlatformUi.Offline(true);
		try
		{
			PlatformUi.Click(support, "contactUsButton");
			Play.Frames(10);
		}
		finally
		{
			PlatformUi.Offline(false);
		}
		Assert.Equal("Your message could not be sent.", PlatformUi.Confirmation().description);
		PlatformUi.CloseConfirmation();

		PlatformUi.Click(support, "contactUsButton");
		Play.Frames(10);
		Assert.Equal("Thanks! We will get back to you.", PlatformUi.Confirmation().description);
	}

	[Fact]
	public void HelpOnTheSplashStillOffersContactUsAfterAMessageWasTypedAndLeft()
	{
		SplashView splash = PlatformUi.ToSignInButtons();
		PlatformUi.Click(splash, "helpButton");
		Play.Frames(10);
		SupportModal support = PlatformUi.Shown<SupportModal>();
		PlatformUi.Click(support, "contactUsButton");
		Play.Frames(10);
		((InputField)Scenes.Get(support, "message")).text = "The studio lights flicker.";
		GamePlay.Click(((JButton[])Scenes.Get(support, "closeButtons"))[0]);
		GamePlay.Click(((JButton[])Scenes.Get(support, "closeButtons"))[0]);
		Play.Frames(10);

		PlatformUi.Click(splash, "helpButton");
		Play.Frames(10);
		Assert.True(((JButton)Scenes.Get(PlatformUi.Shown<SupportModal>(), "contactUsButton")).Interactable);
	}

	[Fact]
	public void FreshStartOfflineShowsTheSignInErrorThenSignsInOnceOnline()
	{
		PlatformUi.NewSession();
		PlatformUi.Offline(true);
		try
		{
			Play.Start();
			Play.Frames(120);
			Assert.Equal("Splash", Play.Scene);
			Assert.NotEqual(AuthenticationStore.AuthenticationStatus.Authenticated, AuthenticationStore.AuthStatus);
			Assert.Equal("Sign-in failed", PlatformUi.Confirmation().title);
		}
		finally
		{
			PlatformUi.Offline(false);
		}

		Play.UntilLobby();
		Assert.True(AuthenticationStore.AuthenticatedWith(GuestAuth.AuthProvider));
	}

	[Fact]
	public void ReturningPlayerOfflinePlaysFromTheLocalDataThenReconnects()
	{
		PlatformUi.ToLobby();
		PlatformUi.Command("XPLevel 2");
		string userId = AuthenticationStore.UserId;

		PlatformUi.Offline(true);
		try
		{
			PlatformUi.Relaunch();
			Play.UntilLobby();
			Assert.Equal(3, Millionaire.Instance.User.Level);
			Assert.Equal(userId, AuthenticationStore.UserId);
			Assert.False(SystemTime.HasServerTime);
			Assert.NotEqual(AuthenticationStore.AuthenticationStatus.Authenticated, AuthenticationStore.AuthStatus);
		}
		finally
		{
			PlatformUi.Offline(false);
		}

		OfflineModal offline = PlatformUi.Reconnect();

		Assert.Equal("Connected!", ((Text)Scenes.Get(offline, "title")).text);
		Assert.True(SystemTime.HasServerTime);
		Assert.True(AuthenticationStore.TokenIsValid);
	}

	[Fact]
	public void ComingBackToTheGameRenewsTheExpiredTokenAndTheServerTime()
	{
		PlatformUi.ToLobby();
		string accessToken = WebController.AccessToken;
		PlatformUi.Command("AuthForceTokenExpiration false");
		Engine.ApplicationPause(true);
		Engine.ApplicationPause(false);
		Play.Frames(10);
		JButton indicator = (JButton)Scenes.Get(Object.FindObjectOfType<HomeView>(), "connectionIssueButton");

		Assert.Equal(AuthenticationStore.AuthRefreshStatus.Refreshed, AuthenticationStore.RefreshStatus);
		Assert.True(AuthenticationStore.TokenIsValid);
		Assert.NotEqual(accessToken, WebController.AccessToken);
		Assert.True(SystemTime.HasServerTime);
		Assert.False(indicator.gameObject.activeInHierarchy);
	}
}

// What the platform's tests do as the player: find a view's buttons and press them, read the modals, switch the
// network off and on, restart the program.
static class PlatformUi
{
	public static void Click(object view, string button)
	{
		GamePlay.Click(Scenes.Get(view, button));
	}

	// The modal of that kind on screen, if there is one.
	public static T OnScreen<T>() where T : GenericModal
	{
		return Object.FindObjectsOfType<T>().FirstOrDefault(m => m.gameObject.activeInHierarchy);
	}

	// The modal of that kind on screen.
	public static T Shown<T>() where T : GenericModal
	{
		T modal = OnScreen<T>();
		Assert.True(modal != null, "no " + typeof(T).Name + " on screen");
		return modal;
	}

	// The confirmation on screen: its title and text.
	public static (string title, string description) Confirmation()
	{
		ConfirmationModal modal = Shown<ConfirmationModal>();
		return (((Text)Scenes.Get(modal, "title")).text, ((Text)Scenes.Get(modal, "description")).text);
	}

	public static void CloseConfirmation()
	{
		GamePlay.Click(((JButton[])Scenes.Get(Shown<ConfirmationModal>(), "closeButtons"))[0]);
		Play.Frames(10);
	}

	// Taps the Lobby's connection indicator and tries again in the offline modal.
	public static OfflineModal Reconnect()
	{
		Play.Frames(10);
		Click(Object.FindObjectOfType<HomeView>(), "connectionIssueButton");
		Play.Frames(10);
		OfflineModal offline = Shown<OfflineModal>();
		Click(offline, "tryAgainButton");
		Play.Frames(30);
		return offline;
	}

	public static SettingsModal OpenSettings()
	{
		Click(Object.FindObjectOfType<TopBar>(), "settingsButton");
		Play.Frames(10);
		return Shown<SettingsModal>();
	}

	// Signs in to Facebook from the settings modal, and closes what it says: the settings modal.
	public static SettingsModal FacebookFromSettings()
	{
		SettingsModal settings = OpenSettings();
		Click(settings, "facebookButton");
		Play.Frames(30);
		CloseConfirmation();
		return settings;
	}

	// What the game writes to its log while the action runs.
	public static string Output(Action action)
	{
		TextWriter console = Console.Out;
		var output = new StringWriter();
		Console.SetOut(output);
		try
		{
			action();
		}
		finally
		{
			Console.SetOut(console);
		}
		return output.ToString();
	}

	public static bool Command(string line)
	{
		ConsoleCommands.Awaken();
		bool ran = Opencoding.CommandHandlerSystem.CommandHandlers.ExecuteCommand(line);
		Play.Frames(10);
		return ran;
	}

	// A first start in a new process.
	public static void ToLobby()
	{
		NewSession();
		Play.ToLobby();
	}

	// The program ends; what a new process does not have of the last one goes: the loaded data, the server's time,
	// a travelled clock, this session's prompts.
	public static void NewSession()
	{
		Play.Stop();
		Model.ReferenceData.UnloadAll();
		PlayerDataHelper.UnloadAll();
		SystemTime.RemoveServerTime();
		SystemTime.Return();
		StandAloneAuthHelper.HasSeenConnectModalInCurrentSession = false;
	}

	// A first start where the splash offers its sign-in buttons (not a reduced launch that signs in a guest at once).
	public static SplashView ToSignInButtons()
	{
		NewSession();
		Play.Start();
		ConsoleCommands.ABAssign("reduced_launch_new_users", "Control");
		Play.Until(() => Object.FindObjectOfType<SplashView>() != null && ((GameObject)Scenes.Get(Object.FindObjectOfType<SplashView>(), "preAuthContent")).activeInHierarchy, 30, "the sign-in buttons");
		return Object.FindObjectOfType<SplashView>();
	}

	// The program ends and starts again on the same device: a new process knows no server time yet.
	public static void Relaunch()
	{
		NewSession();
		Play.Start(false);
	}

	// No network: the device reports it and the game server cannot be reached.
	public static void Offline(bool offline)
	{
		ServerStandIn.Offline = offline;
		Application.internetReachability = offline ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork;
	}
}
