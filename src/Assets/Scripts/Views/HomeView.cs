/*
 * Runs the lobby home screen. Initialize creates every sub view hidden, wires the buttons and ad
 * placements, and subscribes to game events. Navigation uses subViewStack: ShowSubView hides the
 * current top, or homeContent when the stack is empty, then pushes the new view. CloseSubView pops
 * one level and reveals the view beneath. BackToHome empties the stack and restores homeContent.
 * Initialize must run before any other public method, because the sub views and the stack only
 * exist after it. Update polls offer and calendar state every frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Model;
using Utilities;
using View;

public class HomeView : LobbyNavigationPanel 
{       
    /// <summary>
    /// Creates each sub view through InstantiateSubview, looked up by the sub view's class name.
    /// </summary>
    [SerializeField] MultiPrefabInstantiator subViewInstantiator;
    [SerializeField] private PrefabDictionary subViews;
    
    /// <summary>
    /// Visible only while subViewStack is empty. ShowSubView hides it on the first push and
    /// BackToHome shows it again.
    /// </summary>
    [SerializeField] GameObject homeContent;
    [SerializeField] Color offlineDisabledColor; //adding disable state for offline
    [SerializeField] List<Image> offlineDisabledIcons; //List of Image components to change color over to disable state
   
    [Header("Left Components")]    
    [SerializeField] JButton leaderboardButton;
    [SerializeField] LeaguesButton leaguesButton;
    [SerializeField] NotificationBadgeButton goalsButton;
    [SerializeField] LevelRequirementIcon goalsLevelRequirementIcon;
    [SerializeField] EventButton eventButton;
    /// <summary>
    /// The small ad instantiators are chosen over the center ones when the giftbox_grind test is
    /// active.
    /// </summary>
    [SerializeField] PrefabInstantiator smallRewardedAdButtonInstantiator;
    [SerializeField] PrefabInstantiator smallAdTheatreButtonInstantiator;
    
    [Header("Center components")]
    [SerializeField] PrefabInstantiator freeGiftBoxPanelInstantiator;    
    [SerializeField] private PrefabInstantiator rewardedAdButtonInstantiator;
    [SerializeField] private PrefabInstantiator adTheatreButtonInstantiator;
    [SerializeField] PrefabInstantiator giftboxGrindBannerInstantiator;
    /// <summary>
    /// Shown only while there is no server time, as set by UpdateOnlineDisplay.
    /// </summary>
    [SerializeField] JButton connectionIssueButton;        
    [SerializeField] PrefabInstantiator avatarContainer;
    [SerializeField] GameObject stageMasterySection;
    [SerializeField] Text stageMasteryText;
    
    [Header("Right Components")]
    [SerializeField] NotificationBadgeButton mailboxButton;
    [SerializeField] NotificationBadgeButton calendarButton;
    [SerializeField] JButton lTOButton;

    [Header("Bottom Components")]    
    [SerializeField] JButton campaignButton;
    [SerializeField] GiftBoxCellContainer giftBoxCellContainer;

    LeaderboardView leaderboardView;
    MailboxView mailboxView;
    
    StageUnlock stageUnlock;
    GoalsView goalsView;

    EventListView eventListView;
    EventView eventView;
    PlayerProfileView playerProfileView;

    StageView stageView;

    AdTheatreView adTheatreView;
    AdTheatreViewController adTheatreViewController;
    /// <summary>
    /// One-shot callback. ShowLeaderboardsView sets it, and CloseLeaderboardsViewIfActive invokes
    /// and clears it.
    /// </summary>
    UnityAction onLeaderboardsViewNextClosed;

    UserAvatarDisplay avatar;    
    RewardedAdButton rewardedAdButton;

    /// <summary>
    /// Only the top entry is active on screen. The views beneath it stay in the stack but are
    /// deactivated.
    /// </summary>
    Stack<HomeSubView> subViewStack;

    /// <summary>
    /// Tracks how many times the rewarded ad button was seen by the user in the current session
    /// </summary>
    int rewardedAdViews = 0;

    /// <summary>
    /// Reflects the active state that Initialize set from MoneyPot.IsVisible. Nothing shown here
    /// changes it afterwards.
    /// </summary>
    public bool FreeCoinsPanelActive
    {
        get
        {
            return freeGiftBoxPanelInstantiator.gameObject.activeSelf;
        }
    }

    /// <summary>
    /// Order matters here. The sub views are created before InitializeLeaguesOrLeaderboards uses
    /// leaderboardView, and giftBoxCellContainer is initialized before UpdateOnlineDisplay recolors
    /// its cells.
    /// </summary>
    public void Initialize(int startStageIdx, int userLevel)
    {
        leaderboardView = InstantiateSubview<LeaderboardView>();
        mailboxView = InstantiateSubview<MailboxView>();
        stageUnlock = InstantiateSubview<StageUnlock>();
        goalsView = InstantiateSubview<GoalsView>();
        eventListView = InstantiateSubview<EventListView>();
        eventView = InstantiateSubview<EventView>();
        playerProfileView = InstantiateSubview<PlayerProfileView>();
        
        stageView = InstantiateSubview<StageView>();
        adTheatreView = InstantiateSubview<AdTheatreView>();
        // The controller sits on the same object as adTheatreView. HandleOpenAdTheatreViewRequest
        // uses it to configure the view before each open.
        adTheatreViewController = adTheatreView.GetComponent<AdTheatreViewController>();
                
        // InstantiateSubview only deactivates the instances, so the stack starts empty and
        // homeContent stays visible.
        subViewStack = new Stack<HomeSubView>();

        // These close callbacks go to BackToHome, which clears the whole stack rather than popping
        // a single level.
        stageView.Initialize(StageStore.GetActiveStages(userLevel), startStageIdx, () => BackToHome());
        mailboxView.Initialize(() => BackToHome());
        goalsView.Initialize(() => BackToHome());
        goalsLevelRequirementIcon.Initialize(FeatureStore.Get("goals").Enabled, FeatureStore.Get("goals").UnlockLevel);

        // Event Views
        eventListView.Initialize(() => BackToHome());
        playerProfileView.Initialize();

        avatar = avatarContainer.Instantiate<UserAvatarDisplay>();
        avatar.SetOnClickAction(() => AvatarButtonClick());
        avatar.InitializeForLocalUser(true);
        avatar.ToggleUserLevel(true);
        avatar.ToggleLeagueTier(true);
        eventButton.Initialize(EventHelper.GetActiveEvents(), OnEventButtonClick);

        SetUpCalendarButton();
        campaignButton.SetAction(ShowStageView);
        goalsButton.Button.SetAction(ShowGoals);
        mailboxButton.Button.SetAction(MailboxButtonClick);
        lTOButton.SetAction(ShowLTO);

        connectionIssueButton.SetAction(() =>
            EventManager.Trigger(EventKeys.ShowOfflineModal, new OfflineModal.Data("network_indicator"))
        );

        freeGiftBoxPanelInstantiator.Instantiate<FreeCoins>().Initialize("lobby");
        // Visibility is fixed here from MoneyPot.IsVisible and is not re-evaluated later in this
        // class.
        freeGiftBoxPanelInstantiator.gameObject.SetActive(MoneyPot.IsVisible);

        if (ABTests.IsActive("giftbox_grind"))
        {
            giftboxGrindBannerInstantiator.Instantiate<GiftBoxGrindBanner>().Initialize(true, true);
        }

        InitializeAdButtons();
        InitializeLeaguesOrLeaderboards();
        InitializeStageMastery();

        giftBoxCellContainer.Initialize(GiftBoxCellStore.All(), gcFeatureEnabled: true);

        // Applies the online or offline colors once at startup. The ServerTimeStateChange listener
        // below repeats this on every change.
        UpdateOnlineDisplay();
        UpdateMailboxNotificationBadge();
        UpdateGoalsNotificationBadge();

        Listen(EventKeys.NewMail, UpdateMailboxNotificationBadge);
        Listen(EventKeys.GoalUpdate, UpdateGoalsNotificationBadge);
        Listen(EventKeys.AchievementUpdate, UpdateGoalsNotificationBadge);
        Listen(EventKeys.LeaguesUpdated, () => leaguesButton.UpdateRankArrows(LeaguesHelper.LeagueData.Value));
        Listen<PlayerProfileView.Data>(EventKeys.ShowPlayerProfileView, (PlayerProfileView.Data data) => ShowPlayerProfileView(data));
        Listen(UtilitiesEventKeys.ServerTimeStateChange, UpdateOnlineDisplay);

        Listen(EventKeys.EventBecameActiveOrInactive, () => eventButton.Refresh());

        //Close subview from different views
        Listen(EventKeys.CloseHomePanelSubView, () => CloseSubView());
    }

    /// <summary>
    /// Clears the sub view stack after hiding, so the panel reopens on its home content.
    /// </summary>
    public override void OnHide(bool playAnimation, UnityAction onComplete)
    {
        base.OnHide(playAnimation, onComplete);
        BackToHome();
    }

    public void ShowStageUnlock(StageUnlock.Data data)
    {
        stageUnlock.Initialize(data, () => CloseSubView());
        ShowSubView(stageUnlock);
    }

    public void ShowEventView(EventView.Data data)
    {
        // Read before SetIntroduced is called; reading it afterwards would make openedForFirstTime
        // always false.
        bool newlyObserved = !data.Evnt.Progress.Introduced;
        data.Evnt.Progress.SetIntroduced();
        data.Evnt.Progress.SetEventPageLastViewedTime(SystemTime.Now);
        eventView.Initialize(data: data, openedForFirstTime: newlyObserved, closeAction: OnEventViewClose);
        ShowSubView(eventView);
    }

    public void ShowGoalsView(UnityAction onComplete = null)
    {
        goalsView.SetOnComplete(onComplete);
        ShowSubView(goalsView);
    }

    public void ShowStageView()
    {
        // The view is pushed and activated before Show runs, so the view is already active when it
        // updates.
        ShowSubView(stageView);
        stageView.Show();
    }

    public void OnLeaderboardButtonPressed()
    {
        // Without server time only the offline modal appears. The leaderboard view is not opened
        // and no LTO trigger fires.
        if (!SystemTime.HasServerTime)
        {
            EventManager.Trigger(EventKeys.ShowOfflineModal, new OfflineModal.Data("leaderboards"));
            return;
        }

        ShowLeaderboardsView();
        EventManager.Trigger(EventKeys.LTOTrigger, new OfferManager.TriggerData(OfferGroup.Trigger.EnterLeagues));
    }

    public void ShowLeaderboardsView(UnityAction onComplete = null)
    {
        // Replaces any callback still pending from an earlier call. Passing null clears it.
        onLeaderboardsViewNextClosed = onComplete;
        ShowSubView(leaderboardView);
        leaderboardView.Refresh();
    }

    public void ShowStageViewWithSpecificFocus(string stageReference)
    {
        ShowSubView(stageView);
        stageView.Show(stageReference);
    }

    public void UpdateOnlineDisplay()
    {
        bool hasServerTime = SystemTime.HasServerTime;
        connectionIssueButton.gameObject.SetActive(!hasServerTime);

        // White while online and offlineDisabledColor while offline. The same color goes to the
        // gift box cells.
        Color _disableColor = hasServerTime ? Color.white : offlineDisabledColor;

        //Loop through each item in the list and enable/disable 
        foreach (Image item in offlineDisabledIcons)
        {
            item.color = _disableColor;
        }

        giftBoxCellContainer.UpdateCellButtonColors(_disableColor);
    }

    public void OnActiveEventsChanged(List<IEvent> events, List<Stage> eventStageList)
    {
        eventButton.UpdateEventList(events);
        eventListView.RequestEventListUpdate();
        stageView.OnActiveEventsChanged(eventStageList);
    }

    /// <summary>
    /// Returns false when the stack is empty or another view is on top. For example, with the
    /// profile view pushed over the leaderboard this does nothing. When it does close, the stored
    /// callback runs after the pop.
    /// </summary>
    public bool CloseLeaderboardsViewIfActive()
    {
        if (subViewStack.Count == 0 || subViewStack.Peek() != leaderboardView)
        {
            return false;
        }
        else
        {
            CloseSubView();
            onLeaderboardsViewNextClosed.SafeInvoke();
            onLeaderboardsViewNextClosed = null;
            return true;
        }
    }

    public void FTUEPulsePlayButton()
    {
        // Skips scheduling when the panel is inactive or disabled.
        if (!isActiveAndEnabled) return;

        var gameCount = PlayerStats.GetUserInstance().GameCount;
        // Pulses only for game counts 1 to 3, after the delay from the play_ftue_pulse_delay
        // setting. A count of 0 or 4 and above does nothing.
        if (gameCount > 0 && gameCount < 4) {
            this.Schedule
            (
                SettingsStore.GetFloat("play_ftue_pulse_delay"),
                ()=>
                {
                    campaignButton.Pulse = true;
                }
            );
        }
    }

    /// <summary>
    /// Pops and hides the top view, then reactivates the new top and calls its OnShown. With stack
    /// [stage, profile], the profile view is hidden and the stage view shown. If nothing remains,
    /// BackToHome restores homeContent. It returns false when called on an empty stack, although
    /// BackToHome still runs.
    /// </summary>
    public bool CloseSubView()
    {
        bool isClosed = false;
        if (subViewStack.Count > 0)
        {
            HomeSubView subView = subViewStack.Pop();
            subView.gameObject.SetActive(false);
            isClosed = true;
        }
        if (subViewStack.Count > 0)
        {
            HomeSubView subView = subViewStack.Peek();
            subView.gameObject.SetActive(true);
            subView.OnShown();
        }
        else
        {
            BackToHome();
        }
        return isClosed;
    }

    private void GoToStoreForSoftCurrency()
    {
        MiniStoreData data = new MiniStoreData("soft_currency", "user");
        LobbyStoreData lobbyStoreData = new LobbyStoreData("soft_currency");      
        EventManager.Trigger(EventKeys.GoToStore, new GoToStoreData(data, lobbyStoreData));
    }

    private void OnEventViewClose()
    {
        // Closes first so the stack is unwound before the event_tab test may navigate away to the
        // Events panel.
        CloseSubView();
        
        if (ABTests.IsActive("event_tab"))
        {
            EventManager.Trigger(EventKeys.GoToPanel, "Events");
        }
    }

    private void OnEventButtonClick()
    {    
        // With event_tab active, the button leaves for the Events panel instead of pushing the
        // local list view.
        if(ABTests.IsActive("event_tab") == true)
        {
            EventManager.Trigger(EventKeys.GoToPanel, "Events");            
        }
        else
        {
            ShowSubView(eventListView);
        }
    }

    void InitializeAdButtons()
    {
        // First we disable all Ad instantiators to deal with potential Ad Theatre and Non Ad Theatre mix of incorrect states...
        rewardedAdButtonInstantiator.gameObject.SetActive(false);
        // At most one of these four instantiators is reactivated below.
        smallRewardedAdButtonInstantiator.gameObject.SetActive(false);
        adTheatreButtonInstantiator.gameObject.SetActive(false);
        smallAdTheatreButtonInstantiator.gameObject.SetActive(false);

        if (ABTests.IsActive("ad_theatre"))
        {
           bool hasActiveAdTheatreGoals = GoalPlacementStore.AdTheatrePlacement.HasActiveGoals;
           // The Ad Theatre qualifies when its placement already has active goals, or when the
           // scheduler reports enough goals for the current user.
           hasActiveAdTheatreGoals |= GoalPlacementSchedulerStore.AdTheatreGoalPlacementScheduler.HasSufficientGoalsInTopQualifyingSegment(Millionaire.Instance.User, PlayerStats.GetUserInstance());

            // Goals alone are not enough; the ad_theatre feature must also be available.
            bool showAdTheatreButton = FeatureManager.IsAvailable("ad_theatre") 
                && hasActiveAdTheatreGoals;
            if (showAdTheatreButton)
            {
                // The giftbox_grind test selects the small left-side button instead of the center
                // one.
                PrefabInstantiator instantiator = ABTests.IsActive("giftbox_grind") ? smallAdTheatreButtonInstantiator : adTheatreButtonInstantiator;
                instantiator.gameObject.SetActive(true);
                instantiator.Instantiate<JButton>().SetAction(HandleOpenAdTheatreViewRequest);
            }
        }
        else if (MoneyPot.IsVisible && SettingsStore.GetBool("rewarded_ad_lobby_enabled_soft_currency"))
        {
            // Reached only when the ad_theatre test is off, the money pot is visible and the lobby
            // rewarded-ad setting is on.
            PrefabInstantiator instantiator = ABTests.IsActive("giftbox_grind") ? smallRewardedAdButtonInstantiator : rewardedAdButtonInstantiator;
            instantiator.gameObject.SetActive(true);
            var button = instantiator.Instantiate<RewardedAdButton>();
            button.Initialize(placementReference: "lobby", location: "lobby", onAdViewed: () =>
            {
                // Pre-increment, so the first completed view in a session is logged as 1.
                MillionaireLogger.Instance.BankRewardedAdButton(++rewardedAdViews);
                // The soft currency is granted while the modal data is built, and the modal then
                // shows what was granted.
                var itemClaimModalData = new ItemClaimModal.Data(TranslationStore.Get("item_claim_modal.title.rewarded_ad"), Ads.GrantRewardedAdSoftCurrency("lobby"));
                EventManager.Trigger(EventKeys.ShowItemClaimModal, itemClaimModalData);
            });
        }
    }

    void HandleOpenAdTheatreViewRequest()
    {  
        // Opening requires server time; otherwise only the offline modal is shown.
        if (SystemTime.HasServerTime)
        {
            // The actions are rebound on every open. Closing pops one level, and the shop action
            // routes to the soft-currency store.
            adTheatreViewController.InitializeView(closeAction: () => CloseSubView(),
            infoAction: () => EventManager.Trigger(EventKeys.ShowAdTheatreInfoModal),
            shopAction: GoToStoreForSoftCurrency);
            ShowSubView(adTheatreView);
        }
        else
        {
            EventManager.Trigger(EventKeys.ShowOfflineModal, new OfflineModal.Data("ad_theatre"));
        }        
    }

    void InitializeLeaguesOrLeaderboards()
    {
        // Exactly one of the two buttons is shown, and both lead to OnLeaderboardButtonPressed.
        bool showLeagues = LeaguesHelper.EligibleForLeaguesNotConsideringLevel();

        leaderboardButton.SetActive(!showLeagues);
        leaguesButton.gameObject.SetActive(showLeagues);

        if (showLeagues)
        {
            leaguesButton.Initialize(OnLeaderboardButtonPressed);
        }
        else
        {
            leaderboardButton.SetAction(OnLeaderboardButtonPressed);
        }

        // Routing close through CloseLeaderboardsViewIfActive makes the pending
        // onLeaderboardsViewNextClosed callback fire.
        leaderboardView.Initialize(() => CloseLeaderboardsViewIfActive());
    }

    void InitializeStageMastery()
    {
        // The text below is computed even when the section is hidden.
        stageMasterySection.SetActive(ABTests.IsActive("stage_mastery"));

        // Earned stars are summed over every stage, from each stage's cash total.
        var masteryStarsCum = StageStore.All().Map(stage => stage.GetMasteryStarsForStage(PlayerStageDataManager.GetCashTotalForStage(stage.Reference)))
            .Reduce((sum, amt) => sum + amt, 0);

        var stagesToUse = StageStore.All();

        if (SettingsStore.GetBool("stage_mastery.show_unlocked_only_stars"))
        {
            // With this setting, stages above the user's level drop out of the total only. For
            // example, with 3 stages of 5 stars each and 2 unlocked, the total becomes 10.
            stagesToUse = stagesToUse.Filter(stage => Millionaire.Instance.User.Level >= stage.UnlockLevel);
        }

        var totalStars = stagesToUse.Map(stage => stage.GetMaxMasteryLevelForStage())
            .Reduce((sum, amt) => sum + amt, 0);

        stageMasteryText.text = TextFormatter.Fraction(masteryStarsCum, totalStars);
    }

    /// <summary>
    /// The dictionary key is the class name of T, so each prefab entry must be keyed by its sub
    /// view's class name. The instance starts inactive.
    /// </summary>
    T InstantiateSubview<T>() where T : HomeSubView
    {
        T instance = subViewInstantiator.InstantiateByDictionary<T>(typeof(T).Name);
        instance.gameObject.SetActive(false);
        return instance;
    }

    private void UpdateGoalsNotificationBadge()
    {
        // When goals are unavailable, the badge keeps whatever count it last had.
        if (FeatureManager.IsUnavailable("goals")) { return; }

        // Claimable active goals plus achievements with claimable rewards, for example 2 + 1 shows
        // 3.
        int count = PlayerGoalStore.AllActive.Count(goal => goal.CanClaimReward) + PlayerAchievementStore.NumberOfAchievementsWithClaimableRewards;
        goalsButton.Badge.SetCount(count);
    }

    private void UpdateMailboxNotificationBadge()
    {
        mailboxButton.Badge.SetCount(MailboxMessageStore.UnseenCount());
    }

    private void MailboxButtonClick()
    {
        // Logs the unseen count before MarkAllSeen. The badge is then refreshed from the store
        // after marking.
        MillionaireLogger.Instance.MailboxButton(MailboxMessageStore.UnseenCount());
        ShowSubView(mailboxView);
        MailboxMessageStore.MarkAllSeen();
        UpdateMailboxNotificationBadge();
    }

    private void AvatarButtonClick()
    {
        var data = new PlayerProfileView.Data(
            userName: AuthenticationStore.UserName,
            xp: Millionaire.Instance.User.ItemCount("xp"),
            playerStats: PlayerStats.GetUserInstance(),
            leagueTier: LeaguesHelper.MostRecentTier,
            hat: EquippedItems.GetEquippedItemRef(EquippableItem.Slots.Hat),
            frame: EquippedItems.GetEquippedItemRef(EquippableItem.Slots.Frame),
            stamp: EquippedItems.GetEquippedItemRef(EquippableItem.Slots.Stamp),
            location: "lobby",
            isSelf: true,
            fbId: "-1",
            entityId: "-1"
            );
        
        // Goes through the event rather than calling ShowPlayerProfileView directly. The listener
        // registered in Initialize routes it back here.
        EventManager.Trigger(EventKeys.ShowPlayerProfileView, data);
    }

    private void ShowPlayerProfileView(PlayerProfileView.Data data)
    {
        // Back pops one level, returning to whatever was beneath the profile view.
        playerProfileView.SetBackAction(() => CloseSubView());
        playerProfileView.SetDisplayData(data);
        ShowSubView(playerProfileView);
    }

    /// <summary>
    /// Deactivates the previous top, or homeContent on the first push, before activating and
    /// pushing. OnShown runs after the view is active. There is no duplicate check, so showing a
    /// view already in the stack pushes it again.
    /// </summary>
    void ShowSubView(HomeSubView view)
    {
        if (subViewStack.Count > 0)
        {
            subViewStack.Peek().gameObject.SetActive(false);
        }
        else
        {
            homeContent.SetActive(false);
        }
        view.gameObject.SetActive(true);
        subViewStack.Push(view);
        view.OnShown();
    }

    /// <summary>
    /// Returns whether any sub view was open. Popped views are only deactivated, and OnShown is not
    /// called.
    /// </summary>
    bool BackToHome()
    {
        bool closedSubViews = subViewStack.Count > 0;
        while (subViewStack.Count > 0)
        {
            HomeSubView subView = subViewStack.Pop();
            subView.gameObject.SetActive(false);
        }

        homeContent.SetActive(true);
        return closedSubViews;     
    }

    void ShowGoals()
    {
        MillionaireLogger.Instance.UIEvent("goals");
        Feature goalsFeature = FeatureStore.Get("goals");
        // A goals feature that is not available opens the locked-feature modal instead.
        if (goalsFeature.Available)
        {
            ShowGoalsView();
            EventManager.Trigger(EventKeys.LTOTrigger, new OfferManager.TriggerData(OfferGroup.Trigger.EnterGoals));
        }
        else
        {
            EventManager.Trigger(EventKeys.ShowLockedFeatureModal, new LockedFeatureModal.Data(goalsFeature));
        }
    }

    void ShowLTO()
    {
        var data = new LTOModal.Data(OfferManager.CurrentlyActiveOffers, "lobbyIcon");
        EventManager.Trigger(EventKeys.ShowLTOModal, data);
    }

    void SetUpCalendarButton()
    {
        var status = DailyCalendarHelper.EligibleForCalendar(Millionaire.Instance.User);
        // The button also shows when eligible but offline.
        var showButton = status == DailyCalendarHelper.Eligibility.Eligible || status == DailyCalendarHelper.Eligibility.EligibleButOffline;
        calendarButton.gameObject.SetActive(showButton);

        if (!showButton)
        {
            return;
        }
        var isSoftLaunchMode = false;
        // The calendar modal event is bound with soft-launch mode set to false.
        calendarButton.Button.SetAction(EventManager.Action(EventKeys.ShowCalendarModal, isSoftLaunchMode));
    }

    /// <summary>
    /// Polled every frame. The LTO button follows OfferManager.HasActiveOffer and the calendar
    /// badge follows today's claim eligibility.
    /// </summary>
    private void Update()
    {
        lTOButton.gameObject.SetActive(OfferManager.HasActiveOffer);
        calendarButton.Badge.SetExclamation(DailyCalendarHelper.EligibleToClaimToday());
    }
}
