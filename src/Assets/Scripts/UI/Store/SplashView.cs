/*
 * Drives the splash screen through its pre-authentication, authenticating and post-authentication
 * states. Start creates the loading components, binds each login, legal and help button to raise
 * its event, and shows the app version. UpdateState then shows the login content only before
 * authentication and the loading components during and after it. It switches the progress bar's
 * cycling messages and the loading tips only when the state actually changes.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class SplashView : MonoBehaviour
{
  public enum State
  {
    PreAuth,
    Authenticating,
    PostAuth
  }

  [SerializeField] private GameObject preAuthContent = null;
  [SerializeField] private JButton guestButton = null;
  [SerializeField] private JButton facebookButton = null;
  [SerializeField] private JButton nativeButton = null;
  [SerializeField] private JButton termsOfServiceButton = null;
  [SerializeField] private JButton privacyPolicyButton = null;
  [SerializeField] private JButton helpButton = null;

  [SerializeField] private Utilities.PrefabInstantiator loadingComponentsInstantiator = null;

  [SerializeField] private Text appVersionId = null;

  private LoadingComponents loadingComponents;
  /// <summary>
  /// Last state applied; it starts as PreAuth, so a first UpdateState(PreAuth) stops nothing.
  /// </summary>
  private State curState;

  /// <summary>
  /// Requires Start to have run, since loadingComponents is created there.
  /// </summary>
  public void UpdateState(State state)
  {
    preAuthContent.SetActive(state == State.PreAuth);
    UpdateLoadingComponentsState(state);
  }

  public void SetSliderPercent(float percent)
  {
    // The bar was initialized with a maximum of 1000, so the argument is a fraction: 0.25 gives
    // 250, and the cast truncates 0.9999 to 999.
    var progressBarValue = (int)(percent * 1000.0f);
    loadingComponents.ProgressBar.SetProgress(progressBarValue);
  }

  private void Start()
  {
    InitializeLoadingComponents();

    guestButton.SetAction(EventManager.Action(EventKeys.GuestAuthButton));
    facebookButton.SetAction(EventManager.Action(EventKeys.FacebookAuthButton));
    nativeButton.SetAction(EventManager.Action(EventKeys.NativeAuthButton));
    termsOfServiceButton.SetAction(EventManager.Action(EventKeys.ShowTermsOfService));
    privacyPolicyButton.SetAction(EventManager.Action(EventKeys.ShowPrivacyPolicy));
    helpButton.SetAction(EventManager.Action(EventKeys.ContactSupport, new SupportModal.Data(false, null, null)));

    curState = State.PreAuth;

    appVersionId.text = string.Format(TranslationStore.Get("splash.version_id"), Application.version);
  }

  private void UpdateLoadingComponentsState(State state)
  {
    var isLoading = state == State.Authenticating || state == State.PostAuth;
    loadingComponents.gameObject.SetActive(isLoading);

    // Repeated calls with the same state only update visibility, so the cycling text and tips are
    // not restarted.
    if (curState != state) {
      switch (state) {
        case State.PreAuth:
          loadingComponents.ProgressBar.KillCyclingTextCoroutine();
          loadingComponents.LoadingTipDisplay.StopDisplay();
          break;

        case State.Authenticating:
          SetupProgressBarCycleText("splash");
          loadingComponents.LoadingTipDisplay.StartDisplay();
          break;

        case State.PostAuth:
          SetupProgressBarCycleText("loader");
          break;
      }
    }

    curState = state;
  }

  private void SetupProgressBarCycleText(string msgType)
  {
    List<string> progressMessages = new List<string>();
    // Keys are built from the prefix: with "splash" and a count of 3, the messages are
    // splash.progress_bar_text_0 to splash.progress_bar_text_2; a count of 0 gives an empty array.
    var messageCount = SettingsStore.GetInt(msgType + ".progress_bar_text_count");

    for (int i = 0; i < messageCount; ++i) {
      var loadMessageKey = msgType + ".progress_bar_text_" + i.ToString();
      var loadMessageText = (string)TranslationStore.Get(loadMessageKey);
      progressMessages.Add(loadMessageText);
    }

    var cyclePeriod = SettingsStore.GetFloat(msgType + ".progress_bar_text_update_period_seconds");
    loadingComponents.ProgressBar.SetCyclingText(progressMessages.ToArray(), cyclePeriod);
  }

  private void InitializeLoadingComponents()
  {
    loadingComponents = loadingComponentsInstantiator.Instantiate<LoadingComponents>();
    loadingComponents.InstantiateAll();
    loadingComponents.ProgressBar.Initialize(1000);
    loadingComponents.ProgressBar.SetProgress(0.0f);
    loadingComponents.LoadingTipDisplay.Initialize();
  }
}
