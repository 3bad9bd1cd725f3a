/*
 * Shows a single stage in the carousel: its background image, effects, million-dollar-winners list
 * and locked overlay. It also computes the flash-event ribbon data that StageView reads through
 * EventData. Initialize sets the stage and computes the ribbon data once for the given user level.
 * Focus callbacks refresh the locked state and start or stop scrolling and effects. The Bet
 * property is set from outside and read by StageView for cost, reward and play parameters.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Utilities;
using Model;

public class StageViewStage : MonoBehaviour {
    [SerializeField] SpriteDictionary stageImagesDicionary;

    [SerializeField] PrefabInstantiator stageEffects;

    [SerializeField] Image stageImage;
    [SerializeField] MillionDollarWinnerView millionDollarWinnersView;
    [SerializeField] GameObject unlockSection;

    /// <summary>
    /// Ribbon and sticker state for one stage. A new default value (inactive, no label, no
    /// discount) is created at the start of each population.
    /// </summary>
    public struct FlashEventData {
        public bool EventActive;
        public string LabelText;
        public bool ShowLabel;
        public bool UseSpecialColor;
        public Sprite EventIconSprite;
        public int? DiscountPercent;
        public bool ShowDiscountSticker;
    }

    Stage stageData = null;
    FlashEventData flashEventData;

    public Stage StageModel => stageData;
    public FlashEventData EventData => flashEventData;


    /// <summary>
    /// Null when no bet is chosen. Cost then falls back to the stage's event-adjusted cost.
    /// </summary>
    public Game.ThemedStageBet Bet { get; set; }
    public bool IsCampaignStage => stageData.IsCampaignStage;
    public bool IsEventStage => stageData.IsEventStage;

    public void Initialize(Model.Stage sData, int userLevel) {
        stageData = sData;
        // Campaign stages use a sprite keyed by their reference. Other stages load the background
        // from their related event's bundle, so they need a non-null RelatedStageEvent.
        stageImage.sprite = IsCampaignStage ? stageImagesDicionary.Get(sData.Reference) : this.GetBundleAsset<Sprite>("StageCarouselBG");
        if (IsCampaignStage) {
            stageEffects.InstantiateByDictionary<Transform>(sData.Reference);
        }

        UpdateUIElements(sData);
        PopulateFlashEventRibbon(sData, userLevel);
    }

    public void OnGainFocus() {
        // Re-checks the locked state on each focus, since unlock animations can change the last
        // unlocked stage after Initialize.
        UpdateUIElements(stageData);

        millionDollarWinnersView.StartScroll();
        stageEffects.gameObject.SetActive(true);
    }

    public void OnLoseFocus() {
        millionDollarWinnersView.EndScroll();
        stageEffects.gameObject.SetActive(false);
    }

    public T GetBundleAsset<T>(string assetName) where T : UnityEngine.Object {
        return stageData.RelatedStageEvent.GetAsset<T>(assetName);
    }

    private void UpdateUIElements(Stage sData) {

        var lastUnlockedStage = StageUnlockHelper.GetLastUnlockedStage();

        // Uses the same last-unlocked-stage rule as StageView, so the overlay and the panel agree
        // on whether a stage is locked.
        bool unlocked = lastUnlockedStage.UnlockLevel >= sData.UnlockLevel;

        millionDollarWinnersView.Initialize(sData.LeaderboardReference, ABTests.IsActive("million_dollar_winners") && unlocked && sData.IsCampaignStage);
        unlockSection.SetActive(!unlocked);
    }

    private void PopulateFlashEventRibbon(Stage sData, int userLevel) {

        flashEventData = new FlashEventData();

        // Stages above the user's level keep the empty, inactive ribbon data.
        if (sData.UnlockLevel > userLevel) {
            return;
        }

        FlashEvent relatedFlashEvent = null;
        foreach (FlashEvent.Types type in Enum.GetValues(typeof(FlashEvent.Types))) {
            FlashEvent m;
            switch (type) {
                case FlashEvent.Types.BonusXP:
                case FlashEvent.Types.BonusSoftCurrency:
                    m = sData.GetAffectingFlashEventOfType(type);
                    break;
                case FlashEvent.Types.DiscountDays:
                    sData.GetRelatedDiscountDaysEvent(userLevel, out m, out var unused);
                    break;
                default:
                    m = null;
                    break;
            }
            // If more than one flash event type affects the stage, the ribbon is marked inactive
            // and no label or sticker is shown.
            if (m != null && relatedFlashEvent != null) {
                flashEventData.EventActive = false;
                return;
            }
            if (m != null) {
                relatedFlashEvent = m;
            }
        }

        if (relatedFlashEvent == null) {
            return;
        }

        flashEventData.EventActive = true;

        // Only the highest unlocked affected stage gets the special ribbon color.
        flashEventData.UseSpecialColor = relatedFlashEvent.HighestUnlockedAffectedStage(userLevel).Reference == sData.Reference;

        switch (relatedFlashEvent.Type) {
            case FlashEvent.Types.BonusXP:
                PopulateFlashEventRibbonTextForBonusXp(relatedFlashEvent);
                break;

            case FlashEvent.Types.BonusSoftCurrency:
                PopulateFlashEventRibbonTextForBonusSoftCurrency(relatedFlashEvent);
                break;

            case FlashEvent.Types.DiscountDays:
                PopulateFlashEventRibbonTextForDiscountDays(relatedFlashEvent);
                break;
        }

    }

    private void PopulateFlashEventRibbonTextForBonusXp(FlashEvent bonusXpEvent) {
        // The bonus fraction is passed as one plus the fraction. For example, 0.5 becomes 1.5 in
        // the formatted label.
        float displayPercent = 1f + bonusXpEvent.FlashEventDataBonusXP.BonusFraction;
        flashEventData.LabelText = TranslationStore.Format("flash_event.bonus_xp.stage_ribbon", displayPercent);
        flashEventData.ShowLabel = true;
        flashEventData.EventIconSprite = bonusXpEvent.Icon;
    }

    private void PopulateFlashEventRibbonTextForBonusSoftCurrency(FlashEvent bonusSoftCurrencyEvent) {
        float displayPercent = 1f + bonusSoftCurrencyEvent.FlashEventDataBonusSoftCurrency.BonusFraction;
        flashEventData.LabelText = TranslationStore.Format("flash_event.bonus_soft_currency.stage_ribbon", displayPercent);
        flashEventData.ShowLabel = true;
        flashEventData.EventIconSprite = bonusSoftCurrencyEvent.Icon;
    }

    private void PopulateFlashEventRibbonTextForDiscountDays(FlashEvent discountDaysEvent) {

        var eventsAffectingThisStage = discountDaysEvent.FlashEventDataDiscountDaysStageCost.FindAll(
            stageCost => stageCost.StageReference.AsList().Contains(stageRef => stageRef.Stage != null && stageRef.Stage.Reference == this.stageData.Reference)
        );

        // The label is filled only when exactly one cost entry of the discount event covers this
        // stage. Otherwise the event stays active with no label.
        if (eventsAffectingThisStage.Length != 1) {
            return;
        }

        // Make this for the percentage discount event amount that affects this stage
        int percentDiscount = (int)(eventsAffectingThisStage[0].PercentageDiscountAmount * 100);
        // The real saving as a percentage of base cost, rounded up. For example, base 1000 and
        // adjusted 800 give ceil(20.0) = 20.
        int amountSaved = Mathf.CeilToInt((float)(stageData.SoftCost - this.stageData.GetEventAdjustedCost(Millionaire.Instance.User.Level).Amount("soft_currency")) / stageData.SoftCost * 100);

        flashEventData.LabelText = TranslationStore.Format("flash_event.discount_days.stage_ribbon", percentDiscount);
        flashEventData.EventIconSprite = discountDaysEvent.Icon;

        flashEventData.DiscountPercent = percentDiscount;
        // Both label and sticker are shown only if the adjusted cost is actually lower than the
        // base cost.
        flashEventData.ShowLabel = amountSaved > 0;
        flashEventData.ShowDiscountSticker = amountSaved > 0;
    }
}
