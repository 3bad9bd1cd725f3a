/*
 * Builds one store entry for a gift box: name, cost, card count, info, a box preview, and a buy
 * button that triggers the mystery box preview event. It keeps an event bonus badge and a VIP
 * bonus badge current by listening for event activity and VIP status changes. The entry that
 * GachaView marks as last also shows the best-quality decorations. While the tutorial is active,
 * that entry shows a free price and carries the tag the tutorial highlights.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using Model;

public class GachaMenuItem : EventListeningBehaviour
{
    [SerializeField] private Text boxNameText;
    [SerializeField] private Text costText;
    [SerializeField] private Text cardsCountText;
    [SerializeField] private Text boxInfoText;

    [SerializeField] private Utilities.PrefabInstantiator giftBoxInstantiator;

    [SerializeField] private Utilities.PrefabInstantiator gachaBonusBadgeInstantiator;

    [SerializeField] private JButton buyButton;

    [SerializeField] private List<GameObject> scalingGOs;

    [SerializeField] private List<GameObject> bestQualityDisplayGOs;

    [SerializeField] private GameObject vipSection;
    [SerializeField] private Text vipBonusAmountText;

    /// <summary>
    /// Kept so SetTutorialState can restore the normal price after the free text has been shown.
    /// </summary>
    private string originalCostText;
    private GiftBox giftBox;
    private bool isLastItem = false;

    public void Initialize(GiftBox giftBox)
    {
        this.giftBox = giftBox;

        originalCostText = TextFormatter.Commas(this.giftBox.HardCurrencyCost);

        boxNameText.text = this.giftBox.Name;
        costText.text = originalCostText;
        cardsCountText.text = TranslationStore.Format("giftbox_cardcount", this.giftBox.ItemCount);
        boxInfoText.text = this.giftBox.Info;

        buyButton.SetAction(EventManager.Action<MysteryBoxPreviewEventData>(EventKeys.MysteryBoxPreview, new MysteryBoxPreviewEventData(this.giftBox, BoxPreviewModal.BoxSource.GachaStore, "store")));

        UpdateEventBonusBadge();
        UpdateVipBadge();

        Listen(EventKeys.EventBecameActiveOrInactive, UpdateEventBonusBadge);
        Listen<bool>(EventKeys.OnVipStatusChanged, vipActive => UpdateVipBadge());

        Box giftBoxInstance = giftBoxInstantiator.Instantiate<Box>();
        giftBoxInstance.Initialize(this.giftBox.Reference);

        foreach (var bestQualityDisplayGO in bestQualityDisplayGOs)
        {
            bestQualityDisplayGO.SetActive(false);
        }
    }

    public void OnEnable()
    {
        SetTutorialState();
    }

    public void SetAsLastItem()
    {
        // SetAsLastItem does not call SetTutorialState itself, so the free price appears only on
        // the next OnEnable or explicit call.
        isLastItem = true;

        foreach (var bestQualityDisplayGO in bestQualityDisplayGOs)
        {
            bestQualityDisplayGO.SetActive(true);
        }
    }

    public void AddScaleForScalingGOs(float scaleAmount)
    {
        foreach (var scalingGO in scalingGOs)
        {
            scalingGO.transform.AddLocalScaleXY(scaleAmount);
        }
    }

    public void SetTutorialState()
    {
        // Only the last item during the tutorial shows a free price, gets the tag the tutorial
        // looks for and signals that the highlight target is ready; every other case shows the
        // stored price.
        if (isLastItem && FTUEManager.IsActive())
        {
            costText.text = TranslationStore.Get("free");
            buyButton.gameObject.tag = "ftue_lobby_gacha_select";
            EventManager.Trigger(EventKeys.FTUEHighlightObjectReady, true);
        } else
        {
            costText.text = originalCostText;
        }
    }

    private void UpdateEventBonusBadge()
    {
        // The badge instantiator is optional; without it no badge is ever shown.
        if (gachaBonusBadgeInstantiator == null) { return; }

        var showBadge = ShouldShowBonusBadge();
        gachaBonusBadgeInstantiator.gameObject.SetActive(showBadge);
        if (!showBadge) { return; }

        // Runs on every update that shows the badge, including each event activity change.
        gachaBonusBadgeInstantiator.Instantiate<GameObject>();
    }

    private bool ShouldShowBonusBadge()
    {
        if (gachaBonusBadgeInstantiator == null) { return false; }

        var ev = EventHelper.GetActiveFlashEventOfType(FlashEvent.Types.BonusDrop);
        if (ev == null) { return false; }

        // A badge appears only when a bonus drop flash event is active and it applies to this box.
        return ev.FlashEventDataBonusDrop.AffectsGiftBox(giftBox);
    }

    private void UpdateVipBadge()
    {
        var shouldShowVipBadge = VIPBenefitsHelper.EligibleForBonusCardsInShopBoxes;
        vipSection.SetActive(shouldShowVipBadge);
        vipBonusAmountText.gameObject.SetActive(shouldShowVipBadge);

        if (!shouldShowVipBadge) { return; }

        // The bonus card count is fetched only when the badge is visible.
        vipBonusAmountText.text = VIPBenefitsHelper.GetNumberOfBonusCardsInShopBoxes().ToString();
    }
}
