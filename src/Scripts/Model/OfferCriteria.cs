/*
 * Holds one condition row of a criteria group, loaded from JSON with its values kept as strings.
 * The typed accessors parse those strings each time they are read, so which accessor is valid
 * depends on the Criterion kind.
 */
using System;
using VelrilixServices.LitJson;

namespace Model
{
	public class OfferCriteria
	{
		[JsonAlias("reference", false)] public readonly string Reference;
		[JsonAlias("group", false)] public readonly string Group;
		[JsonAlias("criterion", false)] public readonly Criteria Criterion;
		[JsonAlias("min_value", false)] public readonly string MinValue;
		[JsonAlias("max_value", false)] public readonly string MaxValue;
		[JsonAlias("specific_value", false)] public readonly string SpecificValue;

		public OfferCriteria() { }

		public OfferCriteria(string reference, string group, Criteria criterion, string minValue, string maxValue, string specificValue)
		{
			Reference = reference;
			Group = group;
			Criterion = criterion;
			MinValue = minValue;
			MaxValue = maxValue;
			SpecificValue = specificValue;
		}

		/// <summary>
		/// int.Parse and bool.Parse throw when the string is null or not in their format, so only
		/// read the accessor that matches this criterion's kind.
		/// </summary>
		[JsonIgnore] public int MinIntValue => int.Parse(MinValue);
		[JsonIgnore] public int MaxIntValue => int.Parse(MaxValue);
		/// <summary>
		/// The date accessors parse the same strings as UTC dates through Gilbert.
		/// </summary>
		[JsonIgnore] public DateTime MinDateTimeValue => Gilbert.UTCDateFromString(MinValue);
		[JsonIgnore] public DateTime MaxDateTimeValue => Gilbert.UTCDateFromString(MaxValue);
		[JsonIgnore] public int SpecificIntValue => int.Parse(SpecificValue);
		[JsonIgnore] public bool SpecificBoolValue => bool.Parse(SpecificValue);

		/// <summary>
		/// None is 0 and the rest are numbered in declared order, so keep new members at the end.
		/// </summary>
		public enum Criteria
		{
			None = 0,
			Level,
			LifetimeSpend,
			CannotAffordHighestStage,
			MinutesSincePurchase,
			Date,
			LargestIAPPurchase,
			UserValue,
			LeagueRollover,
			MinutesToLeagueRollover,
			PowerUpBottomedOut,
			PowerUpImpulsed,
			PowerUpDesired,
			SpeedUpDesired,
			VIPActive,
			MinutesToVIPExpired,
			EventStart,
			EventActive,
			MinutesToEventEnd
		}
	}
}
