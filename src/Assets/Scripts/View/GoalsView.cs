/*
 * Home sub-view listing daily goals and, when the "achievements" test is active, achievements in a
 * second tab. Initialize wires the close button, caches that flag, sets up tabs and header and
 * subscribes Refresh to GoalUpdate; it must run before OnShown, whose choice of starting tab reads
 * the cached flag. OnShown marks active core goals as introduced, picks the tab and calls Refresh.
 * Refresh updates the schedulers, rebuilds the scroll list for the current tab, toggles header
 * sections, animates progress and, under "retention_goals", trims extra inactive goals. Disabling
 * the view fires the stored completion callback and stops the timer.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Model;
using Utilities;
using View;

public class GoalsView : HomeSubView {
  [SerializeField] private PrefabDictionary entryDictionary;
  [SerializeField] private MultiPrefabInstantiator scrollListInstantiator;
  [SerializeField] private SimpleClock timer;
  [SerializeField] private ScrollList scrollList;
  [SerializeField] private JButton closeButton;
  [SerializeField] private TabButton goalTabButtons;
  [SerializeField] private TabButton achievementsTabButton;
  [SerializeField] private GameObject goalEventTimerSection;
  [SerializeField] private GameObject tabSection;
  [SerializeField] private GameObject descriptionSectionTopLine;
  [SerializeField] private GameObject achievementCompletedPrefab;
  [SerializeField] private VerticalLayoutGroup scrollListLayoutGroup;
  [SerializeField] private Text goalsTabDescription;
  [SerializeField] private Text titleText;
  [SerializeField] private GameObject tabSectionDescriptionSection;
  [SerializeField] private GameObject metaGoalTabDescriptionSection;
  [SerializeField] private MetaGoalView metaGoalView;

  /// <summary>
  /// Stored by SetOnComplete and invoked on every OnDisable.
  /// </summary>
  private UnityAction onComplete;

  private GoalType currentGoalType;
  /// <summary>
  /// Read once in Initialize; when false the achievements tab gets no action and is hidden.
  /// </summary>
  private bool achievementsEnabled;

  public override void OnShown() {
    foreach (var goalPlacement in GoalPlacementStore.AllActiveCore) {
      goalPlacement.CurrentPlayerData.RecordGoalIntroducedToUser();
    }

    // The tab is chosen again on each show, so an earlier tab selection is not kept.
    currentGoalType = GetInitialGoalType();

    Refresh();
  }

  public void Initialize(UnityAction closeAction) {
    closeButton.SetAction(closeAction);
    achievementsEnabled = ABTests.IsActive("achievements");
    InitializeTabsAndHeader();
    Listen(EventKeys.GoalUpdate, Refresh);
  }

  public void SetOnComplete(UnityAction onComplete) {
    this.onComplete = onComplete;
  }

  private void Refresh() {
    var goalsTabShowing = currentGoalType == GoalType.GOALS;
    var retentionGoals = ABTests.IsActive("retention_goals");
    var metaGoalSection = ABTests.IsActive("goal_completion_reward");
    // The single countdown is used only on the goals tab when neither the retention nor the
    // meta-goal test is active.
    var singleDailyGoalEventEnabled = goalsTabShowing && !retentionGoals && !metaGoalSection;

    // Schedulers update first so the placements read below reflect the current user and stats.
    foreach (var scheduler in GoalPlacementSchedulerStore.CoreSchedulers) {
      scheduler.UpdateIfNecessary(Millionaire.Instance.User, PlayerStats.GetUserInstance());
    }

    if (goalsTabShowing) {
      if (singleDailyGoalEventEnabled) {
        // The clock asks this function for the remaining time; once it is at or below zero,
        // Refresh rebuilds the list and re-initializes this timer.
        timer.Initialize(() => {
          var timeRemaining = GoalPlacementStore.DailyGoalPlacement.TimeUntilAtLeastOnePlayerGoalExpires;
          if (timeRemaining <= System.TimeSpan.Zero) {
            Refresh();
          }
          return timeRemaining;
        });
        timer.StartTicking();
      }

      if (metaGoalSection) {
        // The argument is true only when retention goals are off.
        metaGoalView.Refresh(!retentionGoals);
      }

      // Retention goals list every associated goal, including inactive ones trimmed at the end of
      // Refresh; otherwise only active unclaimed goals appear.
      var enumerable = retentionGoals
          ? GoalPlacementStore.DailyGoalPlacement.AssociatedPlayerGoals.All
          : GoalPlacementStore.DailyGoalPlacement.AssociatedPlayerGoals.WhereActiveUnclaimed;
      scrollList.AddItemsAndInit<GoalEntry, PlayerGoal>(
          enumerable.ToList(),
          (item, data, index) => item.Initialize(data),
          true /* clear */,
          entryDictionary.Get("goals"));
    } else {
      metaGoalView.Refresh(false);

      // Claimable achievements replace the list contents, then in-progress ones are appended after
      // them.
      var claimableAchievements = AchievementStore.AllEnabledAndVisible(
          achievement => PlayerAchievementStore.IsClaimable(achievement.Reference));
      AddAchievementEntries(claimableAchievements, true /* clear */);

      var inProgressAchievements = AchievementStore.AllEnabledAndVisible(
          achievement => PlayerAchievementStore.NeitherCompleteNorClaimable(achievement.Reference));
      AddAchievementEntries(inProgressAchievements, false /* clear */);

      var completedAchievements = AchievementStore.AllEnabledAndVisible(
          achievement => PlayerAchievementStore.IsCompleteAndClaimed(achievement.Reference));
      // The separator prefab and completed achievements are added only when at least one completed
      // achievement exists.
      if (completedAchievements.Count > 0) {
        scrollListInstantiator.InstantiateOneOfMany(achievementCompletedPrefab);
        AddAchievementEntries(completedAchievements, false /* clear */);
      }
    }

    // The meta-goal description replaces the tab description only on the goals tab with the
    // meta-goal test active.
    var goalTabWithMetagoalSection = metaGoalSection && goalsTabShowing;
    tabSectionDescriptionSection.SetActive(!goalTabWithMetagoalSection);
    metaGoalTabDescriptionSection.SetActive(goalTabWithMetagoalSection);

    goalTabButtons.SetSelected(goalsTabShowing);
    achievementsTabButton.SetSelected(!goalsTabShowing);

    goalEventTimerSection.SetActive(singleDailyGoalEventEnabled);

    // Top padding is 30 on the goals tab and 18 on the achievements tab.
    scrollListLayoutGroup.padding.top = goalsTabShowing ? 30 : 18;

    goalsTabDescription.text = goalsTabShowing
        ? TranslationStore.Get("goals_tab.description")
        : TranslationStore.Get("achievements_tab.description");

    // A Refresh raised by GoalUpdate while the view is inactive rebuilds the list but skips the
    // progress update.
    if (gameObject.activeInHierarchy) {
      UpdateProgress();
    }

    if (goalsTabShowing && retentionGoals) {
      // Runs after the list is filled, because it walks the entries just created.
      HideDuplicateInactiveRetentionGoals();
    }
  }

  private void AddAchievementEntries(List<Achievement> entries, bool clear) {
    scrollList.AddItemsAndInit<AchievementEntry, Achievement>(
        entries,
        (item, data, index) => item.Initialize(data),
        clear /* clear */,
        entryDictionary.Get("achievements"));
  }

  private void OnDisable() {
    onComplete.SafeInvoke();
    timer.StopTicking();
  }

  private void UpdateProgress() {
    switch (currentGoalType) {
    case GoalType.GOALS:
      UpdateGoalsProgress();
      break;
    case GoalType.ACHIEVEMENTS:
      UpdateAchievementsProgress();
      break;
    }
  }

  /// <summary>
  /// Only goals with unseen progress animate; the rest are left as their Initialize set them.
  /// </summary>
  private void UpdateGoalsProgress() {
    foreach (GoalEntry item in scrollList.Items) {
      if (!item.PlayerGoalData.HasUnseenProgress) {
        continue;
      }
      item.UpdateProgress(true);
    }
  }

  private void UpdateAchievementsProgress() {
    foreach (AchievementEntry item in scrollList.Items) {
      // Achievements always update instantly, without animation.
      item.UpdateProgress(false);
    }
  }

  private void InitializeTabsAndHeader() {
    // OnShown recomputes this value, so this assignment holds only until the view is first shown.
    currentGoalType = GetInitialGoalType();

    goalTabButtons.SetAction(() => ChangeGoalType(GoalType.GOALS));
    if (achievementsEnabled) {
      achievementsTabButton.SetAction(() => ChangeGoalType(GoalType.ACHIEVEMENTS));
    }

    tabSection.SetActive(achievementsEnabled);
    descriptionSectionTopLine.SetActive(!achievementsEnabled);
    titleText.text = TranslationStore.Get(
        achievementsEnabled ? "objectives.title.default" : "objectives.title.goals_only");

    metaGoalView.Initialize(
        ABTests.IsActive("goal_completion_reward"),
        achievementsEnabled);
  }

  private void ChangeGoalType(GoalType goalType) {
    // Pressing the already selected tab causes no rebuild.
    if (goalType != currentGoalType) {
      currentGoalType = goalType;
      Refresh();
    }
  }

  /// <summary>
  /// For example, with achievements enabled, two claimable achievements and no goal with unseen
  /// progress, the view opens on ACHIEVEMENTS; any goal with unseen progress makes it GOALS.
  /// </summary>
  private GoalType GetInitialGoalType() {
    if (!achievementsEnabled) {
      return GoalType.GOALS;
    }

    var hasGoalsWithProgress = GoalPlacementStore.DailyGoalPlacement.HasPlayerGoalWithUnseenProgress;
    var hasClaimableAchievements = PlayerAchievementStore.NumberOfAchievementsWithClaimableRewards > 0;
    return hasClaimableAchievements && !hasGoalsWithProgress ? GoalType.ACHIEVEMENTS : GoalType.GOALS;
  }

  // When retention_goals AB test is shown, all inactive goals are rendered
  // which can mean multiple inactive goals are present in the scrollList.
  // However, goal positions are tied to expiry time and as such
  // multiple inactive goals can exist at the same time, so we are looking for
  // the first instance of an inactive goal and showing that one while hiding all other inactive goals
  private void HideDuplicateInactiveRetentionGoals() {
    // Active entries always stay shown; for entries ordered inactive, active, inactive, the first
    // two are shown and the third hidden.
    bool inactiveGoalFound = false;

    foreach (GoalEntry item in scrollList.Items) {
      if (!item.IsInactive) {
        item.SetShown(true);
        continue;
      }

      if (!inactiveGoalFound) {
        inactiveGoalFound = true;
        item.SetShown(true);
      } else {
        item.SetShown(false);
      }
    }
  }

  private enum GoalType {
    GOALS,
    ACHIEVEMENTS
  }
}
