/*
 * Drives the home-view free-coins panel from the money pot. Initialize wires the clock to
 * CheckTime, listens for VIP and server-time changes, binds the collect action and draws once.
 * UpdateDisplay toggles the claimable and unclaimable panels on MoneyPot.IsReady, rebuilds the
 * gift box, and rebuilds the streak segments when the free_box_streak test is on. CheckTime
 * redraws as soon as the pot becomes ready. Collecting claims the pot and advances the streak in
 * one transaction, then opens the box view. OnEnable redraws only after Initialize has run.
 */
using View;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using Model;
using Utilities;

namespace View
{
  public class FreeCoins : EventListeningBehaviour
  {
    #region SerializeField
    [SerializeField]
    GameObject unclaimablePanel;
    [SerializeField]
    GameObject claimablePanel;
    [SerializeField]
    GameObject finalSegmentBackground;
    [SerializeField]
    MultiPrefabInstantiator progressSegmentInstantiator;
    [SerializeField]
    Text buttonText;
    [SerializeField]
    Text boxInfoText;
    [SerializeField]
    Text claimableBoxInfoText;
    [SerializeField]
    JButton collectButton;
    [SerializeField]
    SimpleClock clock;
    [SerializeField]
    PrefabInstantiator boxInstantiator;
    [SerializeField]
    GameObject vipBadge;
    #endregion

    #region Private
    GiftBoxAnimator giftBoxAnimator;
    bool isInitialized;
    List<FreeBoxProgressSegment> progressSegmentsList = new List<FreeBoxProgressSegment>();
    #endregion

    #region Members
    public void Initialize(string loggingLocation)
    {
      clock.Initialize(CheckTime);

      // The VIP badge is redrawn on every VIP status change; the bool argument is ignored.
      Listen(EventKeys.OnVipStatusChanged, (
       (bool vipActive) =>
      {
        UpdateVipBadge();
      }
        ));
      UpdateVipBadge();
      SetCollectAction(loggingLocation);
      UpdateDisplay();

      Listen(UtilitiesEventKeys.ServerTimeStateChange, ToggleClaimButtonOnServerStateChange);
      // This flag lets OnEnable skip redrawing until the clock and collect action exist.
      isInitialized = true;
    }

    public void UpdateDisplay()
    {
      bool isReady = MoneyPot.IsReady;

      buttonText.text = isReady ? TranslationStore.Get("free_coins.collect") : TranslationStore.Get("free_coins.getcoins");
      clock.gameObject.SetActive(!isReady);
      unclaimablePanel.SetActive(!isReady);
      claimablePanel.SetActive(isReady);
      collectButton.Interactable = isReady;
      collectButton.SetActive(isReady);

      // The box is rebuilt on every redraw, which replaces giftBoxAnimator, so it must run before
      // the peek animation below.
      InstantiateBox();
      giftBoxAnimator.PlayBoxPeekRightAnimation(isReady);
      // These default texts come before InstantiateSegments, which overwrites them with the super
      // box text on the final segment.
      boxInfoText.text = TranslationStore.Get("free_mystery_box.info");
      claimableBoxInfoText.text = TranslationStore.Get("free_mystery_box.info");

      if (ABTests.IsActive("free_box_streak"))
      {
        InstantiateSegments();
      }

      if (isReady)
      {
        clock.StopTicking();
      }
      else
      {
        clock.StartTicking();
      }
    }

    /// <summary>
    /// Gets the time remaining until the money pot can be collected again.
    /// </summary>
    /// <returns>The amount of time left to claim the daily free coins.</returns>
    public TimeSpan CheckTime()
    {
      if (MoneyPot.IsReady)
      {
        // Once the pot is ready, the redraw stops the clock and zero is returned.
        UpdateDisplay();
        return TimeSpan.Zero;
      }

      return MoneyPot.TimeRemaining;
    }
    #endregion

    #region Methods
    void SetCollectAction(string claimLocation)
    {
      collectButton.SetAction(() =>
      {
        // Without server time, and outside the FTUE, the offline modal is shown instead of
        // claiming.
        if (!SystemTime.HasServerTime && !FTUEManager.IsActive())
        {
          EventManager.Trigger(EventKeys.ShowOfflineModal, new OfflineModal.Data("bank_button"));
          return;
        }
        MillionaireLogger.Instance.UIEvent("free_gift_collect_button_click", new EventData().SetQuantity(1));
        GrantedRewards grantedRewards = null;
        using (Transaction tx = new Transaction())
        {
          // The claim and the streak increment share one transaction committed together. The
          // streak advances even when the claim returns null; the bonus is attached only to real
          // rewards.
          if (ABTests.IsActive("free_box_streak"))
          {
            grantedRewards = MoneyPot.Claim(Millionaire.Instance.User, FreeGiftboxStreak.Instance.CurrentBoxReference, claimLocation);
            var streakBonus = FreeGiftboxStreak.Instance.IncrementProgress();
            if (grantedRewards != null)
            {
              grantedRewards.SetGiftBoxStreakBonus(streakBonus);
            }
          }
          else
          {
            grantedRewards = MoneyPot.Claim(Millionaire.Instance.User, null, claimLocation);
          }
          tx.Commit();
        }

        if (grantedRewards != null)
        {
          EventManager.Trigger(EventKeys.ShowBoxOpenView, new BoxOpenView.Data(grantedRewards));
        }

        UpdateDisplay();
      });
    }

    /// <summary>
    /// Instantiate the appropriate box.
    /// </summary>
    void InstantiateBox()
    {
      boxInstantiator.DestroyObject();
      Box box = boxInstantiator.Instantiate<Box>();
      // With the streak test on, the box follows the current streak box reference; otherwise it is
      // the basic box.
      string boxRef = ABTests.IsActive("free_box_streak") ? FreeGiftboxStreak.Instance.CurrentBoxReference : "basic";
      box.Initialize(boxRef);

      giftBoxAnimator = box.GetComponent<GiftBoxAnimator>();
    }

    void InstantiateSegments()
    {
      progressSegmentInstantiator.DestroyAllObjects();
      progressSegmentsList.Clear();
      int totalSegments = FreeGiftboxStreak.Instance.CurrentStreakBonus.Streak;
      int progress = FreeGiftboxStreak.Instance.Streak;

      // The final segment is the one claim left before the streak bonus; for example, a streak of
      // 5 with progress 4.
      bool isFinalSegment = (totalSegments - progress) == 1;
      finalSegmentBackground.SetActive(isFinalSegment);
      if (isFinalSegment)
      {
        boxInfoText.text = TranslationStore.Get("super_mystery_box.info");
        claimableBoxInfoText.text = TranslationStore.Get("super_mystery_box.info");
      }
      for (int i = 0; i < totalSegments; i++)
      {
        FreeBoxProgressSegment newSegment = progressSegmentInstantiator.InstantiateOneOfMany<FreeBoxProgressSegment>();
        // Segments below progress are filled, the one at progress is filled and animated, and
        // later ones are empty. With a total of 5 and progress 2, segments 0 and 1 are filled, 2
        // animates, and 3 and 4 are empty. All segments use the final-style image on the final
        // claim.
        newSegment.UpdateFill(isFinalSegment, i > progress, i == progress);
        progressSegmentsList.Add(newSegment);
      }
    }

    void UpdateVipBadge()
    {
      vipBadge.gameObject.SetActive(VIPBenefitsHelper.EligibleForFasterFreeBox);
    }

    void OnEnable()
    {
      if (isInitialized)
      {
        UpdateDisplay();
      }
    }

    void ToggleClaimButtonOnServerStateChange()
    {
      // The claim button is interactable only while server time is available.
      collectButton.Interactable = SystemTime.HasServerTime;
    }
    #endregion
  }
}
