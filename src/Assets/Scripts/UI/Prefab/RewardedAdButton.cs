/*
 * Keeps a rewarded-ad button in step with ad availability through a five-state machine. Initialize
 * resolves the placement and subscribes to server-time and ad-status events. Each event, each
 * cooldown expiry and each ad result runs CheckStateAndUpdateDisplay, which derives a state and
 * updates the visuals, then the button's action, then notifies onStateUpdated. WatchAd sets
 * isShowingAd so that re-checks report AdShowing until OnRewardedAdViewed clears it and refreshes.
 */
using Model;
using Utilities;
//using Utilities.Extensions;

using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using View;

public class RewardedAdButton : EventListeningBehaviour
{
    public enum AdButtonState
    {
        Hidden,
        Ready,
        AdShowing,
        AdNotReady,
        AdCooldown
    }
    
    /// <summary>
    /// Write-only overrides; each set re-runs the state check so the change shows at once.
    /// </summary>
    public bool ForceHidden
    {
        set
        {
            forceHidden = value;
            CheckStateAndUpdateDisplay();
        }
    }
    
    public bool ForceNotInteractable
    {
        set
        {
            forceNonInteractable = value;
            CheckStateAndUpdateDisplay();
        }
    }

    public Sprite Icon
    {
        set
        {
            icon.SetSpriteHideIfNull(value);
        }
    }

    [SerializeField] private JButton actionButton;
    [SerializeField] private TintGroup tintGroup;
    [SerializeField] private Sprite readyStateButtonSprite;
    [SerializeField] private Sprite notReadyStateButtonSprite;
    
    [Header("Optional")]
    [SerializeField] private PrefabInstantiator tooltipInstantiator;
    [SerializeField] private SimpleClock adCooldownTimer;
    [SerializeField] private Image buttonImage;
    [SerializeField] private Text buttonTextComponent;
    [SerializeField] private Image icon;

    private Tooltip tooltip;
    private AdPlacement placement;
    private string location;
    private bool isShowingAd;
    private UnityAction onAdViewed;
    /// <summary>
    /// Optional listener that receives the new state after every check.
    /// </summary>
    private UnityAction<AdButtonState> onStateUpdated;
    private bool forceHidden;
    private bool forceNonInteractable;

    public void Initialize(string placementReference, 
                           string location, 
                           UnityAction onAdViewed,
                           UnityAction<AdButtonState> onStateUpdated = null,
                           string buttonText = null)
    {
        this.onAdViewed = onAdViewed;
        this.onStateUpdated = onStateUpdated;
        placement = AdPlacementStore.Get(placementReference);
        this.location = location;
        isShowingAd = false;
        if (tooltipInstantiator != null)
        {
            tooltip = tooltipInstantiator.Instantiate<Tooltip>();
        }
        if (buttonTextComponent && buttonText != null)
        {
            buttonTextComponent.text = buttonText;
        }
        Listen(UtilitiesEventKeys.ServerTimeStateChange, CheckStateAndUpdateDisplay);
        Listen(EventKeys.RewardedAdStatusChanged, CheckStateAndUpdateDisplay);
        // Runs once now so the button reflects the current state before any event arrives.
        CheckStateAndUpdateDisplay();
    }

    private void CheckStateAndUpdateDisplay()
    {
        var buttonState = GetUpdatedState();
        
        UpdateDisplay(buttonState);
        UpdateActionButton(buttonState);
        onStateUpdated.SafeInvoke(buttonState);
    }

    /// <summary>
    /// Checks in priority order: a running ad wins over everything, then the hiding conditions,
    /// then ad availability, then the per-period limit.
    /// </summary>
    private AdButtonState GetUpdatedState()
    {
        if (isShowingAd)
        {
            return AdButtonState.AdShowing;
        }

        //We need to know current time so that we can determine if enough time has passed to warrant another ad showing
        if (placement == null || placement.MaxAdsPerPeriod > 0 && !SystemTime.HasServerTime || !placement.Enabled
            || Ads.RewardedAdIsRestrictedBySpending(placement)
            || Ads.IsBelowMinRewardedAdLevel(placement))
        {
            // Because && binds tighter than ||, the server-time test applies only to placements
            // with MaxAdsPerPeriod above zero. A missing placement, a disabled one, a spending
            // restriction or a level below the minimum each hide the button.
            return AdButtonState.Hidden;
        }

        if (!Ads.RewardedAdIsReady)
        {
            return AdButtonState.AdNotReady;
        }

        if (Ads.HasReachedMaxAdsPerPeriod(placement))
        {
            return AdButtonState.AdCooldown;
        }

        return AdButtonState.Ready;
    }

    private void UpdateDisplay(AdButtonState buttonState)
    {
        //Hide all optional things
        if (adCooldownTimer != null)
        {
            // Timer and tooltip are reset first so that only the cooldown state shows the timer
            // again.
            adCooldownTimer.gameObject.SetActive(false);
        }
        if (tooltip != null)
        {
            tooltip.Hide();
        }
        
        switch (buttonState)
        {
            // Hidden deactivates the object regardless of forceHidden; every other state shows it
            // unless forceHidden is set.
            case AdButtonState.Hidden:
                gameObject.SetActive(false);
                break;
            case AdButtonState.Ready:
            case AdButtonState.AdShowing:
                gameObject.SetActive(!forceHidden);
                tintGroup.UnTint();
                UpdateButtonImageIfNecessary(readyStateButtonSprite);
                break;
            case AdButtonState.AdNotReady:
                gameObject.SetActive(!forceHidden);
                tintGroup.Tint();
                UpdateButtonImageIfNecessary(notReadyStateButtonSprite);
                break;
            case AdButtonState.AdCooldown:
                gameObject.SetActive(!forceHidden);
                tintGroup.Tint();
                UpdateButtonImageIfNecessary(notReadyStateButtonSprite);
                ShowAndInitializeAdCooldownTimer();
                break;
        }
    }

    private void UpdateButtonImageIfNecessary(Sprite s)
    {
        if (buttonImage == null)
        {
            return;
        }
        buttonImage.sprite = s;
    }

    private void UpdateActionButton(AdButtonState buttonState)
    {
        // Hidden leaves the button untouched, and AdShowing keeps whatever action was set before,
        // normally WatchAd from the Ready state.
        switch (buttonState)
        {
            case AdButtonState.Hidden:
                break;
            case AdButtonState.Ready:
                actionButton.Interactable = !forceNonInteractable;
                actionButton.SetAction(WatchAd);
                break;
            case AdButtonState.AdNotReady:
            case AdButtonState.AdCooldown:
                // With a tooltip the button stays clickable and explains why no ad is offered;
                // without one it is simply disabled.
                if (tooltip != null)
                {
                    actionButton.Interactable = !forceNonInteractable;
                    actionButton.SetAction(() =>
                    {
                        ShowTooltip(buttonState);
                    });
                } else
                {
                    actionButton.Interactable = false;
                }
                break;
            case AdButtonState.AdShowing:
                actionButton.Interactable = !forceNonInteractable;
                break;
        }
    }

    private void ShowAndInitializeAdCooldownTimer()
    {
        if (adCooldownTimer == null)
        {
            return;
        }
        
        adCooldownTimer.gameObject.SetActive(true);
        adCooldownTimer.Initialize(OnCooldownTimerTick);
    }

    /// <summary>
    /// Feeds the clock the remaining cooldown. Once it reaches zero the clock stops and the state
    /// is derived again, so the button can leave AdCooldown.
    /// </summary>
    private TimeSpan OnCooldownTimerTick()
    {
        var remaining = Ads.TimeRemaining(placement);

        if (remaining <= TimeSpan.Zero)
        {
            adCooldownTimer.StopTicking();
            CheckStateAndUpdateDisplay();
        }

        return remaining;
    }

    private void ShowTooltip(AdButtonState buttonState)
    {
        tooltip.SetText(GetTooltipMessage(buttonState));
        tooltip.Show();
    }

    private string GetTooltipMessage(AdButtonState buttonState)
    {
        switch (buttonState)
        {
            case AdButtonState.AdNotReady:
                return TranslationStore.Get("rewarded_ad.tooltip.no_ads_available");
            case AdButtonState.AdCooldown:
                return TranslationStore.Get("rewarded_ad.tooltip.limit_reached");
        }

        // Reached only for states the action button never routes here.
        return null;
    }

    private void WatchAd()
    {
        // Set before the ad starts so any state check during playback reports AdShowing; the
        // display itself is not refreshed here.
        isShowingAd = true;
        Ads.ShowRewardedAdIfPossible(placement.Reference, new AdLoggingDetails(location), OnRewardedAdViewed);
    }

    private void OnRewardedAdViewed(bool watched)
    {
        // onAdViewed fires only for a completed view, but the flag is cleared and the state
        // refreshed either way.
        if (watched)
        {
            onAdViewed.SafeInvoke();
        }
        isShowingAd = false;
        CheckStateAndUpdateDisplay();
    }
}
