/*
 * Schedules a goal placement on a daily roll-over hour, so refreshes and goal expirations fall on
 * the next whole hour equal to rollOverHour. As a migrator, it moves each live goal whose
 * expiration is off that hour to the next roll-over. If a player already has progress or claimable
 * rewards at stake, the goal moves to the roll-over after that instead. During retirement, if the
 * placement can migrate directly, all of its goals are retired so the goals created afterward
 * start aligned.
 */
using System;
using System.Linq;
using Utilities;

namespace Model
{
  public class FixedRollOverHourGoalPlacementScheduler : GoalPlacementScheduler, IPlayerGoalMigrator
  {
    private readonly int rollOverHour;

    public FixedRollOverHourGoalPlacementScheduler(GoalPlacement placement, int rollOverHour, string featureRef = null) : base(placement, featureRef)
    {
      this.rollOverHour = rollOverHour;
    }

    protected virtual bool IsMigratedToUniversalRollOver
    {
      // True only when every active goal expires exactly on the hour, with no leftover ticks, at
      // rollOverHour. This is also true when there are no active goals.
      get { return GoalPlacement.AssociatedPlayerGoals.WhereActive.All(pg => LiesOnRollOverHour(pg.ExpirationDate)); }
    }

    protected virtual bool CanMigrateToUniversalRollOverDirectly
    {
      get
      {
        if (IsMigratedToUniversalRollOver)
        {
          return false;
        }

        return GoalPlacement.AssociatedPlayerGoals.WhereActiveUnclaimed.All(pg => pg.Progress == 0) ||
               // Goal is always able to be migrated directly as long as there are no claimable goals.
               GoalPlacement.AssociatedPlayerGoals.WhereActive.All(pg => pg.RewardClaimed);
               // Goal is also able to migrate directly if all rewards with this goal placement were cycled out.
      }
    }

    public override DateTime NextRefreshTime(DateTime from)
    {
      DateTime nextTimeBasedOnRollOverHour = from.IncrementInHoursUntilNext(rollOverHour);

      // It's possible to arrive at next roll over time with minutes, seconds or milliseconds, consider they don't exist.
      return nextTimeBasedOnRollOverHour.Floor(TimeSpan.FromHours(1));
    }

    public sealed override DateTime CalculateGoalExpirationDate(DateTime startTime)
    {
      return NextRefreshTime(startTime);
    }
    
    public void MigrateAllAssociatedPlayerGoalsIfNecessary()
    {
      foreach (PlayerGoal pg in GoalPlacement.AssociatedPlayerGoals.All)
      {
        MigrateToUniversalRollOverIfNecessary(pg);
      }
    }

    protected sealed override void GoalRetirementPolicy()
    {
      base.GoalRetirementPolicy();

      AdditionalRetirementPolicyForGoalsNeedingMigrateToUniversalRollOver();
    }

    private void AdditionalRetirementPolicyForGoalsNeedingMigrateToUniversalRollOver()
    {
      if (!CanMigrateToUniversalRollOverDirectly)
      {
        return;
      }

      // Retires every associated goal, not only expired ones; the caller then creates new goals
      // whose expirations come from NextRefreshTime.
      PlayerGoalHelper.RetireGoalsAndLog(GoalPlacement.AssociatedPlayerGoals.All);
    }

    private bool LiesOnRollOverHour(DateTime time)
    {
      // Example with rollOverHour 9: 09:00:00.000 passes, while 09:00:01 fails the tick check.
      return time.Ticks % TimeSpan.TicksPerHour == 0 && time.Hour == rollOverHour;
    }

    private void MigrateToUniversalRollOverIfNecessary(PlayerGoal pg)
    {
      if (pg.IsExpired)
      {
        return;
      }

      // This check and CanMigrateToUniversalRollOverDirectly look at all goals of the placement,
      // so each loop iteration re-evaluates them after earlier goals have already been moved.
      if (IsMigratedToUniversalRollOver)
      {
        return;
      }

      if (CanMigrateToUniversalRollOverDirectly)
      {
        pg.SetExpirationDate(NextRefreshTime(SystemTime.Now));
      }
      else
      {
        // The goal keeps a full extra cycle: its expiry is pushed to the roll-over after the next
        // one.
        pg.SetExpirationDate(NextRefreshTime(NextRefreshTime(SystemTime.Now)));
      }
    }
  }
}
