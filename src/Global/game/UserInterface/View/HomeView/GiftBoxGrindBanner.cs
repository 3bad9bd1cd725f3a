/*
 * Shows the gift-box grind banner in one of two states. When claimable, it uses the claimable
 * frame and coin decor, and shows either the collect button or a progress bar depending on
 * allowClaimIfPossible. Otherwise it shows the progress bar while a grind runs, or a cooldown
 * timer between grinds. The timer's callback starts the next grind once the cooldown ends. A
 * GiftBoxCollectRewards event redraws the banner. Initialize stores its flags before drawing,
 * because SetUpClaimablePanels reads them.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Model;
using Utilities;
using View;

namespace View
{
  public class GiftBoxGrindBanner : EventListeningBehaviour
  {
    #region SerializeField
    [SerializeField, Header("Shared Content")]
    Image bannerFrame;
    [SerializeField]
    JButton infoButton;
    [SerializeField]
    Text descriptionText;
    // Unclaimed States
    [SerializeField, Header("Unclaimed Content")]
    Sprite unclaimableFrame;
    [SerializeField]
    ProgressBar progressBar;
    [SerializeField]
    SimpleClock cooldownTimer;
    [SerializeField]
    Color unclaimedDescriptionColor;
    // Claimed States
    [SerializeField, Header("Claimed Content")]
    Sprite claimableFrame;
    [SerializeField]
    JButton collectButton;
    [SerializeField]
    GameObject coinsDecor;
    [SerializeField]
    Color claimedDescriptionColor;
    // Box content
    [SerializeField, Header("Box Content")]
    PrefabInstantiator boxInstantiator;
    #endregion

    #region Private
    GiftBoxAnimator giftBoxAnimator;
    bool allowShowInfoModal;
    bool allowClaimIfPossible;
    #endregion

    #region Methods
    public void Initialize(bool allowShowInfoModal, bool allowClaimIfPossible)
    {
      this.allowShowInfoModal = allowShowInfoModal;
      this.allowClaimIfPossible = allowClaimIfPossible;
      UpdateDisplay();
    }

    public void UpdateDisplay()
    {
      UpdateBoxDisplay();
      SetUpClaimablePanels(GiftBoxGrind.IsCompleted);
    }

    /// <summary>
    /// Sets the progress bar to a certain amount, useful for demos.
    /// </summary>
    /// <param name="progressMade">The amount of progress the player has made.</param>
    public void OverrideProgressMade(int progressMade)
    {
      // Demo overrides switch to the claimable state at MaxProgress; for example, with a maximum
      // of 10, passing 10 or more shows the claimable panels.
      bool maxProgressReached = progressMade >= GiftBoxGrind.MaxProgress;
      SetUpClaimablePanels(maxProgressReached);
      progressBar.SetProgress(progressMade);
    }

    /// <summary>
    /// Animate to progress made along when tweening from one value to another.
    /// </summary>
    /// <param name="progressMade">The amount of progress the player has made.</param>
    /// <param name="duration">The duration of the tween animation.</param>
    public void AnimateToProgressMade(int progressMade, float duration, UnityEngine.Events.UnityAction onComplete = null)
    {
      // This only tweens the bar; it doesn't switch between the claimable and unclaimable panels.
      progressBar.AnimateProgress(progressMade, duration, onComplete);
    }
    #endregion

    #region Private
    void UpdateBoxDisplay()
    {
      boxInstantiator.DestroyObject();
      Box box = boxInstantiator.Instantiate<Box>();
      box.Initialize("grind");

      giftBoxAnimator = box.GetComponent<GiftBoxAnimator>();
      // The box peeks while the grind is completed.
      giftBoxAnimator.PlayBoxPeekRightAnimation(GiftBoxGrind.IsCompleted);
    }

    void SetUpClaimablePanels(bool claimable)
    {
      bannerFrame.sprite = claimable ? claimableFrame : unclaimableFrame;
      if (claimable)
      {
        descriptionText.color = claimedDescriptionColor;
        SetUpInfoButton(false);
        // If claiming isn't allowed, the full progress bar is shown in place of the collect
        // button.
        ToggleCollectButton(allowClaimIfPossible);
        ToggleProgressBar(!allowClaimIfPossible);
        ToggleCooldownTimer(false);
        coinsDecor.SetActive(true);
      }
      else
      {
        descriptionText.color = unclaimedDescriptionColor;
        SetUpInfoButton(allowShowInfoModal);
        ToggleCollectButton(false);
        // Exactly one of the progress bar or the cooldown timer is visible, chosen by whether a
        // grind is in progress.
        ToggleProgressBar(GiftBoxGrind.GrindInProgress);
        ToggleCooldownTimer(!GiftBoxGrind.GrindInProgress);
        coinsDecor.SetActive(false);
      }
    }

    void SetUpInfoButton(bool interactable)
    {
      infoButton.Interactable = interactable;
      if (interactable)
      {
        // The info action is bound only while the button is interactable and is removed otherwise.
        infoButton.SetAction(() => EventManager.Trigger(EventKeys.ShowGiftBoxGrindInfoModal));
      }
      else
      {
        infoButton.RemoveActions();
      }
    }

    void ToggleCollectButton(bool active)
    {
      collectButton.SetActive(active);
      if (!active)
      {
        return;
      }
      collectButton.SetAction(OnCollectButton);
      // A listener is registered whenever the collect button is shown, and it redraws the banner
      // when grind rewards are collected.
      Listen<GrantedRewards>(EventKeys.GiftBoxCollectRewards, (_) =>
        {
          UpdateDisplay();
        });
    }

    void ToggleProgressBar(bool active)
    {
      progressBar.gameObject.SetActive(active);
      if (!active)
      {
        return;
      }

      // The bar's maximum is set before its current progress.
      progressBar.Initialize(GiftBoxGrind.MaxProgress);
      progressBar.SetProgress(GiftBoxGrind.ProgressMade);
    }

    void ToggleCooldownTimer(bool active)
    {
      cooldownTimer.gameObject.SetActive(active);
      if (!active) { return; }

      cooldownTimer.Initialize(UpdateCooldownTime);
      cooldownTimer.StartTicking();
    }

    TimeSpan UpdateCooldownTime()
    {
      // While the cooldown runs with no grind in progress, the remaining time is returned. After
      // that, the view swaps to the progress bar, stops the timer and begins the grind.
      if (!GiftBoxGrind.GrindInProgress && GiftBoxGrind.InCooldownForNextGrind)
      {
        return GiftBoxGrind.CooldownEndTime - SystemTime.Now;
      }
      // Once it's time to start a grind, refresh the display if the grind is ready.
      // This should happen when opening up the Home View for the first time during the day.
      ToggleProgressBar(true);
      ToggleCooldownTimer(false);
      GiftBoxGrind.BeginGrindIfNecessary();

      return GiftBoxGrind.CooldownEndTime - SystemTime.Now;
    }

    void OnCollectButton()
    {
      // When claiming isn't allowed, the click is logged as not_ready with the current progress,
      // and nothing is collected.
      if (!allowClaimIfPossible)
      {
        MillionaireLogger.Instance.UIEvent(
        "grind_box_click",
        new EventData().SetStatus("not_ready").SetAmountBeforeEvent(GiftBoxGrind.ProgressMade));
        return;
      }

      if (!SystemTime.HasServerTime)
      {
        // Without server time, the offline modal is shown and nothing is collected.
        EventManager.Trigger(EventKeys.ShowOfflineModal, new OfflineModal.Data("giftbox_grind"));
        return;
      }

      MillionaireLogger.Instance.UIEvent(
        "grind_box_click",
        new EventData().SetStatus("ready").SetAmountBeforeEvent(GiftBoxGrind.ProgressMade));

      GiftBoxGrind.CollectGiftBoxIfPossible(Millionaire.Instance.User);
    }
    #endregion
  }
}
