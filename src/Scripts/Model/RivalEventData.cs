using System;
using System.Linq;
using VelrilixServices.LitJson;

namespace Model {
	/// <summary>A class representing rival event data.</summary>
	public class RivalEventData {
		[JsonAlias("match_duration_mins")]
		public readonly int MatchDurationMins;
		[JsonAlias("bounties")]
		public readonly RivalEventBounty[] Bounties;

		public RivalEventData() {
		}

		/// <summary>
		/// MatchmakingEndTime is a settable property, unlike the readonly fields, so it can change
		/// after loading.
		/// </summary>
		public RivalEventData(DateTime matchmakingEndTime, int matchDurationMins, RivalEventBounty[] bounties) {
			MatchmakingEndTime = matchmakingEndTime;
			MatchDurationMins = matchDurationMins;
			Bounties = bounties;
		}

		[JsonAlias("matchmaking_end_time")]
		public DateTime MatchmakingEndTime { get; set; }

		[JsonIgnore]
		public TimeSpan MatchDuration => new TimeSpan(0, MatchDurationMins, 0);

		public RivalEventBounty GetBountyOfLevel(int level) {
			// multiple bounties of the same level are allowed, so just pick the first bounty we find with the specified level.
			var foundBounties = Bounties.AsList().FindAll(bounty => bounty.BountyLevel == level);
			if (foundBounties.IsEmpty()) {
				return null;
			}

			return foundBounties.First();
		}
	}
}
