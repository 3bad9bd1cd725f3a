/*
 * Presents a reward in a modal and plays a claim sequence when the player taps the claim button,
 * the overlay, or close/back. The claim hides the claim button and asks the obtain-rewards view to
 * animate the rewards from the displayed item. That view calls back before its post animations and
 * again when it is done. If post animations will play, the modal dismisses at once and runs
 * OnComplete only at the end; otherwise it closes after a short delay and runs OnComplete once
 * hidden. While the modal is shown, the top bar switches to the claimed currency, and it is
 * restored on hide.
 */
using System;
using Model;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Utilities;
using View;

public class ItemClaimModal: GenericModal {

  public struct Data {
    public readonly string Title;
    public readonly GrantedRewards GrantedRewards;
    public readonly string Description;
    public readonly string ButtonLabel;
    public readonly Func<long, string> TextFormatter;
    public readonly UnityAction OnComplete;
    /// <param name="title">The title that will be displayed on the modal.</param>
    /// <param name="grantedRewards">The rewards that will be granted when clicking on the claim button.</param>
    /// <param name="description">If specified, this will replace the small line of text that explains that the player is
    /// about to earn the following reward(s).</param>
    /// <param name="buttonLabel">If specified, this will replace the text in the claim button.</param>
    /// <param name="onComplete">An action to execute after the rewards have been claimed.</param>
    public Data(string title, GrantedRewards grantedRewards, string description = null, string buttonLabel = null, Func<long, string> textFormatter = null, UnityAction onComplete = null) {
      Title = title;
      GrantedRewards = grantedRewards;
      Description = description;
      ButtonLabel = buttonLabel;
      TextFormatter = textFormatter;
      OnComplete = onComplete;
    }
  }

  /// <summary>
  /// If the claim animation ran longer than this many seconds, the modal closes at once instead of
  /// waiting CLOSE_DELAY_AFTER_CLAIM.
  /// </summary>
  private const float MAX_ANIMATION_TIME_FOR_CLOSE_DELAY = 3f;
  private const float CLOSE_DELAY_AFTER_CLAIM = 0.55f;

  [SerializeField] MultiPrefabInstantiator flyingCurrencyInstantiator;
  [SerializeField] TweenAnimator tweenAnimator;
  [SerializeField] ItemAmountDisplay rewardDisplay;
  [SerializeField] JButton overlayButton;
  [SerializeField] JButton claimButton;
  [SerializeField] Text title;
  [SerializeField] Text rewardDescription;
  [SerializeField] Text claimButtonText;

  private Data data;

  /// <summary>
  /// The displayed item is the first entry of the total granted items, so GrantedRewards must hold
  /// at least one item, and any further items are not shown here.
  /// </summary>
  private Model.ItemAmount Item { get { return data.GrantedRewards.GrantedItems.Total.AsItemAmountsList().First(); } }

  private DateTime claimAnimationStartTime;
  private bool dismissedEarly = false;

  public void Initialize(Data data) {
    this.data = data;
    // Reset so that a reused instance does not keep the flag from an earlier claim.
    dismissedEarly = false;

    title.text = data.Title;
    rewardDescription.text = !string.IsNullOrEmpty(data.Description) ? data.Description : TranslationStore.Get("item_claim_modal.you_earned");
    claimButtonText.text = !string.IsNullOrEmpty(data.ButtonLabel) ? data.ButtonLabel : TranslationStore.Get("claim");

    rewardDisplay.Initialize(Item, data.TextFormatter);

    claimButton.SetAction(AnimateClaim);
    overlayButton.SetAction(AnimateClaim);
    SetCloseAndBackButtonAction(AnimateClaim);
  }

  protected override void OnShowComplete() {
    base.OnShowComplete();
    ConfigureTopBar();
    claimButton.Interactable = true;
    claimButton.gameObject.SetActive(true);
    overlayButton.Interactable = true;
  }

  protected override void OnHideComplete() {
    ReturnTopBarToPreviousState();
  }

  private void AnimateClaim() {
    AnimateHideClaimButton();

    claimAnimationStartTime = SystemTime.Now;
    EventManager.Trigger(EventKeys.ShowObtainRewardsView, new ObtainRewardsView.Data(data.GrantedRewards, AfterAnimateClaim, BeforeShowPostAnimations, rewardDisplay.ItemRectTransform), true);
  }

  private void BeforeShowPostAnimations(bool postAnimationsWillPlay) {
    if (!postAnimationsWillPlay) return;
    dismissedEarly = true;
    Dismiss();
  }

  private void AfterAnimateClaim() {
    // An early dismissal already closed the modal in BeforeShowPostAnimations, so only the
    // completion callback remains. Otherwise the elapsed time decides: an animation of 1.2 s
    // schedules the close 0.55 s later, while one of 3.5 s closes immediately.
    if (dismissedEarly) { data.OnComplete.SafeInvoke(); return; }
    UnityAction closeModal = delegate { Dismiss(delegate { data.OnComplete.SafeInvoke(); }); };

    if ((SystemTime.Now - claimAnimationStartTime).TotalSeconds > MAX_ANIMATION_TIME_FOR_CLOSE_DELAY) {
      closeModal();
    } else {
      this.Schedule(CLOSE_DELAY_AFTER_CLAIM, closeModal);
    }
  }

  private void AnimateHideClaimButton() {
    claimButton.Interactable = false;
    overlayButton.Interactable = false;
    tweenAnimator.PlayAnimationByName("hide_claim_button", null, null, () => claimButton.gameObject.SetActive(false));
  }

  private void ConfigureTopBar() {
    // Only currency rewards change the top bar; other item types leave it untouched.
    if (this.Item.Item.Type != Model.Item.Types.Currency) return;
    if (GameTopBarHelper.Applicable) GameTopBarHelper.OverrideTopBarConfigurationToShowCurrency(this.Item.ItemReference);
  }

  private void ReturnTopBarToPreviousState() {
    if (GameTopBarHelper.Applicable) GameTopBarHelper.ReturnToConfigurationForLastViewState();
  }
}
