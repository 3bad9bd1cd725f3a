/*
 * Holds a read-only snapshot of a month's daily calendar for display: the title, the calendar
 * reference, the current day number, the rollover times, one entry per configured day, a fallback
 * default day, and today's and tomorrow's rewards. The helper that builds it fills every value in
 * the constructor. Callers look days up through GetDayByNumber, which falls back to the default
 * day.
 */
using System;
using System.Collections.Generic;

public class CalendarDisplayData
{
    public CalendarDisplayData(string modalName, string calendarReference, int currentDay, DateTime calendarRolloverTime, DateTime dayRolloverTime, List<CalendarDisplayDataDay> days, CalendarDisplayDataDay defaultDay, Model.ItemAmountWithData todaysReward, Model.ItemAmountWithData tomorrowsReward)
    {
        ModalName = modalName;
        CalendarReference = calendarReference;
        CurrentDay = currentDay;
        CalendarRolloverTime = calendarRolloverTime;
        DayRolloverTime = dayRolloverTime;
        Days = days;
        DefaultDay = defaultDay;
        TodaysReward = todaysReward;
        TomorrowsReward = tomorrowsReward;
    }

    public string ModalName { get; private set; }
    public string CalendarReference { get; private set; }
    public int CurrentDay { get; private set; }
    public DateTime CalendarRolloverTime { get; private set; }
    public DateTime DayRolloverTime { get; private set; }
    public List<CalendarDisplayDataDay> Days { get; private set; }
    public CalendarDisplayDataDay DefaultDay { get; private set; }
    public Model.ItemAmountWithData TodaysReward { get; private set; }
    public Model.ItemAmountWithData TomorrowsReward { get; private set; }

    /// <summary>
    /// Joins the calendar reference with the month's rollover time. The same calendar used in two
    /// different months therefore gives two different source values.
    /// </summary>
    public string CalendarSourceReference
    {
        get
        {
            return CalendarReference + "" + CalendarRolloverTime;
        }
    }

    /// <summary>
    /// Day numbers run from 1 to Days.Count. Zero, negative numbers and numbers past the list all
    /// give DefaultDay. For example, with 28 configured days, asking for day 30 returns the default
    /// day, which stands for the repeated end-of-month reward.
    /// </summary>
    public CalendarDisplayDataDay GetDayByNumber(int dayNumber)
    {
        if (dayNumber <= 0)
        {
            return DefaultDay;
        }
        if (dayNumber <= Days.Count)
        {
            return Days.Find(displayDay => displayDay.Day == dayNumber);
        }
        return DefaultDay;
    }
}

public struct CalendarDisplayDataDay
{
    public readonly int Day;
    public readonly bool IsCurrentDay;
    public readonly bool IsClaimed;
    public readonly bool IsDefaultDay;
    public readonly Model.ItemAmountWithData Reward;

    public CalendarDisplayDataDay(int day, bool isCurrentDay, bool isClaimed, bool isDefaultDay, Model.ItemAmountWithData reward) {
        Day = day;
        IsCurrentDay = isCurrentDay;
        IsClaimed = isClaimed;
        IsDefaultDay = isDefaultDay;
        Reward = reward;
    }
}
