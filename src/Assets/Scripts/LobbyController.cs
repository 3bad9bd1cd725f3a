/// <summary>
/// Runs the lobby screen: it initialises the lobby panels, modals and mini store, routes the
/// lobby's event keys to those views, and starts play or purchase flows. On Start it first resolves
/// each panel from lobbyPanels, initialises them and binds the event listeners. It then sends the
/// entry analytics and builds an ordered ActionQueue of entry pop-ups, such as stage unlock, league
/// results, calendar, VIP, tutorials, feature intros and offers. Each step gets a resume callback
/// and hands control on by calling it. League data is refreshed on a repeating timer and polled
/// every second for a season rollover, with two flags stopping a second timer chain from starting.
/// Methods tagged as command handlers are debug entry points, registered in Start and unregistered
/// in OnDestroy.
/// </summary>
public class LobbyController : BaseController {
    [UnityEngine.SerializeField]
    private LobbyPanelController lobbyPanels;
    [UnityEngine.SerializeField]
    private LobbyModals lobbyModals;
    [UnityEngine.SerializeField]
    private MiniStoreController miniStoreController;
    [UnityEngine.SerializeField]
    private View.ObtainRewardsView obtainRewardsView;

    /// <summary>
    /// Panel references are empty until FillReferences resolves them from lobbyPanels in Start;
    /// every later use depends on that having run.
    /// </summary>
    private HomeView homePanel;
    private CustomizationView customizationPanel;
    private ExpertView expertPanel;
    private GachaView gachaPanel;
    private LobbyEventView eventPanel;
    private StoreView storePanel;
    /// <summary>
    /// Ordered queue of lobby-entry steps filled by QueueEnterActions; each step receives a resume
    /// callback and calls it once its pop-up or check is done.
    /// </summary>
    private ActionQueue actionQueue = new ActionQueue();
    /// <summary>
    /// Set while a one-second rollover poll is scheduled, so repeated LeaguesUpdated events don't
    /// start parallel polling loops.
    /// </summary>
    private bool checkingForLeagueSeasonRollover;
    /// <summary>
    /// Set while a periodic league refresh is scheduled, so UpdateLeaderboards can be called many
    /// times without stacking timers.
    /// </summary>
    private bool scheduledLeaguesUpdate;
    private bool actionQueuePaused;

    protected override string Name {
        get {
            return "lobby";
        }
    }

    /// <summary>
    /// Gives the base controller the lobby's modal set, so shared flows and the modal stack count
    /// use lobbyModals.
    /// </summary>
    protected override BaseModals BaseModalsHandler {
        get {
            return lobbyModals;
        }
    }

    /// <summary>
    /// Prepares event, offer and gacha-machine content and the panel container before Start needs
    /// them; base.Awake runs first.
    /// </summary>
    protected override void Awake() {
        base.Awake();
        EventHelper.PerformSetupForEvents();
        OfferHelper.PrepareAllContentForOffers();
        // Calls PrepareContent on each machine returned by FinigachaMachineStore.All(null).
        FinigachaMachineStore.All(null).ForEach((Model.FinigachaMachine machine) => {
            machine.PrepareContent();
        });
        lobbyPanels.Initialize();
    }

    /// <summary>
    /// Back handling in priority order: an open mini store is closed by raising LeaveMiniStore;
    /// then the base controller gets a chance; only when no lobby modal is stacked does the Home
    /// panel try to close a sub view. Returns true when any step handled the press.
    /// </summary>
    protected override bool HandleBackButtonPressed() {
        if (miniStoreController.Showing) {
            EventManager.Trigger(EventKeys.LeaveMiniStore, true);
            return true;
        }
        return base.HandleBackButtonPressed() || (lobbyModals.NumberOfModalsOnStack == 0 && CloseSubView());
    }

    /// <summary>
    /// Start runs the setup in a fixed order: panel references before panel initialisation, panels
    /// before listeners (some listeners bind panel methods directly), and the entry queue last,
    /// once everything it shows is ready.
    /// </summary>
    protected override void Start() {
        base.Start();
        Opencoding.CommandHandlerSystem.CommandHandlers.RegisterCommandHandlers(this);
        TopBar.Initialize();
        // Hands the serialized rewards view to the base controller's ObtainRewardsView property.
        ObtainRewardsView = obtainRewardsView;
        // Must come before any panel use below; until then homePanel, storePanel and the other
        // panel fields are null.
        FillReferences();
        Model.User user = Millionaire.Instance.User;
        // The Home panel is given the highest unlocked stage index for the user's level as well as
        // the level itself.
        homePanel.Initialize(StageStore.GetMaxUnlockedStageIndex(user.Level), user.Level);
        expertPanel.Initialize();
        customizationPanel.InitializeCustomization();
        expertPanel.UpdateDisplay();
        gachaPanel.InitializeBoxes();
        storePanel.InitializeStore();
        obtainRewardsView.Initialize();
        InitializeMiniStoreController();
        // The event tab only exists behind the event_tab A/B test, and eventPanel can be null, so
        // both are checked.
        if (ABTests.IsActive("event_tab") && eventPanel != null) {
            eventPanel.InitializeEvents();
        }
        // Tags the gacha navigation cell with a fixed tag string so it can be found by tag.
        lobbyPanels.GetNavigationBarCell<GachaView>().gameObject.tag = "ftue_lobby_gacha";
        RegisterEventListeners();
        RegisterIAPCallbacks("lobby");
        Utilities.IAPManager.Instance.Load();
        UpdateLeaderboards();
        // Each goal scheduler decides for itself whether it needs updating from the current user
        // and stats.
        foreach (Model.IPlayerGoalScheduler scheduler in Model.GoalPlacementSchedulerStore.All) {
            scheduler.UpdateIfNecessary(user, PlayerStats.GetUserInstance());
        }
        VelrilixServices.SingletonMonoBehaviour<SwrveManager>.Instance.SendCustomEvent("ui.lobby_screen_enter", null);
        // Sends one analytics event per active event whose FtueOrder is non-zero, named from the
        // event's Reference.
        foreach (IEvent activeEvent in EventHelper.GetActiveEvents()) {
            if (activeEvent.FtueOrder != 0) {
                VelrilixServices.SingletonMonoBehaviour<SwrveManager>.Instance.SendCustomEvent("event.ftue_" + activeEvent.Reference, null);
            }
        }
        Model.CollectionEvent activeCampaignCollectionEvent = EventHelper.GetActiveCampaignCollectionEvent();
        // The feature analytics event fires only for an active campaign collection event of type
        // BasicCollection whose intro has not been marked seen.
        if (activeCampaignCollectionEvent != null && activeCampaignCollectionEvent.Type == Model.CollectionEvent.Types.BasicCollection && !activeCampaignCollectionEvent.Progress.IntroSwrveSeen) {
            VelrilixServices.SingletonMonoBehaviour<SwrveManager>.Instance.SendCustomEvent("event.feature." + activeCampaignCollectionEvent.FeatureReference, null);
        }

        VelrilixServices.SingletonMonoBehaviour<MillionaireLogger>.Instance.UIEvent("lobby_enter", null);
        // Builds and starts the entry pop-up queue; kept last so all panels and listeners exist
        // when the first step runs.
        QueueEnterActions(user, PlayerStats.GetUserInstance());
    }

    /// <summary>
    /// Binds each lobby event key to its handler; several bind methods on homePanel or storePanel,
    /// so FillReferences must have run first.
    /// </summary>
    private void RegisterEventListeners() {
        this.Listen<Model.PlayerExpert>(EventKeys.ExpertUpgrade, OnExpertUpgrade);
        this.Listen<Model.Expert>(EventKeys.ShowExpertModal, ShowExpertModal);
        this.Listen(EventKeys.ShowLeaguesInfoModal, ShowLeaguesInfoModal);
        this.Listen<LeaguesAllTiersModal.Data>(EventKeys.ShowLeaguesAllTiersModal, ShowLeaguesAllTiersModal);
        this.Listen<UnityEngine.Events.UnityAction>(EventKeys.ShowExpertInfoModal, ShowExpertInfoModal);
        this.Listen(EventKeys.ShowCustomizationInfoModal, ShowCustomizationInfoModal);
        this.Listen<CollectionEventCompletedModal.Data>(EventKeys.ShowCollectionEventCompletedModal, lobbyModals.ShowCollectionEventCompletedModal);
        this.Listen<CollectionEventInfoModal.Data>(EventKeys.ShowCollectionEventInfoModal, lobbyModals.ShowCollectionEventInfoModal);
        this.Listen<CollectionEventInfoModal.Data>(EventKeys.ShowThemedEventInfoModal, lobbyModals.ShowThemedEventInfoModal);
        // Play requests go through StartGame with no override mode, so lock and cost checks always
        // apply.
        this.Listen<Game.PlayStageParameters>(EventKeys.PlayStage, (Game.PlayStageParameters parameters) => {
            StartGame(parameters, null);
        });
        this.Listen<Model.GiftBoxCell>(EventKeys.GiftBoxCellPreview, OnGiftBoxCellPreview);
        this.Listen<Model.GiftBoxCell>(EventKeys.GiftBoxUnlock, OnGiftBoxUnlock);
        this.Listen<Model.GiftBoxCell>(EventKeys.GiftBoxCollect, OnGiftBoxCollect);
        this.Listen<Model.GiftBoxCell>(EventKeys.GiftBoxQuickComplete, OnGiftBoxQuickComplete);
        this.Listen<MysteryBoxPreviewEventData>(EventKeys.MysteryBoxPreview, OnMysteryBoxPreview);
        this.Listen<BoxPreviewModal.BoxPurchaseData>(EventKeys.MysteryBoxPurchase, OnMysteryBoxPurchase);
        this.Listen<BoxPurchaseModal.Data>(EventKeys.ShowBoxPurchase, OnShowBoxPurchase);
        this.Listen(EventKeys.ExpertDataUpdated, UpdateExpertPanel);
        this.Listen(EventKeys.ExpertTimerUpdated, UpdateExpertTimers);
        this.Listen<GoToStoreData>(EventKeys.GoToStore, GoToStore);
        this.Listen(EventKeys.LeaveMiniStore, HideMiniStore);
        this.Listen(EventKeys.LobbyStoreDisableAdsBanner, storePanel.DisableAdsBanner);
        this.Listen<string>(EventKeys.GoToPanel, GoToPanel);
        this.Listen<FacebookSignInModal.Data>(EventKeys.ShowFacebookSignInModal, lobbyModals.ShowFacebookSignInModal);
        this.Listen<UnityEngine.Events.UnityAction>(EventKeys.ShowGoals, homePanel.ShowGoalsView);
        this.Listen<LockedFeatureModal.Data>(EventKeys.ShowLockedFeatureModal, (LockedFeatureModal.Data data) => {
            ShowLockedFeatureModal(data, null);
        });
        this.Listen<LTOModal.Data>(EventKeys.ShowLTOModal, (LTOModal.Data data) => {
            ShowLTOModal(data, null);
        });
        this.Listen(EventKeys.ShowSettingsModal, ShowSettingsModal);
        this.Listen<bool>(EventKeys.ShowCalendarModal, (bool autoTrigger) => {
            ShowCalendarModal(autoTrigger, null);
        });
        this.Listen<VipUpsellModalData>(EventKeys.ShowVipUpsellModal, ShowVIPUpsellModal);
        this.Listen(EventKeys.ShowStageView, homePanel.ShowStageView);
        this.Listen<string>(EventKeys.ShowStageViewWithSpecificFocus, (string stageRef) => {
            homePanel.ShowStageViewWithSpecificFocus(stageRef);
        });
        this.Listen<EventView.Data>(EventKeys.ShowEventView, ShowEventView);
        this.Listen<UnityEngine.Events.UnityAction>(EventKeys.ShowLeaderboards, ShowLeaderboardsView);
        this.Listen<LeaguesHelper.LeagueSeasonRolloverData>(EventKeys.LeagueSeasonRollover, OnLeagueSeasonRollover);
        this.Listen<LeagueKioskModal.Data>(EventKeys.ShowLeagueKioskModal, lobbyModals.ShowLeagueKioskModal);
        this.Listen(EventKeys.LeaguesUpdated, OnLeaguesUpdated);
        // On re-authentication the lobby scene is reloaded through the loader transition rather
        // than refreshed in place.
        this.Listen(EventKeys.OnReAuth, delegate {
            TransitionToScene("Lobby", LevelManager.TransitionScene.Loader);
        });
        this.Listen<Model.TugOfWarBoardInfo.RewardData>(EventKeys.OnTugOfWarRewardsGranted, ShowTugOfWarResults);
        // A server time state change may unlock league updates that were skipped for lack of
        // server time.
        this.Listen(UtilitiesEventKeys.ServerTimeStateChange, OnServerStateChanged);
        this.Listen(EventKeys.AuthUpdate, OnAuthUpdate);
        this.Listen(EventKeys.EventBecameActiveOrInactive, OnEventsUpdate);
        this.Listen<RivalEventRewardsModal.Data>(EventKeys.ShowRivalEventRewardsModal, ShowRivalEventRewardsModal);
        this.Listen<ShopEventHelper.ShopItem>(EventKeys.ShopEventBeginPurchaseFlow, ShopEventBeginPurchaseFlow);
        this.Listen<Model.EquippableItem>(EventKeys.CosmeticItemBeginPurchaseFlow, CosmeticItemBeginPurchaseFlow);
        this.Listen<string>(EventKeys.NewEquippapleItemRecieved, UpdateCustomizationPanel);
        this.Listen(EventKeys.NewItemEquiped, UpdateCustomizationPanelNotifications);
        this.Listen<InactiveEventModal.Data>(EventKeys.ShowInactiveEventModal, lobbyModals.ShowInactiveEventModal);
        this.Listen<View.StageUnlock.Data>(EventKeys.ShowStageUnlock, homePanel.ShowStageUnlock);
        this.Listen(EventKeys.ShowGiftBoxGrindInfoModal, lobbyModals.ShowGiftBoxGrindInfoModal);
        this.Listen(EventKeys.ShowAdTheatreInfoModal, lobbyModals.ShowAdTheatreInfoModal);
        this.Listen<FinigachaInfoModal.Data>(EventKeys.ShowFinigachaInfoModal, lobbyModals.ShowFinigachaInfoModal);
    }

    /// <summary>
    /// Undoes the IAP callback and command handler registrations made in Start, using the same
    /// "lobby" key.
    /// </summary>
    protected override void OnDestroy() {
        base.OnDestroy();
        UnregisterIAPCallbacks("lobby");
        Opencoding.CommandHandlerSystem.CommandHandlers.UnregisterCommandHandlers(this);
    }

    /// <summary>
    /// Pauses the entry queue while the box open view is up and unpauses it on the view's OnClose,
    /// so queued pop-ups don't appear over the box opening.
    /// </summary>
    protected override void ShowBoxOpenView(BoxOpenView.Data data) {
        actionQueue.Pause();
        data.OnClose += actionQueue.Unpause;
        base.ShowBoxOpenView(data);
    }

    /// <summary>
    /// When more than one cosmetic item was received, the modal's equip action jumps to the
    /// customization panel and logs the menu opening; with one item or none the base data is
    /// returned unchanged.
    /// </summary>
    protected override CosmeticItemReceivedModal.Data GetCosmeticItemRecievedModalData() {
        CosmeticItemReceivedModal.Data cosmeticItemRecievedModalData = base.GetCosmeticItemRecievedModalData();
        if (cosmeticItemRecievedModalData.ItemReferences != null && cosmeticItemRecievedModalData.ItemReferences.Count > 1) {
            cosmeticItemRecievedModalData.EquipAction = delegate {
                GoToPanel(customizationPanel.PanelName);
                VelrilixServices.SingletonMonoBehaviour<MillionaireLogger>.Instance.CustomizeMenuAppear("item_unlocked_modal");
            };
        }
        return cosmeticItemRecievedModalData;
    }

    private void InitializeMiniStoreController() {
        miniStoreController.Initialize(false, true, null, null);
    }

    /// <summary>
    /// Leaderboard updates are retried only once server time exists.
    /// </summary>
    private void OnServerStateChanged() {
        if (SystemTime.HasServerTime) {
            UpdateLeaderboards();
        }
    }

    /// <summary>
    /// Does nothing while unauthenticated; otherwise refreshes friends and leaderboards, checks
    /// leaderboard rewards, updates leagues and starts the periodic league refresh.
    /// </summary>
    private void UpdateLeaderboards() {
        if (!AuthenticationStore.IsAuthenticated) {
            return;
        }
        UpdateFriendsAndLeaderboards();
        LeaderboardHelper.CheckForRewards();
        LeaguesHelper.UpdateLeagues();
        StartPeriodicallyUpdatingLeagues();
    }

    /// <summary>
    /// Each league update starts the once-per-second rollover poll, which is guarded so only one
    /// runs.
    /// </summary>
    private void OnLeaguesUpdated() {
        StartCheckingForLeagueSeasonRollover();
    }

    /// <summary>
    /// A rollover is shown here only when no lobby modal is stacked, no tutorial is active and the
    /// box open view is hidden; even then the results flow runs only if the Home panel had a
    /// leaderboards view open and closed it.
    /// </summary>
    private void OnLeagueSeasonRollover(LeaguesHelper.LeagueSeasonRolloverData rolloverData) {
        if (lobbyModals.NumberOfModalsOnStack > 0 || FTUEManager.IsActive(null) || this.BoxOpenView.IsActive) {
            return;
        }
        if (homePanel.CloseLeaderboardsViewIfActive()) {
            ShowLeagueSeasonResultsFlow(rolloverData, null);
        }
    }

    /// <summary>
    /// Builds a queue of result steps that advance one another: each kiosk modal receives
    /// resultsFlow.Consume to pull the next step. Steps in order: reveal of the previous league
    /// (only if the player had a league and took part), the new league kiosk, the season results
    /// modal when the data is valid, then onComplete if given.
    /// </summary>
    private void ShowLeagueSeasonResultsFlow(LeaguesHelper.LeagueSeasonRolloverData rolloverData, UnityEngine.Events.UnityAction onComplete = null) {
        System.Collections.Generic.Queue<UnityEngine.Events.UnityAction> resultsFlow = new System.Collections.Generic.Queue<UnityEngine.Events.UnityAction>();
        if (rolloverData.PrevLeagueDisplayData.League != null && !rolloverData.DidNotParticipate) {
            resultsFlow.Enqueue(delegate {
                LeagueKioskModal.Data.RevealInfo revealInfo = new LeagueKioskModal.Data.RevealInfo(false);
                // Rewards are granted as the reveal step runs; reward and dismiss actions are
                // attached only when something non-empty was granted.
                GrantedRewards grantedRewards = LeaguesHelper.GrantRewards(rolloverData);
                if (grantedRewards != null && !grantedRewards.IsEmpty) {
                    revealInfo.GrantRewardsAction = delegate(UnityEngine.Events.UnityAction onClose) {
                        // Opening the reward box marks the reveal as allowed to show immediately
                        // before handing back to the kiosk's close callback.
                        ShowBoxOpenView(new BoxOpenView.Data(grantedRewards, onClose: () => {
                            revealInfo.AllowBoxOpenViewRevealImmediately = true;
                            onClose();
                        }));
                    };
                    revealInfo.DismissActionFinished = delegate(UnityEngine.Events.UnityAction onClose) {
                        onClose();
                        // The leagues_result placement action runs after the dismiss close
                        // callback.
                        PlacementActions.TriggerPlacementAction("leagues_result");
                    };
                }
                EventManager.Trigger(EventKeys.ShowLeagueKioskModal, new LeagueKioskModal.Data(rolloverData.PrevLeagueDisplayData, rolloverData, null, resultsFlow.Consume, revealInfo), true);
            });
        }
        resultsFlow.Enqueue(() => {
            LeaguesHelper.LeagueDisplayData nextLeague = LeaguesHelper.GetLeagueDisplayDataForRank(rolloverData.NewTier.Index);
            // A player who did not take part gets NewInfo with no tier delta. Hypothetical info is
            // added only when WouldHaveAdvancedRank is above the previous tier index: for example
            // previous index 2 and would-have rank 3 shows the tier-3 league, while 2 or below
            // adds nothing.
            LeagueKioskModal.Data kioskData = new LeagueKioskModal.Data(nextLeague, null, rolloverData.DidNotParticipate ? new LeagueKioskModal.Data.NewInfo(null, rolloverData.PrevEndingScore) : new LeagueKioskModal.Data.NewInfo(rolloverData.TierIndexDelta, rolloverData.PrevEndingScore), resultsFlow.Consume, rolloverData.WouldHaveAdvancedRank > rolloverData.PrevTier.Index ? new LeagueKioskModal.Data.HypotheticalInfo(LeaguesHelper.GetLeagueDisplayDataForRank(rolloverData.WouldHaveAdvancedRank)) : null);
            EventManager.Trigger(EventKeys.ShowLeagueKioskModal, kioskData, true);
        });
        if (rolloverData.IsValid) {
            resultsFlow.Enqueue(delegate {
                ShowLeagueSeasonResultsAndGrantRewards(rolloverData, () => {
                    // Once the results modal finishes, every remaining step runs, ending with
                    // onComplete if one was queued.
                    resultsFlow.ConsumeFully();
                });
            });
        }
        if (onComplete != null) {
            resultsFlow.EnqueueImmediateConsuming(onComplete);
        }
        resultsFlow.Consume();
    }

    /// <summary>
    /// When gift boxes were granted, onComplete is replaced by an action that raises
    /// ShowBoxOpenView for those rewards, with the earlier onComplete passed into the box view
    /// data. When the rollover is valid, the season is logged and onComplete runs after the results
    /// modal; otherwise it runs straight away.
    /// </summary>
    private void ShowLeagueSeasonResultsAndGrantRewards(LeaguesHelper.LeagueSeasonRolloverData rolloverData, UnityEngine.Events.UnityAction onComplete) {
        LeaguesHelper.GrantRewards(rolloverData);
        if (rolloverData.GrantedRewards.GiftBoxRewards != null) {
            onComplete = EventManager.Action<BoxOpenView.Data>(EventKeys.ShowBoxOpenView, new BoxOpenView.Data(rolloverData.GrantedRewards, null, onComplete), true);
        }
        if (rolloverData.IsValid) {
            VelrilixServices.SingletonMonoBehaviour<MillionaireLogger>.Instance.LeagueSeasonRollover(LeaguesHelper.SeasonLoggingReference(rolloverData.PrevSeasonEndTime), rolloverData);
            lobbyModals.ShowLeagueSeasonResultsModal(rolloverData, delegate {
                UnityActionExtensions.SafeInvoke(onComplete);
            });
        }
        else {
            UnityActionExtensions.SafeInvoke(onComplete);
        }
    }

    /// <summary>
    /// Enqueue order is the order players see the entry pop-ups; each Queue method skips enqueuing
    /// when its conditions fail, so any subset may appear.
    /// </summary>
    private void QueueEnterActions(Model.User user, PlayerStats playerGameStats) {
        QueueStageUnlock(user);
        QueueLeagueSeasonResult();
        QueueLeaguesOrGoalsView(user, playerGameStats);
        QueueDailyCalendarModal(user);
        QueueVIPUpsellModal(user);
        actionQueue.Enqueue(QueueLobbyEnterFTUEs, null);
        QueuePushNotificationModal();
        QueueUnlockedFeatureModal();
        QueueLTOs(user);
        // The play-button pulse is queued through EnqueueImmediateConsuming and, unlike the other
        // steps, takes no resume callback.
        actionQueue.EnqueueImmediateConsuming(homePanel.FTUEPulsePlayButton, null);
        QueueEventEndingSoonModal();
        // Facebook sign-in and connect prompts go last because they only show when the queue
        // reports empty at the moment they run.
        QueueActionqueueDependantActions();
        // Nothing runs until Start is called, after every step has been added.
        actionQueue.Start();
    }

    /// <summary>
    /// The rollover data is read when the step runs, not when it is queued; missing or invalid data
    /// resumes immediately, otherwise the full results flow runs with resume as its final step.
    /// </summary>
    private void QueueLeagueSeasonResult() {
        actionQueue.Enqueue(delegate(UnityEngine.Events.UnityAction resume) {
            LeaguesHelper.LeagueSeasonRolloverData leagueSeasonRolloverData = LeaguesHelper.SeasonRolloverData();
            if (leagueSeasonRolloverData == null || !leagueSeasonRolloverData.IsValid) {
                resume();
                return;
            }
            ShowLeagueSeasonResultsFlow(leagueSeasonRolloverData, resume);
        }, null);
    }

    /// <summary>
    /// A distance to the highest unlocked stage of zero or less means no new stage, so nothing is
    /// queued or raised.
    /// </summary>
    private void QueueStageUnlock(Model.User user) {
        if (StageUnlockHelper.CalculateDistanceToHus(user.Level) <= 0) {
            return;
        }
        Model.Stage highestUnlockedStage = StageStore.GetMaxUnlockedStage(user.Level);
        // Without the stage_unlock_rewards test, the unlock view is queued and the last-unlocked
        // stage is moved up to the highest one now; with the test active neither happens, and only
        // NewStageUnlocked below is raised.
        if (!ABTests.IsActive("stage_unlock_rewards")) {
            actionQueue.Enqueue(delegate(UnityEngine.Events.UnityAction resume) {
                homePanel.ShowStageUnlock(new View.StageUnlock.Data(highestUnlockedStage, resume));
            }, null);
            StageUnlockHelper.UpdateLastUnlockedStageToHUS(user.Level);
        }
        EventManager.Trigger<Model.Stage>(EventKeys.NewStageUnlocked, highestUnlockedStage, false);
    }

    /// <summary>
    /// The calendar is queued only when the user is fully Eligible, can claim today, has not had it
    /// auto-shown this session and the auto_show_daily_calendar setting is on.
    /// </summary>
    private void QueueDailyCalendarModal(Model.User user) {
        bool eligibleForCalendar = DailyCalendarHelper.EligibleForCalendar(user) == DailyCalendarHelper.Eligibility.Eligible;
        bool eligibleToClaimToday = DailyCalendarHelper.EligibleToClaimToday();
        bool notYetShownThisSession = !DailyCalendarHelper.CalendarModalAutomaticallyShownThisSession;
        bool autoShowDailyCalendar = SettingsStore.GetBool("auto_show_daily_calendar");
        if (!eligibleForCalendar || !eligibleToClaimToday || !notYetShownThisSession || !autoShowDailyCalendar) {
            return;
        }
        actionQueue.Enqueue(delegate(UnityEngine.Events.UnityAction resume) {
            // The session flag is set when the step actually runs, so a queued but unrun step
            // doesn't count as shown.
            DailyCalendarHelper.CalendarModalAutomaticallyShownThisSession = true;
            ShowCalendarModal(true, resume);
        }, null);
    }

    /// <summary>
    /// Queued when either a renewal prompt or an upsell applies; renewal takes priority in type and
    /// reason when both are true.
    /// </summary>
    private void QueueVIPUpsellModal(Model.User user) {
        bool renew = VIPHelper.ShouldShowVIPRenewPrompt;
        bool upsell = VIPHelper.ShouldUpsellVIPPurchase(user);
        if (!renew && !upsell) {
            return;
        }
        actionQueue.Enqueue(delegate(UnityEngine.Events.UnityAction resume) {
            Model.Purchase simpleVIPPurchase = VIPHelper.GetSimpleVIPPurchase();
            // Without a simple VIP purchase to price, the step passes straight on.
            if (simpleVIPPurchase == null) {
                resume();
                return;
            }
            string costText = PurchaseExtensions.PriceString(simpleVIPPurchase);
            VipUpsellModal.ShowReason reason = renew ? VipUpsellModal.ShowReason.RenewPrompt : VipUpsellModal.ShowReason.UpsellPrompt;
            // resume is passed for all three callbacks so the queue continues however the modal is
            // left.
            VipUpsellModalData upsellData = new VipUpsellModalData(renew ? VipUpsellModal.Type.Renew : VipUpsellModal.Type.Default, reason, costText, VIPPurchaseData.ForPaidProduct(simpleVIPPurchase), resume, resume, resume);
            ShowVIPUpsellModal(upsellData);
        }, null);
    }

    /// <summary>
    /// Leagues and core goals are mutually exclusive on entry; when leagues should show, goals are
    /// not considered.
    /// </summary>
    private void QueueLeaguesOrGoalsView(Model.User user, PlayerStats playerGameStats) {
        if (LeaguesHelper.ShouldShowLeaguesOnLobbyEnter(user.Level)) {
            actionQueue.Enqueue(delegate(UnityEngine.Events.UnityAction resume) {
                // Without server time the leaderboards view is skipped and the queue moves on.
                if (!SystemTime.HasServerTime) {
                    resume();
                } else {
                    ShowLeaderboardsView(resume);
                }
            }, null);
            return;
        }
        if (Utilities.GoalPlacementHelper.UpdateAndDetermineIfShouldShowCoreGoalsOnLobbyEnter(user, playerGameStats)) {
            actionQueue.Enqueue(homePanel.ShowGoalsView, null);
        }
    }

    /// <summary>
    /// For players with fewer than three games, tops soft currency up to a floor: initial value
    /// minus games played times the first stage's cost. For example, with an initial 1000, a cost
    /// of 100 and 2 games, the floor is 800; a balance of 500 gets 300 granted.
    /// </summary>
    private void QueueLobbyEnterFTUEs(UnityEngine.Events.UnityAction resume) {
        Model.User user = Millionaire.Instance.User;
        int gameCount = PlayerStats.GetUserInstance().GameCount;
        if (gameCount < 3) {
            long softCurrency = Millionaire.Instance.User.ItemCount("soft_currency");
            long minimumSoftCurrency = ItemStore.Get("soft_currency").InitialValue - PlayerStats.GetUserInstance().GameCount * StageStore.Get("stage_01").GetEventAdjustedCost(user.Level).Amount("soft_currency");
            if (minimumSoftCurrency > softCurrency) {
                user.UnsafeGrant("soft_currency", new TransactionData("ftue_min_currency", "lobby", null), minimumSoftCurrency - softCurrency);
                TopBar.UpdateValues(false);
            }
        }
        // Tutorials are then triggered for lobby entry, a ready bank, a waiting gift box and
        // active collection events, each under its own condition.
        FTUEManager.Trigger(Model.FTUE.Trigger.EnterLobby, -1, false);
        if (Model.MoneyPot.IsReady && homePanel.FreeCoinsPanelActive) {
            FTUEManager.Trigger(Model.FTUE.Trigger.BankReady, gameCount, false);
        }
        // Fires only if some gift box cell holds an unstarted box and no cell is active.
        if (GiftBoxCellStore.All().Exists((Model.GiftBoxCell cell) => {
            return !cell.IsEmpty && !cell.HasStarted;
        }) && !GiftBoxCellStore.HasActiveCell()) {
            FTUEManager.Trigger(Model.FTUE.Trigger.LobbyWithGiftBox, -1, false);
        }
        Model.CollectionEvent activeCampaignCollectionEvent = EventHelper.GetActiveCampaignCollectionEvent();
        if (activeCampaignCollectionEvent != null) {
            FTUEManager.Trigger(Model.FTUE.Trigger.CollectionEventActive, -1, false);
            if (activeCampaignCollectionEvent.Progress.UnAppliedProgress > 0) {
                FTUEManager.Trigger(Model.FTUE.Trigger.LobbyWithCollectionPoints, -1, false);
            }
        }
        // If any tutorial started, the queue resumes only when all tutorials finish; otherwise it
        // continues now.
        if (FTUEManager.IsActive(null)) {
            FTUEManager.SetOnAllComplete(resume);
        } else {
            resume();
        }
    }

    private void QueuePushNotificationModal() {
        // Shown at most once per user: requires the reduced_launch_new_users test, an unset shown
        // flag and more than one game played.
        if (!ABTests.IsActive("reduced_launch_new_users") || UserDataStore.GetBool("push_notification_modal_shown", false) || PlayerStats.GetUserInstance().GameCount <= 1) {
            return;
        }
        actionQueue.Enqueue(delegate(UnityEngine.Events.UnityAction resume) {
            // The shown flag is saved before the modal opens, so it counts even if the modal is
            // dismissed early.
            UserDataStore.Set("push_notification_modal_shown", true, true);
            lobbyModals.ShowPushNotificationModal(default(PushNotificationModal.Data), resume);
        }, null);
    }

    /// <summary>
    /// Both prompts are queued last and check IsEmpty when they run, so they give way if other
    /// steps are still waiting.
    /// </summary>
    private void QueueActionqueueDependantActions() {
        QueueFacebookSignInModal();
        QueueConnectModal();
    }

    private void QueueFacebookSignInModal() {
        if (!StandAloneAuthHelper.ShouldShowFBIncentiveModal) {
            return;
        }
        actionQueue.Enqueue(delegate(UnityEngine.Events.UnityAction resume) {
            // Shown only if nothing else remains queued at this point; otherwise the step resumes
            // and the prompt is skipped for this entry.
            if (actionQueue.IsEmpty) {
                lobbyModals.ShowFacebookSignInModal(new FacebookSignInModal.Data(StandAloneAuthHelper.PhoneFriendFBModalQueued, resume));
                StandAloneAuthHelper.HasSeenFBIncentiveModal = true;
                StandAloneAuthHelper.PhoneFriendFBModalQueued = false;
            } else {
                resume();
            }
        }, null);
    }

    private void QueueConnectModal() {
        if (!StandAloneAuthHelper.ShouldShowConnectModal) {
            return;
        }
        actionQueue.Enqueue(delegate(UnityEngine.Events.UnityAction resume) {
            if (actionQueue.IsEmpty) {
                lobbyModals.ShowConnectModal(new ConnectModal.Data(resume), null);
                StandAloneAuthHelper.HasSeenConnectModalInCurrentSession = true;
            } else {
                resume();
            }
        }, null);
    }

    /// <summary>
    /// Queues one intro step per feature returned by GetUnlockedFeatures, in list order.
    /// </summary>
    private void QueueUnlockedFeatureModal() {
        System.Collections.Generic.List<Model.Feature> unlockedFeatures = FeatureManager.GetUnlockedFeatures();
        foreach (var curFeature in unlockedFeatures) 
        {
            // Each delegate captures its own local copy of the feature it introduces.
            Model.Feature featureRef = curFeature;
            actionQueue.Enqueue(delegate(UnityEngine.Events.UnityAction resume) {
                ShowLockedFeatureModal(new LockedFeatureModal.Data(featureRef, resume), null);
            }, null);
        }
    }

    private void QueueLTOs(Model.User user) {
        actionQueue.Enqueue(delegate(UnityEngine.Events.UnityAction resume) {
            // The offer pop-up auto-shows only with the auto_lto_popup test and when none was
            // auto-shown this session; resume goes to TriggerLTO either way.
            TriggerLTO(user, Model.OfferGroup.Trigger.EnterLobby, ABTests.IsActive("auto_lto_popup") && !BaseController.LTOModalAutomaticallyShownThisSession, resume, null);
        }, null);
    }

    private void QueueEventEndingSoonModal() {
        // Filters active events to those eligible for the ending-soon modal and sorts them with
        // EventEndTimeComparer; only the first gets a modal.
        System.Collections.Generic.List<IEvent> endingSoonEvents = EventHelper.GetActiveEvents().FindAll(new System.Predicate<IEvent>(EventHelper.EligibleToShowEventEndingSoonModal)).Sorted(new EventEndTimeComparer(true));
        if (endingSoonEvents.IsEmpty<IEvent>()) {
            return;
        }
        IEvent eventToShowFor = endingSoonEvents[0];
        actionQueue.Enqueue(delegate(UnityEngine.Events.UnityAction resume) {
            ShowEventEndingSoonModal(eventToShowFor, resume);
        }, null);
    }
    /// <summary>
    /// Resolves panel fields by type from the panel container; runs once in Start before any panel
    /// is used.
    /// </summary>
    private void FillReferences() {
        homePanel = lobbyPanels.GetPanel<HomeView>();
        expertPanel = lobbyPanels.GetPanel<ExpertView>();
        customizationPanel = lobbyPanels.GetPanel<CustomizationView>();
        eventPanel = lobbyPanels.GetPanel<LobbyEventView>();
        gachaPanel = lobbyPanels.GetPanel<GachaView>();
        storePanel = lobbyPanels.GetPanel<StoreView>();
    }

    /// <summary>
    /// Only the Home panel has closable sub views; on other panels this returns false.
    /// </summary>
    private bool CloseSubView() {
        return lobbyPanels.ActivePanel == homePanel && homePanel.CloseSubView();
    }

    /// <summary>
    /// Checks unlock level, then builds a mode unless one is supplied, then checks the mode's cost;
    /// either failed check shows a modal and stops. On success the mode is stored as the game
    /// parameters and the Game scene is loaded.
    /// </summary>
    private void StartGame(Game.PlayStageParameters parameters, Game.IMode overrideMode = null) {
        if (!VerifyStageUnlocked(parameters.Stage)) {
            return;
        }
        // Debug commands pass their own mode; normal play builds one from the user, stage, game
        // count and bet with the "carousel" source.
        Game.IMode mode = overrideMode ?? new Game.ModeFactory(Millionaire.Instance.User, parameters.Stage, "carousel", PlayerStats.GetUserInstance().GameCount, parameters.Bet).Get();
        if (!VerifyStageAffordable(mode.Cost, mode.Stage.Reference)) {
            return;
        }
        Millionaire.Instance.GameParameters = new Game.Parameters(mode);
        TransitionToScene("Game", mode.TransitionSceneWhenComingInFromLobby);
    }

    private bool VerifyStageUnlocked(Model.Stage stage) {
        // A stage is playable once the user's level reaches its UnlockLevel; otherwise a locked
        // message with that level is shown.
        if (stage.UnlockLevel <= Millionaire.Instance.User.Level) {
            return true;
        }
        ConfirmationModal.Data data = new ConfirmationModal.Data(TranslationStore.Get("locked"), TranslationStore.Format("stage_locked", new object[] {
            stage.UnlockLevel
        }), null, null, null, null);
        ShowConfirmationModal(data);
        return false;
    }

    private bool VerifyStageAffordable(Model.ItemAmounts cost, string stageReference) {
        Model.User user = Millionaire.Instance.User;
        if (user.CanAfford(cost)) {
            return true;
        }
        System.Collections.Generic.ICollection<string> keys = cost.Keys;
        // Shows an out-of-currency modal for the first cost item the user is short of, then stops;
        // the result is false regardless.
        foreach (string itemReference in keys) {
            if (user.ItemCount(itemReference) < cost[itemReference]) {
                ShowOutOfCurrencyModal(OutOfCurrencyModal.Data.Factory.GetDataForCurrencyCost(itemReference, OutOfCurrencyModal.Context.StageCost, stageReference, null, null));
                break;
            }
        }
        return false;
    }

    /// <summary>
    /// Refreshes the expert panel and its navigation badge together.
    /// </summary>
    private void UpdateExpertPanel() {
        expertPanel.UpdateDisplay();
        lobbyPanels.UpdatePanelNotification(expertPanel.PanelIndex);
    }

    private void UpdateExpertTimers() {
        expertPanel.RefreshTimersOnExperts();
    }

    private void UpdateCustomizationPanel(string newItemRef) {
        customizationPanel.UpdatePanelForNewItem(newItemRef);
        lobbyPanels.UpdatePanelNotification(customizationPanel.PanelIndex);
    }

    private void UpdateCustomizationPanelNotifications() {
        customizationPanel.UpdateNotifications();
        lobbyPanels.UpdatePanelNotification(customizationPanel.PanelIndex);
    }

    /// <summary>
    /// A failed affordability check shows an out-of-currency modal for soft currency. Otherwise the
    /// upgrade animation is shown, then the upgrade is applied and logged; the animation's callback
    /// refreshes the expert panel and top bar.
    /// </summary>
    private void OnExpertUpgrade(Model.PlayerExpert expert) {
        if (!expert.CanUpgrade(Millionaire.Instance.User)) {
            ShowOutOfCurrencyModal(OutOfCurrencyModal.Data.Factory.GetDataForCurrencyCost("soft_currency", OutOfCurrencyModal.Context.ExpertUpgrade, expert.Reference, null, null));
            return;
        }
        ExpertUpgradeView.UpgradeAnimationData upgradeAnimationData = new ExpertUpgradeView.UpgradeAnimationData(expert, delegate {
            expertPanel.UpdateDisplay();
            TopBar.UpdateValues(true);
        });
        ShowExpertUpgradeView(upgradeAnimationData);
        // The logging location depends on whether the expert tab is the active panel.
        string location = lobbyPanels.ActivePanel == expertPanel ? "expert_tab" : " event_page";
        expert.Upgrade(Millionaire.Instance.User, location);
        TransactionData transactionData = new TransactionData("upgrade_expert_receive", expert.Reference, null);
        transactionData.Data.SetLocation(location);
        VelrilixServices.SingletonMonoBehaviour<MillionaireLogger>.Instance.Transaction(expert.Reference, 1L, 0L, transactionData);
        EventManager.Trigger(EventKeys.ExpertDataUpdated, false);
    }

    /// <summary>
    /// Switches to Home before asking the Home panel to show the view.
    /// </summary>
    private void ShowEventView(EventView.Data data) {
        GoToPanel("Home");
        homePanel.ShowEventView(data);
    }

    private void ShowLeaderboardsView(UnityEngine.Events.UnityAction onComplete = null) {
        GoToPanel("Home");
        homePanel.ShowLeaderboardsView(onComplete);
    }

    private void OnMysteryBoxPreview(MysteryBoxPreviewEventData data) {
        int maxUnlockedStageIndex = StageStore.GetMaxUnlockedStageIndex(Millionaire.Instance.User.Level);
        BoxPreviewModal.Data previewData = new BoxPreviewModal.Data(data.GiftBox, null, BoxPreviewModal.GiftPreviewType.Buy, data.Source, data.Location, maxUnlockedStageIndex);
        ShowBoxPreviewModal(previewData, null);
    }

    /// <summary>
    /// During either gacha tutorial the purchase is free and swaps in the ftue_shop_bronze box.
    /// Otherwise the box's hard currency cost must be affordable, or an out-of-currency modal is
    /// shown.
    /// </summary>
    private void OnMysteryBoxPurchase(BoxPreviewModal.BoxPurchaseData data) {
        Model.GiftBox giftBox = data.giftBox;
        Model.User user = Millionaire.Instance.User;
        int hardCurrencyCost = giftBox.HardCurrencyCost;
        if (FTUEManager.IsActive("ftue_lobby_gacha") || FTUEManager.IsActive("ftue_lobby_gacha_v2")) {
            hardCurrencyCost = 0;
            giftBox = GiftBoxStore.Get("ftue_shop_bronze");
        }
        if (user.CanAfford("hard_currency", hardCurrencyCost)) {
            GrantedRewards grantedRewards;
            // One generated box id is written to both the spend and grant transaction data so the
            // two log entries can be matched.
            string boxId = System.Guid.NewGuid().ToString();
            TransactionData transactionData = new TransactionData("convert_to_gift_box", giftBox.Reference, null);
            transactionData.Data.SetBoxId(boxId);
            TransactionData grantTransactionData = new TransactionData("gift_box_purchase", "store", null);
            grantTransactionData.Data.SetBoxId(boxId);
            grantTransactionData.Data.SetLocation(data.loggingLocation);
            // Spending and granting happen inside one Transaction that is committed after both;
            // the box open view follows with the granted rewards.
            using (Transaction transaction = new Transaction()) {
                user.Consume("hard_currency", transactionData, hardCurrencyCost);
                grantedRewards = user.UnsafeGrant(giftBox.Reference, grantTransactionData, 1L);
                transaction.Commit();
            }
            ShowBoxOpenView(new BoxOpenView.Data(grantedRewards, null, null));
        } else {
            ShowOutOfCurrencyModal(OutOfCurrencyModal.Data.Factory.GetDataForCurrencyCost("hard_currency", OutOfCurrencyModal.Context.BoxPurchase, giftBox.Reference, null, null));
        }
    }

    /// <summary>
    /// The mini store is used while the box open view is up or when it is preferred; the lobby
    /// store panel otherwise. If the chosen route has no data, nothing opens.
    /// </summary>
    private void GoToStore(GoToStoreData goToStoreData) {
        if (this.BoxOpenView.IsActive || goToStoreData.PreferMiniStore) {
            if (goToStoreData.MiniStoreData == null) {
                return;
            }
            GoToMiniStore(goToStoreData.MiniStoreData);
            return;
        }
        if (!goToStoreData.LobbyStoreData.HasValue) {
            return;
        }
        GoToLobbyStore(goToStoreData.LobbyStoreData.Value);
    }

    private void GoToMiniStore(MiniStoreData miniStoreData) {
        miniStoreData.SetLoggingLocationShown("lobby", null, null, null);
        miniStoreController.Show(miniStoreData);
    }

    /// <summary>
    /// Scrolls to the requested item when one is named, then selects the store panel.
    /// </summary>
    private void GoToLobbyStore(LobbyStoreData lobbyStoreData) {
        if (!string.IsNullOrEmpty(lobbyStoreData.ItemReferenceToScrollTo)) {
            storePanel.ScrollToItem(lobbyStoreData.ItemReferenceToScrollTo);
        }
        lobbyPanels.SelectLobbyPanel(storePanel.PanelIndex);
    }

    private void HideMiniStore() {
        miniStoreController.Hide();
    }

    private void GoToPanel(string panelName) {
        lobbyPanels.SelectLobbyPanel(panelName);
    }

    /// <summary>
    /// Repeats every lobby_leaderboard_update_period.seconds while the lobby lives; the flag is
    /// cleared just before rescheduling so exactly one chain runs. Updates are skipped while
    /// unauthenticated, but the timer keeps going.
    /// </summary>
    private void StartPeriodicallyUpdatingLeagues() {
        if (scheduledLeaguesUpdate) {
            return;
        }
        scheduledLeaguesUpdate = true;
        MonoBehaviourExtensions.Schedule(this, SettingsStore.GetInt("lobby_leaderboard_update_period.seconds"), delegate {
            if (AuthenticationStore.IsAuthenticated) {
                LeaguesHelper.UpdateLeagues();
            }
            scheduledLeaguesUpdate = false;
            StartPeriodicallyUpdatingLeagues();
        });
    }

    /// <summary>
    /// Schedules the first one-second check; later checks reschedule themselves until a stop
    /// condition is met.
    /// </summary>
    private void StartCheckingForLeagueSeasonRollover() {
        if (checkingForLeagueSeasonRollover) {
            return;
        }
        checkingForLeagueSeasonRollover = true;
        MonoBehaviourExtensions.Schedule(this, 1f, CheckLeagueSeasonRollover);
    }

    private void CheckLeagueSeasonRollover() {
        // Stops polling and requests a league update when the season end time has passed, or when
        // the user is no longer authenticated; && binds before ||, so the auth check stands alone.
        if (LeaguesHelper.LeagueData.HasValue && LeaguesHelper.LeagueData.Value.SeasonEndTime <= SystemTime.Now || !AuthenticationStore.IsAuthenticated) {
            checkingForLeagueSeasonRollover = false;
            LeaguesHelper.UpdateLeagues();
        } else {
            MonoBehaviourExtensions.Schedule(this, 1f, CheckLeagueSeasonRollover);
        }
    }

    private void OnShowBoxPurchase(BoxPurchaseModal.Data data) {
        lobbyModals.ShowBoxPurchaseModal(data);
    }

    private void ShowExpertModal(Model.Expert expert) {
        lobbyModals.ShowExpertModal(expert);
    }

    private void ShowLeaguesInfoModal() {
        lobbyModals.ShowLeaguesInfoModal();
    }

    private void ShowLeaguesAllTiersModal(LeaguesAllTiersModal.Data data) {
        lobbyModals.ShowLeaguesAllTiersModal(data, null);
    }

    /// <summary>
    /// Features without a modal intro resume at once. Otherwise the modal is shown, available
    /// features are marked introduced, and a log entry is written when a log name is set, with
    /// source "triggered" for available features and "lobbyIcon" otherwise.
    /// </summary>
    private void ShowLockedFeatureModal(LockedFeatureModal.Data data, UnityEngine.Events.UnityAction onClose = null) {
        Model.Feature feature = data.Feature;
        if (!feature.IntroduceWithModal) {
            UnityActionExtensions.SafeInvoke(onClose);
            return;
        }
        lobbyModals.ShowLockedFeatureModal(data, onClose);
        if (feature.Available) {
            FeatureManager.SetAsIntroduced(feature.Reference);
        }
        if (!string.IsNullOrEmpty(feature.ModalLogName)) {
            string eventName = feature.Available ? "triggered" : "lobbyIcon";
            VelrilixServices.SingletonMonoBehaviour<MillionaireLogger>.Instance.UIEvent(feature.ModalLogName, new EventData().SetSource(eventName));
        }
    }

    /// <summary>
    /// Records the modal as shown for the event before opening it.
    /// </summary>
    private void ShowEventEndingSoonModal(IEvent evnt, UnityEngine.Events.UnityAction onCancel) {
        EventHelper.EventEndingSoonModalRecordShown(evnt);
        lobbyModals.ShowEventEndingSoonModal(new EventEndingSoonModal.Data(evnt, onCancel));
    }

    private void ShowSettingsModal() {
        lobbyModals.ShowSettingsModal();
    }

    /// <summary>
    /// Not eligible just continues. Eligible but offline shows the offline modal only for manual
    /// opens; automatic opens continue silently. Eligible opens the calendar.
    /// </summary>
    private void ShowCalendarModal(bool autoTrigger, UnityEngine.Events.UnityAction onClose = null) {
        switch (DailyCalendarHelper.EligibleForCalendar(Millionaire.Instance.User)) {
            case DailyCalendarHelper.Eligibility.NotEligible:
                UnityActionExtensions.SafeInvoke(onClose);
                break;
            case DailyCalendarHelper.Eligibility.EligibleButOffline:
                if (!autoTrigger) {
                    EventManager.Trigger<OfflineModal.Data>(EventKeys.ShowOfflineModal, new OfflineModal.Data("daily_calendar", onClose), true);
                } else {
                    UnityActionExtensions.SafeInvoke(onClose);
                }
                break;
            case DailyCalendarHelper.Eligibility.Eligible:
                lobbyModals.ShowShowDailyCalendarModal(new DailyCalendarModal.Data(autoTrigger), onClose);
                break;
        }
    }

    /// <summary>
    /// Shows an overlay while the event's asset bundle and scores load; each load takes its own key
    /// from one GroupLock, and the reward modal is attached to the lock's OnUnlock.
    /// </summary>
    private void ShowTugOfWarResults(Model.TugOfWarBoardInfo.RewardData rewardData) {
        if (rewardData.Event == null) {
            return;
        }
        ShowFullscreenOverlay();
        GroupLock groupLock = new GroupLock();
        rewardData.Event.LoadAssetBundle(groupLock.GetNewKey());
        rewardData.Event.TugOfWarBoards.GetScores(rewardData.Event, groupLock.GetNewKey());
        groupLock.OnUnlock += delegate {
            ShowTugOfWarRewardModal(rewardData);
        };
    }

    private void ShowTugOfWarRewardModal(Model.TugOfWarBoardInfo.RewardData rewardData) {
        HideFullscreenOverlay();
        lobbyModals.ShowTugOfWarRewardsModal(rewardData);
    }

    private void ShowRivalEventRewardsModal(RivalEventRewardsModal.Data data) {
        lobbyModals.ShowRivalEventRewardsModal(data);
    }

    private void ShowExpertInfoModal(UnityEngine.Events.UnityAction onClose = null) {
        lobbyModals.ShowExpertInfoModal(onClose);
    }

    private void ShowVIPUpsellModal(VipUpsellModalData data) {
        lobbyModals.ShowVipUpsellModal(data);
    }

    private void ShowCustomizationInfoModal() {
        lobbyModals.ShowCustomizationInfoModal(null);
    }

    /// <summary>
    /// The purchase action looks up the event's helper again when it runs. Remaining quantity is
    /// omitted for infinite stock, and onSuccess raises ShopEventPurchaseSuccess.
    /// </summary>
    private void ShopEventBeginPurchaseFlow(ShopEventHelper.ShopItem shopItem) {
        ShopEventHelper shopEventHelper = ShopEventHelper.GetInstance(shopItem.AssociatedEvent);
        OutOfCurrencyModal.Data dataForGenericItemCost = OutOfCurrencyModal.Data.Factory.GetDataForGenericItemCost(new Model.ItemAmountWithData("shop_event_item", shopItem.Cost), OutOfCurrencyModal.Context.ShopEventPurchase, "out_of_currency_modal.description.shop_event");
        System.Func<GrantedRewards> purchaseAction = () => ShopEventHelper.GetInstance(shopItem.AssociatedEvent).MakePurchase(Millionaire.Instance.User, shopItem, true);
        UnityEngine.Events.UnityAction onSuccess = () => {
            EventManager.Trigger(EventKeys.ShopEventPurchaseSuccess, true);
        };
        PurchaseConfirmationModalData data = PurchaseConfirmationModalData.Builder.BuilderForGenericContext(new Model.ItemAmountWithData("shop_event_item", shopItem.Cost), shopItem.Reward).SetRemainingQuantity(!shopItem.Stock.IsInfinite ? (int?)shopItem.Stock.RemainingStock : default(int?)).SetPurchaseButtonActionForGenericContext(shopEventHelper.CanAfford(shopItem), dataForGenericItemCost, purchaseAction, onSuccess).Build();
        EventManager.Trigger<PurchaseConfirmationModalData>(EventKeys.ShowPurchaseConfirmationModal, data, true);
    }

    /// <summary>
    /// Affordability is computed when the flow begins and passed to the confirmation modal with the
    /// out-of-currency fallback.
    /// </summary>
    private void CosmeticItemBeginPurchaseFlow(Model.EquippableItem item) {
        OutOfCurrencyModal.Data dataForCurrencyCost = OutOfCurrencyModal.Data.Factory.GetDataForCurrencyCost(item.PurchaseType, OutOfCurrencyModal.Context.CosmeticItemPurchase, item.Reference, null, null);
        bool canAfford = Millionaire.Instance.User.CanAfford(item.PurchaseType, item.PurchaseCost);
        System.Func<GrantedRewards> purchaseAction = () => CosmeticItemHelper.MakePurchase(item);
        PurchaseConfirmationModalData data = PurchaseConfirmationModalData.Builder.BuilderForGenericContext(new Model.ItemAmountWithData(item.PurchaseType, item.PurchaseCost), new Model.ItemAmountWithData(item.Reference, 1)).SetPurchaseButtonActionForGenericContext(canAfford, dataForCurrencyCost, purchaseAction, null).Build();
        EventManager.Trigger<PurchaseConfirmationModalData>(EventKeys.ShowPurchaseConfirmationModal, data, true);
    }

    /// <summary>
    /// Needs server time. Facebook friends load only when fully authenticated with Facebook, and
    /// AfterFriendFetch is passed for all three callbacks so it runs whichever one fires; otherwise
    /// it runs directly.
    /// </summary>
    private void UpdateFriendsAndLeaderboards() {
        if (!SystemTime.HasServerTime) {
            return;
        }
        LeaderboardHelper.UpdateMillionDollarWinners();
        if (AuthenticationStore.FullyAuthenticatedWith(FacebookManager.AuthProvider)) {
            FriendManager.LoadFacebookFriendsIfAvailable(AfterFriendFetch, AfterFriendFetch, AfterFriendFetch);
        } else {
            AfterFriendFetch();
        }
    }

    /// <summary>
    /// Active event changes go to the event tab when its test is active, or to the Home panel with
    /// the current events and stages.
    /// </summary>
    private void OnEventsUpdate() {
        UpdateExpertPanel();
        System.Collections.Generic.List<IEvent> activeEvents = EventHelper.GetActiveEvents();
        System.Collections.Generic.List<Model.Stage> activeStages = StageStore.GetActiveStages(Millionaire.Instance.User.Level);
        if (ABTests.IsActive("event_tab")) {
            eventPanel.OnActiveEventsChanged();
        } else {
            homePanel.OnActiveEventsChanged(activeEvents, activeStages);
        }
    }

    private void AfterFriendFetch() {
        LeaderboardHelper.UpdateLeaderboardScores();
        FriendExpertManager.UpdateFriendStats();
    }

    /// <summary>
    /// Clears cached friends and friend experts before refetching, so data from the previous
    /// account is not reused.
    /// </summary>
    private void OnAuthUpdate() {
        FriendManager.Reset();
        FriendExpertManager.FriendExperts.Clear();
        UpdateFriendsAndLeaderboards();
    }

    private void ShowGiftBoxGrindInfoModal() {
        lobbyModals.ShowGiftBoxGrindInfoModal();
    }

    [Opencoding.CommandHandlerSystem.CommandHandler(Description = "Start a target blaster game with the specified number of questions. This is meant for debugging the mode separately from the event and is not guaranteed to work properly.")]
    private void TargetBlasterStartGame(int numQuestions) {
        // Uses the first TargetBlaster flash event and its first affected stage; the mode bypasses
        // the normal mode factory result but still goes through StartGame's checks.
        Model.FlashEvent flashEvent = FlashEventStore.All((Model.FlashEvent candidate) => candidate.Type == Model.FlashEvent.Types.TargetBlaster).First<Model.FlashEvent>();
        Model.Stage stage = flashEvent.AffectedStages[0].Stage;
        Game.IMode targetBlasterMode = new Game.ModeFactory(Millionaire.Instance.User, stage, "debug", PlayerStats.GetUserInstance().GameCount, null).GetTargetBlasterMode(numQuestions, flashEvent);
        StartGame(new Game.PlayStageParameters(stage, null), targetBlasterMode);
    }

    [Opencoding.CommandHandlerSystem.CommandHandler(Description = "Start a pvp game on the user's HUS. Optionally specify `overrideAILosingQuestionIndex` to choose which question the AI will lose on. The first question is index `0`.")]
    private void PvPStartGame(int overrideAILosingQuestionIndex = -1) {
        Model.Stage maxUnlockedStage = StageStore.GetMaxUnlockedStage(Millionaire.Instance.User.Level);
        // A negative index means no override and becomes null; 0 or more fixes the question the AI
        // loses on.
        Game.IMode pvPMode = new Game.ModeFactory(Millionaire.Instance.User, maxUnlockedStage, "debug", PlayerStats.GetUserInstance().GameCount, null).GetPvPMode(overrideAILosingQuestionIndex < 0 ? default(int?) : (int?)overrideAILosingQuestionIndex);
        StartGame(new Game.PlayStageParameters(maxUnlockedStage, null), pvPMode);
    }

    [Opencoding.CommandHandlerSystem.CommandHandler(Description = "Show the legendary expert upgrade view using the first legendary expert defined.")]
    private void ShowLegendaryExpertUpgradeView() {
        // Picks the first item of expert type whose expert is legendary and shows its upgrade
        // view.
        ShowLegendaryExpertUpgradeView(ItemStore.All((Model.Item item) => item.Type == Model.Item.Types.Expert && ExpertStore.Get(item.Reference).Legendary).First<Model.Item>().Reference, null);
    }

    [Opencoding.CommandHandlerSystem.CommandHandler(Description = "Show the expert unlock view.")]
    private void ShowExpertUnlockView([Opencoding.CommandHandlerSystem.Autocomplete(typeof(ExpertStore), "AllKeys")] string expertRef) {
        Model.PlayerExpert playerExpert = PlayerExpertStore.Get(expertRef);
        // Unknown expert references are ignored.
        if (playerExpert == null) {
            return;
        }
        base.ShowExpertUnlockView(new ExpertUpgradeView.UnlockAnimationData(playerExpert, null));
    }
}
