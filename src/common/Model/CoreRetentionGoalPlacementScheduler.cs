/*
 * Schedules goals from the "retention" placement under the "goals" feature. Goals never expire on
 * their own. A player not yet introduced gets every missing slot filled at once, and only active
 * unclaimed goals count toward the cap. Each retirement pass retires expired goals and also the
 * first active claimed goal.
 */
using System;
using System.Linq;

namespace Model
{
  public sealed class CoreRetentionGoalPlacementScheduler : GoalPlacementScheduler
  {
    public CoreRetentionGoalPlacementScheduler() : base(GoalPlacementStore.Get("retention"), "goals")
    { }

    public override TimeSpan GoalDuration
    {
      // The base CalculateGoalExpirationDate turns this value into DateTime.MaxValue rather than
      // adding it to a start time.
      get { return TimeSpan.MaxValue; }
    }

    protected override int NumberOfGoalsToGenerateOnNextRefresh
    {
      get
      {
        if (!GoalPlacement.CurrentPlayerData.IntroducedToUser)
        {
          return PlacementMissingGoalCount;
        }

        return base.NumberOfGoalsToGenerateOnNextRefresh;
      }
    }

    protected override int PlacementMissingGoalCount
    {
      get
      {
        // Only the active unclaimed goal should count in the retention goal num
        var numActiveUnclaimedGoals = GoalPlacement.AssociatedPlayerGoals.WhereActiveUnclaimed.Count();
        
        var missing = GoalPlacement.MaxGoalCount - numActiveUnclaimedGoals;

        return missing;
      }
    }

    protected override void GoalRetirementPolicy()
    {
      base.GoalRetirementPolicy();

      var firstActiveClaimedGoal = GoalPlacement.AssociatedPlayerGoals.WhereActiveClaimed.FirstOrDefault();

      firstActiveClaimedGoal?.RetireAndLogIfNecessary();
    }
  }
}
