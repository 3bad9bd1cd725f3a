/*
 * Tests one player stat against an inclusive Min..Max range. A negative bound counts as absent,
 * and criteria None always passes. Spend criteria read PlayerStats, while days since install comes
 * from the stored created_at date.
 */
using System;
using System.Globalization;
using UnityEngine;
using VelrilixServices.LitJson;

namespace Model {
	public class SegmentCriteria {
		[JsonAlias("criteria")]
		public readonly CriteriaType Criteria;

		[JsonAlias("min")]
		public readonly int Min;

		[JsonAlias("max")]
		public readonly int Max;

		public SegmentCriteria() { }

		public SegmentCriteria(CriteriaType criteria, int min, int max) {
			Criteria = criteria;
			Min = min;
			Max = max;
		}

		public bool FulfillsCriteria(PlayerStats stats) {
			if (Criteria == CriteriaType.None) {
				return true;
			}
			int criteriaValue = GetStatForCriteria(stats);

			// With Min 5 and Max -1, any value of 5 or more passes; with both at -1, every value
			// passes.
			return (Min < 0 || Min <= criteriaValue) && (Max < 0 || Max >= criteriaValue);
		}

		private int GetStatForCriteria(PlayerStats stats) {
			var statForCriteria = 0;
			switch (Criteria) {
				case CriteriaType.AvgIAP:
					statForCriteria = Mathf.RoundToInt(stats.AverageSpend);
					break;
				case CriteriaType.LargestIAP:
					statForCriteria = stats.LargestPurchase;
					break;
				case CriteriaType.TotalSpend:
					statForCriteria = stats.TotalSpent;
					break;
				case CriteriaType.DaysSinceInstall:
					// Without a stored created_at, install defaults to now, which gives 0 days.
					DateTime install = SystemTime.Now;
					if (UserDataStore.Exists("created_at")) {
						install = DateTime.Parse(UserDataStore.GetString("created_at"), CultureInfo.InvariantCulture);
					}
					statForCriteria = (SystemTime.Now - install).Days;
					break;
			}

			return statForCriteria;
		}

		public enum CriteriaType {
			None,
			TotalSpend,
			AvgIAP,
			LargestIAP,
			DaysSinceInstall
		}
	}
}
