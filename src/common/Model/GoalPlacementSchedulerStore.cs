/*
 * Static registry that builds the game's goal schedulers. Each property returns a new instance,
 * configured from settings such as the roll-over hour and day and from goal placements, so callers
 * share no scheduler state. A/B tests and the retention setting choose which weekly and daily
 * schedulers are active. Migrators yields the schedulers whose goals still need moving onto the
 * universal roll-over.
 */
using System;
using System.Collections.Generic;

namespace Model
{
  public static class GoalPlacementSchedulerStore
  {
    /// <summary>
    /// Yields the core schedulers first, weekly then daily, followed by the two ad theatre
    /// schedulers.
    /// </summary>
    public static IEnumerable<IPlayerGoalScheduler> All
    {
      get
      {
        foreach (IPlayerGoalScheduler gps in CoreSchedulers)
        {
          yield return gps;
        }
        foreach (IPlayerGoalScheduler gps in AdTheatreSchedulers)
        {
          yield return gps;
        }
      }
    }

    public static IEnumerable<IPlayerGoalScheduler> CoreSchedulers
    {
      get
      {
        yield return CoreWeeklyGoalPlacementScheduler;
        yield return CoreDailyGoalPlacementScheduler;
      }
    }

    public static IEnumerable<IPlayerGoalScheduler> AdTheatreSchedulers
    {
      get
      {
        yield return AdTheatreMetaGoalPlacementScheduler;
        yield return AdTheatreGoalPlacementScheduler;
      }
    }

    public static IPlayerGoalScheduler CoreWeeklyGoalPlacementScheduler
    {
      get
      {
        // With goal_completion_reward active, the weekly slot uses the meta goal scheduler, which
        // is built without a goal placement.
        if (ABTests.IsActive("goal_completion_reward"))
        {
          return PlayerMetaGoalPlacementScheduler;
        }
        else
        {
          return WeeklyGoalPlacementScheduler;
        }
      }
    }

    public static IEnumerable<IPlayerGoalMigrator> Migrators
    {
      get
      {
        // Both ad theatre schedulers always migrate. The daily scheduler migrates only when daily
        // goals are not retention goals, and the meta scheduler only under the A/B test. The
        // weekly day-and-hour scheduler is never yielded here.
        yield return AdTheatreMetaGoalPlacementScheduler;
        yield return AdTheatreGoalPlacementScheduler;

        // Those goal schedulers below that are no longer need to have their goals migrated to universal daily roll over

        if (!GoalPlacementStore.DailyGoalIsRetentionGoals)
        {
          yield return DailyGoalPlacementScheduler;
        }

        if (ABTests.IsActive("goal_completion_reward"))
        {
          yield return PlayerMetaGoalPlacementScheduler;
        }
      }
    }

    public static GoalPlacementScheduler CoreDailyGoalPlacementScheduler
    {
      get
      {
        if (GoalPlacementStore.DailyGoalIsRetentionGoals)
        {
          return DailyRetentionGoalPlacementScheduler;
        }
        else
        {
          return DailyGoalPlacementScheduler;
        }
      }
    }

    public static FixedRollOverHourGoalPlacementScheduler DailyGoalPlacementScheduler
    {
      get { return new FixedRollOverHourGoalPlacementScheduler(GoalPlacementStore.Get("daily"), SettingsStore.GetInt("goals.roll_over_hour"), "goals"); }
    }

    public static GoalPlacementScheduler DailyRetentionGoalPlacementScheduler
    {
      get
      {
        return new CoreRetentionGoalPlacementScheduler();
      }
    }

    public static FixedRollOverHourGoalPlacementScheduler AdTheatreMetaGoalPlacementScheduler
    {
      get { return new FixedRollOverHourGoalPlacementScheduler(GoalPlacementStore.AdTheatreMetaPlacement, SettingsStore.GetInt("goals.roll_over_hour"), "ad_theatre"); }
    }

    public static FixedRollOverHourGoalPlacementScheduler AdTheatreGoalPlacementScheduler
    {
      get { return new FixedRollOverHourGoalPlacementScheduler(GoalPlacementStore.AdTheatrePlacement, SettingsStore.GetInt("goals.roll_over_hour"), "ad_theatre"); }
    }

    public static FixedRollOverDayAndHourGoalPlacementScheduler WeeklyGoalPlacementScheduler
    {
      // The setting is cast straight to DayOfWeek, where 0 is Sunday and 6 is Saturday.
      get { return new FixedRollOverDayAndHourGoalPlacementScheduler(GoalPlacementStore.WeeklyGoalPlacement, SettingsStore.GetInt("goals.roll_over_hour"), (DayOfWeek)SettingsStore.GetInt("goals.roll_over_day"), "goals"); }
    }

    public static MetaGoalPlacementScheduler PlayerMetaGoalPlacementScheduler
    {
      get
      {
        return new MetaGoalPlacementScheduler(SettingsStore.GetInt("goals.roll_over_hour"), (DayOfWeek)SettingsStore.GetInt("goals.roll_over_day"), "goals");
      }
    }
  }
}
