using System;
using System.Globalization;

// How the game writes numbers, amounts, durations and small rich-text decorations.
public static class TextFormatter
{
	static readonly string[] Suffixes = { "", "K", "M", "B", "T" };
	const long CASH_ABBREVIATION_MIN = 1000000;
	const long COUNT_ABBREVIATION_MIN = 1000;

	// "1,234,567"
	public static string Commas(this long value)
	{
		return value.ToString("#,0", CultureInfo.InvariantCulture);
	}

	// Money and currency amounts: in full below a million ("1,000", "500,000"), else shortened with at most
	// numOfDecimals decimals ("1M", "1.25M", "2B"); useRounding false cuts the decimals instead of rounding.
	public static string Cash(this long amount, int numOfDecimals = 2, bool useRounding = true)
	{
		return Math.Abs(amount) < CASH_ABBREVIATION_MIN ? Commas(amount) : Abbreviate(amount, numOfDecimals, useRounding);
	}

	public static string Cash(this int amount, int numOfDecimals = 2, bool useRounding = true)
	{
		return Cash((long)amount, numOfDecimals, useRounding);
	}

	static string Abbreviate(long value, int numOfDecimals, bool useRounding)
	{
		int suffix = 0;
		decimal scaled = value;
		while (Math.Abs(scaled) >= 1000 && suffix < Suffixes.Length - 1)
		{
			scaled /= 1000;
			suffix++;
		}
		decimal factor = (decimal)Math.Pow(10, numOfDecimals);
		scaled = useRounding
			? Math.Round(scaled, numOfDecimals, MidpointRounding.AwayFromZero)
			: Math.Truncate(scaled * factor) / factor;
		if (Math.Abs(scaled) >= 1000 && suffix < Suffixes.Length - 1)
		{
			scaled /= 1000;
			suffix++;
		}
		return scaled.ToString("0." + new string('#', Math.Max(0, numOfDecimals)), CultureInfo.InvariantCulture) + Suffixes[suffix];
	}

	// "3/10"
	public static string Fraction(int numerator, int denominator)
	{
		return numerator + "/" + denominator;
	}

	// "1,200/5,000"
	public static string CommaFraction(int numerator, int denominator)
	{
		return Commas(numerator) + "/" + Commas(denominator);
	}

	public static string CashFraction(int numerator, int denominator)
	{
		return Cash(numerator) + "/" + Cash(denominator);
	}

	// An item count: "x 5" (or "x5").
	public static string Count(long count)
	{
		return Count(count, true);
	}

	public static string Count(long count, bool withSpace)
	{
		return "x" + (withSpace ? " " : string.Empty) + Commas(count);
	}

	// An item count shortened from a thousand on: "x 1.5K".
	public static string AbbreviatedCount(long count, bool withSpace = true)
	{
		string amount = Math.Abs(count) < COUNT_ABBREVIATION_MIN ? Commas(count) : Abbreviate(count, 1, false);
		return "x" + (withSpace ? " " : string.Empty) + amount;
	}

	public static string LeadingMult(string text)
	{
		return "x" + text;
	}

	public static string TrailingPlus(string text)
	{
		return text + "+";
	}

	public static string LeadingBullet(string text)
	{
		return "\u2022 " + text;
	}

	public static string Range(string min, string max)
	{
		return min + " - " + max;
	}

	public static string Range(long min, long max)
	{
		return Range(Commas(min), Commas(max));
	}

	// A fraction as a percentage: "45.5%", or rounded to a whole percentage: "46%".
	public static string Percent(float fraction, bool wholeNumber = false)
	{
		return (fraction * 100f).ToString(wholeNumber ? "0" : "0.#", CultureInfo.InvariantCulture) + "%";
	}

	// A chance as a whole percentage, where a small chance still shows as "<1%".
	public static string RoundedPercent(float fraction, bool showSign = false)
	{
		float percent = fraction * 100f;
		string text = percent > 0f && percent < 1f ? "<1" : Math.Round(percent, MidpointRounding.AwayFromZero).ToString(CultureInfo.InvariantCulture);
		return showSign ? text + "%" : text;
	}

	// A number that shows as "max+" once it goes over max.
	public static string CappedNumber(int number, int max)
	{
		return number <= max ? number.ToString() : TrailingPlus(max.ToString());
	}

	public static string NumLeft(int numLeft)
	{
		return UtilitiesConfig.Translate("num_left", "{0} left", numLeft);
	}

	public static string PointsFormattedWithCommas(long points, TextType pointsTextSize)
	{
		return Commas(points);
	}

	// "1st", "2nd", "3rd", "11th", "22nd"
	public static string LeaderboardPlace(int rank)
	{
		int lastTwo = rank % 100;
		string suffix = lastTwo >= 11 && lastTwo <= 13 ? "th"
			: rank % 10 == 1 ? "st"
			: rank % 10 == 2 ? "nd"
			: rank % 10 == 3 ? "rd"
			: "th";
		return rank + suffix;
	}

	// "Jane D."
	public static string FirstNameLastInitial(string firstName, string lastName)
	{
		return string.IsNullOrEmpty(lastName) ? firstName : firstName + " " + char.ToUpperInvariant(lastName.Trim()[0]) + ".";
	}

	// Up to maxUnits units from the largest that is not zero, zeros left out: "2d 5h", "3h", "3m 20s", "0s".
	public static string AbbreviatedDuration(TimeSpan duration, int maxUnits = 2)
	{
		if (duration < TimeSpan.Zero) duration = TimeSpan.Zero;
		long[] amounts = { (long)duration.TotalDays, duration.Hours, duration.Minutes, duration.Seconds };
		string[] units = { "d", "h", "m", "s" };

		int first = Array.FindIndex(amounts, amount => amount > 0);
		if (first < 0) return "0" + units[units.Length - 1];

		string text = string.Empty;
		for (int i = first; i < amounts.Length && i < first + maxUnits; i++)
		{
			if (amounts[i] == 0) continue;
			text += (text.Length > 0 ? " " : string.Empty) + amounts[i] + units[i];
		}
		return text;
	}

	// A running clock: "05:12" under an hour, "1:05:12", "2d 1:05:12".
	public static string LongDuration(TimeSpan duration)
	{
		if (duration < TimeSpan.Zero) duration = TimeSpan.Zero;
		string clock = duration.TotalHours >= 1
			? string.Format(CultureInfo.InvariantCulture, "{0}:{1:00}:{2:00}", duration.Hours, duration.Minutes, duration.Seconds)
			: string.Format(CultureInfo.InvariantCulture, "{0:00}:{1:00}", duration.Minutes, duration.Seconds);
		return duration.Days > 0 ? duration.Days + "d " + clock : clock;
	}

	public static string Bold(string text)
	{
		return "<b>" + text + "</b>";
	}

	public static string Size(string text, int size)
	{
		return "<size=" + size + ">" + text + "</size>";
	}
}
