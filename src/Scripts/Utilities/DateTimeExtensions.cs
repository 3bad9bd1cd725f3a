using System;

public static class DateTimeExtensions
{
	public static long SecondsSinceEpoch(this DateTime date)
	{
		return (long)Math.Floor((date - Gilbert.Epoch).TotalSeconds);
	}

	public static long MillisecondsSinceEpoch(this DateTime date)
	{
		return (long)Math.Floor((date - Gilbert.Epoch).TotalMilliseconds);
	}

	// The latest multiple of interval at or before date.
	public static DateTime Floor(this DateTime date, TimeSpan interval)
	{
		return new DateTime(date.Ticks - date.Ticks % interval.Ticks, date.Kind);
	}

	public static DateTime TruncateMilliseconds(this DateTime date)
	{
		return date.Floor(TimeSpan.FromSeconds(1));
	}

	// The next time after date (whole hours later) whose hour of day is hour.
	public static DateTime IncrementInHoursUntilNext(this DateTime date, int hour)
	{
		do
		{
			date = date.AddHours(1);
		} while (date.Hour != hour);
		return date;
	}

	// The next time after date (whole days later) that falls on day.
	public static DateTime IncrementInDaysUntilNext(this DateTime date, DayOfWeek day)
	{
		do
		{
			date = date.AddDays(1);
		} while (date.DayOfWeek != day);
		return date;
	}

	// The last time before date (whole days earlier) that falls on day.
	public static DateTime DecrementInDaysUntilNext(this DateTime date, DayOfWeek day)
	{
		do
		{
			date = date.AddDays(-1);
		} while (date.DayOfWeek != day);
		return date;
	}

	public static DateTime StartOfNextDay(this DateTime date)
	{
		return date.Date.AddDays(1);
	}

	public static DateTime EndOfDay(this DateTime date)
	{
		return date.StartOfNextDay().AddTicks(-1);
	}

	public static DateTime StartOfMonth(this DateTime date)
	{
		return new DateTime(date.Year, date.Month, 1, 0, 0, 0, date.Kind);
	}

	public static DateTime EndOfMonth(this DateTime date)
	{
		return date.StartOfMonth().AddMonths(1).AddTicks(-1);
	}
}
