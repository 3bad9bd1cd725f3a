using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Velrilix.Library.Web;

/// <summary>
/// Runs the splash: a randomized fake progress bar while authenticating, then a bar driven by scene
/// loading until the next scene takes over.
/// </summary>
public class SplashController : BaseController
{
    // Fake progress bar constants
    private const float TIME_UNTIL_GUARANTEED_FULL_PROGRESS_BAR = 10.0f; // When the progress bar has to be guaranteed to be filled, in seconds
    private const int MIN_PROGRESS_BAR_INCREMENT_SEGMENTS = 2; // Minimum (inclusive) amount of segments to increment the progress bar before we start actually loading content
    private const int MAX_PROGRESS_BAR_INCREMENT_SEGMENTS = 5; // Maximum (inclusive) amount of segments to increment the progress bar before we start actually loading content

    // Serialized Fields
    [SerializeField] private SplashView splashView;
    [SerializeField] private SplashModals modals;

    // Members
    private MonoBehaviour activeView;
    private bool activeSignOn;
    private float[] progressBarAuthIncrementDuration; // This is how long it takes for the progress bar to jump to the percentage it's supposed to. Sum of all values will add up to near the TIME_UNTIL_GUARANTEED_FULL_PROGRESS_BAR constant.
    private float[] progressBarAuthIncrementPercentage; // This is what the progress bar takes to be increment from the previous value
    private Coroutine progressBarAuthIncrementRoutine; // This is the coroutine the handles the smooth growth of the progress bar as auth happens and until a scene is loaded
    private float progressBarCurAuthPercent; // Current percentage of where the progress bar is

    // Naming
    protected override string Name { get { return "splash"; } }
    protected override BaseModals BaseModalsHandler { get { return modals; } }

    // Init methods
    protected override void Start()
    {
        base.Start();
        Listen(EventKeys.FacebookAuthButton, TryFacebookLogin);
        Listen(EventKeys.GuestAuthButton, TryGuestLogin);
        Listen(EventKeys.NativeAuthButton, TryNativeLogin);
        SetUpProgressBarAnimations();
        LoadAuthenticationStore();
        ShowView(splashView);
        VelrilixServices.SingletonMonoBehaviour<MillionaireLogger>.Instance.ApplicationInstall();
    }

    /// <summary>
    /// Gets this ball rolling
    /// </summary>
    private void StartGame()
    {
        SetupTransitionToNextScene();
    }

    // Authentication
    private void TryFacebookLogin()
    {
        TryLogin(FacebookManager.Authenticate);
    }

    private void TryGuestLogin()
    {
        TryLogin(GuestAuth.Authenticate);
    }
    
    private void TryNativeLogin()
    {
        TryLogin(NativeGamesPlatform.Authenticate);
    }

    private void TryLogin(UnityAction<System.Action<AuthenticationStore.AuthenticationStatus>> loginAction)
    {
        // Marks the login as user-initiated; AuthFailure shows an error only in this case, and
        // otherwise carries on through AuthSuccess.
        activeSignOn = true;
        UpdateState(SplashView.State.Authenticating);
        loginAction.SafeInvoke(LoginCallback);
    }

    private void LoadAuthenticationStore()
    {
        // AuthProvidersLoaded decides whether to show the auth buttons or start the bar;
        // AuthSuccess and AuthFailure then pick the next flow.
        AuthenticationStore.Load("/hoth", WebController.SendRequest, AuthSuccess, AuthFailure, AuthProvidersLoaded);
    }

    private void ShowView(MonoBehaviour view)
    {
        // Null on the first call, so there is nothing to hide yet.
        if (activeView != null)
        {
            activeView.gameObject.SetActive(false);
        }
        activeView = view;
        activeView.gameObject.SetActive(true);
    }

    private void LoginCallback(AuthenticationStore.AuthenticationStatus status)
    {
        // Any status other than Authenticated counts as a failure.
        if (status != AuthenticationStore.AuthenticationStatus.Authenticated)
        {
            AuthFailure();
        }
        else if (status == AuthenticationStore.AuthenticationStatus.Authenticated)
        {
            VelrilixServices.SingletonMonoBehaviour<MillionaireLogger>.Instance.UpdateUserId(true);
        }
    }

    // Progress Bar Animations

    /// <summary>
    /// Build up the lists of progress bar splits
    /// </summary>
    private void SetUpProgressBarAnimations()
    {
        // With an exclusive upper bound this yields 2 to 5 segments, so 1 to 4 randomized
        // increments.
        int progressBarSegmentsToAnimate = Gilbert.Rand.Next(MIN_PROGRESS_BAR_INCREMENT_SEGMENTS, MAX_PROGRESS_BAR_INCREMENT_SEGMENTS + 1);
        // The final segment comes from UpdateProgressBarWithSceneLoading, which fills from the
        // current value up to 1.
        int progressBarChangeAmountsCount = progressBarSegmentsToAnimate - 1; // The last amount won't be random
        progressBarAuthIncrementDuration = new float[progressBarChangeAmountsCount];
        progressBarAuthIncrementPercentage = new float[progressBarChangeAmountsCount];

        // Add random amounts for the initial progress bar fluff
        float totalTimeFraction = 0;
        float totalPercentageFraction = 0;
        for (int i = 0; i < progressBarChangeAmountsCount; ++i)
        {
            float incrementDuration = (float)Gilbert.Rand.NextDouble();
            progressBarAuthIncrementDuration[i] = incrementDuration;
            totalTimeFraction += incrementDuration;
            float incrementPerc = (float)Gilbert.Rand.NextDouble();
            progressBarAuthIncrementPercentage[i] = incrementPerc;
            totalPercentageFraction += incrementPerc;
        }

        // Normalize percentages to the configured maximum
        totalPercentageFraction /= SettingsStore.GetFloat("splash.progress_bar_max");
        for (int i = 0; i < progressBarChangeAmountsCount; ++i)
        {
            // Durations are scaled to sum to TIME_UNTIL_GUARANTEED_FULL_PROGRESS_BAR, e.g. raw 0.2
            // and 0.3 are multiplied by 20 to give 4 s and 6 s.
            progressBarAuthIncrementDuration[i] *= TIME_UNTIL_GUARANTEED_FULL_PROGRESS_BAR / totalTimeFraction;
            progressBarAuthIncrementPercentage[i] /= totalPercentageFraction;
        }

        progressBarCurAuthPercent = 0;
    }

    /// <summary>
    /// Starts incrementing the progress bar to whatever point and to the last segment we defined
    /// </summary>
    private void StartProgressBarAnimations()
    {
        // Prevents a second coroutine when the Authenticating state is entered again.
        if (progressBarAuthIncrementRoutine == null)
        {
            progressBarAuthIncrementRoutine = StartCoroutine(PeriodicallyIncreaseProgressBar());
        }
    }

    private void ResetProgressAnimationBar()
    {
        splashView.SetSliderPercent(0);
        progressBarCurAuthPercent = 0;
        KillProgressBarIncrementCoroutine();
    }

    // Callbacks
    private void AuthSuccess()
    {
        // Want to reset this variable here to avoid mutex violation on subsequent logins
        Millionaire.Instance.DeviceMutexViolated = false;

        // If we authenticated (Logged in)
        if (AuthenticationStore.AuthStatus == AuthenticationStore.AuthenticationStatus.Authenticated)
        {
            // Bulk update
            RemoteDataUpdater.BulkUpdate(activeSignOn, GameReadyFlow);

            //Fabric
            Fabric.Crashlytics.Crashlytics.SetUserIdentifier(AuthenticationStore.UserId);

            //Firebase
            Firebase.Analytics.FirebaseAnalytics.SetUserId(AuthenticationStore.UserId);

            // Sony Data Collection
            Sony.DataCollection.Init(AuthenticationStore.UserId, "YOUR_APP_ID", Application.version, BuildSettings.GetActiveEnvironment().SonyEnvironment);
            com.adjust.sdk.AdjustAttribution attribution = com.adjust.sdk.Adjust.getAttribution();
            // A null attribution is reported as organic; otherwise the campaign name is used.
            string channel = attribution == null ? "organic" : attribution.campaign;
            Sony.DataCollection.TrackAppInstall(channel);

            // Facebook connection is only tracked while this PlayerPrefs key is absent.
            if (FacebookManager.LoggedIn && !PlayerPrefs.HasKey("SONYDATA_FBCONNECTED"))
            {
                FacebookManager.FetchFbInfo(fbData => {
                    // Parses only a successful, non-cancelled response.
                    if (fbData != null && string.IsNullOrEmpty(fbData.Error) && !fbData.Cancelled)
                    {
                        IDictionary responseDictionary = Facebook.MiniJSON.Json.Deserialize(fbData.RawResult) as IDictionary;
                        // The non-generic IDictionary indexer returns null for a missing key, so
                        // absent fields become empty strings.
                        var email = responseDictionary["email"] != null ? responseDictionary["email"].ToString() : string.Empty;
                        var firstName = responseDictionary["first_name"] != null ? responseDictionary["first_name"].ToString() : string.Empty;
                        var lastName = responseDictionary["last_name"] != null ? responseDictionary["last_name"].ToString() : string.Empty;
                        Sony.DataCollection.TrackFacebookConnected(email, firstName, lastName);
                    }
                });
            }

			//Subscribe to language push topic
            if (!ABTests.IsActive("reduced_launch_new_users")) {
				Millionaire.Instance.PushNotifications.SubscribeToTopics(true, new List<string>() { SupportedLanguages.GetInfo(LocaleManager.LangKey).PushTopic } );
			}
            
        }
        else if (!Model.User.FirstTimePlaying())
        {
            // A returning player who is not authenticated still goes straight into the game.
            AuthenticationStore.UpdateAuthStateAfterSignIn();
            Millionaire.Instance.OnGameLoad();
            GameReadyFlow();
            return;
        }
        else // Not authenticated, but no account so allow guest login
        {
            UnknownUserFlow();
        }
    }

    private void AuthFailure()
    {
        // Restart if scene updates occurred
        if (Millionaire.Instance.ShouldForceUpdate)
        {
            // Stops the fake bar before leaving for the ForceUpdate scene.
            KillProgressBarIncrementCoroutine();
            TransitionToScene("ForceUpdate", LevelManager.TransitionScene.Loader);
        }
        // User was not trying to login (happens on app start when user already has local-ly stored credentials)
        else if (!activeSignOn)
        {
            // Covers a start with stored credentials. AuthSuccess then either loads the game for a
            // returning player or falls back to the unknown-user flow.
            AuthSuccess();
        }
        // User was trying to connect with FB; inform them if there was a connection error
        else
        {
            var confirmation = new ConfirmationModal.Data(TranslationStore.Get("auth.sign_in_error_title"), TranslationStore.Get("generic_error"));
            ShowConfirmationModal(confirmation);

            // Returns to PreAuth so the player can pick a login option again.
            UnknownUserFlow();
        }
    }
    
    private void AuthProvidersLoaded()
    {
        // If we have a user that was previously logged in (and may still be logged in).
        if (AuthenticationStore.AuthStatus != AuthenticationStore.AuthenticationStatus.Unauthenticated)
        {
            UpdateState(SplashView.State.Authenticating);
        }
        else // Brand new player
        {
            UnknownUserFlow();
        }
    }
    
    // Animations
    private void KillProgressBarIncrementCoroutine()
    {
        // Does nothing when no fake-bar coroutine is scheduled.
        if (progressBarAuthIncrementRoutine == null)
        {
            return;
        }
        this.Deschedule(progressBarAuthIncrementRoutine);
        progressBarAuthIncrementRoutine = null;
    }

    private IEnumerator PeriodicallyIncreaseProgressBar()
    {
        for (int i = 0; i < progressBarAuthIncrementDuration.Length; ++i)
        {
            yield return new WaitForSeconds(progressBarAuthIncrementDuration[i]);

            progressBarCurAuthPercent += progressBarAuthIncrementPercentage[i];
            splashView.SetSliderPercent(progressBarCurAuthPercent);
        }

        // Clearing the handle lets StartProgressBarAnimations run again and turns a later kill
        // into a no-op.
        progressBarAuthIncrementRoutine = null;
    }

    /// <summary>
    /// The loop has no exit and the coroutine is not stored, so it keeps running as long as this
    /// behaviour stays active.
    /// </summary>
    private IEnumerator UpdateProgressBarWithSceneLoading(float initialProgressBar)
    {
        var knownProgress = initialProgressBar;

        while (true)
        {
            yield return new WaitForEndOfFrame();

            // Keeps the progress moving towards 100% as we start the new scene loading
            var curProgressBarProgression = initialProgressBar + ((1f - initialProgressBar) * LevelManager.Instance.CurrentSceneLoadProgress);

            // The bar only ever moves forward, even if the reported load progress drops.
            if (knownProgress < curProgressBarProgression)
            {
                splashView.SetSliderPercent(curProgressBarProgression);
                knownProgress = curProgressBarProgression;
            }
        }
    }

    private void UpdateState(SplashView.State state)
    {
        splashView.UpdateState(state);

        switch (state)
        {
            case SplashView.State.PreAuth:
                // PreAuth empties the bar and stops the fake increments, so a later login starts
                // again from 0.
                ResetProgressAnimationBar();
                break;

            case SplashView.State.Authenticating:
                StartProgressBarAnimations();
                break;

            case SplashView.State.PostAuth:
                break;
        }
    }

    private void SetupTransitionToNextScene()
    {
        KillProgressBarIncrementCoroutine(); // We only want to start automatically incrementing the progress bar after auth has completed and a successful login is guaranteed, this includes send offline events
        StartCoroutine(UpdateProgressBarWithSceneLoading(progressBarCurAuthPercent)); // Keeps the progress bar continuing its growth while we start the new scene load

        // When FTUE version 4 is active and no game has been played yet, the lobby is skipped and
        // the game loads directly.
        string nextScene = FTUEManager.Version == 4 && PlayerStats.GetUserInstance().GameCount == 0 ? "Game" : "Lobby";
        TransitionToScene(nextScene, LevelManager.TransitionScene.Splash);
    }

    private void GameReadyFlow()
    {
        UpdateState(SplashView.State.PostAuth);
        // initialize all of our leaderboards.
        if (AuthenticationStore.IsAuthenticated)
        {
            LeaguesHelper.UpdateLeagues();
        }
        StartGame();
    }

    private void UnknownUserFlow()
    {
        UpdateState(SplashView.State.PreAuth);
        
        // Under this test, unknown users are signed in as guests automatically instead of waiting
        // on PreAuth.
        if (ABTests.IsActive("reduced_launch_new_users"))
        {
            TryGuestLogin();
        }
    }
}
