/*
 * Holds the VIP state rules: when VIP can be bought or upsold, whether VIP is active, and how a
 * redeemed VIP product is applied. Player state lives in PlayerVIPTracker.Instance and
 * PlayerVIPTargetedMessagingTracker, and the switches come from SettingsStore and the "vip" A/B
 * test. CheckIfVipIsActiveAndUpdateExpiryTracking is the hub: the renew prompt, end time, tier and
 * benefit getters all call it. It records each change between active and inactive and fires
 * OnVipStatusChanged when that state flips. Redeeming and showing prompts write the tracker fields
 * that these checks read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Model;
using UnityEngine.Events;
using VIPProduct = Model.VIPProduct;

public static class VIPHelper
{
    public const string FREE_TRIAL_AVAILABLE_SETTINGS_KEY = "vip.free_trial_available";
    public const string ALLOW_PERKS_WHILE_OFFLINE_SETTINGS_KEY = "vip.allow_perks_while_offline";
    public const string PURCHASE_ENABLED_SETTINGS_KEY = "vip.vip_purchase_enabled";

    #region Getters for eligibility to show vip things

    public static bool EligibleToPurchaseVIPTime
    {
        // Purchase needs the A/B test, the purchase setting, a configured paid product and server
        // time; without server time the store offer is hidden.
        get => ABTests.IsActive("vip") && VIPPurchaseEnabledViaSetting && SimpleVipPurchaseExists && SystemTime.HasServerTime;
    }

    public static bool ShouldShowVIPPurchaseInStore
    {
        // VIP can only be bought once no VIP time remains, so a player with active VIP sees no
        // store offer.
        get => EligibleToPurchaseVIPTime && SystemTime.Now >= PlayerVIPTracker.Instance.VipEndTime;
    }

    public static bool ShouldShowVIPRenewPrompt
    {
        get
        {
            // Runs first so that an expiry since the last check sets the renew flag before it is
            // read below.
            CheckIfVipIsActiveAndUpdateExpiryTracking();

            return ShouldShowVIPPurchaseInStore &&
                   PlayerVIPTracker.Instance.VipTimeHasExpiredAndRenewModalNotShown;
        }
    }

    public static bool EligibleForFreeTrial =>
        SettingsStore.GetBool(FREE_TRIAL_AVAILABLE_SETTINGS_KEY) &&
        ShouldShowVIPPurchaseInStore &&
        !PlayerVIPTracker.Instance.FreeTrialUsed &&
        !PlayerVIPTracker.Instance.PlayerHasPurchasedVipInLifetime;
    
    public static bool SimpleVipPurchaseExists => GetSimpleVIPPurchase() != null;
    
    /// <summary>
    /// The cooldown starts at the last upsell or targeted message; e.g. last shown at 10:00 with a
    /// setting of 30 gives true only after 10:30.
    /// </summary>
    public static bool GlobalUpsellCooldownHasPassed => Gilbert.IsInPast(PlayerVIPTargetedMessagingTracker.LastUpsellOrTargetedMessagingShownTime + (SettingsStore.GetInt("global_vip_upsell_cooldown_mins")).TimeSpanFromMinutes());

    /// <summary>
    /// ShouldShowVIPPurchaseInStore already requires the paid purchase to exist, and &amp;&amp;
    /// stops before ForPaidProduct is reached when it doesn't.
    /// </summary>
    public static bool ShouldShowAdFreePerkBannerInStore =>
        SettingsStore.GetBool("vip.store_lto_section.ad_free_banner") &&
        ShouldShowVIPPurchaseInStore &&
        VIPPurchaseData.ForPaidProduct(GetSimpleVIPPurchase()).VipProduct.VIPTier.Benefits.Any(benefit => benefit.Type == VIPBenefit.Types.RemoveAds);

    #endregion

    #region Upsell Logic
    
    private static bool AllowVIPPerksWhileOffline => SettingsStore.GetBool(ALLOW_PERKS_WHILE_OFFLINE_SETTINGS_KEY);
    private static bool VIPPurchaseEnabledViaSetting => SettingsStore.GetBool(PURCHASE_ENABLED_SETTINGS_KEY);
    /// <summary>
    /// The setting is whole minutes; e.g. 120 gives two hours between upsells.
    /// </summary>
    private static TimeSpan UpsellRetriggerTime => new TimeSpan(0, SettingsStore.GetInt("vip.upsell_retrigger_time_minutes"), 0);

    /// <summary>
    /// The null check comes before user.Level is read. A due renew prompt takes priority and blocks
    /// the upsell, and the per-player retrigger window must be strictly exceeded.
    /// </summary>
    public static bool ShouldUpsellVIPPurchase(User user)
    {
        return ShouldShowVIPPurchaseInStore &&
               user != null &&
               user.Level >= Ads.InterstitialAdMinLevel &&
               !ShouldShowVIPRenewPrompt &&
               GlobalUpsellCooldownHasPassed &&
               SystemTime.Now > PlayerVIPTracker.Instance.LastUpsellShownTime + UpsellRetriggerTime;
    }

    public static bool ShouldUpsellVIPPurchaseOnGameEnd(User user)
    {
        // Only the first-ever upsell can come from a game end; once UpsellShownAtLeastOnce is set,
        // this path stays closed.
        return !PlayerVIPTracker.Instance.UpsellShownAtLeastOnce && ShouldUpsellVIPPurchase(user);
    }

    #endregion

    #region VIP Tracking Checks and Getters

    /// <summary>
    /// Returns false without touching any state when no tracker exists. Without server time, VIP
    /// counts as active only if the allow-perks-while-offline setting is on. A tier reference and
    /// an end time later than now are also required.
    /// </summary>
    public static bool CheckIfVipIsActiveAndUpdateExpiryTracking()
    {
        if (PlayerVIPTracker.Instance == null)
        {
            return false;
        }

        var vipIsActive = ABTests.IsActive("vip") &&
                          (SystemTime.HasServerTime || AllowVIPPerksWhileOffline) &&
                          !string.IsNullOrEmpty(PlayerVIPTracker.Instance.CurrentTierRef) &&
                          SystemTime.Now < PlayerVIPTracker.Instance.VipEndTime;

        var vipJustExpired = false;

        // Any change from the stored flag, activation included, sets vipJustExpired and so fires
        // the event. Only a change to inactive sets the renew flag.
        if (ABTests.IsActive("vip") && vipIsActive != PlayerVIPTracker.Instance.VipWasActiveUponLastCheck)
        {
            vipJustExpired = true;

            if (!vipIsActive)
            {
                PlayerVIPTracker.Instance.VipTimeHasExpiredAndRenewModalNotShown = true;
            }
        }

        // Stored on every call so the next call compares against this result; with the A/B test
        // off, the flag still updates but no event fires.
        PlayerVIPTracker.Instance.VipWasActiveUponLastCheck = vipIsActive;

        if (vipJustExpired)
        {
            EventManager.Trigger(EventKeys.OnVipStatusChanged, vipIsActive, false);
        }
        
        return vipIsActive;
    }

    public static DateTime? GetVipEndTime()
    {
        return !CheckIfVipIsActiveAndUpdateExpiryTracking() ? (DateTime?)null : PlayerVIPTracker.Instance.VipEndTime;
    }

    public static VIPTier GetCurrentVIPTier()
    {
        return !CheckIfVipIsActiveAndUpdateExpiryTracking() ? null : VIPTierStore.Get(PlayerVIPTracker.Instance.CurrentTierRef);
    }

    public static List<VIPBenefit> GetActiveBenefits()
    {
        // An inactive VIP gives a new empty list, so callers can search it without a null check.
        if(!CheckIfVipIsActiveAndUpdateExpiryTracking()) { return new List<VIPBenefit>(); }

        // GetCurrentVIPTier repeats the active check; ToList returns a new list, so callers can
        // change it without touching the tier.
        return GetCurrentVIPTier().Benefits.ToList();
    }

    #endregion

    #region VIP Purchase Redemption Logic

    /// <summary>
    /// A free trial is dropped silently when the player isn't eligible, and onSuccess is not
    /// called. Time stacks: e.g. 3 days left plus a 7-day product ends 10 days from now, and after
    /// expiry it ends 7 days from now.
    /// </summary>
    public static void RedeemVipProduct(VIPProduct vipProduct, UnityAction onSuccess = null)
    {
        if (vipProduct.IsFreeTrial)
        {
            if (!EligibleForFreeTrial) { return; }

            PlayerVIPTracker.Instance.SetFreeTrialUsed();
        }
        else
        {
            PlayerVIPTracker.Instance.SetPlayerPurchasedVip();
        }

        // Ensure this is always not true any time they start new VIP
        PlayerVIPTracker.Instance.VipTimeHasExpiredAndRenewModalNotShown = false;
        
        // Make sure this is always the subbed to value immediately upon redeem
        PlayerVIPTracker.Instance.VipWasActiveUponLastCheck = true;
        
        // Extend from whichever is later: now or the current end time
        PlayerVIPTracker.Instance.SetCurrentVipTier(vipProduct.VipTierReference, new DateTime(Math.Max(SystemTime.Now.Ticks, PlayerVIPTracker.Instance.VipEndTime.Ticks)) + vipProduct.Duration);
        
        // Reports the new status as active straight away, with false as the second argument, as in
        // the expiry path.
        EventManager.Trigger(EventKeys.OnVipStatusChanged, true, false);
        
        onSuccess.SafeInvoke();
    }

    #endregion

    #region VIP Setting-Specified Products

    public static Purchase GetSimpleVIPPurchase()
    {
        var simpleVipPurchaseRef = SettingsStore.GetString("vip.simple_vip.paid_product.purchase_reference");
        // An empty setting gives null, which makes SimpleVipPurchaseExists false and blocks
        // purchase eligibility.
        return string.IsNullOrEmpty(simpleVipPurchaseRef) ? null : PurchaseStore.Get(simpleVipPurchaseRef);
    }

    public static VIPProduct GetSimpleVIPFreeTrialProduct()
    {
        return VIPProductStore.Get(SettingsStore.GetString("vip.simple_vip.free_trial_product.vip_product_reference"));
    }

    #endregion

    public static void OnUpsellPromptShown()
    {
        var now = SystemTime.Now;

        // The same timestamp feeds both the per-player retrigger window and the global cooldown,
        // so both windows start together.
        PlayerVIPTracker.Instance.UpdateUpsellShownTracking(now);
        PlayerVIPTargetedMessagingTracker.RecordVIPUpsellModalShown(now);
    }

    public static void OnRenewPromptShown()
    {
        var now = SystemTime.Now;
        
        // Clearing this flag keeps ShouldShowVIPRenewPrompt false until the next expiry; the renew
        // prompt also counts as an upsell for both cooldowns.
        PlayerVIPTracker.Instance.VipTimeHasExpiredAndRenewModalNotShown = false;

        PlayerVIPTracker.Instance.UpdateUpsellShownTracking(now);
        PlayerVIPTargetedMessagingTracker.RecordVIPUpsellModalShown(now);
    }

    public static void BeginVipIapPurchaseFlow(Purchase purchase, string loggingLocation)
    {
        // No VIP state changes here; the purchase and its logging location go out on the
        // StorePurchase event.
        EventManager.Trigger(EventKeys.StorePurchase, new StorePurchaseData(purchase, loggingLocation), true);
    }

    public static void DebugResetEverything()
    {
        // Clears both trackers, so the purchase history, the cooldowns and the message history all
        // start over.
        PlayerVIPTracker.Instance.Reset();
        PlayerVIPTargetedMessagingTracker.Reset();
    }
}
