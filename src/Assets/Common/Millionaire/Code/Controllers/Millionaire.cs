/*
 * Boots and runs the game as a singleton that survives scene loads. The first Awake registers
 * services, wires web, push and in-app purchase callbacks, then loads either every store plus
 * OnGameLoad (outside Splash) or a smaller set of stores (in Splash); any later copy destroys
 * itself. OnGameLoad reloads reference data before player data, starts a one-second update loop
 * and sets up attribution, ads and analytics. TransitionToScene guards every scene change and
 * refreshes auth and data before a Lobby entry. Pause and resume save the last played time, drop
 * and refresh server time, upload player data and reset per-session flags after a long enough
 * absence.
 */
using System;
using AssetBundles;
using Com.Velrilix.Platform.Push;
using Com.Velrilix.Platform.Sql;
using Facebook.Unity;
using Model;
using Velrilix.Core;
using Velrilix.Iap;
using Velrilix.Library.Web;
using VelrilixServices.LitJson;
using VelrilixServices;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Utilities;

public class Millionaire : EventListeningBehaviour
{
	
	/// <summary>
	/// Copied into UserAvatar.DefaultAvatar during the first Awake.
	/// </summary>
	[SerializeField] Sprite defaultAvatar;

	#region Attributes
	/// <summary>
	/// UserDataStore key written on every pause and resume through UpdateUserDataTimeToNow.
	/// </summary>
	public const string LAST_PLAYED_TIME = "last_played_time";
	/// <summary>
	/// UserDataStore key that UpdateLogInTime reads; when it is later than the last login time, it
	/// becomes the login time for the streak.
	/// </summary>
	public const string LAST_SESSION_START_TIME = "last_session_start_time";

	VelrilixSubroutineController subroutineController;
	/// <summary>
	/// Starts at DateTime.MinValue, so a resume with no recorded pause always passes the check for
	/// a new logical session.
	/// </summary>
	DateTime gameLastBackgroundedTime;
	#endregion
	#region Getter / Setters
	/// <summary>
	/// Set by the first Awake; Initialize and Awake both test it to keep a single instance.
	/// </summary>
	public static Millionaire Instance { get; private set; }
	public User User { get; set; }
	public Game.Parameters GameParameters { get; set; }
	public Push PushNotifications { get; set; }
	public ResultsData ResultsData { get; set; }
	public bool ShouldForceUpdate { get; set; }
	public bool DeviceMutexViolated { get; set; }
	#endregion

	/// <summary>
	/// Does nothing once an instance exists; otherwise the loaded prefab's Awake sets Instance.
	/// </summary>
	public static void Initialize()
	{
		if (Instance == null)
			Instantiate(Resources.Load<GameObject>("Prefabs/Millionaire"));
	}

	/// <summary>
	/// Unloads both data sets before LoadStores, which loads reference data before player data.
	/// </summary>
	public void ForceReload()
	{
		ReferenceData.UnloadAll();
		PlayerDataHelper.UnloadAll();
		LoadStores();
	}

	public void OnGameLoad()
	{
		//Ensure correct environment
		Model.Environment e = BuildSettings.GetActiveEnvironment();

		AssetBundleManager.Initialize(this);

		ForceReload();

		UpdateLogInTime();
		StartCallingPeriodicUpdateFunctions();

		InstallAttribution.Setup(e.AdjustAppToken, e.AdjustEnvironment);
		Ads.InitializeAdsServiceIfNecessary();

		SwrveManager.Instance.Init(e.SwrveAppId, e.SwrveApiKey, AuthenticationStore.UserId);
		OnNewLogicalSession();
	}

	/// <summary>
	/// Every route ends in exactly one FadeInToNextLevel call, or in none when a load is already
	/// running.
	/// </summary>
	public void TransitionToScene(string destinationScene, LevelManager.TransitionScene transitionScene = LevelManager.TransitionScene.Loader)
	{
		if (LevelManager.Instance.SceneLoadInProgress)
			return;

		// ShouldForceUpdate is set by WebController.OnForceUpdate, so only a Lobby entry is
		// redirected and other scenes still load.
		if (ShouldForceUpdate && destinationScene == "Lobby")
		{
			LevelManager.Instance.FadeInToNextLevel("ForceUpdate", LevelManager.TransitionScene.Loader);
			return;
		}
	
		PrepareAdsIfNecessary(destinationScene);

		if (destinationScene == "Lobby")
		{
			// Both callbacks go on to the destination; the early return prevents a second fade,
			// and in this path the revision and refdata steps are skipped.
			if (AuthenticationStore.AuthStatus != AuthenticationStore.AuthenticationStatus.Authenticated && Gilbert.IsOnline())
			{
				AuthenticationStore.ReattemptAuth(
					() =>
					{
						AuthenticationStore.UpdateAuthStateAfterSignIn();
						LevelManager.Instance.FadeInToNextLevel(destinationScene, transitionScene);
					},
					() => LevelManager.Instance.FadeInToNextLevel(destinationScene, transitionScene));

				return;
			}

			// Player data is unloaded and reloaded only when a revision changed it.
			bool playerDataChanged = PlayerDataReviser.ApplyRevisions(RemotePlayerDataManager.Revisions, User);
			if (playerDataChanged)
			{
				PlayerDataHelper.UnloadAll();
				PlayerDataHelper.LoadAll();
			}
				
			// Downloaded reference data needs a full ForceReload, which also reloads player data.
			if (RemoteDataUpdater.ApplyDownloadedRefdata())
				ForceReload();
		}

		LevelManager.Instance.FadeInToNextLevel(destinationScene, transitionScene);
	}
	
	#region Initialize
	protected override void Awake()
	{
		base.Awake();

		// Only the first instance runs setup; any later copy, for example from a reloaded scene,
		// is destroyed below.
		if (Instance == null)
		{
			//Set target to FPS. This will replace the vsync
			Application.targetFrameRate = 60;
			Input.multiTouchEnabled = false;

			ConsoleCommands.Awaken();

			UnityTypeBindings.Register();
			LitJsonFloatExporterOverride.Register();

			Instance = this;
			gameLastBackgroundedTime = DateTime.MinValue;

			Listen(EventKeys.AuthTokenRepaired, OnResume);
			Listen(UtilitiesEventKeys.ServerTimeStateChange, OnServerTimeStateChange);

			DontDestroyOnLoad();	
			
			FacebookManager.Register();
			GuestAuth.Register();
			NativeGamesPlatform.Register();

			NativeLeaderboardManager.Initialize("LEADERBOARD_ID_PLACEHOLDER");
			UserAvatar.DefaultAvatar = defaultAvatar;

			subroutineController = new VelrilixSubroutineController();

			Model.Environment e = BuildSettings.GetActiveEnvironment();
			AnalogAnalytics.Instance.Init(e);

			AuthenticationStore.ActiveEnvironment = e.Name;
			WebController.Initialize(e.Host);
			// The flag set here is read by TransitionToScene on the next Lobby entry.
			WebController.OnForceUpdate = () => ShouldForceUpdate = true;
			WebController.OnDeviceMutexViolation = OnDeviceMutexViolation;

			MigrationManager.AddMigrations(MigrationList.MigrationsDict);

			LocalNotifications.Initialize();

			PlayerDataReviser.SetLogger(MillionaireLogger.Instance);
			PushNotifications = new Push(new MillionairePushConfig(this, e));

			// Outside Splash, full loading happens here; in Splash, only the listed stores load
			// now.
			if (SceneManager.GetActiveScene().name != "Splash")
			{
				OnGameLoad();
					
				new MillionaireUtilitiesConfig();
				AuthenticationStore.Load();
				SystemTime.SetServerTime(SystemTime.Now);
			}
			else
			{
				ReferenceDataStore.Load(false);
				TranslationStore.Load(false);
				SettingsStore.Load(false);
				
				ReferenceDataStore.Unload();
				UserDataStore.Load(false);
				LoadingTipStore.Load(false);
				PlayerVIPTracker.Load(false);

				new MillionaireUtilitiesConfig();
			}
				
			// The push permission prompt is skipped while the reduced_launch_new_users test is
			// active.
			if (!ABTests.IsActive("reduced_launch_new_users"))
			{
				PushNotifications.RequestPermission();
			}

			// An empty string is passed when no inventory_token has been stored.
			RemotePlayerDataManager.Initialize(UserDataStore.GetString("inventory_token", string.Empty));

			// Hook up event callback logging
			IAPManager.Instance.RegisterCallback(IAPCallbackType.OnBeforePurchase, "logger", MillionaireLogger.Instance.BeginPurchase);
			IAPManager.Instance.RegisterCallback(IAPCallbackType.OnPurchaseCancelled, "logger", MillionaireLogger.Instance.CancelPurchase);
			IAPManager.Instance.RegisterCallback(IAPCallbackType.OnPurchaseDeferred, "logger", MillionaireLogger.Instance.InvalidPurchase);
			IAPManager.Instance.RegisterCallback(IAPCallbackType.OnPurchaseFailure, "logger", MillionaireLogger.Instance.InvalidPurchase);
			IAPManager.Instance.RegisterCallback(IAPCallbackType.OnPurchaseSuccess, "logger", OnPurchaseSuccess);
			IAPManager.Instance.RegisterCallback(IAPCallbackType.OnPurchaseValidationFailure, "logger", MillionaireLogger.Instance.InvalidPurchase);
			IAPManager.Instance.OnVerboseLog += MillionaireLogger.Instance.LogIapLifeCycle;
		}
		else
		{
			Destroy(gameObject);
		}
	}

	/// <summary>
	/// One purchase is reported to logging, attribution revenue tracking and Swrve, with its local
	/// price and currency.
	/// </summary>
	void OnPurchaseSuccess(PurchaseDetails details)
	{
		MillionaireLogger.Instance.PurchaseSuccess(details);
		InstallAttribution.TrackRevenue(details.LocalPrice, details.LocalCurrency, details.VelrilixTransactionId);
		SwrveManager.Instance.IAP(1, details.ProductId, details.LocalPrice, details.LocalCurrency);
	}
	#endregion

	#region App Events
	/// <summary>
	/// Runs on both pause and resume; the timestamp write is skipped if user data or server time is
	/// missing.
	/// </summary>
	void OnApplicationPause(bool paused)
	{
		UpdateUserDataTimeToNow(LAST_PLAYED_TIME);

		LocalNotificationManager.Instance.UpdateScheduledNotifications(paused);

		//Remove server time during backgrounding to refresh time on resume
		if (paused)
			SystemTime.RemoveServerTime();
		else
			AuthenticationStore.RefreshAuthToken(null);

		// The upload, the background timestamp and the session check all wait until
		// RemoteDataUpdater is ready.
		if (RemoteDataUpdater.IsReadyForUpdate)
		{
			if (paused)
			{
				//We must order these to ensure we don't get a data conflict
				RemoteDataUpdater.UploadPlayerData(RemoteDataUpdater.GetInventoryRevisions);
				gameLastBackgroundedTime = DateTime.Now;
			}
			else
			{
				OnResume();

				//New logical session conditional
				int backgroundMins = SettingsStore.GetInt("mins_backgrounded_before_new_logical_session");
				if (gameLastBackgroundedTime + new TimeSpan(0, backgroundMins, 0) < DateTime.Now)
					OnNewLogicalSession();
			}
		}
	}

	/// <summary>
	/// Clears the once-per-session flags so those modals and notifications can show automatically
	/// again.
	/// </summary>
	void OnNewLogicalSession()
	{
		LeaguesHelper.LeaguesModalShownAutomaticallyThisSession = false;
		DailyCalendarHelper.CalendarModalAutomaticallyShownThisSession = false;
		BaseController.LTOModalAutomaticallyShownThisSession = false;
		EventHelper.EventPanelNotificationsSeenThisSession = false;
	}

	/// <summary>
	/// Also runs when the AuthTokenRepaired event fires.
	/// </summary>
	void OnResume()
	{
		RemoteDataUpdater.UpdateReferenceData();
	}

	void OnServerTimeStateChange()
	{
		UpdateLogInTime();
	}

	/// <summary>
	/// Called from OnGameLoad and on each server time state change, so it does its work once both
	/// server time and player data are available.
	/// </summary>
	void UpdateLogInTime()
	{
		if (!SystemTime.HasServerTime || !PlayerDataHelper.AllLoaded) return;

		if (UserDataStore.Exists(LAST_SESSION_START_TIME) && UserDataStore.GetDateTime(LAST_SESSION_START_TIME) > PlayerStreaksProgress.Instance.LastLoginTime)
		{
			PlayerStreaksProgress.Instance.UpdateLoginStreak(UserDataStore.GetDateTime(LAST_SESSION_START_TIME));
		}
		else
		{
			PlayerStreaksProgress.Instance.UpdateLoginStreak();
		}

		PlayerStreaksProgress.Instance.UpdateLastGamePlayedTimeAndStreakUponLoggingIn();
		PlayerAchievementHelper.RecordLogin();
		PlayerGoalHelper.SetProgressForAllApplicablePlayerGoals(Model.Goal.FulfillmentType.CheckIn, PlayerStreaksProgress.Instance.CurrentDailyGamePlayedStreak);
	}

	/// <summary>
	/// Notifications are scheduled as if the app were paused before the database closes.
	/// </summary>
	void OnApplicationQuit()
	{
		LocalNotificationManager.Instance.UpdateScheduledNotifications(true);
		Database.Close();
	}
	#endregion

	#region Stores
	void LoadStores()
	{
		//Load static data first, default local with remote diffs
		ReferenceData.LoadAll();

		//Load User Data Last, remote data without backup
		PlayerDataHelper.LoadAll();
	}
	/// <summary>
	/// Reschedules itself every second, so each call starts its own loop.
	/// </summary>
	void StartCallingPeriodicUpdateFunctions()
	{
		FtueEventManager.Update();
		EventHelper.CheckForNewEvents();
		EventHelper.CallEventSpecificUpdateLogic();
		VIPHelper.CheckIfVipIsActiveAndUpdateExpiryTracking();

		this.Schedule(1.0f, StartCallingPeriodicUpdateFunctions);
	}
	#endregion

	/// <summary>
	/// Scenes not listed prepare no ad.
	/// </summary>
	void PrepareAdsIfNecessary(string destinationScene)
	{
		switch (destinationScene)
		{
			case "Lobby":
			case "Results":
				Ads.PrepareRewardedAdIfNecessary();
				break;
			case "Game":
				Ads.PrepareInterstitialAdIfNecessary();
				break;
		}
	}

	/// <summary>
	/// DeviceMutexViolated stays true, so repeated violations cause only one unauthentication and
	/// one ForceRestart transition.
	/// </summary>
	void OnDeviceMutexViolation()
	{
		// Only transition once
		if (DeviceMutexViolated)
		{
			return;
		}

		DeviceMutexViolated = true;
		AuthenticationStore.Unauthenticate();
		TransitionToScene("ForceRestart", LevelManager.TransitionScene.Loader);
	}

	/// <summary>
	/// subroutineController exists only on the surviving instance, because Awake creates it in the
	/// singleton branch.
	/// </summary>
	void Update()
	{
		subroutineController.Update(Time.deltaTime);
	}

	/// <summary>
	/// The time is stored as a string from SystemTime.Now, which is server-based, and is skipped
	/// when that time is unavailable.
	/// </summary>
	private void UpdateUserDataTimeToNow(string key)
	{
		if (!UserDataStore.Loaded || !SystemTime.HasServerTime)
		{
			return;
		}

		UserDataStore.Set(key, Gilbert.StringFromDate(SystemTime.Now, true), true);
	}
}
