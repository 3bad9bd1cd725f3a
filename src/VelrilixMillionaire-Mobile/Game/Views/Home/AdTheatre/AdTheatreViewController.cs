/*
 * Controls the ad theatre screen. It wires the view's buttons, refreshes the ad theatre goal
 * schedulers, and renders the meta goal, a countdown to the next goal expiry and the list of
 * active unclaimed goals. Watching a rewarded ad adds one progress to both the tapped goal and the
 * meta goal. Their progress bars then animate from the last seen value to the current one, and the
 * goal is marked seen. Claiming grants and logs the reward and opens the obtain rewards view,
 * whose close callback renders the screen again. Enabling the component marks active placements'
 * goals as introduced and logs the screen entry.
 */
using Model;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using Utilities;

namespace View {
  [RequireComponent(typeof(AdTheatreView))]
  public sealed class AdTheatreViewController : MonoBehaviour {
    [SerializeField] private AdTheatreView viewInstance;

    public void InitializeView(UnityAction closeAction, UnityAction infoAction, UnityAction shopAction) {
      viewInstance.SetCloseAction(closeAction);
      viewInstance.SetInfoAction(infoAction);
      // Delegates combine, so the supplied shop action runs first and then the click is logged.
      viewInstance.SetShopAction(shopAction + LogShopAction);
      UpdateAndDisplay();
    }

    private void OnEnable() {
      foreach (GoalPlacement placement in GoalPlacementStore.AllActiveAdTheatre) {
        placement.CurrentPlayerData.RecordGoalIntroducedToUser();
      }
      VelrilixServices.SingletonMonoBehaviour<MillionaireLogger>.Instance.UIEvent("ad_theatre_enter");
    }

    private void LogShopAction() {
      VelrilixServices.SingletonMonoBehaviour<MillionaireLogger>.Instance.UIEvent("ad_theatre_get_more_button_click");
    }

    private void UpdateAndDisplay() {
      // Schedulers update before rendering so that the goal queries below read the refreshed
      // placements.
      foreach (IPlayerGoalScheduler scheduler in GoalPlacementSchedulerStore.AdTheatreSchedulers) {
        scheduler.UpdateIfNecessary(Millionaire.Instance.User, PlayerStats.GetUserInstance());
      }
      DisplayMetaGoal();
      DisplayTimer();
      DisplayGoals();
    }

    private void DisplayMetaGoal() {
      try {
        // First throws InvalidOperationException when there is no active meta goal; that case is
        // shown as completed.
        PlayerGoal metaGoal = GoalPlacementStore.AdTheatreMetaPlacement.AssociatedPlayerGoals.WhereActive.First();
        RenderAndAnimateMetaGoal(metaGoal);
      } catch (System.InvalidOperationException) {
        viewInstance.DisplayMetaGoalCompleted();
      }
    }

    private void RenderAndAnimateMetaGoal(PlayerGoal metaGoal) {
      viewInstance.SetMetaGoalReward(metaGoal.GoalModel.FirstReward);
      viewInstance.MetaGoalProgressBarComponent.Initialize(metaGoal.ProgressRequirement);
      viewInstance.MetaGoalProgressBarComponent.SetProgress(metaGoal.ProgressLastSeen);
      viewInstance.SetMetaGoalClaimAction(() => { ClaimMetaGoalAndLog(metaGoal); });

      // Order matters: a claimed goal shows as completed, and unseen progress keeps it in progress
      // until the animation reveals it, even when it could already be claimed.
      if (metaGoal.RewardClaimed) {
        viewInstance.DisplayMetaGoalCompleted();
      } else if (metaGoal.HasUnseenProgress || !metaGoal.CanClaimReward) {
        viewInstance.DisplayMetaGoalInProgress();
      } else { // claimable
        viewInstance.DisplayMetaGoalClaimable();
      }
      AnimateMetaGoalIfNecessary(metaGoal);
    }

    private void ClaimMetaGoalAndLog(PlayerGoal metaGoal) {
      EventData extraParameters = new EventData();
      extraParameters.SetSource(metaGoal.GoalReference);
      extraParameters.SetQuantity(metaGoal.ProgressRequirement);
      VelrilixServices.SingletonMonoBehaviour<MillionaireLogger>.Instance.UIEvent("ad_theatre_bonus_claim_button_click", extraParameters);
      var grantedRewards = ClaimRewardAndLog(metaGoal);
      // The meta goal is rendered again when the rewards view closes, so its display reflects the
      // claim.
      EventManager.Trigger(EventKeys.ShowObtainRewardsView,
        new ObtainRewardsView.Data(grantedRewards, () => { RenderAndAnimateMetaGoal(metaGoal); }, currencyRectTransform: viewInstance.MetaGoalRewardRectTransform));
    }

    private void AnimateMetaGoalIfNecessary(PlayerGoal metaGoal) {
      if (!metaGoal.HasUnseenProgress) {
        return;
      }
      // After the bar animates to the current progress, the goal is marked seen and then rendered
      // again, so its bar and state are redrawn with the progress now seen.
      var actionMarkSeen = new UnityAction(metaGoal.RecordProgressSeenByUser);
      actionMarkSeen += () => { RenderAndAnimateMetaGoal(metaGoal); };
      viewInstance.MetaGoalProgressBarComponent.AnimateProgress(end: metaGoal.Progress, duration: 0.5f, onComplete: actionMarkSeen);
    }

    private void DisplayTimer() {
      viewInstance.DisplayNextGoalCountdownTimer(() => {
        var timeUntilAnyGoalExpires = GoalPlacementStore.AdTheatrePlacement.TimeUntilAtLeastOnePlayerGoalExpires;
        // When the nearest expiry is reached, the whole screen refreshes from inside the clock
        // callback, and the non-positive span is still returned.
        if (timeUntilAnyGoalExpires.Ticks <= 0) {
          UpdateAndDisplay();
        }
        return timeUntilAnyGoalExpires;
      });
    }

    private void DisplayGoals() {
      PlayerGoal metaGoal;
      try {
        // The meta goal is needed so each watch also counts toward it; without one, the goals
        // section is shown as completed.
        metaGoal = GoalPlacementStore.AdTheatreMetaPlacement.AssociatedPlayerGoals.WhereActive.First();
      } catch (System.InvalidOperationException) {
        viewInstance.DisplayGoalsCompleted();
        return;
      }

      var adTheatreGoals = GoalPlacementStore.AdTheatrePlacement.AssociatedPlayerGoals.WhereActiveUnclaimed.ToArray();
      if (adTheatreGoals.IsNotEmpty()) {
        viewInstance.DisplayGoalsInProgress();
        RenderAndAnimateGoals(metaGoal, adTheatreGoals);
      } else {
        viewInstance.DisplayGoalsCompleted();
      }
    }

    private void RenderAndAnimateGoals(PlayerGoal metaGoal, System.Collections.Generic.IEnumerable<PlayerGoal> adTheatreGoals) {
      viewInstance.DestroyAllGoals();
      foreach (PlayerGoal goal in adTheatreGoals) {
        var entry = viewInstance.InstantiateNewGoal();
        InitializeGoal(metaGoal, goal, entry);
        AnimateGoalIfNecessary(goal, entry);
      }
    }

    private void InitializeGoal(PlayerGoal metaGoal, PlayerGoal pg, AdTheatreGoalEntry entry) {
      entry.SetReward(pg.GoalModel.FirstReward);
      entry.SetDescription(pg.GoalModel.FirstReward.Name);
      entry.ProgressBarComponent.Initialize(pg.ProgressRequirement);
      entry.ProgressBarComponent.SetProgress(pg.ProgressLastSeen);
      // Unseen progress keeps the entry in progress until AnimateGoalIfNecessary reveals it.
      if (pg.HasUnseenProgress || !pg.CanClaimReward) {
        entry.DisplayInProgress();
      } else { // claimable
        entry.DisplayClaimable();
      }

      entry.SetWatchAction(() => { WatchAction(metaGoal, pg, entry); });
      entry.SetClaimRewardAction(() => { ClaimGoalAndLog(pg, entry); });
    }

    private void WatchAction(PlayerGoal metaGoal, PlayerGoal pg, AdTheatreGoalEntry entry) {
      EventData extraParameters = new EventData();
      extraParameters.SetSource(pg.GoalReference);
      extraParameters.SetQuantity(pg.ProgressRequirement);
      extraParameters.SetAmountBeforeEvent(pg.Progress);
      VelrilixServices.SingletonMonoBehaviour<MillionaireLogger>.Instance.UIEvent("ad_theatre_watch_button_click", extraParameters);
      // Progress is granted only when the rewarded ad reports success; a false result changes
      // nothing.
      UnityAction<bool> onComplete = success => {
        if (!success) {
          return;
        }
        PlayerGoalHelper.AddApplyAndLogProgress(metaGoal, 1);
        PlayerGoalHelper.AddApplyAndLogProgress(pg, 1);
        AnimateMetaGoalIfNecessary(metaGoal);
        AnimateGoalIfNecessary(pg, entry);
      };
      Ads.ShowRewardedAdIfPossible("ad_theatre", new AdLoggingDetails(resource: "ad_theatre"), onComplete);
    }

    private void AnimateGoalIfNecessary(PlayerGoal pg, AdTheatreGoalEntry entry) {
      if (!pg.HasUnseenProgress) {
        return;
      }
      var actionMarkSeen = new UnityAction(pg.RecordProgressSeenByUser);
      // When the goal has become claimable, its buttons are hidden during the animation and the
      // claim state appears only once the bar finishes.
      if (pg.CanClaimReward) {
        entry.HideAllButtons();
        actionMarkSeen += entry.DisplayClaimable;
      }
      entry.ProgressBarComponent.AnimateProgress(end: pg.Progress, duration: 0.5f, onComplete: actionMarkSeen);
    }

    private void ClaimGoalAndLog(PlayerGoal pg, AdTheatreGoalEntry entry) {
      EventData extraParameters = new EventData();
      extraParameters.SetSource(pg.GoalReference);
      extraParameters.SetQuantity(pg.ProgressRequirement);
      VelrilixServices.SingletonMonoBehaviour<MillionaireLogger>.Instance.UIEvent("ad_theatre_claim_button_click", extraParameters);
      var grantedRewards = ClaimRewardAndLog(pg);
      EventManager.Trigger(EventKeys.ShowObtainRewardsView,
        new ObtainRewardsView.Data(grantedRewards, UpdateAndDisplay, currencyRectTransform: entry.RewardRectTransform));
    }

    private GrantedRewards ClaimRewardAndLog(PlayerGoal goal) {
      EventData extraParameters = new EventData();
      // The goal's requirement is logged as the tier alongside the reward grant.
      extraParameters.SetTier(goal.GoalModel.Requirement);
      return goal.ClaimReward(Millionaire.Instance.User, "ads_reward_receive", extraParameters);
    }
  }
}
