/*
 * Drives the meta goal panel. Initialize records whether the panel is shown and wires the claim
 * button. Each later Refresh reads the active goal pool, starts the countdown clocks and moves the
 * goal between in progress, complete and claimable. Refresh does nothing until Initialize has been
 * called with show set to true. Completion is written back through PlayerMetaGoalHelper before the
 * claim button appears. Claiming grants the reward and starts the next goal, and once the rewards
 * view closes it raises GoalUpdate so listeners can refresh again.
 */
using System;
using Model;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using View;

public class MetaGoalView : MonoBehaviour
{
    [SerializeField]
    private GameObject activeSection;
    [SerializeField]
    private GameObject allRewardsEarnedSection;
    [SerializeField]
    private GameObject descriptionTopLine;
    [SerializeField]
    private SimpleClock timer;
    [SerializeField]
    private Text titleText;
    [SerializeField]
    private ProgressBar progressBar;
    [SerializeField]
    private JButton claimButton;
    [SerializeField]
    private ItemAmountDisplay rewardDisplay;
    [SerializeField]
    private GameObject timerSection;

    [SerializeField]
    private GameObject bottomSection;
    [SerializeField]
    private SimpleClock bottomTimer;

    /// <summary>
    /// Gate for Refresh, set only from the show argument of Initialize.
    /// </summary>
    private bool hasInitialized = false;
    /// <summary>
    /// Once true, Refresh animates the bar to new progress values instead of jumping straight to
    /// them.
    /// </summary>
    private bool initialProgressSet = false;


    public void Initialize(bool show, bool achievementsEnabled)
    {
        hasInitialized = show;
        bottomSection.SetActive(show);
        if (!show)
            return;

        descriptionTopLine.SetActive(!achievementsEnabled);
        claimButton.SetAction(ClaimMetaGoalRewards);
    }

    public void Refresh(bool showTimer)
    {
        if (!hasInitialized)
            return;

        // This overrides the visibility Initialize set: the bottom section stays hidden unless the
        // timer is requested and the retention_goals test is off.
        bottomSection.SetActive(showTimer && !ABTests.IsActive("retention_goals"));
        if (showTimer)
        {
            bottomTimer.Initialize(() =>
            {
                // Evaluated whenever the clock asks for the remaining time. A zero or negative
                // span raises GoalUpdate, and raises it again on every later evaluation while the
                // time stays expired.
                TimeSpan timeSpan = GoalPlacementStore.DailyGoalPlacement.TimeUntilAtLeastOnePlayerGoalExpires;
                if (timeSpan <= TimeSpan.Zero)
                {
                    EventManager.Trigger(EventKeys.GoalUpdate, true);
                }

                return timeSpan;
            });
            bottomTimer.StartTicking();
        }

        PlayerMetaGoalPool pool = PlayerMetaGoalHelper.ActiveMetaGoalPool;
        var hasTimerLimit = pool.MetaGoalPool.HasTimeLimit;
        if (hasTimerLimit)
        {
            timer.Initialize(() =>
            {
                var remainingTime = pool.TimeRemaining;
                // On expiry the whole pool is reset, the bar is emptied and GoalUpdate is raised,
                // and the expired span is still returned to the clock.
                if (remainingTime <= TimeSpan.Zero)
                {
                    PlayerMetaGoalHelper.ResetAllGoalsInPool(true, true);
                    progressBar.SetProgress(0);
                    EventManager.Trigger(EventKeys.GoalUpdate, true);
                }

                return remainingTime;
            });

            timer.StartTicking();
        }

        // The countdown row needs both a time limited pool and a caller asking for timers,
        // although the clock above starts ticking whenever the pool has a limit.
        timerSection.SetActive(hasTimerLimit && showTimer);

        PlayerMetaGoal activeGoal = GetMetaGoal();
        bool hasActiveGoal = activeGoal != null;
        activeSection.SetActive(hasActiveGoal);
        allRewardsEarnedSection.SetActive(!hasActiveGoal);
        // GetMetaGoal starts a new goal when none is active, so this returns only when starting
        // one also yields null, leaving the all rewards earned section showing.
        if (!hasActiveGoal)
            return;

        // Currency rewards are formatted as cash, and any other item type as a plain count.
        rewardDisplay.Initialize(activeGoal.MetaGoal.Reward, val => activeGoal.MetaGoal.Reward.Item.Type == Item.Types.Currency
            ? TextFormatter.Cash(val) : TextFormatter.Count(val));
        titleText.text = activeGoal.MetaGoal.Reward.Item.Name;
        
        int progress = activeGoal.Progress;
        int goalRequirement = activeGoal.MetaGoal.GoalRequirement;

        progressBar.Initialize(goalRequirement);
        // Only the first refresh snaps the bar; later refreshes rely on AnimateProgress so gains
        // are shown moving.
        if (!initialProgressSet)
        {
            initialProgressSet = true;
            progressBar.SetProgress(progress);
        }

        // For example, progress 10 against a requirement of 10 counts as complete, as does an
        // overshoot such as 12.
        bool shouldMarkComplete = progress >= goalRequirement;
        if (shouldMarkComplete && !activeGoal.Complete)
        {
            // Completion is persisted first, and the claim button only appears after the half
            // second fill animation finishes.
            PlayerMetaGoalHelper.MarkComplete(activeGoal.Reference);
            progressBar.AnimateProgress(progress, 0.5f, () =>
            {
                SetMetaGoalClaimable(true);
            });
        }
        else if (shouldMarkComplete && activeGoal.Complete)
        {
            // Already marked complete by an earlier refresh, so the button is shown straight away
            // without animating.
            SetMetaGoalClaimable(true);
        }
        else
        {
            SetMetaGoalClaimable(false);
            progressBar.AnimateProgress(progress, 0.5f);
        }
    }

    /// <summary>
    /// The claim button and the progress bar are mutually exclusive: exactly one of them is
    /// visible.
    /// </summary>
    private void SetMetaGoalClaimable(bool isClaimable)
    {
        claimButton.SetActive(isClaimable);
        progressBar.gameObject.SetActive(!isClaimable);
    }

    private void ClaimMetaGoalRewards()
    {
        PlayerMetaGoal activeMetaGoal = PlayerMetaGoalHelper.GetActiveMetaGoal();
        if (activeMetaGoal != null)
        {
            // The reward is granted before the goal is marked claimed and a successor is started,
            // so the rewards view receives exactly what was granted.
            GrantedRewards allRewards = activeMetaGoal.ClaimReward(Millionaire.Instance.User);
            PlayerMetaGoalHelper.MarkClaimed(activeMetaGoal.Reference);
            PlayerMetaGoalHelper.StartNewMetaGoal();
            EventManager.Trigger(EventKeys.ShowObtainRewardsView,
                new ObtainRewardsView.Data(allRewards, onClose: () =>
                {
                    // The bar resets only after the player closes the rewards view, and GoalUpdate
                    // then lets the panel pick up the newly started goal.
                    progressBar.SetProgress(0);
                    EventManager.Trigger(EventKeys.GoalUpdate, true);
                },
                currencyRectTransform: rewardDisplay.ItemRectTransform),
                true);
        }
    }

    private void OnDisable()
    {
        // Stops both clocks even if Refresh never started them.
        timer.StopTicking();
        bottomTimer.StopTicking();
    }

    /// <summary>
    /// A missing goal is replaced by a freshly started one, so callers get null only when no goal
    /// could be started.
    /// </summary>
    private PlayerMetaGoal GetMetaGoal()
    {
        PlayerMetaGoal activeMetaGoal = PlayerMetaGoalHelper.GetActiveMetaGoal();
        if (activeMetaGoal == null)
            activeMetaGoal = PlayerMetaGoalHelper.StartNewMetaGoal();

        return activeMetaGoal;
    }
}
