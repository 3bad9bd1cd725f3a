/*
 * Shows a connection-error modal that lets the user retry authentication, swapping its content and
 * title as each attempt goes from offline to connecting to success or failure. Retries do a full
 * re-authentication when the user is not authenticated, and otherwise a token refresh. What
 * happens on close depends on the last state: a successful full re-auth fires the re-auth event,
 * and any other outcome runs the caller's callback.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class OfflineModal : GenericModal {
  [SerializeField] private JButton connectButton;
  [SerializeField] private JButton tryAgainButton;
  [SerializeField] private JButton closeButton;
  /// <summary>
  /// Indexed by State's numeric value, so entries must follow the enum's order: Offline 0,
  /// Connecting 1, Success 2, Failure 3.
  /// </summary>
  [SerializeField] private GameObject[] stateContent;
  [SerializeField] private Text title;

  private bool attemptReAuth;
  private bool fireReAuthTrigger;

  private string source;
  private UnityAction onComplete;

  private enum State { Offline, Connecting, Success, Failure }

  public struct Data {
    public readonly string Source;
    public readonly UnityAction OnComplete;

    public Data(string source, UnityAction onComplete = null) {
      Source = source;
      OnComplete = onComplete;
    }
  }

  public void Initialize(Data data) {
    source = data.Source;
    onComplete = data.OnComplete;

    // The branch runs after dismissal and reads fireReAuthTrigger at that moment, so the latest
    // state decides which action fires.
    SetCloseAndBackButtonAction(() => Dismiss(() => {
      if (fireReAuthTrigger) { EventManager.Trigger(EventKeys.OnReAuth, false); }
      else { onComplete.SafeInvoke(); }
    }));

    connectButton.SetAction(AttemptToReAuth);
    tryAgainButton.SetAction(AttemptToReAuth);

    UpdateState(State.Offline);

    VelrilixServices.SingletonMonoBehaviour<MillionaireLogger>.Instance.UIEvent("connection_error_appear", new EventData()
      .SetSource(source)
    );
  }

  private void AttemptToReAuth() {
    UpdateState(State.Connecting);

    AuthenticationStore.InvalidateAuthToken(false);
    // Checked after invalidating the token: a user who is no longer authenticated needs a full
    // re-auth, otherwise a refresh is enough.
    attemptReAuth = !AuthenticationStore.IsAuthenticated;
    if (attemptReAuth) {
      AuthenticationStore.ReattemptAuth(
        () => UpdateState(State.Success),
        () => UpdateState(State.Failure)
      );
    } else {
      AuthenticationStore.RefreshAuthToken((status) => {
        // Any refresh status other than Refreshed counts as failure.
        UpdateState(status == AuthenticationStore.AuthRefreshStatus.Refreshed ? State.Success : State.Failure);
      });
    }
  }

  private void UpdateState(State state) {
    for (int i = 0; i < stateContent.Length; i++) {
      stateContent[i].SetActive((int) state == i);
    }

    // While connecting, both the close button and the back button are blocked, since the modal is
    // then NotDismissable.
    closeButton.SetActive(state != State.Connecting);
    Dismissability = state != State.Connecting ? ModalDismissability.Dismissable : ModalDismissability.NotDismissable;

    // Recomputed on every change, so a new Connecting state clears a previous success.
    fireReAuthTrigger = attemptReAuth && state == State.Success;

    // The title key is built from the state's name, so each State value needs a matching
    // translation entry.
    title.text = TranslationStore.Get("offline_modal.title." + state.ToString().Underscore());

    if (state == State.Success) {
      VelrilixServices.SingletonMonoBehaviour<MillionaireLogger>.Instance.UIEvent("connection_results_appear", new EventData()
        .SetSource(source)
        .SetStatus("success")
      );
    } else if (state == State.Failure) {
      VelrilixServices.SingletonMonoBehaviour<MillionaireLogger>.Instance.UIEvent("connection_results_appear", new EventData()
        .SetSource(source)
        .SetStatus("fail")
      );
    }
  }
}
