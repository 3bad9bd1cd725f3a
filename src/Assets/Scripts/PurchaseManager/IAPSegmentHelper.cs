using System.Collections.Generic;
using Model;

public static class IAPSegmentHelper
{
	// The shop segment the player is in: of the enabled segments whose every criterion the player's stats fulfil,
	// the one of first priority (lowest number). Null when none applies.
	public static IAPSegment GetSegmentForShop(PlayerStats stats)
	{
		List<IAPSegment> qualifying = IAPSegmentStore.All(segment => segment.Enabled &&
			(segment.SegmentCriteria == null || System.Array.TrueForAll(segment.SegmentCriteria, criteria => criteria.FulfillsCriteria(stats))));
		return qualifying.Count == 0 ? null : qualifying.MinItem(segment => segment.Priority);
	}
}
