/*
 * Builds one player-goal row from a PlayerGoal and keeps its claim state in step with that goal.
 * Initialize must run first, because every other member reads PlayerGoalData. It picks the icon
 * and decides whether to show the meta-goal section. It then hands the goal's name, description,
 * first reward and progress to the base entry's Initialize(Data), and sets up the rewarded-ad and
 * refresh buttons. The overrides supply the claimable and completed rules, the claiming, and the
 * stage-aware title and description text. When the retention_goals test is on, a completed goal
 * swaps to an inactive section whose clock callback also refreshes the core goal schedulers once
 * the next refresh time has passed.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System;
using System.Linq;
using Model;
using Utilities;
using View;

public class GoalEntry : GoalEntryBase
{
  #region SerializeField
  [SerializeField, Header("Goal Entry Variables")]
  PrefabInstantiator goalIconInstantiator;
  // Meta Goal
  [SerializeField, Header("Meta Goal")]
  GameObject metaGoalSection;
  [SerializeField]
  GameObject noMetaGoalSection;
  [SerializeField]
  ItemAmountDisplay metaGoalrewardDisplay;
  [SerializeField]
  Text metaPointsText;
  // Goal Active
  [SerializeField, Header("Goal Active")]
  GameObject goalActiveSection;
  // Refresh Button
  [SerializeField]
  JButton goalRefreshButton;
  [SerializeField]
  CanvasGroup goalRefreshButtonBackground;
  // Goal Inactive
  [SerializeField, Header("Goal Inactive")]
  GameObject goalInactiveSection;
  [SerializeField]
  SimpleClock goalInactiveTimer;
  #endregion
  #region Private Variables
  [SerializeField]
  RewardedAdButton rewardedAdButton;
  #endregion

  #region Properties
  public PlayerGoal PlayerGoalData { get; private set; }
  public bool IsInactive { get; private set; }
  #endregion

  #region Methods
  public void Initialize(PlayerGoal goal)
  {
    PlayerGoalData = goal;
    var reward = PlayerGoalData.GoalModel.FirstReward;
    goalIconInstantiator.InstantiateByDictionary(PlayerGoalData.GoalModel.Type.ToString());

    // Show/Hide Meta Goal
    bool metaGoalEnabled = ABTests.IsActive("goal_completion_reward") && PlayerGoalData.GoalModel.MetaGoalPoints > 0;
    // Exactly one of the two sections is visible: the meta section needs both the
    // goal_completion_reward test and more than zero meta points.
    metaGoalSection.SetActive(metaGoalEnabled);
    noMetaGoalSection.SetActive(!metaGoalEnabled);

    if (metaGoalEnabled)
    {
      SetRewardDisplay(metaGoalrewardDisplay);
      metaPointsText.text = PlayerGoalData.GoalModel.MetaGoalPoints.ToString();
    }

    // Order matters here: this base Initialize runs after the meta section is set up, and
    // UpdateState runs after the ad button is initialized, because the UpdateState override writes
    // to that button.
    Initialize(new Data(
      PlayerGoalData.GoalModel.Name,
      PlayerGoalData.GoalModel.Description,
      reward,
      PlayerGoalData.Progress,
      PlayerGoalData.ProgressRequirement,
      PlayerGoalData.ProgressLastSeen,
      true,
      true));
    if (goal.GoalModel.Type == Goal.FulfillmentType.WatchRewardedAd)
    {
      // For ad goals, the button's completion action triggers GoalUpdate with false.
      rewardedAdButton.Initialize("daily_goal", "goal_panel", EventManager.Action(EventKeys.GoalUpdate, false));
    }

    UpdateState();

    // The refresh button appears only for retention goals and only while the goals.refresh_button
    // setting is on.
    bool showRefreshButton = PlayerGoalData.GoalModel.IsRetentionGoal &&
                             SettingsStore.GetBool("goals.refresh_button");
    goalRefreshButton.gameObject.SetActive(showRefreshButton);
    if (showRefreshButton)
    {
      bool canDiscardAndRefresh = PlayerGoalData.CanBeDiscarded;
      goalRefreshButton.Interactable = canDiscardAndRefresh;
      // A goal that can't be discarded keeps its visible button but disables it and dims the
      // background to half opacity.
      goalRefreshButtonBackground.alpha = canDiscardAndRefresh ? 1f : 0.5f;
      goalRefreshButton.SetAction(DiscardAndRefreshRetentionGoal);
    }
  }

  public void SetShown(bool show)
  {
    gameObject.SetActive(show);
  }

  public override void UpdateProgress(bool animated, UnityAction onComplete = null)
  {
    base.UpdateProgress(animated, onComplete);
    // The ad button is hidden here only on an animated update that finishes the ad goal's
    // progress.
    if (animated && PlayerGoalData.GoalModel.Type == Goal.FulfillmentType.WatchRewardedAd && PlayerGoalData.ProgressCompleted)
    {
      rewardedAdButton.ForceHidden = true;
    }
  }
  #endregion

  protected override bool GetRewardClaimable()
  {
    // Even completed progress isn't claimable while unseen progress remains, so RecordProgressSeen
    // has to clear that before the reward can be claimed.
    return PlayerGoalData.ProgressCompleted && !PlayerGoalData.RewardClaimed && !PlayerGoalData.HasUnseenProgress;
  }

  protected override bool GetCompleted()
  {
    // Completed means the progress is done and the reward has also been claimed, so a finished but
    // unclaimed goal isn't completed.
    return PlayerGoalData.ProgressCompleted && PlayerGoalData.RewardClaimed;
  }

  protected override void ClaimRewards(UnityAction onComplete)
  {
    // The reward is claimed first. The goal's meta points are then added to the active meta goal
    // if one exists, and onComplete is passed to the rewards view.
    GrantedRewards rewards = PlayerGoalData.ClaimReward(Millionaire.Instance.User, "goal_reward_receive");
    var playerMetaGoalData = PlayerMetaGoalHelper.GetActiveMetaGoal();
    if (playerMetaGoalData != null)
    {
      PlayerMetaGoalHelper.AddProgress(playerMetaGoalData.Reference, PlayerGoalData.GoalModel.MetaGoalPoints);
    }
    ShowObtainRewardsView(rewards, onComplete);
  }

  protected override void RecordProgressSeen()
  {
    PlayerGoalData.RecordProgressSeenByUser();
  }

  protected override void OnUpdateState()
  {
    // A completed goal shows the inactive section with a countdown only while the retention_goals
    // test is active; otherwise the active section stays visible.
    if (ABTests.IsActive("retention_goals") && GetCompleted())
    {
      ToggleGoalActive(false);
      goalInactiveTimer.Initialize(RetentionGoalInactiveTimer);
      goalInactiveTimer.StartTicking();
    }
    else
    {
      ToggleGoalActive(true);
    }
  }

  protected override void UpdateState()
  {
    base.UpdateState();
    if (PlayerGoalData.GoalModel.Type == Goal.FulfillmentType.WatchRewardedAd)
    {
      // The ad button is hidden when the goal is inactive, already claimed, or ready to claim. The
      // disabled claim button is always hidden for ad goals.
      rewardedAdButton.ForceHidden = !PlayerGoalData.IsActive || PlayerGoalData.RewardClaimed || GetRewardClaimable();
      DisabledClaimButton.SetActive(false);
    }
  }

  protected override string FormatTitle(string title)
  {
    if (PlayerGoalData.GoalModel.Type == Goal.FulfillmentType.PlayGamesOnStage)
    {
      // For stage goals the title's {0} is the stage name. In the description, {0} is the progress
      // requirement and {1} is the stage name, so "Play {0} games on {1}" with a requirement of 5
      // becomes "Play 5 games on" followed by the stage name.
      return string.Format(title, StageStore.Get(PlayerGoalData.StageReference).Name);
    }
    return base.FormatTitle(title);
  }

  protected override string FormatDescription(string description)
  {
    if (PlayerGoalData.GoalModel.Type == Goal.FulfillmentType.PlayGamesOnStage)
    {
      return string.Format(description, PlayerGoalData.ProgressRequirement, StageStore.Get(PlayerGoalData.StageReference).Name);
    }
    return base.FormatDescription(description);
  }

  /// <summary>
  /// Countdown to when new retention goals are refreshed. When the refresh threshold is crossed,
  /// any expired goals are replaced with new goals.
  /// </summary>
  /// <returns>The time left until the next goal refresh.</returns>
  TimeSpan RetentionGoalInactiveTimer()
  {
    // When the refresh time has passed, timeLeft is zero or negative; for example, a refresh at
    // 00:00 checked at 00:00:05 gives minus five seconds. That value is returned unchanged after
    // the refresh check.
    TimeSpan timeLeft = GoalPlacementSchedulerStore.CoreDailyGoalPlacementScheduler.NextRefreshTime(SystemTime.Now) - SystemTime.Now;
    if (timeLeft <= TimeSpan.Zero)
    {
      User user = Millionaire.Instance.User;
      PlayerStats playerStats = PlayerStats.GetUserInstance();
      // Any stops at the first ready scheduler, but then every core scheduler gets
      // UpdateIfNecessary, and GoalUpdate fires only if at least one was ready.
      bool refreshNecessary = GoalPlacementSchedulerStore.CoreSchedulers.Any(gps => gps.IsReadyForUpdate(user, playerStats));
      if (refreshNecessary)
      {
        foreach (var coreScheduler in GoalPlacementSchedulerStore.CoreSchedulers)
        {
          coreScheduler.UpdateIfNecessary(user, playerStats);
        }
        EventManager.Trigger(EventKeys.GoalUpdate);
      }
    }
    return timeLeft;
  }

  void ToggleGoalActive(bool active)
  {
    // IsInactive always mirrors which of the two sections is shown.
    IsInactive = !active;
    goalActiveSection.SetActive(active);
    goalInactiveSection.SetActive(!active);
  }

  void DiscardAndRefreshRetentionGoal()
  {
    // The discarded goal's replacement gets an expiration date that the daily retention scheduler
    // computes from the current time, and GoalUpdate is then triggered with false.
    PlayerGoalHelper.DiscardRefreshGoalAndLog(
      PlayerGoalData,
      Millionaire.Instance.User,
      SystemTime.Now,
      GoalPlacementSchedulerStore.DailyRetentionGoalPlacementScheduler.CalculateGoalExpirationDate(SystemTime.Now),
      PlayerStats.GetUserInstance());
    EventManager.Trigger(EventKeys.GoalUpdate, false);
  }
}
