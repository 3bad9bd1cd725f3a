/// <summary>
/// Holds the static readonly event keys used with EventManager. A plain EventKey signals an event
/// with no data. An EventKey&lt;T&gt; also carries a payload of type T; for example,
/// FinigachaMachineController triggers ShowOfflineModal with an OfflineModal.Data. Each key is
/// built from a string name, and most names match their field name. The first five keys come from
/// UtilitiesEventKeys instead of being constructed here. Static fields are initialized once for the
/// class, so every use of a field sees the same value and no field can be reassigned.
/// </summary>
public static class EventKeys
{
    /// <summary>
    /// These keys are taken from UtilitiesEventKeys, so either class's name yields the same key
    /// value for the auth and avatar events.
    /// </summary>
    public static readonly EventKey AuthUpdate = UtilitiesEventKeys.AuthUpdate;
    public static readonly EventKey AuthTokenRepaired = UtilitiesEventKeys.AuthTokenRepaired;
    public static readonly EventKey SignInToOtherAccount = UtilitiesEventKeys.SignInToOtherAccount;
    public static readonly EventKey AvatarUpdate = UtilitiesEventKeys.AvatarUpdate;

    /// <summary>
    /// Also taken from UtilitiesEventKeys; this key carries a string payload.
    /// </summary>
    public static readonly EventKey<string> UserNameUpdate = UtilitiesEventKeys.UserNameUpdate;

    /// <summary>
    /// ForceUpdateController both listens for this key and hands EventManager.Action for it to its
    /// view. The view's store action therefore goes through this event instead of opening the URL
    /// itself.
    /// </summary>
    public static readonly EventKey OpenAppStore = new EventKey("OpenAppStore");
    public static readonly EventKey<ConfirmationModal.Data> ShowConfirmationModal = new EventKey<ConfirmationModal.Data>("ShowConfirmationModal");
    /// <summary>
    /// The purchase confirmation keys form a pair: one shows the modal with
    /// PurchaseConfirmationModalData, and the other is a plain dismiss signal with no payload.
    /// </summary>
    public static readonly EventKey<PurchaseConfirmationModalData> ShowPurchaseConfirmationModal = new EventKey<PurchaseConfirmationModalData>("ShowPurchaseConfirmationModal");
    public static readonly EventKey DismissPurchaseConfirmationModal = new EventKey("DismissPurchaseConfirmationModal");
    public static readonly EventKey ShowFullscreenOverlay = new EventKey("ShowFullscreenOverlay");
    public static readonly EventKey HideFullscreenOverlay = new EventKey("HideFullscreenOverlay");
    public static readonly EventKey ShowPrivacyPolicy = new EventKey("ShowPrivacyPolicy");
    public static readonly EventKey ShowTermsOfService = new EventKey("ShowTermsOfService"); 
    public static readonly EventKey<int> LevelUp = new EventKey<int>("LevelUp");
    public static readonly EventKey<Utilities.RatingPrompt.RatingPromptTrigger> RatingPromptQualified = new EventKey<Utilities.RatingPrompt.RatingPromptTrigger>("RatingPromptQualified");
    public static readonly EventKey<Model.Stage> NewStageUnlocked = new EventKey<Model.Stage>("NewStageUnlocked");
    /// <summary>
    /// ShowFTUE carries a Model.FTUE. The highlight-ready and progress keys after it are plain
    /// signals with no payload.
    /// </summary>
    public static readonly EventKey<Model.FTUE> ShowFTUE = new EventKey<Model.FTUE>("ShowFTUE");
    public static readonly EventKey FTUEHighlightObjectReady = new EventKey("FTUEHighlightObjectReady");
    public static readonly EventKey ProgressFTUE = new EventKey("ProgressFTUE");
    public static readonly EventKey GuestAuthButton = new EventKey("GuestAuthButton");
    public static readonly EventKey FacebookAuthButton = new EventKey("FacebookAuthButton");
    public static readonly EventKey NativeAuthButton = new EventKey("NativeAuthButton");
    public static readonly EventKey ResetUser = new EventKey("ResetUser");
    public static readonly EventKey ShowSupportFAQ = new EventKey("ShowSupportFAQ");
    public static readonly EventKey<SupportModal.Data> ContactSupport = new EventKey<SupportModal.Data>("ContactSupport");
    public static readonly EventKey AvatarReset = new EventKey("AvatarReset");

    /// <summary>
    /// These update notifications carry no payload. The exception is LeagueSeasonRollover, which
    /// carries a LeaguesHelper.LeagueSeasonRolloverData.
    /// </summary>
    public static readonly EventKey LeaderboardsUpdated = new EventKey("LeaderboardsUpdated");
    public static readonly EventKey MillionDollarWinnersUpdated = new EventKey("MillionDollarWinnersUpdated");
    public static readonly EventKey LeaguesUpdated = new EventKey("LeaguesUpdated");
    public static readonly EventKey<LeaguesHelper.LeagueSeasonRolloverData> LeagueSeasonRollover = new EventKey<LeaguesHelper.LeagueSeasonRolloverData>("LeagueSeasonRollover");
    public static readonly EventKey OnReAuth = new EventKey("OnReAuth");
    /// <summary>
    /// The registered name is HighestTierUpdated, which ends in a d that the field name lacks.
    /// Anything that works with the string name must use that spelling.
    /// </summary>
    public static readonly EventKey<int> HighestTierUpdate = new EventKey<int>("HighestTierUpdated");
    public static readonly EventKey<string> HighscoreOnStage = new EventKey<string>("HighscoreOnStage");
    /// <summary>
    /// Of the three equip keys, ItemEquipped carries the Model.EquippableItem,
    /// NewEquippapleItemRecieved carries a string, and NewItemEquiped carries nothing.
    /// </summary>
    public static readonly EventKey<Model.EquippableItem> ItemEquipped = new EventKey<Model.EquippableItem>("ItemEquipped");
    public static readonly EventKey<string> NewEquippapleItemRecieved = new EventKey<string>("NewEquippapleItemRecieved");
    public static readonly EventKey NewItemEquiped = new EventKey("NewItemEquiped");

    public static readonly EventKey<Model.EquippableItem> CosmeticItemBeginPurchaseFlow = new EventKey<Model.EquippableItem>("CosmeticItemBeginPurchaseFlow");

    public static readonly EventKey<LTOModal.Data> ShowLTOModal = new EventKey<LTOModal.Data>("ShowLTOModal");
    public static readonly EventKey<Model.PlayerExpert> ExpertUpgrade = new EventKey<Model.PlayerExpert>("ExpertUpgrade");
    public static readonly EventKey<ExpertUpgradeView.UnlockAnimationData> ShowExpertUnlockAnimation = new EventKey<ExpertUpgradeView.UnlockAnimationData>("ShowExpertUnlockAnimation");
    public static readonly EventKey<Model.Expert> ShowExpertModal = new EventKey<Model.Expert>("ShowExpertModal");
    public static readonly EventKey<View.PlayerProfileView.Data> ShowPlayerProfileView = new EventKey<View.PlayerProfileView.Data>("ShowPlayerProfileView");
	public static readonly EventKey ShowFreeCoinsModal = new EventKey("ShowFreeCoinsModal");
    public static readonly EventKey<LockedFeatureModal.Data> ShowLockedFeatureModal = new EventKey<LockedFeatureModal.Data>("ShowLockedFeatureModal");
    public static readonly EventKey ShowSettingsModal = new EventKey("ShowSettingsModal");
    /// <summary>
    /// The payload is a bool.
    /// </summary>
    public static readonly EventKey<bool> ShowCalendarModal = new EventKey<bool>("ShowCalendarModal");
    public static readonly EventKey<InactiveEventModal.Data> ShowInactiveEventModal = new EventKey<InactiveEventModal.Data>("ShowInactiveEventModal");
    public static readonly EventKey RewardedAdStatusChanged = new EventKey("RewardedAdStatusChanged");
    public static readonly EventKey<Game.PlayStageParameters> PlayStage = new EventKey<Game.PlayStageParameters>("PlayStage");
    public static readonly EventKey ShowMailbox = new EventKey("ShowMailbox");
    public static readonly EventKey NewMail = new EventKey("NewMail");
    public static readonly EventKey<View.MailboxMessage> MailOpened = new EventKey<View.MailboxMessage>("MailOpened");
    public static readonly EventKey ExpertDataUpdated = new EventKey("ExpertDataUpdated");
    public static readonly EventKey ExpertTimerUpdated = new EventKey("ExpertTimerUpdated");
    public static readonly EventKey<Model.Expert> ExpertLegendaryObtained = new EventKey<Model.Expert>("ExpertLegendaryObtained");
    public static readonly EventKey<FacebookSignInModal.Data> ShowFacebookSignInModal = new EventKey<FacebookSignInModal.Data>("ShowFacebookSignInModal");
    /// <summary>
    /// The payload is a UnityAction. Like the other UnityAction-typed keys here, such as
    /// ShowLeaderboards, FlushQueuedShowMiniStore and GiftboxUpgraded, the triggering code hands a
    /// delegate to whoever handles the event.
    /// </summary>
    public static readonly EventKey<UnityEngine.Events.UnityAction> ShowGoals = new EventKey<UnityEngine.Events.UnityAction>("ShowGoals");
    public static readonly EventKey GoalUpdate = new EventKey("GoalUpdate");
    public static readonly EventKey<Utilities.PlayerGoalHelper.ApplyProgressResult> GoalComplete = new EventKey<Utilities.PlayerGoalHelper.ApplyProgressResult>("GoalComplete");
    public static readonly EventKey AchievementUpdate = new EventKey("AchievementUpdate");
    public static readonly EventKey LTOUpdate = new EventKey("LTOUpdate");
    public static readonly EventKey ShowStageView = new EventKey("ShowStageView");
    public static readonly EventKey<string> ShowStageViewWithSpecificFocus = new EventKey<string>("ShowStageViewWithSpecificFocus");
    public static readonly EventKey<View.StageUnlock.Data> ShowStageUnlock = new EventKey<View.StageUnlock.Data>("ShowStageUnlock");
    public static readonly EventKey<BoxOpenView.Data> ShowBoxOpenView = new EventKey<BoxOpenView.Data>("ShowBoxOpenView");

    /// <summary>
    /// FinigachaMachineController triggers this with an OfflineModal.Data built from a string
    /// whenever SystemTime has no server time at pull.
    /// </summary>
    public static readonly EventKey<OfflineModal.Data> ShowOfflineModal = new EventKey<OfflineModal.Data>("ShowOfflineModal");
    public static readonly EventKey<View.ObtainRewardsView.Data> ShowObtainRewardsView = new EventKey<View.ObtainRewardsView.Data>("ShowObtainRewardsView");
    public static readonly EventKey<ItemClaimModal.Data> ShowItemClaimModal = new EventKey<ItemClaimModal.Data>("ShowItemClaimModal");
    public static readonly EventKey<ShowPostRewardAnimationsData> ShowPostRewardAnimations = new EventKey<ShowPostRewardAnimationsData>("ShowPostRewardAnimations");

    public static readonly EventKey<EventView.Data> ShowEventView = new EventKey<EventView.Data>("ShowEventView");
    public static readonly EventKey EventBecameActiveOrInactive = new EventKey("EventBecameActiveOrInactive");

    public static readonly EventKey<Model.TugOfWarBoardInfo.RewardData> OnTugOfWarRewardsGranted = new EventKey<Model.TugOfWarBoardInfo.RewardData>("OnTugOfWarRewardsGranted");

    /// <summary>
    /// All four gift box cell keys carry the Model.GiftBoxCell involved. Collected rewards travel
    /// separately as GrantedRewards on GiftBoxCollectRewards.
    /// </summary>
    public static readonly EventKey<Model.GiftBoxCell> GiftBoxCellPreview = new EventKey<Model.GiftBoxCell>("GiftBoxCellPreview");
    public static readonly EventKey<Model.GiftBoxCell> GiftBoxUnlock = new EventKey<Model.GiftBoxCell>("GiftBoxUnlock");
    public static readonly EventKey<Model.GiftBoxCell> GiftBoxQuickComplete = new EventKey<Model.GiftBoxCell>("GiftBoxQuickComplete");
    public static readonly EventKey<Model.GiftBoxCell> GiftBoxCollect = new EventKey<Model.GiftBoxCell>("GiftBoxCollect");

    public static readonly EventKey<GrantedRewards> GiftBoxCollectRewards = new EventKey<GrantedRewards>("GiftBoxCollectRewards");

    /// <summary>
    /// This pair of plain signals carries no payload.
    /// </summary>
    public static readonly EventKey BoxOpenViewBegin = new EventKey("BoxOpenViewBegin");
    public static readonly EventKey BoxOpenViewComplete = new EventKey("BoxOpenViewComplete");

    public static readonly EventKey<MysteryBoxPreviewEventData> MysteryBoxPreview = new EventKey<MysteryBoxPreviewEventData>("MysteryBoxPreview");
    public static readonly EventKey<BoxPreviewModal.BoxPurchaseData> MysteryBoxPurchase = new EventKey<BoxPreviewModal.BoxPurchaseData>("MysteryBoxPurchase");
    public static readonly EventKey<BoxPurchaseModal.Data> ShowBoxPurchase = new EventKey<BoxPurchaseModal.Data>("ShowBoxPurchase");

    public static readonly EventKey<string> GoToPanel = new EventKey<string>("GoToPanel");
    /// <summary>
    /// Store navigation: GoToStore carries GoToStoreData and QueueShowMiniStore carries
    /// MiniStoreData. LeaveMiniStore is a plain signal.
    /// </summary>
    public static readonly EventKey<GoToStoreData> GoToStore = new EventKey<GoToStoreData>("GoToStore");
    public static readonly EventKey LeaveMiniStore = new EventKey("LeaveMiniStore");
    public static readonly EventKey<MiniStoreData> QueueShowMiniStore = new EventKey<MiniStoreData>("QueueShowMiniStore");
    public static readonly EventKey<UnityEngine.Events.UnityAction> FlushQueuedShowMiniStore = new EventKey<UnityEngine.Events.UnityAction>("FlushQueuedShowMiniStore");
    public static readonly EventKey<StorePurchaseData> StorePurchase = new EventKey<StorePurchaseData>("StorePurchase");
    /// <summary>
    /// StorePurchaseSuccess carries the GrantedRewards, while StorePurchaseFailure carries nothing.
    /// </summary>
    public static readonly EventKey<GrantedRewards> StorePurchaseSuccess = new EventKey<GrantedRewards>("StorePurchaseSuccess");
    public static readonly EventKey StorePurchaseFailure = new EventKey("StorePurchaseFailure");
    public static readonly EventKey LobbyStoreDisableAdsBanner = new EventKey("LobbyStoreDisableAdsBanner");

    /// <summary>
    /// The question keys: QuestionAnswer carries the Model.Answer and QuestionAnswerUiElementTapped
    /// carries a string. Walk-away, time-out and complete are plain signals.
    /// </summary>
    public static readonly EventKey<Model.Answer> QuestionAnswer = new EventKey<Model.Answer>("QuestionAnswer");
    public static readonly EventKey<string> QuestionAnswerUiElementTapped = new EventKey<string>("QuestionAnswerUiElementTapped");
    public static readonly EventKey QuestionWalkAway = new EventKey("QuestionWalkAway");
    public static readonly EventKey QuestionTimeOut = new EventKey("QuestionTimeOut");
    public static readonly EventKey QuestionComplete = new EventKey("QuestionComplete");
    public static readonly EventKey PvPRewardPanelClose = new EventKey("PvPRewardPanelClose");

    /// <summary>
    /// The power-up keys carry typed responses or data: expert and friend-expert responses,
    /// extra-life modal data, the requested Model.PowerUp, and Game.UsedPowerUpData once a power-up
    /// is used.
    /// </summary>
    public static readonly EventKey<Game.PowerUps.ExpertResponse> QuestionUseExpert = new EventKey<Game.PowerUps.ExpertResponse>("QuestionUseExpert");
    public static readonly EventKey<Game.PowerUps.FriendExpertResponse> QuestionUseFriendExpert = new EventKey<Game.PowerUps.FriendExpertResponse>("QuestionUseFriendExpert");
    public static readonly EventKey<ExtraLifeLifelineModal.Data> QuestionUseExtraLifeLifeline = new EventKey<ExtraLifeLifelineModal.Data>("QuestionUseExtraLifeLifeline");
    public static readonly EventKey<Model.PowerUp> PowerupUseRequested = new EventKey<Model.PowerUp>("PowerupUseRequested");
    public static readonly EventKey<Game.UsedPowerUpData> PowerupUsed = new EventKey<Game.UsedPowerUpData>("PowerupUsed");

    public static readonly EventKey<UnityEngine.Events.UnityAction> ShowResultsLeaguesView = new EventKey<UnityEngine.Events.UnityAction>("ShowResultsLeaguesView");
    public static readonly EventKey ShowLeaguesInfoModal = new EventKey("ShowLeaguesInfoModal");
    public static readonly EventKey<UnityEngine.Events.UnityAction> ShowExpertInfoModal = new EventKey<UnityEngine.Events.UnityAction>("ShowExpertInfoModal");
    public static readonly EventKey ShowCustomizationInfoModal = new EventKey("ShowCustomizationInfoModal");
    /// <summary>
    /// The registered name is ShowCollectionEVentCompletedModal, which is cased differently from
    /// the field. Code that matches on the string needs that exact casing.
    /// </summary>
    public static readonly EventKey<CollectionEventCompletedModal.Data> ShowCollectionEventCompletedModal = new EventKey<CollectionEventCompletedModal.Data>("ShowCollectionEVentCompletedModal");
    /// <summary>
    /// These are two separate keys with different names that share the payload type
    /// CollectionEventInfoModal.Data.
    /// </summary>
    public static readonly EventKey<CollectionEventInfoModal.Data> ShowCollectionEventInfoModal = new EventKey<CollectionEventInfoModal.Data>("ShowCollectionEventInfoModal");
    public static readonly EventKey<CollectionEventInfoModal.Data> ShowThemedEventInfoModal = new EventKey<CollectionEventInfoModal.Data>("ShowThemedEventInfoModal");
    public static readonly EventKey<LeaguesAllTiersModal.Data> ShowLeaguesAllTiersModal = new EventKey<LeaguesAllTiersModal.Data>("ShowLeaguesAllTiersModal");
    public static readonly EventKey<LeagueKioskModal.Data> ShowLeagueKioskModal = new EventKey<LeagueKioskModal.Data>("ShowLeagueKioskModal");

    public static readonly EventKey<UnityEngine.Events.UnityAction> ShowLeaderboards = new EventKey<UnityEngine.Events.UnityAction>("ShowLeaderboards");
    public static readonly EventKey PvPPhaseChange = new EventKey("PvPPhaseChange");
    public static readonly EventKey ProgressComplete = new EventKey("ProgressComplete");
    public static readonly EventKey<ResultsData> OnGameOver = new EventKey<ResultsData>("OnGameOver");
    public static readonly EventKey MatchmakingComplete = new EventKey("MatchmakingComplete");

    public static readonly EventKey<TargetBlasterCompleteModal.Data> ShowTargetBlasterCompleteModal = new EventKey<TargetBlasterCompleteModal.Data>("ShowTargetBlasterCompleteModal");
    public static readonly EventKey<TargetBlasterRankChangeModal.Data> ShowTargetBlasterRankChangeModal = new EventKey<TargetBlasterRankChangeModal.Data>("ShowTargetBlasterRankChangeModal");
    public static readonly EventKey<TargetBlasterStreakSaverModal.Data> ShowTargetBlasterStreakSaverModal = new EventKey<TargetBlasterStreakSaverModal.Data>("ShowTargetBlasterStreakSaverModal");

    /// <summary>
    /// RivalBountySelected and RivalBountyConfirmed are distinct keys that both carry a
    /// View.RivalEventBounty.
    /// </summary>
    public static readonly EventKey<View.RivalEventBounty> RivalBountySelected = new EventKey<View.RivalEventBounty>("RivalBountySelected");
    public static readonly EventKey<View.RivalEventBounty> RivalBountyConfirmed = new EventKey<View.RivalEventBounty>("RivalBountyConfirmed");
    public static readonly EventKey<RivalEventPanelMatchmaking.MatchmakingResult> RivalMatchmakingCompleted = new EventKey<RivalEventPanelMatchmaking.MatchmakingResult>("RivalMatchmakingCompleted");
    public static readonly EventKey RivalMatchupTimeUp = new EventKey("RivalMatchupTimeUp");
    public static readonly EventKey<RivalEventRewardsModal.Data> ShowRivalEventRewardsModal = new EventKey<RivalEventRewardsModal.Data>("ShowRivalEventRewardsModal");

    public static readonly EventKey<ShopEventHelper.ShopItem> ShopEventBeginPurchaseFlow = new EventKey<ShopEventHelper.ShopItem>("ShopEventBeginPurchaseFlow");
    public static readonly EventKey ShopEventPurchaseSuccess = new EventKey("ShopEventPurchaseSuccess");

    public static readonly EventKey EventViewInfoSectionUpdateActionButton = new EventKey("EventViewInfoSectionUpdateActionButton");

    public static readonly EventKey<VipUpsellModalData> ShowVipUpsellModal = new EventKey<VipUpsellModalData>("ShowVipUpsellModal");
    public static readonly EventKey<VipTargetedMessageModal.Data> ShowVipTargetedMessageModal = new EventKey<VipTargetedMessageModal.Data>("ShowVipTargetedMessageModal");
    /// <summary>
    /// The registered name is ShowTargetedMessageModalForBonusCoinsInShopIfApplicable, without the
    /// Vip that the field name has. The payload is a Model.Purchase.
    /// </summary>
    public static readonly EventKey<Model.Purchase> ShowVipTargetedMessageModalForBonusCoinsInShopIfApplicable = new EventKey<Model.Purchase>("ShowTargetedMessageModalForBonusCoinsInShopIfApplicable");
    public static readonly EventKey<bool> OnVipStatusChanged = new EventKey<bool>("OnVipStatusChanged");
    public static readonly EventKey<LevelUpModal.Data> ShowLevelUpModal = new EventKey<LevelUpModal.Data>("ShowLevelUpModal");

    /// <summary>
    /// FinigachaMachineController triggers this with data from OutOfCurrencyModal.Data.Factory when
    /// a pull is unaffordable.
    /// </summary>
    public static readonly EventKey<OutOfCurrencyModal.Data> ShowOutOfCurrencyModal = new EventKey<OutOfCurrencyModal.Data>("ShowOutOfCurrencyModal");

    public static readonly EventKey PlayAgain = new EventKey("PlayAgain");
    public static readonly EventKey ReturnToLobby = new EventKey("ReturnToLobby");

    public static readonly EventKey CloseHomePanelSubView = new EventKey("CloseHomePanelSubView");
    /// <summary>
    /// Both keys carry a List of System.Type values as their payload.
    /// </summary>
    public static readonly EventKey<System.Collections.Generic.List<System.Type>> HideTopModalIfOfAMatchingType = new EventKey<System.Collections.Generic.List<System.Type>>("HideTopModalIfOfAMatchingType");
    public static readonly EventKey<System.Collections.Generic.List<System.Type>> UnHideTopModalIfOfAMatchingType = new EventKey<System.Collections.Generic.List<System.Type>>("UnHideTopModalIfOfAMatchingType");

    public static readonly EventKey<UnityEngine.Events.UnityAction> GiftboxUpgraded = new EventKey<UnityEngine.Events.UnityAction>("GiftboxUpgraded");
    public static readonly EventKey<GiftboxUpgradeModal.Data> ShowGiftboxUpgradeModal = new EventKey<GiftboxUpgradeModal.Data>("ShowGiftboxUpgradeModal");

    public static readonly EventKey ShowGiftBoxGrindInfoModal = new EventKey("ShowGiftBoxGrindInfoModal");

    /// <summary>
    /// FinigachaMachineController triggers this from its info button, with data taken from its last
    /// view snapshot.
    /// </summary>
    public static readonly EventKey<FinigachaInfoModal.Data> ShowFinigachaInfoModal = new EventKey<FinigachaInfoModal.Data>("ShowFinigachaInfoModal");

    /// <summary>
    /// The payload is an OfferManager.TriggerData.
    /// </summary>
    public static readonly EventKey<OfferManager.TriggerData> LTOTrigger = new EventKey<OfferManager.TriggerData>("LTOTrigger");

    public static readonly EventKey ShowAdTheatreInfoModal = new EventKey("ShowAdTheatreInfoModal");
}
