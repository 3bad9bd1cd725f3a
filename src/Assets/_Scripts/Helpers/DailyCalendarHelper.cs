/*
 * Tracks the user's progress through a monthly daily-login calendar and grants each day's reward.
 * Two values kept in UserDataStore hold the state: the time of the last claim and the number of
 * the last claimed day. Both are used to derive the current day number and today's eligibility,
 * which reset at midnight. Before days are counted, the last claimed day is reset to 0 when the
 * last claim falls before the current month. Claiming marks the day first, then rebuilds the
 * display data to find which reward to grant.
 */
using System;
using System.Collections.Generic;
using Model;

public static class DailyCalendarHelper
{
    const string LAST_CLAIM_KEY = "daily_calendar_last_claim";
    const string LAST_CLAIM_DAY_NUM_KEY = "daily_calendar_last_claimed_day_num";

    public enum Eligibility
    {
        NotEligible,
        EligibleButOffline,
        Eligible
    }

    public static int UnlockLevel
    {
        get { return SettingsStore.GetInt("daily_calendar_min_level"); }
    }

    public static ItemAmountWithData NextReward
    {
        // When today is unclaimed, CurrentDayNum is already the next day, so it shows today's
        // reward. Once today is claimed, it shows the reward of CurrentDayNum + 1, which is
        // tomorrow's.
        get { return EligibleToClaimToday() ? GetRewardForCurrentDay(SystemTime.Now, CurrentDayNum) : GetRewardForNextDay(SystemTime.Now, CurrentDayNum); }
    }

    private static DateTime LastClaimTime
    {
        // DateTime.MinValue stands for never claimed. It is earlier than any midnight and any
        // month start, so it makes the user eligible and resets the day count.
        get { return UserDataStore.GetDateTime(LAST_CLAIM_KEY, DateTime.MinValue); }
        set { UserDataStore.Set(LAST_CLAIM_KEY, value); }
    }

    private static int CurrentDayNum
    {
        // Example: the last claimed day is 3 and that claim was yesterday, so this gives 4. After
        // today's claim the stored value becomes 4 and eligibility is false, so it still gives 4.
        get { return EligibleToClaimToday() ? LastClaimedDayNum + 1 : LastClaimedDayNum; }
    }

    private static int LastClaimedDayNum
    {
        get { return UserDataStore.GetInt(LAST_CLAIM_DAY_NUM_KEY); }
        set { UserDataStore.Set(LAST_CLAIM_DAY_NUM_KEY, value); }
    }

    public static Eligibility EligibleForCalendar(User user)
    {
        bool levelIsEligible = user.Level >= UnlockLevel;
        // A daily_calendar A/B state of 0 blocks the calendar, and any other state allows it.
        // Level and A/B eligibility without server time gives EligibleButOffline instead of
        // Eligible.
        bool abTestIsEligible = !ABTestsNonBoolean.IsState("daily_calendar", 0);
        bool offlineReady = SystemTime.HasServerTime;

        if (levelIsEligible && abTestIsEligible && offlineReady)
        {
            return Eligibility.Eligible;
        }

        if (levelIsEligible && abTestIsEligible)
        {
            return Eligibility.EligibleButOffline;
        }

        return Eligibility.NotEligible;
    }

    public static bool EligibleToClaimToday()
    {
        // A claim made at or after the last midnight counts as today's, so a new claim opens at
        // each midnight.
        return LastClaimTime < SystemTime.LastMidnight;
    }

    public static void MarkCurrentDayClaimed()
    {
        if (!EligibleToClaimToday())
        {
            return;
        }

        // The reset has to run before the increment, so the first claim of a new month stores day
        // 1 rather than continuing last month's count.
        ResetLastClaimedDayIfMonthHasRolledOver();

        LastClaimTime = SystemTime.Now;
        LastClaimedDayNum++;
    }

    public static CalendarDisplayData GetDisplayData()
    {
        // Resetting first keeps CurrentDayNum and the claimed flags from carrying last month's
        // count into a new month.
        ResetLastClaimedDayIfMonthHasRolledOver();

        DateTime curTime = SystemTime.Now;

        Calendar calendar = CalendarStore.GetCalendarForTime(curTime);

        // The default day (number -1) becomes current once the day count passes the configured
        // days. It shows as claimed only when, in addition, today has already been claimed.
        CalendarDisplayDataDay defaultCalendarDay = new CalendarDisplayDataDay(
            -1,
            CurrentDayNum > calendar.DayGroup.Count,
            CurrentDayNum > calendar.DayGroup.Count && !EligibleToClaimToday(),
            true,
            calendar.GetCorrectDefaultReward()
        );

        // A day shows as claimed when its number is at or below the last claimed day.
        List<CalendarDisplayDataDay> calendarDays = calendar.DayGroup.Map<CalendarDay, CalendarDisplayDataDay>(day => {
            return new CalendarDisplayDataDay(
                day.Day,
                day.Day == CurrentDayNum,
                day.Day <= LastClaimedDayNum,
                false,
                day.GetCorrectReward()
            );
        });

        return new CalendarDisplayData(
            TranslationStore.Format("daily_calendar.title", Gilbert.GetMonthName(curTime)),
            calendar.Reference,
            CurrentDayNum,
            curTime.EndOfMonth(),
            curTime.EndOfDay(),
            calendarDays,
            defaultCalendarDay,
            GetRewardForCurrentDay(curTime, CurrentDayNum),
            GetRewardForNextDay(curTime, CurrentDayNum)
        );
    }

    // We need to GetRewardForCurrentDay to take in a parameter so that we can check what today's reward would be on the next day when we are displaying tomorrow's reward in the EnergyRefreshCountdown.
    public static ItemAmountWithData GetRewardForCurrentDay(DateTime curTime, int currentDayNum)
    {
        return CalendarStore.GetCalendarForTime(curTime).GetRewardByDayNumber(currentDayNum);
    }

    public static ItemAmountWithData GetRewardForNextDay(DateTime curTime, int currentDayNum)
    {
        // On the last day of a month, tomorrow falls in another calendar, so that calendar's day 1
        // is used instead of currentDayNum + 1.
        DateTime nextDay = curTime.StartOfNextDay();
        if (nextDay.Month != curTime.Month) {
            // needs to be supplied to the calendarStore a date in the next month
            return CalendarStore.GetCalendarForTime(nextDay).GetRewardByDayNumber(1);
        }
        return CalendarStore.GetCalendarForTime(nextDay).GetRewardByDayNumber(currentDayNum + 1);
    }

    public static GrantedRewards ClaimAndGrantCurrentDayReward()
    {
        GrantedRewards grantedRewards = null;
        if (!EligibleToClaimToday())
        {
            return grantedRewards;
        }

        using (Transaction transaction = new Transaction())
        {
            // Marking comes first, so the display data built next already counts this claim and
            // LastClaimedDayNum is the day being granted.
            MarkCurrentDayClaimed();
            CalendarDisplayData displayData = GetDisplayData();
            // A day past the configured days returns the default day, which is logged with status
            // eom_repeated.
            CalendarDisplayDataDay display = displayData.GetDayByNumber(LastClaimedDayNum);
            TransactionData transactionData = new TransactionData("calendar_reward_receive", displayData.CalendarReference, null);
            transactionData.Data.SetName(display.Reward.ItemReference)
                                .SetTier(display.Day)
                                .SetStatus(display.IsDefaultDay ? "eom_repeated" : "specified");
            grantedRewards = Millionaire.Instance.User.Grant(display.Reward, transactionData);

            CosmeticItemSources.RememberSource(grantedRewards.GrantedItems, displayData.CalendarSourceReference);
            transaction.Commit();
        }

        return grantedRewards;
    }

    private static void ResetLastClaimedDayIfMonthHasRolledOver()
    {
        // Example: with a last claim on the 30th of the previous month, the claim is before this
        // month's start, so the count goes back to 0 and the next claim is day 1.
        if (LastClaimTime < SystemTime.Now.StartOfMonth())
        {
            LastClaimedDayNum = 0;
        }
    }

    /// <summary>
    /// The override reward is used only when it is non-null and reports itself valid; otherwise the
    /// default reward is returned.
    /// </summary>
    public static ItemAmountWithData ChooseCorrectRewardBasedOnCircumstances(ItemAmountWithData defaultReward, ItemAmountWithData overrideEventPointReward)
    {
        if (overrideEventPointReward != null && overrideEventPointReward.IsValid())
        {
            return overrideEventPointReward;
        }
        return defaultReward;
    }

    /// <summary>
    /// Setting the claim time to MinValue makes the user eligible again at once, and the next claim
    /// is day 1.
    /// </summary>
    public static void DebugResetClaims()
    {
        LastClaimedDayNum = 0;
        LastClaimTime = DateTime.MinValue;
    }

    /// <summary>
    /// This flag is kept only in this static property, not in UserDataStore.
    /// </summary>
    public static bool CalendarModalAutomaticallyShownThisSession { get; set; }
}
