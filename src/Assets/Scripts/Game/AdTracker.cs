/*
 * Limits how many ads the player may watch per placement within a time window. Load builds one
 * PlacementStats for each placement in AdPlacementStore, restoring it from the JSON kept in
 * serializedStatsByPlacement when present. HasReachedMaxAdsPerPeriod reads those stats, and
 * RecordAdWatched updates them and stores the re-serialized JSON so the next Load can rebuild
 * them. Every per-placement lookup indexes statsByPlacement directly, so the placement must have
 * been in the store when Load ran.
 */
using System;
using System.Collections.Generic;
using VelrilixServices.LitJson;

namespace Model
{
    public static class AdTracker
	{
		public static bool Loaded { get; private set; }

		private static PlayerDataVariableKeyDictionary<string> serializedStatsByPlacement;
		private static Dictionary<string, PlacementStats> statsByPlacement;

		public static void Load(bool force = false)
		{
			if (Loaded && !force)
			{
				return;
			}

			serializedStatsByPlacement = new PlayerDataVariableKeyDictionary<string>("ad_tracker", 2);
			statsByPlacement = new Dictionary<string, PlacementStats>();

			foreach (var placement in AdPlacementStore.All())
			{
				statsByPlacement[placement.Reference] = serializedStatsByPlacement.ContainsKey(placement.Reference) ?
					PlacementStats.DeserializeFrom(serializedStatsByPlacement[placement.Reference]) :
					new PlacementStats();
			}

			Loaded = true;
		}

		public static void Unload()
		{
			statsByPlacement = null;
			Loaded = false;
		}

		public static bool HasReachedMaxAdsPerPeriod(AdPlacement placement)
		{
			// A MaxAdsPerPeriod of zero or less means no limit. Example: max 3 and 3 watched
			// before the period ends gives true.
			return placement.MaxAdsPerPeriod > 0 && AdsWatched(placement) >= placement.MaxAdsPerPeriod;
		}

		public static void RecordAdWatched(AdPlacement placement)
		{
			// Placements without a positive period length are not tracked; IsNewPeriod always
			// treats them as a fresh period with 0 watched.
			if (placement.PeriodLengthMinutes <= 0)
			{
				return;
			}
			var stats = statsByPlacement[placement.Reference];
			stats.RecordAdWatched(placement);
			serializedStatsByPlacement[placement.Reference] = stats.Serialize();
		}

		public static TimeSpan TimeRemaining(AdPlacement placement)
		{
			// Negative once the period has ended; DateTime.MinValue is returned for a placement
			// never watched, which gives a large negative span.
			return PeriodEnd(placement) - SystemTime.Now;
		}

		public static void DebugReset()
		{
			serializedStatsByPlacement.Clear();
			statsByPlacement.Clear();
			Unload();
			Load();
		}

		public static void DebugPrint()
		{
			foreach (KeyValuePair<string, PlacementStats> kvp in statsByPlacement)
			{
				if (kvp.Value.Watched == 0 || SystemTime.Now >= kvp.Value.PeriodEnd)
				{
					continue;
				}
				UnityEngine.Debug.Log(kvp.Key + ": " + kvp.Value.Watched + " watched, period ends " + kvp.Value.PeriodEnd);
			}
		}

		static int AdsWatched(AdPlacement placement)
		{
			if (IsNewPeriod(placement))
			{
				return 0;
			}
			// With a limit of one, Watched is not counted, so any unexpired period stands for the
			// single ad already seen.
			return placement.MaxAdsPerPeriod > 1 ? statsByPlacement[placement.Reference].Watched : 1;
		}

		static DateTime PeriodEnd(AdPlacement placement)
		{
			return statsByPlacement[placement.Reference].PeriodEnd;
		}

		static bool IsNewPeriod(AdPlacement placement)
		{
			return placement.PeriodLengthMinutes <= 0 || SystemTime.Now >= PeriodEnd(placement);
		}

		class PlacementStats
		{
			/// <summary>
			/// Persisted under the JSON key period_start; the value held is the end time of the
			/// current period.
			/// </summary>
			[JsonInclude]
			[JsonAlias("period_start")]
			string periodEnd;

			public PlacementStats()
			{

			}

			[JsonAlias("watched")]
			public int Watched { get; private set; }

			[JsonIgnore]
			public DateTime PeriodEnd
			{
				get
				{
					if (string.IsNullOrEmpty(periodEnd))
					{
						// No stored time means the period is treated as already over.
						return DateTime.MinValue;
					}

					return Gilbert.UTCDateFromString(periodEnd);
				}

				set { periodEnd = Gilbert.StringFromDate(value, true); }
			}

			public static PlacementStats DeserializeFrom(string data)
			{
				return JsonMapper.ToObject<PlacementStats>(data);
			}

			public string Serialize()
			{
				return JsonMapper.ToJson(this);
			}

			public void RecordAdWatched(AdPlacement placement)
			{
				// A new period, or a limit of one, restarts the window at now plus the period
				// length. Example: max 3, 60 minutes: the first ad sets the end to now+60 and
				// Watched to 1, and the next two ads raise Watched to 3.
				if (AdTracker.IsNewPeriod(placement) || placement.MaxAdsPerPeriod == 1)
				{
					PeriodEnd = SystemTime.Now.AddMinutes(placement.PeriodLengthMinutes);
					if (placement.MaxAdsPerPeriod > 1)
					{
						Watched = 1;
					}
				}
				else
				{
					Watched++;
				}
			}
		}
	}
}
