/*
 * Describes one limited-time offer loaded from JSON by alias, and resolves its display text,
 * timing and asset bundle state through shared stores each time they are read. The offer's group
 * supplies the base name, description and duration, while its criteria, selected by CriteriaGroup,
 * pick which event, power-up or end date fills in the text and the time. Description and Name
 * switch on Type, and the league case adds a tier lookup. PrepareContent starts the asset bundle
 * download only when the "lto" test is active and the group is running, about to run, or active
 * for the player.
 */
using System;
using System.Collections.Generic;
using VelrilixServices.LitJson;
using UnityEngine;

namespace Model
{
	public class Offer : IAssetBundleUser
	{
		/// <summary>
		/// The offer whose Reference equals this value is treated as the starter pack by
		/// IsStarterPack.
		/// </summary>
		public const string StarterPackRef = "starter_pack";

		[JsonAlias("reference", false)] public readonly string Reference;
		[JsonAlias("priority", false)] public readonly int Priority;
		[JsonAlias("group", false)] public readonly string GroupReference;
		[JsonAlias("criteria_group", false)] public readonly string CriteriaGroup;
		[JsonAlias("choices", false)] public readonly OfferChoice[] Choices;
		[JsonAlias("asset_bundle_name", false)] public string AssetBundleName { get; set; }
		[JsonAlias("asset_bundle_version", false)] public int AssetBundleVersion { get; set; }
		[JsonAlias("type", false)] public readonly Types Type;

		public Offer() { }

		public Offer(string reference, int priority, string groupReference, string criteriaGroup, OfferChoice[] choices,
			string assetBundleName, int assetBundleVersion, Types type)
		{
			Reference = reference;
			Priority = priority;
			GroupReference = groupReference;
			CriteriaGroup = criteriaGroup;
			Choices = choices;
			AssetBundleName = assetBundleName;
			AssetBundleVersion = assetBundleVersion;
			Type = type;
		}

		/// <summary>
		/// Looked up by GroupReference on every read, so each property that uses Group goes back to
		/// the store.
		/// </summary>
		[JsonIgnore] public OfferGroup Group => OfferGroupStore.Get(GroupReference);
		[JsonIgnore] public bool IsStarterPack => Reference == StarterPackRef;
		/// <summary>
		/// True only when a bundle exists and no download or load is still pending for it.
		/// </summary>
		[JsonIgnore] public bool UseAssetBundle => this.AssetBundleExists() && !this.AssetBundleNeedsToDownloadOrLoad();

		[JsonIgnore]
		public string Description
		{
			get
			{
				switch (Type)
				{
					// The tier-specific text needs both a most recent tier and an active league,
					// and otherwise falls back to the plain group description.
					case Types.League:
						if (LeaguesHelper.MostRecentTier != null && LeaguesHelper.GetActiveLeague() != null)
							return GetLeagueTierSpecificDescription();

						return Group.Description;
					// The first MinutesToEventEnd criterion's SpecificValue is used as a feature
					// reference; if no active CollectionEvent matches, the unformatted group text
					// is returned. Otherwise {0} is the event name and {1} its collection point
					// name.
					case Types.EventEnd:
						var endCriteria =
							GetCriteria().Find(
								criterion => criterion.Criterion == OfferCriteria.Criteria.MinutesToEventEnd);
						var evt = endCriteria == null
							? null
							: EventHelper.GetActiveEventByFeatureReference(endCriteria.SpecificValue) as CollectionEvent;
						return evt == null
							? Group.Description
							: string.Format(Group.Description, evt.Name, evt.CollectionPoint.Name);
					case Types.Powerup:
						// The first criterion of any of the three power-up kinds supplies an item
						// reference, and that item's name fills {0}.
						var puCrit = GetCriteria().Find(criterion =>
							criterion.Criterion == OfferCriteria.Criteria.PowerUpDesired
							|| criterion.Criterion == OfferCriteria.Criteria.PowerUpImpulsed
							|| criterion.Criterion == OfferCriteria.Criteria.PowerUpBottomedOut);
						var item = puCrit == null ? null : ItemStore.Get(puCrit.SpecificValue);
						return item == null ? Group.Description : string.Format(Group.Description, item.Name);
					default:
						return Group.Description;
				}
			}
		}

		[JsonIgnore]
		public string Name
		{
			get
			{
				if (Type == Types.League)
				{
					// At the top tier there is no higher tier to stay for, so the stay name is
					// swapped for the promote text.
					if (Group.NameReference == "lto_league_stay_name" && LeaguesHelper.IsAtMaxTier)
						return TranslationStore.Get("lto_league_promote_name");
				}

				return Group.Name;
			}
		}

		/// <summary>
		/// Starts from the group's DurationMinutes and shortens it to the time left before the
		/// first Date criterion's MaxValue. For example, with a 120 minute group duration, an end
		/// date 45 minutes away, rounding of 15 and a minimum of 30, the date gives 45 minutes and
		/// the result is 45 minutes. The result never exceeds the group duration, even when the
		/// minimum is larger.
		/// </summary>
		public TimeSpan CalcDurationMinutesFromCurrent(DateTime currentTime)
		{
			var durationMinutes = new TimeSpan(0, Group.DurationMinutes, 0);
			var dateCritList = GetCriteria().FindAll(c => c.Criterion == OfferCriteria.Criteria.Date);

			if (dateCritList.Count > 0)
			{
				var calcDuration = CalculateTimeToEndDuration(currentTime, dateCritList[0]);
				if (calcDuration < durationMinutes)
					durationMinutes = calcDuration;
			}

			return durationMinutes;
		}

		public string GetLoggingReference(string purchaseReference)
		{
			// Choice references are appended only when there is more than one choice, so a
			// single-choice offer "A" logs as "A" and a two-choice offer logs as "A.B" for
			// purchase "B".
			return Choices.Length > 1 ? Reference + "." + purchaseReference : Reference;
		}

		public OfferChoice GetChoiceByPurchaseReference(string purchaseRef)
		{
			// Returns the first choice whose purchase reference matches, or null.
			foreach (var choice in Choices)
			{
				if (choice.PurchaseReference == purchaseRef)
					return choice;
			}

			return null;
		}

		public bool HasPurchaseReference(string purchaseRef)
		{
			return GetChoiceByPurchaseReference(purchaseRef) != null;
		}

		public bool NeedsTempAssets()
		{
			// True as soon as any output of any choice's purchase is a cosmetic item.
			foreach (var choice in Choices)
			foreach (var output in choice.Purchase.Output)
			{
				if (output.Item.Type == Item.Types.Cosmetic)
					return true;
			}

			return false;
		}

		public List<OfferCriteria> GetCriteria()
		{
			// The store is searched again on each call, so callers that use the criteria several
			// times call this several times.
			return OfferCriteriaStore.All(criteria => criteria.Group == CriteriaGroup);
		}

		public GameObject PanelHeaderForegroundPrefab()
		{
			return this.GetAsset<GameObject>("PanelHeaderForeground");
		}

		public GameObject PanelHeaderBackgroundPrefab()
		{
			return this.GetAsset<GameObject>("PanelHeaderBackground");
		}

		public GameObject PanelFrameBackgroundPrefab()
		{
			return this.GetAsset<GameObject>("PanelFrameBackground");
		}

		public GameObject BannerPanelFramePrefab()
		{
			return this.GetAsset<GameObject>("BannerPanelFrame");
		}

		public void PrepareContent()
		{
			// ShouldLoadContent returns false whenever the bundle should not be fetched, so this
			// call may do nothing.
			if (ShouldLoadContent())
				this.DownloadOrLoadAssetBundle();
		}

		private bool ShouldLoadContent()
		{
			if (!ABTests.IsActive("lto"))
				return false;

			var group = Group;
			// Now is moved ahead by the preload hours, so a group that starts within that window
			// counts as within preload time. For example, with 24 preload hours a group starting
			// in 10 hours and ending later passes.
			var preloadDateTime =
				SystemTime.Now.AddHours(SettingsStore.GetInt("asset_bundle_preload_time_hours"));
			// Player offers are looked up by the group's reference, not the offer's reference.
			var activeOffer = PlayerOfferStore.Get(group.Reference);
			var withinPreloadTime = group.WithinActiveTime ||
			                        (preloadDateTime >= group.StartTime && preloadDateTime <= group.EndTime);
			var isActive = activeOffer != null && activeOffer.Active;
			if (!withinPreloadTime && !isActive)
				return false;
			return true;
		}

		private string GetLeagueTierSpecificDescription()
		{
			// Starts at the most recent tier, and the cases below may move it one tier higher.
			var tierIndex = LeaguesHelper.MostRecentTier.Index;
			var desc = Group.Description;

			switch (Group.DescriptionReference)
			{
				// Unless the player is at the top tier, this names the next tier up. For example,
				// tier index 2 becomes 3, and tier 3's name fills {0}. At the top tier the
				// top-tier text is used with the current tier.
				case "lto_league_stay_description":
					if (LeaguesHelper.IsAtMaxTier)
						desc = TranslationStore.Get("lto_league_stay_top_tier_description");
					else
						tierIndex++;
					break;
				case "lto_league_almost_over_description":
					if (LeaguesHelper.IsAtMaxTier)
						desc = TranslationStore.Get("lto_league_stay_top_tier_description");
					else
						tierIndex++;
					break;
				// Also names the next tier index, without a top-tier check.
				case "lto_league_demote_description":
					tierIndex++;
					break;
				default:
					break;
			}

			var tier = LeaguesHelper.GetActiveLeague().Tiers.Find(t => t.Index == tierIndex);
			// A tier index with no matching tier in the active league formats as an empty name.
			return string.Format(desc, tier == null ? string.Empty : tier.Name);
		}

		private TimeSpan CalculateTimeToEndDuration(DateTime currentTime, OfferCriteria dateCriteria)
		{
			// A date already past gives a negative span, which the minimum clamp below then
			// replaces.
			var calcDuration = Gilbert.UTCDateFromString(dateCriteria.MaxValue) - currentTime;
			// The interval is applied only when it is positive, so 0 or a negative value skips
			// rounding.
			var roundingInterval = SettingsStore.GetInt("lto_rounding_internval_minutes");
			if (roundingInterval > 0)
				calcDuration = calcDuration.Round(new TimeSpan(0, roundingInterval, 0));

			// The clamp runs after rounding, so the minimum duration always wins over a shorter
			// rounded value.
			var minDuration = new TimeSpan(0, Group.MinDurationMinutes, 0);
			if (calcDuration < minDuration)
				calcDuration = minDuration;

			return calcDuration;
		}

		/// <summary>
		/// None is 0 and the rest follow in declared order, so inserting or reordering members
		/// changes their numeric values.
		/// </summary>
		public enum Types
		{
			None = 0,
			Generic,
			League,
			VIP,
			EventEnd,
			Powerup,
			SpeedUp
		}
	}
}
