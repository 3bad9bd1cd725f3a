/*
 * Extends the fixed roll-over hour scheduler to a weekly cadence. Refresh times fall on the
 * configured hour of the configured weekday, and so do goal expirations, through the sealed base
 * CalculateGoalExpirationDate. Goals count as migrated only when their expirations also fall on
 * that weekday.
 */
using System;
using System.Linq;
//using Model.Utilities;

namespace Model
{
  public class FixedRollOverDayAndHourGoalPlacementScheduler : FixedRollOverHourGoalPlacementScheduler
  {
    private readonly DayOfWeek rollOverDay;

    public FixedRollOverDayAndHourGoalPlacementScheduler(GoalPlacement placement, int rollOverHour, DayOfWeek rollOverDay, string featureRef = null) : base (placement, rollOverHour, featureRef)
    {
      this.rollOverDay = rollOverDay;
    }

    protected override bool IsMigratedToUniversalRollOver
    {
      get { return base.IsMigratedToUniversalRollOver && GoalPlacement.AssociatedPlayerGoals.WhereActive.All(pg => LiesOnRollOverDay(pg.ExpirationDate)); }
    }

    public override DateTime NextRefreshTime(DateTime from)
    {
      DateTime nextTimeBasedOnRollOverHour = base.NextRefreshTime(from);

      if (!LiesOnRollOverDay(nextTimeBasedOnRollOverHour))
      {
        // When the next roll-over hour lands on another weekday, it is moved forward in days
        // toward rollOverDay.
        nextTimeBasedOnRollOverHour = nextTimeBasedOnRollOverHour.IncrementInDaysUntilNext(rollOverDay);
      }

      return nextTimeBasedOnRollOverHour;
    }

    private bool LiesOnRollOverDay(DateTime time)
    {
      return time.DayOfWeek == rollOverDay;
    }
  }
}
