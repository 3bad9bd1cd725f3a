/*
 * Base scheduler for one goal placement; it decides when to refill the placement's goals and then
 * creates them. A refill happens once a refresh interval has passed since the last refresh, goals
 * are missing, and the top qualifying segment holds enough candidates. It picks candidates, runs
 * the retirement policy, then creates goals expiring at CalculateGoalExpirationDate. When the
 * placement's feature is unavailable, UpdateIfNecessary retires every goal instead. Subclasses
 * override timing, counts and the retirement policy.
 */
using System;
using System.Linq;
//using Model.Meta;
using Utilities;

namespace Model
{
  public class GoalPlacementScheduler : IPlayerGoalScheduler
  {
    protected readonly GoalPlacement GoalPlacement;
    private readonly string featureReference;


    public GoalPlacementScheduler(GoalPlacement placement, string featureReference = null)
    {
      GoalPlacement = placement;
      this.featureReference = featureReference;
    }

    public virtual TimeSpan GoalDuration
    {
      get { return TimeSpan.FromHours(GoalPlacement.RefreshIntervalHours); }
    }

    protected virtual int NumberOfGoalsToGenerateOnNextRefresh
    {
      // Example: 3 missing goals with MaxGoalsGeneratedPerRefresh 2 generate 2; a negative missing
      // count passes through Min unchanged.
      get { return Math.Min(PlacementMissingGoalCount, GoalPlacement.MaxGoalsGeneratedPerRefresh); }
    }

    protected virtual int PlacementMissingGoalCount
    {
      get
      {
        int numActiveGoals = GoalPlacement.AssociatedPlayerGoals.WhereActive.Count();

        var missing = GoalPlacement.MaxGoalCount - numActiveGoals;

        return missing;
      }
    }

    private bool IsTimeToGenerateMissingGoal
    {
      get { return (SystemTime.Now >= NextRefreshTime(GoalPlacement.CurrentPlayerData.LastRefreshDate)) && PlacementMissingGoalCount > 0; }
    }

    private bool FeatureUnavailable
    {
      get { return featureReference != null && FeatureManager.IsUnavailable(featureReference); }
    }

    public virtual DateTime NextRefreshTime(DateTime from)
    {
      return from + TimeSpan.FromHours(GoalPlacement.RefreshIntervalHours);
    }

    public bool IsReadyForUpdate(User user, PlayerStats playerGameStats)
    {
      // With the feature off, any remaining goal makes this ready, and UpdateIfNecessary then
      // retires the goals instead of picking new ones.
      if (FeatureUnavailable && GoalPlacement.AssociatedPlayerGoals.All.IsNotEmpty())
      {
        return true;
      }

      return IsTimeToGenerateMissingGoal && HasSufficientGoalsInTopQualifyingSegment(user, playerGameStats);
    }

    public bool HasSufficientGoalsInTopQualifyingSegment(User user, PlayerStats playerGameStats)
    {
      return GoalPlacement.NumberOfGoalsInTopQualifyingSegment(user, playerGameStats) >= NumberOfGoalsToGenerateOnNextRefresh;
    }

    public void UpdateIfNecessary(User user, PlayerStats playerGameStats)
    {
      if (FeatureUnavailable)
      {
        RetireGoalPlacement();
        return;
      }

      PickNewAndRetireOldGoalsIfNecessary(user, playerGameStats);
    }

    public void PickNewAndRetireOldGoalsIfNecessary(User user, PlayerStats playerGameStats)
    {
      if (!IsReadyForUpdate(user, playerGameStats))
      {
        return;
      }

      // Candidates are picked before retirement, so the count is based on goals that are still
      // active at this point.
      var goalCandidates = GoalPlacement.PickNextQualifyingGoalCandidates(NumberOfGoalsToGenerateOnNextRefresh, user, playerGameStats);

      GoalRetirementPolicy();

      PlayerGoalHelper.CreateNewGoals(GoalPlacement, goalCandidates, user, SystemTime.Now, CalculateGoalExpirationDate(SystemTime.Now), playerGameStats);
    }

    public virtual DateTime CalculateGoalExpirationDate(DateTime startTime)
    {
      // Adding TimeSpan.MaxValue to a date would throw, so a MaxValue duration maps to a date that
      // never expires.
      if (GoalDuration == TimeSpan.MaxValue)
      {
        return DateTime.MaxValue;
      }

      return startTime.Add(GoalDuration);
    }

    protected virtual void GoalRetirementPolicy()
    {
      PlayerGoalHelper.RetireGoalsAndLog(GoalPlacement.AssociatedPlayerGoals.WhereExpired);
    }

    private void RetireGoalPlacement()
    {
      foreach (PlayerGoal goal in GoalPlacement.AssociatedPlayerGoals.All)
      {
        goal.RetireAndLogIfNecessary();
      }
    }
  }
}
