/*
 * Runs the results screen shown after a match. Start wires the top bar, mini store and rewards
 * view, and subscribes to event keys that open modals, switch to the store, lobby or a replay, and
 * handle gift box cells. It then computes the reward splits on the shared ResultsData and passes
 * that data to the view, along with flags for replay, box opening and the upgrade prompt. Game
 * state comes from the Millionaire singleton rather than from parameters. A regrant hook on the
 * gift box cells, and a flag that replays the box animation, tie the cell events to the box-open
 * view events.
 */
using System.Linq;
using ABTest;
using Helper;
using Model;
using UnityEngine;
using UnityEngine.Events;


public class ResultsController : BaseController
{
    [SerializeField]
    private ResultsView view;
    [SerializeField]
    private MiniStoreController miniStoreController;
    [SerializeField]
    private ResultsModals resultsModals;
    [SerializeField]
    private View.ObtainRewardsView obtainRewardsView;

    /// <summary>
    /// Stays null unless the user's level is eligible for leagues and the callback from
    /// GetLeagueDisplayData has already run; while null, the league modal step is skipped.
    /// </summary>
    private LeaguesHelper.LeagueDisplayData? leagueData;
    /// <summary>
    /// Set by a successful regrant in AttemptRegrantGiftbox; read and cleared in
    /// OnBoxOpenViewComplete, so the animation repeats once per regrant.
    /// </summary>
    private bool repeatGiftBoxAnimOnBoxOpenViewComplete;

    protected override string Name { get { return "results"; } }

    protected override BaseModals BaseModalsHandler { get { return resultsModals; } }

    /// <summary>
    /// When a full-screen overlay is active, quitting does nothing; otherwise it loads the lobby
    /// through the loader scene.
    /// </summary>
    protected override void QuitAction()
    {
        if (!FullScreenOverlayIsActive)
        {
            TransitionToScene("Lobby", LevelManager.TransitionScene.Loader);
        }
    }

    protected override void Start()
    {
        base.Start();
        // Hands the serialized rewards view to the inherited property before the view's own
        // Initialize runs further down.
        ObtainRewardsView = obtainRewardsView;
        RegisterIAPCallbacks("results");
        TopBar.Initialize();
        // While the mini store is shown, the results view and two modals are hidden; on hide they
        // are restored, with the view first and then the modals.
        miniStoreController.Initialize(showCoins:true, showGems:true, onShow:() =>
        {
            resultsModals.HideTargetBlasterStreakSaverModal();
            resultsModals.HideGiftboxUpgradeModal();
            this.view.Hide();
        }, onHide:() =>
        {
            this.view.Show();
            resultsModals.UnhideTargetBlasterStreakSaverModal();
            resultsModals.UnhideGiftboxUpgradeModal();
        });
        obtainRewardsView.Initialize();

        GameTopBarHelper.ConfigureTopBarForViewState(GameTopBarHelper.ViewState.ResultsInitial);

        Millionaire millionaire = Millionaire.Instance;
        Game.IMode gameMode = millionaire.GameParameters.Mode;

        // These keys forward their payload straight to ResultsModals, which initializes the
        // matching modal and opens it.
        Listen<LevelUpModal.Data>(EventKeys.ShowLevelUpModal, resultsModals.ShowLevelUpModal);
        Listen<TargetBlasterCompleteModal.Data>(EventKeys.ShowTargetBlasterCompleteModal, resultsModals.ShowTargetBlasterCompleteModal);
        Listen<TargetBlasterRankChangeModal.Data>(EventKeys.ShowTargetBlasterRankChangeModal, resultsModals.ShowTargetBlasterRankChangeModal);
        Listen<TargetBlasterStreakSaverModal.Data>(EventKeys.ShowTargetBlasterStreakSaverModal, resultsModals.ShowTargetBlasterStreakSaverModal);
        Listen<VipUpsellModalData>(EventKeys.ShowVipUpsellModal, resultsModals.ShowVipUpsellModal);
        // The sender passes a continuation; ShowResultsLeaguesViewIfApplicable calls it at once or
        // hands it to the league modal.
        Listen<UnityAction>(EventKeys.ShowResultsLeaguesView, ShowResultsLeaguesViewIfApplicable);
        Listen<GiftboxUpgradeModal.Data>(EventKeys.ShowGiftboxUpgradeModal, resultsModals.ShowGiftboxUpgradeModal);

        Listen<GoToStoreData>(EventKeys.GoToStore, data => ShowMiniStore(data.MiniStoreData));
        Listen(EventKeys.LeaveMiniStore, HideMiniStore);
        Listen(EventKeys.ReturnToLobby, () => TransitionToScene("Lobby", LevelManager.TransitionScene.Loader));

        Listen<GiftBoxCell>(EventKeys.GiftBoxCellPreview, OnGiftBoxCellPreview);
        Listen<GiftBoxCell>(EventKeys.GiftBoxUnlock, OnGiftBoxUnlock);
        Listen<GiftBoxCell>(EventKeys.GiftBoxCollect, OnGiftBoxCollect);
        Listen<GiftBoxCell>(EventKeys.GiftBoxQuickComplete, OnGiftBoxQuickComplete);
        Listen<UnityAction>(EventKeys.GiftboxUpgraded, OnGiftboxUpgraded);

        // The two box-open events bracket the box view: the rank change modal is hidden at the
        // start and restored at the end, where a pending gift box animation replay is also
        // handled.
        Listen(EventKeys.BoxOpenViewBegin, OnBoxOpenViewBegin);
        Listen(EventKeys.BoxOpenViewComplete, OnBoxOpenViewComplete);

        Listen<GrantedRewards>(EventKeys.StorePurchaseSuccess, grantedRewards =>
        {
            miniStoreController.OnPurchaseSuccess(grantedRewards);
        });

        Listen(EventKeys.PlayAgain, PlayAgain);

        ResultsData resultsData = millionaire.ResultsData;
        // This must run before view.Initialize and before any rewarded ad, because both read the
        // base and bonus amounts it fills in.
        resultsData.CalculateBaseAndBonusCurrencyAndXP();

        ValidateResultsData(resultsData);

        // True only when the rewards name a gift box and every cell is occupied and none is marked
        // just rewarded. For example, with four full cells and a box reference in the rewards, it
        // is true; one empty cell makes it false.
        bool giftBoxFound = !string.IsNullOrEmpty(resultsData.PlayerRewards.GiftBoxReference) && GiftBoxCellStore.All().TrueForAll(cell => !cell.IsEmpty && !cell.JustRewarded);
        if (giftBoxFound)
        {
            foreach (GiftBoxCell cell in GiftBoxCellStore.All())
            {
                // Each cell status change retries the grant. AttemptRegrantGiftbox removes these
                // handlers from all cells once a grant succeeds.
                cell.OnCellStatusChanged += AttemptRegrantGiftbox;
            }
        }

        // CanUpgradeGiftbox makes a random draw, so the upgrade prompt is decided once here for
        // the whole screen.
        ResultsView.AnimationInfo viewAnimationInfo = new ResultsView.AnimationInfo(CanPlayAgain(),
                                                                                    CanOpenBox(),
                                                                                    CanUpgradeGiftbox(millionaire.User.Level, resultsData.PlayerRewards),
                                                                                    (callback) =>
                                                                                    {
                                                                                        TriggerLTO(millionaire.User, OfferGroup.Trigger.EnterResults, false, callback);
                                                                                    });
        view.Initialize(resultsData,
                        gameMode.Cost,
                        viewAnimationInfo,
                        gameMode.PlayAgainButtonLabel,
                        giftBoxFound,
                        GiftBoxCellStore.All(),
                        Name,
                        OnAdViewed);

        // The league data arrives through a callback. If it hasn't arrived when
        // ShowResultsLeaguesView fires, the league modal is skipped.
        if (LeaguesHelper.EligibleForLeagues(millionaire.User.Level))
        {
            LeaguesHelper.GetLeagueDisplayData((LeaguesHelper.LeagueDisplayData leagueData) => this.leagueData = leagueData, null);
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        UnregisterIAPCallbacks("results");
        DisableRegrantGiftbox();
    }

    /// <summary>
    /// Checks in order: an open mini store is closed, and animations still playing bring up a quit
    /// confirmation. Only after both does the base handling run.
    /// </summary>
    protected override bool HandleBackButtonPressed()
    {
        if (miniStoreController.Showing)
        {
            EventManager.Trigger(EventKeys.LeaveMiniStore, true);
            return true;
        }
        else if (!view.AnimationsComplete)
        {
            ShowQuitOverlay("quit_modal.quit_game", () => TransitionToScene("Lobby", LevelManager.TransitionScene.Loader));
            return true;
        }
        return base.HandleBackButtonPressed();
    }

    /// <summary>
    /// Replay is offered only when all five checks pass, including an affordable mode cost (unless
    /// the setting allows replay without enough coins) and no newly unlocked features.
    /// </summary>
    private bool CanPlayAgain()
    {
        Millionaire millionaire = Millionaire.Instance;
        Game.IMode gameMode = millionaire.GameParameters.Mode;
        User user = millionaire.User;

        string maxUnlockedStageRef = StageStore.GetMaxUnlockedStage(user.Level).Reference;
        string lastUnlockedStageRef = UserDataStore.GetString("last_unlocked_stage", "stage_01");
        // Despite its name, this is true when the stored "last_unlocked_stage" (default
        // "stage_01") differs from the highest stage unlocked at the user's level. Replay is then
        // refused.
        bool animatedUnlockAndReplayWasForTheSameStage = lastUnlockedStageRef != maxUnlockedStageRef;

        return PlayerAchievementStore.IsComplete("ftue_lobby_collect_bank") &&
            (SettingsStore.GetBool("allow_replay_on_insufficient_coins") || user.CanAfford(gameMode.Cost)) &&
            FeatureManager.GetUnlockedFeatures().IsEmpty() &&
            !animatedUnlockAndReplayWasForTheSameStage &&
            gameMode.EligibleToPlayAgain;
    }

    /// <summary>
    /// Requires the A/B test, plus either the second gift box lobby achievement, or the first one
    /// when FTUEManager.Version is 4.
    /// </summary>
    private bool CanOpenBox()
    {
        return ABTests.IsActive("box_on_result_screen") &&
               (PlayerAchievementStore.IsComplete("ftue_lobby_giftbox2") || (PlayerAchievementStore.IsComplete("ftue_lobby_giftbox") && FTUEManager.Version == 4));
    }

    /// <summary>
    /// Needs the A/B test, a user level at or above "giftbox_upgrade_min_level", and a gift box in
    /// the rewards. The box must also have an upgrade result, and a random draw must fall below
    /// UpgradePromptChance; with a chance of 0.25, about one call in four prompts.
    /// </summary>
    private bool CanUpgradeGiftbox(int userLevel, Game.Rewards playerRewards)
    {
        bool promptGiftboxUpgrade = false;
        if (ABTests.IsActive("giftbox_upgrade") && SettingsStore.GetInt("giftbox_upgrade_min_level") <= userLevel && playerRewards.ContainsGiftBox)
        {
            GiftBox box = GiftBoxStore.Get(playerRewards.GiftBoxReference);
            promptGiftboxUpgrade = !string.IsNullOrEmpty(box.UpgradeResultReference) && (float)Gilbert.Rand.NextDouble() < box.UpgradePromptChance;
        }
        return promptGiftboxUpgrade;
    }

    /// <summary>
    /// onComplete is always called in the two early exits. When the rank went up, the modal
    /// receives it instead.
    /// </summary>
    private void ShowResultsLeaguesViewIfApplicable(UnityAction onComplete)
    {
        if (!leagueData.HasValue)
        {
            onComplete();
            return;
        }

        if (!leagueData.Value.RankChangeData.RankIncreased)
        {
            onComplete();
            return;
        }
        resultsModals.ShowLeagueRankChangeModal(leagueData.Value, onComplete);
    }

    /// <summary>
    /// Logging data is stamped with the results location, stage, match and round before the store
    /// opens.
    /// </summary>
    private void ShowMiniStore(MiniStoreData data)
    {
        Game.IMode gameMode = Millionaire.Instance.GameParameters.Mode;
        data.SetLoggingLocationShown("results_view", gameMode.Stage.Reference, MillionaireLogger.Instance.MatchId, gameMode.LoggingRoundReference());
        this.miniStoreController.Show(data);
    }

    private void HideMiniStore()
    {
        this.miniStoreController.Hide();
    }

    /// <summary>
    /// Builds new game parameters for the same stage with the "replay" source and the player's
    /// current game count, replaces the singleton's parameters, then loads the game scene.
    /// </summary>
    private void PlayAgain()
    {
        Millionaire millionaire = Millionaire.Instance;
        Stage stage = millionaire.GameParameters.Mode.Stage;
        millionaire.GameParameters = new Game.Parameters(new Game.ModeFactory(millionaire.User, stage, "replay", PlayerStats.GetUserInstance().GameCount).Get());
        TransitionToScene("Game", LevelManager.TransitionScene.Loader);
    }

    private void OnBoxOpenViewBegin()
    {
        resultsModals.HideTargetBlasterRankChangeModal();
    }

    /// <summary>
    /// If a regrant happened while the box view was open, the gift box animation is replayed with
    /// the upgrade prompt forced off.
    /// </summary>
    private void OnBoxOpenViewComplete()
    {
        resultsModals.UnhideTargetBlasterRankChangeModal();
        if (repeatGiftBoxAnimOnBoxOpenViewComplete)
        {
            ResultsView.AnimationInfo viewAnimationInfo = new ResultsView.AnimationInfo(CanPlayAgain(),
                                                                                    CanOpenBox(),
                                                                                    false,
                                                                                    (callback) =>
                                                                                    {
                                                                                        TriggerLTO(Millionaire.Instance.User, OfferGroup.Trigger.EnterResults, false, callback);
                                                                                    });
            view.RepeatGiftBoxAnim(viewAnimationInfo);
            repeatGiftBoxAnimOnBoxOpenViewComplete = false;
        }
    }

    /// <summary>
    /// Removes the regrant hook, so regrant attempts stop once the box has been upgraded. The cells
    /// are then redrawn and the caller's continuation runs.
    /// </summary>
    private void OnGiftboxUpgraded(UnityAction onComplete)
    {
        DisableRegrantGiftbox();
        view.ReinitializeGiftBoxCells(false, GiftBoxCellStore.All());
        view.OnGiftboxUpgraded();
        onComplete.SafeInvoke();
    }

    /// <summary>
    /// Asks the mode's granter to place the match's gift box again. If that fails, the hook stays,
    /// and the next cell status change retries. On success the hooks are removed, the cells are
    /// redrawn, and the animation replay is queued for the next box-open completion.
    /// </summary>
    private void AttemptRegrantGiftbox()
    {
        Millionaire millionaire = Millionaire.Instance;
        ResultsData resultsData = millionaire.ResultsData;
        Game.IGiftboxGranter granter = millionaire.GameParameters.Mode.GetGiftboxGranter();
        bool giftBoxWasRegranted = granter.GrantGiftBox(resultsData.PlayerRewards, resultsData.NumberOfQuestionsAnsweredCorrectly, resultsData.GiftboxAffectedByVipMilestonePerk);
        if (!giftBoxWasRegranted)
        {
            return;
        }

        DisableRegrantGiftbox();
        view.ReinitializeGiftBoxCells(false, GiftBoxCellStore.All());
        repeatGiftBoxAnimOnBoxOpenViewComplete = true;
    }

    /// <summary>
    /// Also runs on destroy and after an upgrade, even when nothing was subscribed. Removing a
    /// handler that was never added has no effect on a standard event.
    /// </summary>
    private void DisableRegrantGiftbox()
    {
        foreach (GiftBoxCell cell in GiftBoxCellStore.All())
        {
            cell.OnCellStatusChanged -= AttemptRegrantGiftbox;
        }
    }

    private void ValidateResultsData(ResultsData resultsData)
    {
    }

    /// <summary>
    /// The ad is always recorded against the "results_global" placement, whatever placement is
    /// passed in. The bonus is the ceiling of the rewarded amount times (multiplier − 1). An
    /// unmatched placement grants nothing, but the animation still plays with 0.
    /// </summary>
    private void OnAdViewed(string placement)
    {
        Model.AdTracker.RecordAdWatched(AdPlacementStore.Get("results_global"));

        int bonusGained = 0;
        ResultsData resultsData = Millionaire.Instance.ResultsData;
        User user = Millionaire.Instance.User;
        TransactionData rewardedAdData = new TransactionData (eventName:"match_end_reward_bonus", source:"rewarded_ads");
        // The match id is explicitly set to null on this transaction's logging data.
        rewardedAdData.Data.SetMatchId(null).SetStage(resultsData.Stage.Reference).SetRoundReference(Millionaire.Instance.GameParameters.Mode.LoggingRoundReference());
        if (resultsData.ActiveCollectionEvent != null)
        {
            rewardedAdData.Data.SetEventReference(resultsData.ActiveCollectionEvent.GetLoggingReference()).SetEventClass(resultsData.ActiveCollectionEvent.GetLoggingClass());
        }

        switch (placement)
        {
            case "results_bonus_coins":
                {
                    // Example: 120 base plus 30 bonus coins with a multiplier of 2 gives ceil(150
                    // × 1) = 150 more coins, doubling the match coins.
                    bonusGained = Mathf.CeilToInt((resultsData.BaseSoftCurrencyReward + resultsData.BonusSoftCurrencyReward) * (SettingsStore.GetFloat("rewarded_ad_results_coin_multiplier") - 1));
                    user.Grant(new ItemAmountWithData("soft_currency", bonusGained), rewardedAdData);
                    break;
                }

            // This case reads the active collection event's point reference, so it needs
            // ActiveCollectionEvent to be set. With 25 points and a multiplier of 1.5, it grants
            // ceil(12.5) = 13.
            case "results_bonus_event_points":
                {
                    bonusGained = Mathf.CeilToInt(resultsData.CollectionEventPoints * (SettingsStore.GetFloat("rewarded_ad_results_event_multiplier") - 1));
                    user.Grant(new ItemAmountWithData(resultsData.ActiveCollectionEvent.CollectionPointReference, bonusGained), rewardedAdData);
                    break;
                }

            case "results_bonus_xp":
                {
                    bonusGained = Mathf.CeilToInt((resultsData.BaseXpReward + resultsData.BonusXpReward) * (SettingsStore.GetFloat("rewarded_ad_results_xp_multiplier") - 1));
                    int levelBeforeGrant = user.Level;
                    user.Grant(new ItemAmountWithData("xp", bonusGained), rewardedAdData);
                    // Updating JustLevelled makes ResultsData's TotalHardCurrency and TotalEnergy
                    // include the level-up rewards from settings.
                    resultsData.JustLevelled = user.Level > levelBeforeGrant;
                    break;
                }
        }

        view.ShowAdMultiplierAnim(placement, bonusGained);
    }
}
