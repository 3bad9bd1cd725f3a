/*
 * Schedules the player's meta goal pool rather than a goal placement, and the pool has a single
 * expiration time. When that time passes, or when the feature is unavailable, every goal in the
 * pool is reset; only the expiry case also starts a new meta goal. Refresh times land on the
 * configured roll-over hour of the configured weekday. As a migrator, it moves an unexpired pool's
 * expiration onto that roll-over, one cycle further out unless the active goal is untouched and
 * first. CalculateStartTime works back from an expiration to the earlier roll-over.
 */
using System;
using System.Linq;
//using Model.Meta;
//using Model.Utilities;

namespace Model
{
  public class MetaGoalPlacementScheduler : IPlayerGoalScheduler, IPlayerGoalMigrator
  {
    private readonly int rollOverHour;
    private readonly DayOfWeek rollOverDay;

    private readonly string featureReference;

    public MetaGoalPlacementScheduler(int rollOverHour, DayOfWeek rollOverDay, string featureRef = null)
    {
      this.rollOverHour = rollOverHour;
      this.rollOverDay = rollOverDay;
      featureReference = featureRef;
    }

    private bool FeatureUnavailable
    {
      get { return featureReference != null && FeatureManager.IsUnavailable(featureReference); }
    }

    private bool IsTimeToRefreshGoal
    {
      // Due once the active pool's remaining time is zero or negative.
      get { return PlayerMetaGoalHelper.ActiveMetaGoalPool.TimeRemaining <= TimeSpan.Zero; }
    }

    private bool IsMigratedToUniversalRollOver
    {
      get
      {
        PlayerMetaGoalPool activePool = PlayerMetaGoalHelper.ActiveMetaGoalPool;
        return LiesOnRollOverHour(activePool.ExpirationTime) && LiesOnRollOverDay(activePool.ExpirationTime);
      }
    }

    private bool CanMigrateToUniversalRollOverDirectly
    {
      get
      {
        if (IsMigratedToUniversalRollOver)
        {
          return false;
        }

        PlayerMetaGoal activeGoal = PlayerMetaGoalHelper.GetActiveMetaGoal();

        if (activeGoal == null)
        {
          return true;
        }

        // Migrates directly only for an untouched first goal: unclaimed, with zero progress, never
        // activated, and Order 0.
        return !activeGoal.Claimed && activeGoal.Progress == 0 && activeGoal.NumActivations == 0 && activeGoal.MetaGoal.Order == 0;
      }
    }

    public DateTime NextRefreshTime(DateTime from)
    {
      DateTime nextTimeBasedOnRollOverHour = from.IncrementInHoursUntilNext(rollOverHour);
      // Floors the time to the whole hour so that LiesOnRollOverHour can match the result exactly.
      nextTimeBasedOnRollOverHour = nextTimeBasedOnRollOverHour.Floor(TimeSpan.FromHours(1));

      if (!LiesOnRollOverDay(nextTimeBasedOnRollOverHour))
      {
        nextTimeBasedOnRollOverHour = nextTimeBasedOnRollOverHour.IncrementInDaysUntilNext(rollOverDay);
      }

      return nextTimeBasedOnRollOverHour;
    }

    public bool IsReadyForUpdate(User user, PlayerStats playerGameStats)
    {
      if (FeatureUnavailable && PlayerMetaGoalHelper.GetActiveMetaGoal() != null)
      {
        return true;
      }

      return IsTimeToRefreshGoal;
    }

    public void UpdateIfNecessary(User user, PlayerStats playerGameStats)
    {
      if (FeatureUnavailable)
      {
        // With the feature off, the pool is reset without starting a new goal.
        PlayerMetaGoalHelper.ResetAllGoalsInPool(true, true);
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

      PlayerMetaGoalHelper.ResetAllGoalsInPool(true, true);
      PlayerMetaGoalHelper.StartNewMetaGoal();
    }

    public void MigrateAllAssociatedPlayerGoalsIfNecessary()
    {
      PlayerMetaGoalPool activePool = PlayerMetaGoalHelper.ActiveMetaGoalPool;

      // An already expired pool is left to the regular refresh.
      if (activePool.TimeRemaining <= TimeSpan.Zero)
      {
        return;
      }

      if (IsMigratedToUniversalRollOver)
      {
        return;
      }

      if (CanMigrateToUniversalRollOverDirectly)
      {
        activePool.ExpirationTime = NextRefreshTime(SystemTime.Now);
      }
      else
      {
        // Otherwise the player keeps an extra full cycle, with expiry set to the roll-over after
        // the next one.
        activePool.ExpirationTime = NextRefreshTime(NextRefreshTime(SystemTime.Now));
      }
    }

    public DateTime CalculateStartTime(PlayerMetaGoalPool pool)
    {
      if (!pool.MetaGoalPool.HasTimeLimit)
      {
        // Pools without a time limit report DateTime.MinValue as their start.
        return DateTime.MinValue;
      }

      DateTime previousRollOverDayExpirationDate = pool.ExpirationTime.DecrementInDaysUntilNext(rollOverDay);
      // Keeps only the date of the decremented expiration and sets its time to rollOverHour:00:00;
      // the result has DateTimeKind.Unspecified.
      return new DateTime(previousRollOverDayExpirationDate.Year, previousRollOverDayExpirationDate.Month, previousRollOverDayExpirationDate.Day, rollOverHour, 0, 0);
    }

    private bool LiesOnRollOverHour(DateTime time)
    {
      return time.Ticks % TimeSpan.TicksPerHour == 0 && time.Hour == rollOverHour;
    }

    private bool LiesOnRollOverDay(DateTime time)
    {
      return time.DayOfWeek == rollOverDay;
    }
  }
}
