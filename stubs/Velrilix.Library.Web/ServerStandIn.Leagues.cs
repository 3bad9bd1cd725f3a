// Stand-in for the game's server, leagues part (/leagues/api). The leagues are those of the reference data the game
// ships (the "league" depot of Resources/refData, which the server shares with the game): seasons start at a league's
// init_time and last season_duration_seconds; a player joins the active league (the first that is not a debug one)
// in the tier their last season earned, in a bucket of BUCKET_CAPACITY players of that tier. At a season's end the
// top PROMOTE_PERCENT of a bucket go up a tier and the bottom DEMOTE_PERCENT down (none past the top or bottom tier).
//
//   POST entity {entity: {entityId, data, points}} -> 200 {}: adds the points to the player's score this season of
//        the active league (joining it the first time); 404 when the reference data has no league.
//   POST league {leagueId, entityId, previousSeason} -> 200 {"league": {"id", "curEndTime", "tiers"}, "tier",
//        "latestRank", "latestScore"} for the current (or previous) season; a tier is {"name", "index",
//        "bucketCapacity", "strategyOptions": {"RANK_PERCENTAGE_STRATEGY_TOP", "RANK_PERCENTAGE_STRATEGY_BOTTOM"}};
//        latestRank is -1 for a player not in the season. 404 for an unknown league.
//   POST entities {request: {maxEntitiesAbove, maxEntitiesBelow, entityId, leagueId, previousSeason}} -> 200
//        {"aboveEntities", "selfEntity", "belowEntities", "totalEntityNumber"}: the player's bucket, ranked by points;
//        each entity {"entityId", "data", "points", "rank", "primaryReward"}.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Velrilix.Library.Web
{
	public static partial class ServerStandIn
	{
		private const int BUCKET_CAPACITY = 50;
		private const int PROMOTE_PERCENT = 20;
		private const int DEMOTE_PERCENT = 20;

		private class Standing
		{
			public string EntityId;
			public string Data;
			public long Points;
			public int Tier;
			public int Bucket;
		}

		// The standings of one season of one league, by entity id.
		private class Season
		{
			public Dictionary<string, Standing> Standings = new Dictionary<string, Standing>();
		}

		private static void SendLeagueEntity(Call call)
		{
			var entity = call.Body["entity"] as JObject;
			string entityId = entity == null ? null : (string)entity["entityId"];
			var league = Leagues().FirstOrDefault(candidate => !((bool?)candidate["is_debug"] ?? false));
			if (entityId == null || league == null)
			{
				Reply(call, entityId == null ? 400 : 404, new JObject { { "error", entityId == null ? "missing_entity" : "no_active_league" } });
				return;
			}
			long season = SeasonIndex(league, 0);
			var standing = StandingOf(league, season, entityId);
			if (standing == null)
			{
				int tier = TierEarned(league, season, entityId);
				standing = new Standing { EntityId = entityId, Tier = tier, Bucket = SeasonOf(league, season).Standings.Values.Count(other => other.Tier == tier) / BUCKET_CAPACITY };
				SeasonOf(league, season).Standings[entityId] = standing;
			}
			standing.Points += (long?)entity["points"] ?? 0;
			standing.Data = (string)entity["data"] ?? standing.Data;
			Reply(call, 200, new JObject());
		}

		private static void GetLeague(Call call)
		{
			var league = LeagueNamed((string)call.Body["leagueId"]);
			if (league == null)
			{
				Reply(call, 404, new JObject { { "error", "unknown_league" } });
				return;
			}
			string entityId = (string)call.Body["entityId"];
			long season = SeasonIndex(league, (bool?)call.Body["previousSeason"] == true ? -1 : 0);
			var standing = StandingOf(league, season, entityId);
			int tier = standing == null ? TierEarned(league, season, entityId) : standing.Tier;
			var tiers = TiersOf(league);

			Reply(call, 200, new JObject
			{
				{ "league", new JObject { { "id", (string)league["reference"] }, { "curEndTime", SeasonEnd(league, season) }, { "tiers", new JArray(tiers.Select(index => TierJson(league, index))) } } },
				{ "tier", TierJson(league, tier) },
				{ "latestRank", standing == null ? -1 : BucketOf(league, season, standing).IndexOf(standing) + 1 },
				{ "latestScore", standing == null ? 0 : standing.Points }
			});
		}

		private static void GetLeagueEntities(Call call)
		{
			var request = call.Body["request"] as JObject ?? new JObject();
			var league = LeagueNamed((string)request["leagueId"]);
			if (league == null)
			{
				Reply(call, 404, new JObject { { "error", "unknown_league" } });
				return;
			}
			long season = SeasonIndex(league, (bool?)request["previousSeason"] == true ? -1 : 0);
			var standing = StandingOf(league, season, (string)request["entityId"]);
			var bucket = standing == null ? new List<Standing>() : BucketOf(league, season, standing);
			int self = bucket.IndexOf(standing);
			int above = Math.Min((int?)request["maxEntitiesAbove"] ?? 0, Math.Max(self, 0));
			int below = self < 0 ? 0 : Math.Min((int?)request["maxEntitiesBelow"] ?? 0, bucket.Count - self - 1);
			Func<int, JObject> at = index => new JObject
			{
				{ "entityId", bucket[index].EntityId }, { "data", bucket[index].Data }, { "points", bucket[index].Points }, { "rank", index + 1 }, { "primaryReward", 0 }
			};

			Reply(call, 200, new JObject
			{
				{ "aboveEntities", new JArray(Enumerable.Range(self - above, above).Select(at)) },
				{ "selfEntity", self < 0 ? JValue.CreateNull() : at(self) },
				{ "belowEntities", new JArray(Enumerable.Range(self + 1, below).Select(at)) },
				{ "totalEntityNumber", bucket.Count }
			});
		}

		// The documents of the shipped reference data's league depot ("league<version>"), leaving out inactive ones.
		private static List<JObject> Leagues()
		{
			var refData = Resources.Load("refData") as TextAsset;
			var depots = refData == null ? new JObject()
				: JsonConvert.DeserializeObject<JObject>(refData.text, new JsonSerializerSettings { DateParseHandling = DateParseHandling.None });
			var depot = depots.Properties().FirstOrDefault(property => Regex.IsMatch(property.Name, @"^league\d"));
			var entities = depot == null ? new JArray() : depot.Value["entities"] as JArray ?? new JArray();
			return entities.Select(entity => entity["document"] as JObject)
				.Where(document => document != null && ((bool?)document["active"] ?? true)).ToList();
		}

		private static JObject LeagueNamed(string reference)
		{
			return Leagues().FirstOrDefault(league => (string)league["reference"] == reference);
		}

		private static List<int> TiersOf(JObject league)
		{
			return (league["tiers"] as JArray ?? new JArray()).Select(tier => (int?)tier["index"] ?? 0).OrderBy(index => index).ToList();
		}

		private static JObject TierJson(JObject league, int index)
		{
			var tiers = TiersOf(league);
			var tier = (league["tiers"] as JArray ?? new JArray()).FirstOrDefault(candidate => ((int?)candidate["index"] ?? 0) == index);
			return new JObject
			{
				{ "name", tier == null ? null : (string)tier["reference"] },
				{ "index", index },
				{ "bucketCapacity", BUCKET_CAPACITY },
				{ "strategyOptions", new JObject
					{
						{ "RANK_PERCENTAGE_STRATEGY_TOP", (tiers.Count > 0 && index < tiers.Max() ? PROMOTE_PERCENT : 0).ToString() },
						{ "RANK_PERCENTAGE_STRATEGY_BOTTOM", (tiers.Count > 0 && index > tiers.Min() ? DEMOTE_PERCENT : 0).ToString() }
					}
				}
			};
		}

		// The season now (offset 0) or the one before (-1), counted from the league's init_time.
		private static long SeasonIndex(JObject league, int offset)
		{
			long elapsed = NowSeconds - SeasonStart(league);
			return Math.Max(0, elapsed) / SeasonSeconds(league) + offset;
		}

		private static long SeasonEnd(JObject league, long season)
		{
			return SeasonStart(league) + (season + 1) * SeasonSeconds(league);
		}

		private static long SeasonStart(JObject league)
		{
			DateTimeOffset initTime;
			return DateTimeOffset.TryParse((string)league["init_time"], CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out initTime)
				? initTime.ToUnixTimeSeconds() : 0;
		}

		private static long SeasonSeconds(JObject league)
		{
			return Math.Max(1, (long?)league["season_duration_seconds"] ?? 7 * 24 * 60 * 60);
		}

		private static Season SeasonOf(JObject league, long season)
		{
			string key = (string)league["reference"] + "#" + season;
			Season standings;
			if (!state.Seasons.TryGetValue(key, out standings))
			{
				standings = state.Seasons[key] = new Season();
			}
			return standings;
		}

		private static Standing StandingOf(JObject league, long season, string entityId)
		{
			Standing standing;
			return entityId != null && season >= 0 && SeasonOf(league, season).Standings.TryGetValue(entityId, out standing) ? standing : null;
		}

		private static List<Standing> BucketOf(JObject league, long season, Standing member)
		{
			return SeasonOf(league, season).Standings.Values.Where(other => other.Tier == member.Tier && other.Bucket == member.Bucket)
				.OrderByDescending(other => other.Points).ThenBy(other => other.EntityId, StringComparer.Ordinal).ToList();
		}

		// The tier a player starts a season in: the lowest, or where their place in the season before took them.
		private static int TierEarned(JObject league, long season, string entityId)
		{
			var tiers = TiersOf(league);
			int lowest = tiers.Count == 0 ? 0 : tiers.Min();
			var last = StandingOf(league, season - 1, entityId);
			if (last == null)
			{
				return lowest;
			}
			var bucket = BucketOf(league, season - 1, last);
			int rank = bucket.IndexOf(last) + 1;
			if (rank <= bucket.Count * PROMOTE_PERCENT / 100 && tiers.Contains(last.Tier + 1))
			{
				return last.Tier + 1;
			}
			if (rank > bucket.Count - bucket.Count * DEMOTE_PERCENT / 100 && tiers.Contains(last.Tier - 1))
			{
				return last.Tier - 1;
			}
			return last.Tier;
		}
	}
}
