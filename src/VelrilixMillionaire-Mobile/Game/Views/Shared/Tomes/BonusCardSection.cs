/*
 * Offers the player a bonus card, obtained by watching a rewarded ad or paying hard currency, or
 * else discarded. Show stores the caller's Data, configures the enabled buttons and plays the
 * intro, with the buttons disabled until it ends. Getting the card calls the caller's grant and
 * reveal callbacks in sequence. Both that path and discard end in FinishAndHide, which calls
 * OnComplete and deactivates the section.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

public class BonusCardSection : MonoBehaviour {
  [SerializeField] private BonusCardSectionAnimator animator;
  [SerializeField] private RewardedAdButton adButton;
  [SerializeField] private JButton hardCurrencyPurchaseButton;
  [SerializeField] private JButton discardButton;

  private Data data;

  private const string TOP_BAR_BRING_FORWARD_REASON = "bonus_card_section";

  public void Show(Data data) {
    this.data = data;
    // With neither button enabled, the section is skipped: OnComplete runs right away and nothing
    // is shown.
    if (!this.data.AdButtonEnabled && !this.data.HardCurrencyButtonEnabled) {
      this.data.OnComplete.Invoke();
      return;
    }

    InitializeAdButton();
    InitializeHardCurrencyPurchaseButton();
    InitializeDiscardButton();
    // Buttons stay disabled until the intro animation ends, so nothing can be tapped
    // mid-animation.
    SetInteractivityEnabled(false);
    BeginIntroAnimation();
  }

  private void InitializeAdButton() {
    if (!data.AdButtonEnabled) {
      adButton.gameObject.SetActive(false);
      return;
    }

    adButton.gameObject.SetActive(true);
    adButton.Initialize(placementReference: "extra_card", location: "box_bonus_card", onAdViewed: GrantBonusCardAndBeginRevealFlow);
  }

  private void InitializeHardCurrencyPurchaseButton() {
    if (!data.HardCurrencyButtonEnabled) {
      hardCurrencyPurchaseButton.gameObject.SetActive(false);
      return;
    }

    hardCurrencyPurchaseButton.Label.text = TextFormatter.Cash(data.HardCurrencyCost);
    hardCurrencyPurchaseButton.gameObject.SetActive(true);
    hardCurrencyPurchaseButton.SetAction(AttemptToPurchaseWithHardCurrency);
  }

  private void InitializeDiscardButton() {
    discardButton.SetAction(Discard);
  }

  private void BeginIntroAnimation() {
    gameObject.SetActive(true);
    animator.PlayIntroAnimation(OnIntroComplete);
  }

  private void OnIntroComplete() {
    SetInteractivityEnabled(true);
    TopBar.UpdateValues(animate: false);

    if (data.HardCurrencyButtonEnabled) {
      // The top bar's hard currency display is brought forward under this section's reason, and
      // the reveal and discard paths send it back.
      TopBar.BringFront("hard_currency", TOP_BAR_BRING_FORWARD_REASON);
    }
  }

  private void AttemptToPurchaseWithHardCurrency() {
    // The top bar is refreshed and kept in front whether or not the purchase succeeded; only
    // success grants the card.
    data.AttemptToPurchaseWithHardCurrency((success) => {
      TopBar.UpdateValues(animate: false);

      TopBar.BringFront("hard_currency", TOP_BAR_BRING_FORWARD_REASON);
      if (success == false) {
        return;
      }

      GrantBonusCardAndBeginRevealFlow();
    });
  }

  private void GrantBonusCardAndBeginRevealFlow() {
    GrantedRewards grantedRewards = data.GrantBonusCard();
    // The reveal flow runs in order: the reveal intro animation, then the caller's reveal of the
    // granted card, then FinishAndHide.
    ActionQueue sequence = new ActionQueue();
    sequence.Enqueue(resume =>
      animator.PlayRevealIntroAnimation(resume));

    sequence.Enqueue(resume =>
      data.RevealBonusCard(grantedRewards, resume));

    sequence.EnqueueImmediateConsuming(FinishAndHide);
    SetInteractivityEnabled(false);

    TopBar.SendBack("hard_currency", TOP_BAR_BRING_FORWARD_REASON);

    sequence.Start();
  }

  private void Discard() {
    SetInteractivityEnabled(false);

    TopBar.SendBack("hard_currency", TOP_BAR_BRING_FORWARD_REASON);

    animator.PlayDiscardAnimation(FinishAndHide);
  }

  private void FinishAndHide() {
    data.OnComplete.SafeInvoke();
    gameObject.SetActive(false);
  }

  private void SetInteractivityEnabled(bool allowInteractivity) {
    // The ad button is only touched when enabled, because InitializeAdButton skips initializing it
    // otherwise.
    if (data.AdButtonEnabled) {
      adButton.ForceNotInteractable = !allowInteractivity;
    }
    hardCurrencyPurchaseButton.Interactable = allowInteractivity;
    discardButton.Interactable = allowInteractivity;
  }

  /// <summary>
  /// Holds the caller-supplied configuration and callbacks; AttemptToPurchaseWithHardCurrency
  /// receives a callback that must be given the purchase result.
  /// </summary>
  public struct Data {
    public readonly bool AdButtonEnabled;
    public readonly bool HardCurrencyButtonEnabled;
    public readonly UnityAction<UnityAction<bool>> AttemptToPurchaseWithHardCurrency;
    public readonly int HardCurrencyCost;
    public readonly Func<GrantedRewards> GrantBonusCard;
    public readonly UnityAction<GrantedRewards, UnityAction> RevealBonusCard;
    public readonly UnityAction OnComplete;

    public Data(bool adButtonEnabled, bool hardCurrencyButtonEnabled, UnityAction<UnityAction<bool>> attemptToPurchaseWithHardCurrency, int hardCurrencyCost,
        Func<GrantedRewards> grantBonusCard, UnityAction<GrantedRewards, UnityAction> revealBonusCard, UnityAction onComplete) {
      AdButtonEnabled = adButtonEnabled;
      HardCurrencyButtonEnabled = hardCurrencyButtonEnabled;
      AttemptToPurchaseWithHardCurrency = attemptToPurchaseWithHardCurrency;
      HardCurrencyCost = hardCurrencyCost;
      GrantBonusCard = grantBonusCard;
      RevealBonusCard = revealBonusCard;
      OnComplete = onComplete;
    }
  }
}
