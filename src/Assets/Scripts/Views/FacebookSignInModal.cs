/*
 * Shows a modal that asks the player to sign in with Facebook, in either a default layout or a
 * phone-friend layout chosen by the data passed to Initialize. Initialize stores that data and
 * wires the buttons. Each show calls UpdateView, which sets the sections, images, perks and texts
 * from the stored style, the current Facebook authentication state and the friend-expert count.
 * While the modal is shown it listens for auth updates, and once the player is fully authenticated
 * the OnSignIn callback runs and the modal dismisses itself. Initialize must run before the modal
 * is shown, because BeforeShow reads the stored data.
 */
using Model;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class FacebookSignInModal: GenericModal {

  public struct Data {
    public UnityAction OnSignIn; // Called when the player has authenticated and is dismissing the modal
    public bool PhoneFriendStyle;

    public Data(bool phoneFriendStyle, UnityAction onSignIn = null) {
      OnSignIn = onSignIn;
      PhoneFriendStyle = phoneFriendStyle;
    }
  }

  [SerializeField] JButton signInButton;
  [SerializeField] JButton inviteButton;

  [SerializeField] Text modalTitleText;
  [SerializeField] Text perkTitleText;
  [SerializeField] Text friendCountText;

  [SerializeField] GameObject defaultModalImage;
  [SerializeField] GameObject inviteModalImage;

  [SerializeField] GameObject defaultInfoSection;
  [SerializeField] GameObject phoneFriendConnectInfoSection;
  [SerializeField] GameObject phoneFriendInviteInfoSection;
  [SerializeField] GameObject phoneFriendInviteMoreInfoSection;

  [SerializeField] GameObject useKnowledgePerk;
  [SerializeField] GameObject invitePerk;
  [SerializeField] GameObject saveProgressPerk;

  /// <summary>
  /// Returning false keeps this modal visible when another modal opens on top of it.
  /// </summary>
  public override bool HideWhenOtherModalShowsOnTop { get { return false; } }

  /// <summary>
  /// Set by Initialize and read by the button actions, UpdateView and OnAuthUpdate.
  /// </summary>
  private Data data;

  public void Initialize(FacebookSignInModal.Data data) {
    this.data = data;

    SetCloseAndBackButtonAction(Dismiss);

    // The sign-in button only starts the provider sign-in; the modal closes later, in
    // OnAuthUpdate, once an auth update reports full authentication.
    signInButton.SetAction( delegate {
      if (this.data.PhoneFriendStyle) {
      MillionaireLogger.Instance.UIEvent("fb_login_button_click_friend_expert_benefits_modal");
      }
      StandAloneAuthHelper.SignIn(FacebookManager.AuthProvider);
    });

    inviteButton.SetAction( delegate {
      MillionaireLogger.Instance.UIEvent("friend_expert_benefits_modal_invite_friend_button_click");
      NativeSharingManager.Share("facebookmodal", MillionaireLogger.Instance.LogNativeShareResult, string.Empty);
    });

  }

  protected override void BeforeHide() {
    // Pairs with the Listen in BeforeShow, so auth updates are only handled while the modal is
    // showing.
    Ignore(EventKeys.AuthUpdate);
  }

  protected override void BeforeShow() {
    Listen(EventKeys.AuthUpdate, OnAuthUpdate);

    UpdateView();
  }

  private void UpdateView() {
    bool phoneFriendStyle = data.PhoneFriendStyle;
    bool authenticated = AuthenticationStore.FullyAuthenticatedWith(FacebookManager.AuthProvider);
    int facebookFriendCount = FriendExpertManager.Count;

    if (phoneFriendStyle) {
      //Logs whenever the modal appears
      MillionaireLogger.Instance.UIEvent("fb_login_button_click_friend_expert_benefits_modal");

      // Exactly one of the three phone-friend sections is active: connect when not signed in,
      // otherwise invite when there are no friend experts and invite-more when there are. For
      // example, a signed-in player with 3 friends sees invite-more and a count of 3.
      phoneFriendConnectInfoSection.SetActive(!authenticated);
      phoneFriendInviteInfoSection.SetActive(authenticated && facebookFriendCount == 0);
      phoneFriendInviteMoreInfoSection.SetActive(authenticated && facebookFriendCount > 0);

      inviteButton.SetActive(authenticated);
      signInButton.SetActive(!authenticated);
      inviteModalImage.SetActive(authenticated);
      defaultModalImage.SetActive(!authenticated);

      defaultInfoSection.SetActive(false);

      useKnowledgePerk.SetActive(true);
      invitePerk.SetActive(true);
      saveProgressPerk.SetActive(false);

      friendCountText.text = facebookFriendCount.ToString();
      perkTitleText.text = authenticated ? TranslationStore.Get("facebook_sign_in_modal.perk_title_two") : TranslationStore.Get("facebook_sign_in_modal.perk_title_one");
      modalTitleText.text = authenticated ? TranslationStore.Get("facebook_sign_in_modal.title_invite") : TranslationStore.Get("facebook_sign_in_modal.title_connect");
    } else { //Default friend expert modal style
      //Logs whenever the modal appears
      MillionaireLogger.Instance.UIEvent("fb_benefits_modal_appear");

      inviteButton.SetActive(false);
      signInButton.SetActive(true);
      inviteModalImage.SetActive(false);
      defaultModalImage.SetActive(true);

      defaultInfoSection.SetActive(true);
      phoneFriendConnectInfoSection.SetActive(false);
      phoneFriendInviteInfoSection.SetActive(false);
      phoneFriendInviteMoreInfoSection.SetActive(false);

      useKnowledgePerk.SetActive(ABTests.IsActive("phone_friend_expert"));
      invitePerk.SetActive(false);
      saveProgressPerk.SetActive(true);

      perkTitleText.text = TranslationStore.Get("facebook_sign_in_modal.perk_title_one");
      modalTitleText.text = TranslationStore.Get("facebook_sign_in_modal.title");
    }
  }

  private void OnAuthUpdate() {
    if (AuthenticationStore.FullyAuthenticatedWith(FacebookManager.AuthProvider)) {
      data.OnSignIn.SafeInvoke();
      Dismiss();
    }
  }
}
