/*
 * Shows a gift box's contents, such as the scaled coin range, card count, minimum rarity counts,
 * collection-event points, bonus-drop info and VIP bonus, with one action button picked by the
 * preview type. Initialize stores the Data, wires every button through ButtonClick and fills the
 * static sections; OnShowComplete and event listeners refresh the bonus and VIP parts. ButtonClick
 * fires the button's event and then either turns a Start preview into Rush in place or dismisses.
 * In Rush mode the bottom layout polls GetTimeAndUpdateAppearanceIfNecessary, which switches to
 * the claim button once the discounted time reaches zero. A rewarded ad shortens the timer, with
 * an animation in between.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Model;
using System;

public class BoxPreviewModal : GenericModal {
    /// <summary>
    /// Input for Initialize. giftBoxCell may be null, which the name, event-point and icon code
    /// handle, but the Rush, OpenNow and Start previews read it directly and so need a cell.
    /// StageIndex scales the coin range and, when there is no cell, feeds the level label.
    /// </summary>
    public struct Data {
        public GiftBox giftBox;
        public GiftBoxCell giftBoxCell;
        public GiftPreviewType previewType;
        public BoxSource source;
        public string loggingLocation;
        public int StageIndex;
        public Data(GiftBox giftBox, GiftBoxCell giftBoxCell, GiftPreviewType previewType, BoxSource source, string loggingLocation, int stageIndex) {
            this.giftBox = giftBox;
            this.giftBoxCell = giftBoxCell;
            this.previewType = previewType;
            this.source = source;
            this.loggingLocation = loggingLocation;
            StageIndex = stageIndex;
        }
    }

    /// <summary>
    /// Payload for the MysteryBoxPurchase event raised by the buy button.
    /// </summary>
    public struct BoxPurchaseData {
        public GiftBox giftBox;
        public string loggingLocation;
        public BoxPurchaseData(GiftBox giftBox, string loggingLocation) {
            this.giftBox = giftBox;
            this.loggingLocation = loggingLocation;
        }
    }

    /// <summary>
    /// Picks the single action button UpdatePreviewType enables; a Start click turns the value into
    /// Rush without closing.
    /// </summary>
    public enum GiftPreviewType {
        Start,
        Rush,
        OpenNow,
        Buy,
    }

    /// <summary>
    /// Only GachaStore changes anything here: it is the one source for which UpdateVipBadge can
    /// show the VIP bonus.
    /// </summary>
    public enum BoxSource {
        Unspecified,
        GachaStore,
        GiftBoxCell
    }

    [SerializeField]private Utilities.PrefabInstantiator giftBoxInstantiator;
    [SerializeField]private Utilities.PrefabInstantiator bonusItemIconInstantiator;

    [SerializeField]private BoxPreviewModalBottomInfoLayout bottomLayout;

    [SerializeField]private JButton buyButton;
    [SerializeField]private JButton rushButton;
    [SerializeField]private JButton openNowButton;
    [SerializeField]private JButton startButton;
    [SerializeField]private JButton claimButton;

    [SerializeField]private RewardedAdButton rewardedAdButton;

    [SerializeField]private Image eventPointsIcon;

    [SerializeField] private Text boxNameText;
    [SerializeField] private Text currencyAmountText;
    [SerializeField] private Text cardAmountText;

    [SerializeField] private Text commonCardsText;
    [SerializeField] private Text uncommonCardsText;
    [SerializeField] private Text rareCardsText;
    [SerializeField] private Text epicCardsText;
    [SerializeField] private Text legendaryCardsText;

    [SerializeField] private Text buyCostText;
    [SerializeField] private Text rushCostText;
    [SerializeField] private Text openNowCostText;
    [SerializeField] private Text eventPointsGuaranteedAmountText;
    [SerializeField] private Text eventPointsChanceText;
    [SerializeField] private Text bonusInfoText;

    [SerializeField] private GameObject commonCardsSection;
    [SerializeField] private GameObject uncommonCardsSection;
    [SerializeField] private GameObject rareCardsSection;
    [SerializeField] private GameObject epicCardsSection;
    [SerializeField] private GameObject legendaryCardsSection;
    [SerializeField] private GameObject eventPointsContainGroup;
    [SerializeField] private GameObject bonusInfoSection;
    [SerializeField] private GradientImage backgroundImage;

    [SerializeField] private GameObject vipSection;
    [SerializeField] private Text vipBonusAmountText;

    private Data data;
    /// <summary>
    /// Set only when a click dismisses the modal while previewType is Rush, so OnHideComplete skips
    /// the FTUE dismiss trigger; nothing here clears it again.
    /// </summary>
    private bool suppressGiftBoxDismissTrigger;
    private Tooltip speedUpButtonTooltip;
    private UnityAction onComplete;

    public override bool HideWhenOtherModalShowsOnTop => false;

    /// <summary>
    /// Must run before the modal is shown, since OnShowComplete and the listeners read data.
    /// </summary>
    public void Initialize(Data data, UnityAction onComplete) {
        this.data = data;
        this.onComplete = onComplete;

        // Closing by button or back dismisses with the same onComplete the action buttons use.
        SetCloseAndBackButtonAction(() => Dismiss(this.onComplete));

        // Each lambda reads this.data when clicked, then hands the built event action to
        // ButtonClick, which invokes it before deciding whether to close; Rush and OpenNow raise
        // the same GiftBoxQuickComplete event with the cell.
        buyButton.SetAction(() => ButtonClick(EventManager.Action(EventKeys.MysteryBoxPurchase, new BoxPurchaseData(this.data.giftBox, this.data.loggingLocation))));
        rushButton.SetAction(() => ButtonClick(EventManager.Action(EventKeys.GiftBoxQuickComplete, this.data.giftBoxCell)));
        openNowButton.SetAction(() => ButtonClick(EventManager.Action(EventKeys.GiftBoxQuickComplete, this.data.giftBoxCell)));
        startButton.SetAction(() => ButtonClick(EventManager.Action(EventKeys.GiftBoxUnlock, this.data.giftBoxCell)));
        claimButton.SetAction(() => ButtonClick(EventManager.Action(EventKeys.GiftBoxCollect, this.data.giftBoxCell)));

        cardAmountText.text = TextFormatter.Count(this.data.giftBox.ItemCount);

		// Keeps the bonus-drop and VIP sections current while the modal is open; the VIP flag is
		// ignored because UpdateVipBadge reads eligibility itself.
		Listen(EventKeys.EventBecameActiveOrInactive, UpdateEventBonusInfo);
        Listen<bool>(EventKeys.OnVipStatusChanged, (vipActive) => UpdateVipBadge());

        // Min and max are scaled separately by the stage index and the box's coin scale modifier,
        // then shown as one cash range.
        int minAmount = GiftBoxHelper.ScaleSoftCurrency(this.data.giftBox.MinSoftCurrency, this.data.StageIndex, this.data.giftBox.CoinScaleMod);
        int maxAmount = GiftBoxHelper.ScaleSoftCurrency(this.data.giftBox.MaxSoftCurrency, this.data.StageIndex, this.data.giftBox.CoinScaleMod);
        currencyAmountText.text = TextFormatter.Range(TextFormatter.Cash(minAmount), TextFormatter.Cash(maxAmount));

        // Removes any box view from an earlier Initialize so views don't pile up when the modal is
        // reused.
        giftBoxInstantiator.DestroyObject();
        Box instantiatedBox = giftBoxInstantiator.Instantiate<Box>();
        // With a cell, the name prefix is the cell's stage name; if StageStore has no such stage,
        // the "level" text uses the highest unlocked stage index for the user's level. Without a
        // cell it uses StageIndex + 1, so StageIndex 2 gives the level-3 label.
        if (this.data.giftBoxCell != null) {
            Stage stageData = StageStore.Get(this.data.giftBoxCell.Stage);
            string stageString = stageData == null ? TranslationStore.Format("level", StageStore.GetMaxUnlockedStageIndex(Millionaire.Instance.User.Level)) : stageData.Name;
            boxNameText.text = stageString + " " + this.data.giftBox.Name;
            instantiatedBox.Initialize(this.data.giftBox.Reference, this.data.giftBoxCell.Stage);
        } else {
            instantiatedBox.Initialize(this.data.giftBox.Reference);
            boxNameText.text = TranslationStore.Format("level", this.data.StageIndex + 1) + " " + this.data.giftBox.Name;
        }

        // The label's minute count and the speed-up in OnRewardedAdViewed read the same setting,
        // so the text matches the time actually skipped.
        rewardedAdButton.Initialize("gift_box_time", "pop-up", OnRewardedAdViewed, null, string.Format(TranslationStore.Get("box_preview_modal.skip_mins"), SettingsStore.GetInt("rewarded_ad_gift_box_time_minutes")));

        // Order matters: ResetModal hides every button and the ad button, then UpdatePreviewType
        // turns on exactly one. The FTUE sprite swap runs last, after the start button is set up.
        ResetModal();
        UpdateRaritySection();
        UpdateEventPointsSection();
        UpdatePreviewType();
        FTUEButtonColorModification();
    }

    /// <summary>
    /// Raises the FTUE dismiss trigger on every hide except one that follows a click made in Rush
    /// state.
    /// </summary>
    protected override void OnHideComplete() {
        if (!suppressGiftBoxDismissTrigger) {
            FTUEManager.Trigger(FTUE.Trigger.GiftBoxModalDismiss);
        }
    }

    /// <summary>
    /// Bonus-drop and VIP info are filled only here and by the listeners, not in Initialize.
    /// </summary>
    protected override void OnShowComplete() {
		UpdateEventBonusInfo();
        UpdateVipBadge();
    }

    /// <summary>
    /// In FTUE version 4, before the user's second game, the start button borrows the claim
    /// button's sprite.
    /// </summary>
    private void FTUEButtonColorModification() {
        if (FTUEManager.Version == 4 && PlayerStats.GetUserInstance().GameCount < 2) {
            startButton.GetComponent<Image>().sprite = claimButton.GetComponent<Image>().sprite;
        }
    }

    /// <summary>
    /// Only UpdatePreviewToRush lifts the ad button's forced hiding, so the ad offer appears just
    /// while a box is unlocking.
    /// </summary>
    private void ResetModal() {
        buyButton.gameObject.SetActive(false);
        rushButton.gameObject.SetActive(false);
        startButton.gameObject.SetActive(false);
        openNowButton.gameObject.SetActive(false);
        claimButton.gameObject.SetActive(false);

        rewardedAdButton.ForceHidden = true;
    }

    /// <summary>
    /// Claim has no preview type; it is reached only from the timer through UpdatePreviewToClaim.
    /// </summary>
    private void UpdatePreviewType() {
        if (data.previewType == GiftPreviewType.Buy) {
            UpdatePreviewToBuy();
        } else if (data.previewType == GiftPreviewType.Rush) {
            UpdatePreviewToRush();
        } else if (data.previewType == GiftPreviewType.OpenNow) {
            UpdatePreviewToOpenNow();
        } else if (data.previewType == GiftPreviewType.Start) {
            UpdatePreviewToStart();
        }
    }

    private void UpdatePreviewToBuy() {
        buyButton.gameObject.SetActive(true);
        bottomLayout.ShowBuyAndOpenText();

        // Shows the "free" text while either gacha FTUE is active, otherwise the box's hard
        // currency cost; the button raises the same purchase event either way.
        buyCostText.text = FTUEManager.IsActive("ftue_lobby_gacha") || FTUEManager.IsActive("ftue_lobby_gacha_v2") ? TranslationStore.Get("free") : TextFormatter.Cash(data.giftBox.HardCurrencyCost);
    }

    private void UpdatePreviewToRush() {
        rushButton.gameObject.SetActive(true);

        // Set once here and re-read on each clock poll in UpdateAppearanceBasedOnRemainingTime, so
        // the text follows the cell's current CompleteCost.
        rushCostText.text = TextFormatter.Cash(data.giftBoxCell.CompleteCost);
        bottomLayout.ShowTimeRemainingText(GetTimeAndUpdateAppearanceIfNecessary);

        rewardedAdButton.ForceHidden = false;
    }

    private void UpdatePreviewToOpenNow() {
        openNowButton.gameObject.SetActive(true);

        openNowCostText.text = TextFormatter.Cash(data.giftBoxCell.CompleteCost);
        bottomLayout.ShowAnotherBoxInfoText();
    }

    private void UpdatePreviewToStart() {
        startButton.gameObject.SetActive(true);
        // Shows a fixed duration rather than a ticking clock, since the unlock has not started.
        bottomLayout.ShowPreviewUnlockTimeText(data.giftBoxCell.RemainingTime);
    }

    private void UpdatePreviewToClaim() {
        // Resetting also hides the rush button and the ad button, leaving claim as the only
        // action.
        ResetModal();
        claimButton.gameObject.SetActive(true);
    }

    /// <summary>
    /// RarityMins is read as uncommon, rare, epic at indexes 0 to 2, so it needs at least three
    /// entries. If all three are zero, only the common section shows, with a fixed count of 1; for
    /// {0, 2, 1} it shows "2" rare and "1" epic and hides common and uncommon. Legendary is always
    /// hidden.
    /// </summary>
    private void UpdateRaritySection() {
        int uncommonCardNumber = data.giftBox.RarityMins[0];
        int rareCardNumber = data.giftBox.RarityMins[1];
        int epicCardNumber = data.giftBox.RarityMins[2];

        bool anyUncommonCards = uncommonCardNumber > 0;
        bool anyRareCards = rareCardNumber > 0;
        bool anyEpicCards = epicCardNumber > 0;
        bool onlyCommonCards = !anyUncommonCards && !anyRareCards && !anyEpicCards;

        commonCardsSection.SetActive(onlyCommonCards);
        uncommonCardsSection.SetActive(anyUncommonCards);
        rareCardsSection.SetActive(anyRareCards);
        epicCardsSection.SetActive(anyEpicCards);
        legendaryCardsSection.SetActive(false);

        if (onlyCommonCards) {
            commonCardsText.text = string.Format("{0} {1}", 1, TranslationStore.Get("item.card.common"));
        }
        if (anyUncommonCards) {
            uncommonCardsText.text = string.Format("{0} {1}", uncommonCardNumber, TranslationStore.Get("item.card.uncommon"));
        }
        if (anyRareCards) {
            rareCardsText.text = string.Format("{0} {1}", rareCardNumber, TranslationStore.Get("item.card.rare"));
        }
        if (anyEpicCards) {
            epicCardsText.text = string.Format("{0} {1}", epicCardNumber, TranslationStore.Get("item.card.epic"));
        }
    }

    private void UpdateEventPointsSection() {
        CollectionEvent activeCollectionEvent;
        // A cell whose stage exists uses that stage's affecting collection event; a missing stage
        // or no cell falls back to the active campaign event.
        if (data.giftBoxCell != null) {
            Stage specifiedStage = StageStore.Get(data.giftBoxCell.Stage);
            if (specifiedStage == null) {
                activeCollectionEvent = EventHelper.GetActiveCampaignCollectionEvent();
            } else {
                activeCollectionEvent = specifiedStage.GetAffectingCollectionEvent();
            }
        } else {
            activeCollectionEvent = EventHelper.GetActiveCampaignCollectionEvent();
        }

        // No event, an inactive event, or no point entry for this box each hide both the banner
        // and the points group.
        if (activeCollectionEvent == null || !activeCollectionEvent.IsActive()) {
            backgroundImage.gameObject.SetActive(false);
            eventPointsContainGroup.SetActive(false);
            return;
        }

        CollectionGiftBoxPoints collectionPointsContainedWithinBox = activeCollectionEvent.GetCollectionGiftBoxPointsForReference(data.giftBox.Reference);
        if (collectionPointsContainedWithinBox == null) {
            backgroundImage.gameObject.SetActive(false);
            eventPointsContainGroup.SetActive(false);
            return;
        }

        eventPointsContainGroup.SetActive(true);
        backgroundImage.sprite = activeCollectionEvent.GetAsset<Sprite>("EventBannerImage");
        // The banner shows only when the event has a sprite, using UnityEngine.Object's
        // null-to-false conversion.
        backgroundImage.gameObject.SetActive(backgroundImage.sprite);
        eventPointsIcon.sprite = activeCollectionEvent.Icon;

        // Guaranteed events show a min-max point range from the box, stage index and user level;
        // otherwise only the chance text shows, with no number.
        bool isGuaranteedPointAmount = activeCollectionEvent.GuaranteeGiftBoxPoints;
        eventPointsChanceText.gameObject.SetActive(!isGuaranteedPointAmount);
        eventPointsGuaranteedAmountText.gameObject.SetActive(isGuaranteedPointAmount);

        if (isGuaranteedPointAmount) {
            int currentLevel = Millionaire.Instance.User.Level;
            int maxAmount = activeCollectionEvent.MaxCollectionPointsFromGiftBox(data.giftBox.Reference, data.StageIndex, currentLevel);
            int minAmount = activeCollectionEvent.MinCollectionPointsFromGiftBox(data.giftBox.Reference, data.StageIndex, currentLevel);
            eventPointsGuaranteedAmountText.text = TextFormatter.Range(minAmount, maxAmount);
        }
    }

	/// <summary>
	/// Runs on show and on each event activity change, so the section appears or hides as
	/// bonus-drop events start and end.
	/// </summary>
	private void UpdateEventBonusInfo() {
        bool shouldShowEventBonusInfo = ShouldShowEventBonusInfo();
        bonusInfoSection.SetActive(shouldShowEventBonusInfo);
        if (!shouldShowEventBonusInfo) {
            return;
        }

        FlashEventDataBonusDrop bonusDropData = EventHelper.GetActiveFlashEventOfType(FlashEvent.Types.BonusDrop).FlashEventDataBonusDrop;
        InstantiateBonusIconForBonusDropEvent(bonusDropData);
        SetBonusTextForBonusDropEvent(bonusDropData);
    }

    private bool ShouldShowEventBonusInfo() {
        FlashEvent activeFlashEvent = EventHelper.GetActiveFlashEventOfType(FlashEvent.Types.BonusDrop);
        if (activeFlashEvent == null) {
            return false;
        }
        return activeFlashEvent.FlashEventDataBonusDrop.AffectsGiftBox(data.giftBox);
    }

    private void SetBonusTextForBonusDropEvent(FlashEventDataBonusDrop bonusDropData) {
        string rewardName = null;
        bool isExpert = false;
        // Items named by reference use their own name, or the expert's name for expert items;
        // otherwise the reward type's generic name is used.
        if (bonusDropData.ItemSpecifiedByReference) {
            Item rewardItem = ItemStore.Get(bonusDropData.RewardReference);
            if (rewardItem.Type == Item.Types.Expert) {
                isExpert = true;
                rewardName = ExpertStore.Get(rewardItem.Reference).Name;
            } else {
                rewardName = rewardItem.Name;
            }
        } else {
            rewardName = ItemNameHelper.GetItemTypeName(bonusDropData.RewardType);
        }

        // Set Text
        string translationKey = "flash_event.bonus_drop.box_preview_info.a";
        if (isExpert) {
            translationKey = "flash_event.bonus_drop.box_preview_info.expert";
        } else if (rewardName.StartsWithVowel()) {
            translationKey = "flash_event.bonus_drop.box_preview_info.an";
        }

        bonusInfoText.text = TranslationStore.Format(translationKey, rewardName, bonusDropData.BonusAmount);
    }

    private void InstantiateBonusIconForBonusDropEvent(FlashEventDataBonusDrop bonusDropData) {
        // Clears the previous icon so repeated refreshes don't stack icons; the reference-or-type
        // choice matches SetBonusTextForBonusDropEvent.
        bonusItemIconInstantiator.DestroyObject();
        
        ItemIconHelper.IconDescriptor rewardIconDescriptor = bonusDropData.ItemSpecifiedByReference ? new ItemIconHelper.IconDescriptor(bonusDropData.RewardReference) : new ItemIconHelper.IconDescriptor(bonusDropData.RewardType);
        ItemIconHelper.Instance.SetIcon(new ItemIconHelper.ContainerDescriptor(bonusItemIconInstantiator), rewardIconDescriptor);
    }

    /// <summary>
    /// Poll callback for the bottom clock: each tick re-reads the cell's time and either switches
    /// to claim or refreshes the rush cost.
    /// </summary>
    private RemainingTimeData GetTimeAndUpdateAppearanceIfNecessary() {
        RemainingTimeData remainingTimeData = GetRemainingTime();
        UpdateAppearanceBasedOnRemainingTime(remainingTimeData);

        return remainingTimeData;
    }

    private RemainingTimeData GetRemainingTime() {
        return data.giftBoxCell.RemainingTime;
    }

    private void UpdateAppearanceBasedOnRemainingTime(RemainingTimeData remainingTime) {
        // Zero or negative discounted time means the box is ready, so the rush button gives way to
        // claim.
        if (remainingTime.AfterDiscount <= TimeSpan.Zero) {
            UpdatePreviewToClaim();
        } else {
            rushCostText.text = TextFormatter.Cash(data.giftBoxCell.CompleteCost);
        }
    }

    /// <summary>
    /// Ticking is paused so polls don't overwrite the animated text. After the cell is sped up, the
    /// clock animates to the new value, then ticking resumes and one immediate check runs, so a box
    /// brought to zero shows claim without waiting for a tick.
    /// </summary>
    private void OnRewardedAdViewed() {
        bottomLayout.PauseRemainingTimeUpdates();
        data.giftBoxCell.SpeedUpBoxFromAd(TimeSpan.FromMinutes(SettingsStore.GetInt("rewarded_ad_gift_box_time_minutes")));
        bottomLayout.AnimateRemainingTimeToNewValue(GetRemainingTime(), delegate {
            bottomLayout.ResumeRemainingTimeUpdates();
            GetTimeAndUpdateAppearanceIfNecessary();
        });
    }

    /// <summary>
    /// Runs the event action first. A Start click then rebuilds the modal as Rush instead of
    /// closing; any other click dismisses with onComplete. Because reaching claim through the timer
    /// leaves previewType as Rush, a claim click there also suppresses the FTUE trigger.
    /// </summary>
    private void ButtonClick(UnityAction buttonAction) {
        buttonAction.SafeInvoke();

        if (data.previewType == GiftPreviewType.Start) {
            data.previewType = GiftPreviewType.Rush;
            ResetModal();
            UpdatePreviewType();
        } else {
            if (data.previewType == GiftPreviewType.Rush) {
                suppressGiftBoxDismissTrigger = true;
            }
            Dismiss(onComplete);
        }
    }

    private void UpdateVipBadge() {
        // Shown only for boxes from the gacha store when the user is eligible; the bonus count is
        // read again on each call.
        bool showBonusMessage = data.source == BoxSource.GachaStore && VIPBenefitsHelper.EligibleForBonusCardsInShopBoxes;
        vipSection.SetActive(showBonusMessage);
        vipBonusAmountText.gameObject.SetActive(showBonusMessage);
        if (!showBonusMessage) {
            return;
        }
        vipBonusAmountText.text = VIPBenefitsHelper.GetNumberOfBonusCardsInShopBoxes().ToString();
    }
}
