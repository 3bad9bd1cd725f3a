/*
 * Holds the shared settings for a group of offers: translation keys, a time window, durations,
 * activation limits, triggers and filters. Name and Description resolve their keys through
 * TranslationStore, and Offers collects the offers whose GroupReference points back here.
 * WithinActiveTime and FilterCriteriaMet are evaluated on each read. MatchesTriggerAndParameter
 * pairs each trigger with the parameter at the same index.
 */
using System;
using System.Collections.Generic;
using VelrilixServices.LitJson;

namespace Model
{
	public class OfferGroup
	{
		[JsonAlias("reference", false)] public readonly string Reference;
		/// <summary>
		/// NameReference and DescriptionReference are translation keys, which Name and Description
		/// resolve.
		/// </summary>
		[JsonAlias("name", false)] public readonly string NameReference;
		[JsonAlias("description", false)] public readonly string DescriptionReference;
		[JsonAlias("priority", false)] public readonly int Priority;
		[JsonAlias("priority_override", false)] public readonly bool PriorityOverride;
		/// <summary>
		/// A default StartTime or EndTime leaves that side of the window open in WithinActiveTime.
		/// </summary>
		[JsonAlias("start_time", false)] public readonly DateTime StartTime;
		[JsonAlias("end_time", false)] public readonly DateTime EndTime;
		[JsonAlias("show_bonus", false)] public readonly bool ShowBonus;
		[JsonAlias("duration_minutes", false)] public readonly int DurationMinutes;
		[JsonAlias("cool_down_minutes", false)] public readonly int CoolDownMinutes;
		[JsonAlias("min_duration_minutes", false)] public readonly int MinDurationMinutes;
		[JsonAlias("max_activations", false)] public readonly int MaxActivations;
		[JsonAlias("triggers", false)] public readonly Trigger[] Triggers;
		[JsonAlias("filters", false)] public readonly FeatureFilter[] Filters;

		/// <summary>
		/// TriggerParameters lines up by index with Triggers and may be shorter.
		/// </summary>
		[JsonAlias("trigger_parameters", false)]
		public readonly string[] TriggerParameters;

		public enum Trigger
		{
			None = 0,
			EnterLobby,
			EnterResults,
			EnterGoals,
			EnterLeagues,
			EnterExpertsTab,
			EnterCustomizeTab,
			EnterGachaTab,
			EnterShop,
			EnterStageCarousel,
			EnterEvent
		}

		public OfferGroup() { }

		public OfferGroup(string reference, string nameReference, string descriptionReference, int priority,
			bool priorityOverride, DateTime startTime, DateTime endTime, bool showBonus, int durationMinutes,
			int coolDownMinutes, int minDurationMinutes, int maxActivations, Trigger[] triggers,
			FeatureFilter[] filters, string[] triggerParameters)
		{
			Reference = reference;
			NameReference = nameReference;
			DescriptionReference = descriptionReference;
			Priority = priority;
			PriorityOverride = priorityOverride;
			StartTime = startTime;
			EndTime = endTime;
			ShowBonus = showBonus;
			DurationMinutes = durationMinutes;
			CoolDownMinutes = coolDownMinutes;
			MinDurationMinutes = minDurationMinutes;
			MaxActivations = maxActivations;
			Triggers = triggers;
			Filters = filters;
			TriggerParameters = triggerParameters;
		}

		[JsonIgnore] public Translation Name => TranslationStore.Get(NameReference);
		[JsonIgnore] public Translation Description => TranslationStore.Get(DescriptionReference);

		/// <summary>
		/// Searches OfferStore on each read.
		/// </summary>
		[JsonIgnore] public List<Offer> Offers => OfferStore.All(offer => offer.GroupReference == Reference);

		[JsonIgnore]
		public bool WithinActiveTime =>
			(StartTime == default(DateTime) || StartTime <= SystemTime.Now) &&
			(EndTime == default(DateTime) || EndTime >= SystemTime.Now);

		[JsonIgnore]
		public bool FilterCriteriaMet =>
			Filters == null || !Array.Exists(Filters, filter => !filter.CriteriaMet);

		public bool MatchesTriggerAndParameter(Trigger trigger, string parameter)
		{
			if (!Triggers.Contains(trigger))
				return false;

			// A null parameter matches any parameter for a listed trigger.
			if (parameter == null)
				return true;

			// Only the first occurrence of the trigger is checked. With triggers [EnterLobby,
			// EnterShop] and parameters ["a", "b"], EnterShop matches "b", and a missing parameter
			// at that index fails.
			var index = Array.IndexOf(Triggers, trigger);
			return TriggerParameters.Length > index && TriggerParameters[index] == parameter;
		}
	}
}
