/*
 * Describes timed events read from JSON: their times, asset bundle, display prefabs and text
 * references, a Type, and several optional data blocks for bonus XP, bonus soft currency, bonus
 * drops, speed-ups, target blaster tiers, rivals, stage cost discounts and a Finigacha machine.
 * String references are resolved through the matching stores on every property read, and the
 * result is not kept. FlashEventDataBonusDrop works out which gift boxes and stage rewards a drop
 * event touches by walking its whitelist, each gift box's item pool and every stage's reward
 * tiers. FlashEventDataSpeedUp and FlashEventSpeedUpAffectedItem work out which gift boxes and
 * experts a speed-up reaches and how much time it removes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using VelrilixServices.LitJson;

namespace Model {
    /// <summary>
    /// Reference, the times and the asset bundle fields are settable properties, while most other
    /// references are readonly fields; both kinds are mapped by their JsonAlias keys.
    /// </summary>
    public class FlashEvent : IEvent, IAssetBundleUser {

        // Common IEvent data
        #region

        // Model fields

        [JsonAlias("reference", false)] public string Reference { get; set; }
        [JsonAlias("feature", false)] public readonly string FeatureReference;
        [JsonAlias("name", false)] public readonly string NameReference;
        [JsonAlias("description", false)] public readonly string DescriptionReference;
        [JsonAlias("start_time", false)] public DateTime StartTime { get; set; }
        [JsonAlias("end_time", false)] public DateTime EndTime { get; set; }
        [JsonAlias("asset_bundle_name", false)] public string AssetBundleName { get; set; }
        [JsonAlias("asset_bundle_version", false)] public int AssetBundleVersion { get; set; }
        [JsonAlias("type", false)] public readonly Types Type;
        [JsonAlias("event_starting_notification", false)] public readonly string EventStartingNotificationReference;
        [JsonAlias("event_starting_notification_needs_event_name_subbed_in", false)] public bool EventStartingNotificationNeedsEventNameSubbedIn { get; set; }
        [JsonAlias("affects_all_campaign_stages", false)] public bool AffectsAllCampaignStages { get; set; }
        [JsonAlias("affected_stages", false)] public StageReference[] AffectedStages { get; set; }
        [JsonAlias("event_view_prefab_reference", false)] public string EventViewPrefabReference { get; set; }
        [JsonAlias("event_info_prefab_reference", false)] public string EventInfoPrefabReference { get; set; }
        [JsonAlias("stage_view_info_prefab_reference", false)] public string StageViewInfoPrefabReference { get; set; }
        [JsonAlias("ftue_order", false)] public int FtueOrder { get; set; }
        [JsonAlias("uses_temp_assets", false)] public bool UsesTempAssets { get; set; }
        [JsonAlias("event_info_action_button_label", false)] public string EventInfoActionButtonLabelReference { get; set; }
        [JsonAlias("show_in_upcoming", false)] public bool ShowInUpcoming { get; set; }
        [JsonAlias("show_in_recently_ended", false)] public bool ShowInRecentlyEnded { get; set; }
        [JsonAlias("progression_phrase", false)] public readonly string ProgressionPhraseReference;

        // Reference properties

        [JsonIgnore] public Feature Feature { get { return FeatureStore.Get(FeatureReference); } }
        /// <summary>
        /// Each reference property here resolves its string through a store on every read;
        /// JsonIgnore keeps them out of the serialized form, so only the reference strings are
        /// stored.
        /// </summary>
        [JsonIgnore] public Translation Name { get { return TranslationStore.Get(NameReference); } }
        [JsonIgnore] public Translation Description { get { return TranslationStore.Get(DescriptionReference); } }
        [JsonIgnore] public NotificationWithVariants EventStartingNotification { get { return NotificationWithVariantsStore.Get(EventStartingNotificationReference); } }
        [JsonIgnore] public Translation EventInfoActionButtonLabel { get { return TranslationStore.Get(EventInfoActionButtonLabelReference); } }
        [JsonIgnore] public Translation ProgressionPhrase { get { return TranslationStore.Get(ProgressionPhraseReference); } }

        // Custom data
        #region

        public FlashEvent() {}
        /// <summary>
        /// Sets every common and type-specific field from its argument with no validation; the
        /// shared background flags and the data blocks are declared further down but must be
        /// assigned here, because readonly fields can only be set in a constructor or initializer.
        /// </summary>
        public FlashEvent(
                string reference, 
                string featureReference, 
                string nameReference, 
                string descriptionReference, 
                DateTime startTime, 
                DateTime endTime, 
                string assetBundleName, 
                int assetBundleVersion, 
                Types type, 
                string eventStartingNotificationReference, 
                bool eventStartingNotificationNeedsEventNameSubbedIn,
                bool affectsAllCampaignStages,
                StageReference[] affectedStages,
                string eventViewPrefabReference,
                string eventInfoPrefabReference,
                string stageViewInfoPrefabReference,
                int ftueOrder, 
                bool usesTempAssets,
                string eventInfoActionButtonLabelReference,
                bool showInUpcoming,
                bool showInRecentlyEnded,
                string progressionPhraseReference,
                bool useSharedFlashEventBannerBg,
                bool useSharedFlashEventPanelBg,
                FlashEventDataBonusXP flashEventDataBonusXP, 
                FlashEventDataBonusSoftCurrency flashEventDataBonusSoftCurrency,
                FlashEventDataSpeedUp flashEventDataSpeedUp,
                FlashEventDataBonusDrop flashEventDataBonusDrop,
                TargetBlasterTier[] targetBlasterTiers,
                RivalEventData rivalEventData,
                FlashEventDataDiscountDaysStageCost[] flashEventDataDiscountDaysStageCost,
                string finigachaEventMachineReference
        ) {

            // Common IEvent data
            Reference = reference;
            FeatureReference = featureReference;
            NameReference = nameReference;
            DescriptionReference = descriptionReference; 
            StartTime = startTime; 
            EndTime = endTime; 
            AssetBundleName = assetBundleName; 
            AssetBundleVersion = assetBundleVersion; 
            Type = type; 
            EventStartingNotificationReference = eventStartingNotificationReference; 
            EventStartingNotificationNeedsEventNameSubbedIn = eventStartingNotificationNeedsEventNameSubbedIn; 
            AffectsAllCampaignStages = affectsAllCampaignStages;
            AffectedStages = affectedStages;
            EventViewPrefabReference = eventViewPrefabReference;
            EventInfoPrefabReference = eventInfoPrefabReference;
            StageViewInfoPrefabReference = stageViewInfoPrefabReference;
            FtueOrder = ftueOrder; 
            UsesTempAssets = usesTempAssets;
            EventInfoActionButtonLabelReference = eventInfoActionButtonLabelReference;
            ShowInUpcoming = showInUpcoming;
            ShowInRecentlyEnded = showInRecentlyEnded;
            ProgressionPhraseReference = progressionPhraseReference;

            UseSharedFlashEventBannerBg = useSharedFlashEventBannerBg;
            UseSharedFlashEventPanelBg = useSharedFlashEventPanelBg;

            // FlashEvent data
            FlashEventDataBonusXP = flashEventDataBonusXP;
            FlashEventDataBonusSoftCurrency = flashEventDataBonusSoftCurrency;
            FlashEventDataSpeedUp = flashEventDataSpeedUp; 
            this.FlashEventDataBonusDrop = flashEventDataBonusDrop;
            TargetBlasterTiers = targetBlasterTiers;
            RivalEventData = rivalEventData;
            this.FlashEventDataDiscountDaysStageCost = flashEventDataDiscountDaysStageCost;
            FinigachaEventMachineReference = finigachaEventMachineReference;
        }
        /// <summary>
        /// These two flags are declared after the constructor but are still read from JSON by their
        /// keys; their position in the class has no effect.
        /// </summary>
        [JsonAlias("use_shared_flash_event_banner_bg", false)] public readonly bool UseSharedFlashEventBannerBg;
        [JsonAlias("use_shared_flash_event_panel_bg", false)] public readonly bool UseSharedFlashEventPanelBg;
        #endregion

        #endregion

        // Notifiable

        [JsonIgnore] public bool ContentIsReady { get; set; }
        /// <summary>
        /// Always reports false, whatever ContentIsReady holds.
        /// </summary>
        [JsonIgnore] public bool ShowNotificationBadge { get { return false; } }

        // IEvent

        [JsonIgnore] public PlayerEventProgress Progress { get { return this.GetProgress(); } }
        /// <summary>
        /// Explicit interface member that returns the Types value as a System.Enum, so IEvent
        /// callers get the boxed enum while FlashEvent callers keep the typed field.
        /// </summary>
        [JsonIgnore] Enum IEvent.Type { get { return Type; } }
        /// <summary>
        /// Icon and AccentColors are fetched by asset name through GetAsset on each read.
        /// </summary>
        [JsonIgnore] public Sprite Icon { get { return this.GetAsset<Sprite>("Icon"); } }
        [JsonIgnore] public ColorDictionary AccentColors { get { return this.GetAsset<ColorDictionary>("AccentColors"); } }

        // Data
        #region

        [JsonAlias("flash_event_data_bonus_x_p", false)] public readonly FlashEventDataBonusXP FlashEventDataBonusXP;
        [JsonAlias("flash_event_data_bonus_soft_currency", false)] public readonly FlashEventDataBonusSoftCurrency FlashEventDataBonusSoftCurrency;
        [JsonAlias("flash_event_data_speed_up", false)] public readonly FlashEventDataSpeedUp FlashEventDataSpeedUp;
        [JsonAlias("flash_event_data_bonus_drop", false)] public readonly FlashEventDataBonusDrop FlashEventDataBonusDrop;
        [JsonAlias("target_blaster_tiers", false)] public readonly TargetBlasterTier[] TargetBlasterTiers;
        [JsonAlias("rival_event_data", false)] public readonly RivalEventData RivalEventData;
        [JsonAlias("flash_event_data_discount_days_stage_cost", false)] public readonly FlashEventDataDiscountDaysStageCost[] FlashEventDataDiscountDaysStageCost;
        #endregion

        // Finigacha
        [JsonAlias("finigacha_event_machine", false)] public readonly string FinigachaEventMachineReference;
        /// <summary>
        /// Resolved through FinigachaMachineStore on every read, just like the other references.
        /// </summary>
        [JsonIgnore] public FinigachaMachine FinigachaEventMachine { get { return FinigachaMachineStore.Get(FinigachaEventMachineReference); } }

        /// <summary>
        /// None is the default for an unset Type; it has no case of its own in EventInfoAction, so
        /// it reaches the default branch.
        /// </summary>
        public enum Types {
            None,
            BonusXP,
            BonusSoftCurrency,
            SpeedUp,
            BonusDrop,
            TargetBlaster,
            Rivals,
            DiscountDays,
            Finigacha
        }

        public void OnInitialize() {
        }

        /// <summary>
        /// Chooses the info panel button by Type. BonusDrop gets ShowHighestAffectedStage only when
        /// at least one stage reward tier holds an affected gift box. That test walks every stage,
        /// tier and gift box item on each read and dereferences FlashEventDataBonusDrop, so a
        /// BonusDrop event needs that block. The other five stage-based types always get
        /// ShowHighestAffectedStage, Rivals gets its custom action, and Finigacha, None and any
        /// other value get None.
        /// </summary>
        [JsonIgnore]
        public EventViewInfoSection.ActionButtonActions EventInfoAction {
            get {
                switch (Type) {
                    case Types.BonusDrop :
                        return FlashEventDataBonusDrop.AffectsAtLeastOneStageReward()
                                ? EventViewInfoSection.ActionButtonActions.ShowHighestAffectedStage
                                : EventViewInfoSection.ActionButtonActions.None;
                    case Types.BonusXP :
                    case Types.BonusSoftCurrency :
                    case Types.SpeedUp :
                    case Types.TargetBlaster :
                    case Types.DiscountDays : {
                        return EventViewInfoSection.ActionButtonActions.ShowHighestAffectedStage;
                    }
                    case Types.Rivals : {
                        return EventViewInfoSection.ActionButtonActions.RivalsEventCustom;
                    }
                    case Types.Finigacha : {
                        return EventViewInfoSection.ActionButtonActions.None;
                    }
                    default:
                        return EventViewInfoSection.ActionButtonActions.None;
                }
            }
        }
    }

    /// <summary>
    /// A drop event applies to gift boxes that are both whitelisted and hold, in their item pool,
    /// an item that matches either RewardReference or RewardType.
    /// </summary>
    public class FlashEventDataBonusDrop {
        [JsonAlias("whitelisted_gift_box_references", false)] public readonly string[] WhitelistedGiftBoxReferences;
        [JsonAlias("reward_reference", false)] public readonly string RewardReference;
        [JsonAlias("reward_type", false)] public readonly Item.Types RewardType;

        [JsonAlias("bonus_amount", false)] public readonly int BonusAmount;

        public FlashEventDataBonusDrop() {}

        public FlashEventDataBonusDrop(
                string[] whitelistedGiftBoxReferences, 
                string rewardReference, 
                Item.Types rewardType, 
                int bonusAmount
        ) {
            WhitelistedGiftBoxReferences = whitelistedGiftBoxReferences;
            RewardReference = rewardReference;
            RewardType = rewardType;
            BonusAmount = bonusAmount;
        }

        /// <summary>
        /// A non-empty RewardReference switches matching to exact item reference; a null or empty
        /// one falls back to matching every item of RewardType.
        /// </summary>
        [JsonIgnore]
        public bool ItemSpecifiedByReference {
            get {
                return !string.IsNullOrEmpty(RewardReference);
            }
        }

        /// <summary>
        /// Rebuilt on every read by mapping each whitelisted reference through GiftBoxStore.Get;
        /// AffectsGiftBox skips null entries in this list.
        /// </summary>
        [JsonIgnore]
        public List<GiftBox> WhitelistedGiftBoxes {
            get { return WhitelistedGiftBoxReferences.AsList().Map(GiftBoxStore.Get); }
        }

        /// <summary>
        /// Tests every gift box in the store with AffectsGiftBox. That call rebuilds the whitelist
        /// and scans the item store for each box, so the cost grows with the number of boxes times
        /// the number of items.
        /// </summary>
        [JsonIgnore]
        public List<GiftBox> AffectedGiftBoxes {
            get { return GiftBoxStore.All(box => AffectsGiftBox(box)); }
        }

        /// <summary>
        /// Same set as AffectedGiftBoxes, narrowed to boxes whose ShowInStore flag is true.
        /// </summary>
        [JsonIgnore]
        public List<GiftBox> AffectedShopGiftBoxes {
            get { return AffectedGiftBoxes.FindAll(giftBox => giftBox.ShowInStore); }
        }

        /// <summary>
        /// Flattens the reward tiers of all stages and checks whether any tier's gift box passes
        /// AffectsGiftBox; if a tier's lookup yields null, the null check there rejects it.
        /// </summary>
        public bool AffectsAtLeastOneStageReward() {
            var allRewardTiers = StageStore.All().Map(stage => stage.RewardTiers.AsList()).Flatten();
            return allRewardTiers.Contains(tier => AffectsGiftBox(GiftBoxStore.Get(tier.GiftBoxReference)));
        }

        /// <summary>
        /// Three gates in order: a null box fails, a box missing from the whitelist (compared by
        /// Reference) fails, and any other box passes if an item in its pool passes AffectsItem.
        /// </summary>
        public bool AffectsGiftBox(GiftBox giftBox) {
            // just in case
            if(giftBox == null) {
                return false;
            }

            // is this gift box in the whitelist for this event?
            if(!WhitelistedGiftBoxes.Contains(box => (box != null) && (box.Reference == giftBox.Reference))) {
                return false;
            }

            // The pool is found by scanning GiftBoxItemStore for entries whose Id equals the box's
            // ItemPoolId.
            var relatedBoxItems = GiftBoxItemStore.All(item => item.Id == giftBox.ItemPoolId);

            // do any of the gift box items match?
            return relatedBoxItems.Contains(boxItem => AffectsItem(boxItem.Item));
        }

        /// <summary>
        /// Example: with RewardReference set to one item's reference, only that item matches; with
        /// no reference, any item whose Type equals RewardType matches, whatever its reference.
        /// </summary>
        public bool AffectsItem(Item item) {
            return ItemSpecifiedByReference
                ? item.Reference == RewardReference
                : item.Type == RewardType;
        }
    }

    public class FlashEventDataBonusSoftCurrency {
        [JsonAlias("bonus_percent", false)] public readonly float BonusPercent;

        /// <summary>
        /// Converts the stored percent to a fraction: 25 becomes 0.25.
        /// </summary>
        public float BonusFraction { get { return BonusPercent / 100f; } }

        public FlashEventDataBonusSoftCurrency() {}

        public FlashEventDataBonusSoftCurrency(float bonusPercent) {
            BonusPercent = bonusPercent;
        }
    }

    public class FlashEventDataBonusXP {
        [JsonAlias("bonus_percent", false)] public readonly float BonusPercent;

        /// <summary>
        /// Same conversion as the soft currency block: 150 becomes 1.5.
        /// </summary>
        public float BonusFraction { get { return BonusPercent / 100f; } }

        public FlashEventDataBonusXP() {}

        public FlashEventDataBonusXP(float bonusPercent) {
            BonusPercent = bonusPercent;
        }
    }

    /// <summary>
    /// Holds both a percentage and a fixed discount for the listed stages; this class stores the
    /// two side by side and does not combine them.
    /// </summary>
    public class FlashEventDataDiscountDaysStageCost {
        [JsonAlias("stage_reference", false)] public readonly StageReference[] StageReference;
        [JsonAlias("percentage_discount_amount", false)] public readonly float PercentageDiscountAmount;
        [JsonAlias("fixed_discount_amount", false)] public readonly int FixedDiscountAmount;
        
        public FlashEventDataDiscountDaysStageCost() {}
        public FlashEventDataDiscountDaysStageCost(StageReference[] stageReference, float percentageDiscountAmount, int fixedDiscountAmount) {
            this.StageReference = stageReference;
            PercentageDiscountAmount = percentageDiscountAmount;
            FixedDiscountAmount = fixedDiscountAmount;
        }
    }

    public class FlashEventDataSpeedUp {
        [JsonAlias("affected_items", false)] public FlashEventSpeedUpAffectedItem[] AffectedItems { get; set; }

        [JsonAlias("time_reduction_percent", false)] public readonly float TimeReductionPercent;

        public FlashEventDataSpeedUp() {}

        public FlashEventDataSpeedUp(
                float timeReductionPercent,
                FlashEventSpeedUpAffectedItem[] affectedItems
        ) {
            TimeReductionPercent = timeReductionPercent;
            AffectedItems = affectedItems;
        }

        /// <summary>
        /// True if any affected item names this gift box; each item is mapped to its own test and
        /// the results are folded with OR.
        /// </summary>
        public bool AffectsGiftBox(GiftBox giftBox) {
            return AffectedItems.AsList().Map(item => item.AffectsGiftBox(giftBox)).Reduce((a, b) => a || b);
        }

        /// <summary>
        /// Same fold for experts, matched by level info reference.
        /// </summary>
        public bool AffectsExpert(Expert expert) {
            return AffectedItems.AsList().Map(item => item.AffectsExpert(expert)).Reduce((a, b) => a || b);
        }

        /// <summary>
        /// Returns the portion removed, not the remaining time: 10 minutes at 25 percent gives 2.5
        /// minutes. The long tick count times a float is computed in float, so the result carries
        /// float precision before it is truncated to long ticks.
        /// </summary>
        public TimeSpan GetTimeDiscount(TimeSpan originalTime) {
            return new TimeSpan((long) (originalTime.Ticks * (TimeReductionPercent / 100f)));
        }
    }

    /// <summary>
    /// An entry can name a gift box, an expert level info, or both; each test returns false when
    /// its own reference is absent.
    /// </summary>
    public class FlashEventSpeedUpAffectedItem {
        [JsonAlias("gift_box_reference", false)] public readonly string GiftBoxReference;
        [JsonAlias("expert_level_info", false)] public readonly string ExpertLevelInfoReference;

        [JsonIgnore] public ExpertLevelInfo ExpertLevelInfo { get { return ExpertLevelInfoStore.Get(ExpertLevelInfoReference); } }

        public FlashEventSpeedUpAffectedItem() {}

        public FlashEventSpeedUpAffectedItem(string giftBoxReference, string expertLevelInfoReference) {
            GiftBoxReference = giftBoxReference;
            ExpertLevelInfoReference = expertLevelInfoReference;
        }

        /// <summary>
        /// A null GiftBoxReference never matches; when the reference is set, the giftBox argument
        /// must be non-null because its Reference is read.
        /// </summary>
        public bool AffectsGiftBox(GiftBox giftBox) {
            return (GiftBoxReference != null) && (giftBox.Reference == GiftBoxReference);
        }

        /// <summary>
        /// Matches when the resolved level info has the same Reference as the expert's level info;
        /// if the lookup gives null, it returns false without touching expert.
        /// </summary>
        public bool AffectsExpert(Expert expert) {
            return (ExpertLevelInfo != null) && (ExpertLevelInfo.Reference == expert.LevelInfo.Reference);
        }
    }
}
