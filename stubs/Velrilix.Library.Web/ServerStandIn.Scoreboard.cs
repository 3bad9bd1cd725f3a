// Stand-in for the game's server, scoreboard part (/scoreboard/api): each board (by name and shard) keeps the scores
// posted to it, ranked by score (highest first, ties by entity id).
//
//   POST score {entity, leaderboards, absolute} -> 200 {}: adds the entity's score to each board (sets it if absolute).
//   POST getscore {entityIDs, leaderboards, top, above, below, userData}
//        -> 200 {"entityResults": {entityId: [scores of each board]}}
//   POST get_entities_score {entityIDs, leaderboards, top, userData} -> 200 {"leaderboardScores": [scores of each board]}
//        where the scores of a board are {"leaderboard", "topEntities" (the first `top`), "entities" (those of
//        entityIDs on the board), "aboveEntities"/"belowEntities" (the `above`/`below` next to the entity),
//        "selfEntity"}; each entity {"entityId", "data" (left out unless userData), "score", "deltaRank", "rank"}.
//   POST getresult {lastResultTime, entityIDs} -> 200 {"lastResultTime", "leaderboards": [{"leaderboard", "selfEntity"}]}:
//        the final place of each entity on each timed board that ended after lastResultTime (seconds since epoch).
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Velrilix.Library.Web
{
	public static partial class ServerStandIn
	{
		private class Board
		{
			public JObject Leaderboard;
			public Dictionary<string, Score> Scores = new Dictionary<string, Score>();
		}

		private class Score
		{
			public string EntityId;
			public string Data;
			public long Value;
		}

		private static void PostScore(Call call)
		{
			var entity = call.Body["entity"] as JObject;
			string entityId = entity == null ? null : (string)entity["entityId"];
			if (entityId == null)
			{
				Reply(call, 400, new JObject { { "error", "missing_entity" } });
				return;
			}
			bool absolute = (bool?)call.Body["absolute"] ?? false;
			foreach (var board in BoardsOf(call))
			{
				Score score;
				if (!board.Scores.TryGetValue(entityId, out score))
				{
					score = board.Scores[entityId] = new Score { EntityId = entityId };
				}
				long posted = (long?)entity["score"] ?? 0;
				score.Value = absolute ? posted : score.Value + posted;
				score.Data = (string)entity["data"] ?? score.Data;
			}
			Reply(call, 200, new JObject());
		}

		private static void GetScores(Call call)
		{
			var results = new JObject();
			var boards = BoardsOf(call);
			foreach (string entityId in StringsOf(call.Body["entityIDs"]))
			{
				results[entityId] = new JArray(boards.Select(board => ScoresOf(call, board, entityId, new List<string> { entityId })));
			}
			Reply(call, 200, new JObject { { "entityResults", results } });
		}

		private static void GetEntitiesScores(Call call)
		{
			string self = call.Caller == null ? null : call.Caller.Id;
			var entityIds = StringsOf(call.Body["entityIDs"]);
			var scores = BoardsOf(call).Select(board => ScoresOf(call, board, self, entityIds));
			Reply(call, 200, new JObject { { "leaderboardScores", new JArray(scores) } });
		}

		private static void GetResults(Call call)
		{
			long lastResultTime = (long?)call.Body["lastResultTime"] ?? 0;
			long now = NowSeconds;
			var results = new JArray();
			foreach (var board in state.Boards.Values)
			{
				long endTime = (long?)board.Leaderboard["endTime"] ?? 0;
				if ((string)board.Leaderboard["typeId"] != "TIME" || endTime > now || endTime <= lastResultTime)
				{
					continue;
				}
				var ranked = Ranked(board);
				foreach (string entityId in StringsOf(call.Body["entityIDs"]))
				{
					int index = ranked.FindIndex(score => score.EntityId == entityId);
					if (index >= 0)
					{
						results.Add(new JObject { { "leaderboard", board.Leaderboard }, { "selfEntity", EntityJson(ranked[index], index + 1, true) } });
					}
				}
			}
			Reply(call, 200, new JObject { { "lastResultTime", now }, { "leaderboards", results } });
		}

		// The boards a request names, made on first mention; each keeps the latest description it was sent with.
		private static List<Board> BoardsOf(Call call)
		{
			var boards = new List<Board>();
			foreach (var leaderboard in (call.Body["leaderboards"] as JArray ?? new JArray()).OfType<JObject>())
			{
				string key = (string)leaderboard["name"] + "|" + (string)leaderboard["shardId"];
				Board board;
				if (!state.Boards.TryGetValue(key, out board))
				{
					board = state.Boards[key] = new Board();
				}
				board.Leaderboard = leaderboard;
				boards.Add(board);
			}
			return boards;
		}

		private static JObject ScoresOf(Call call, Board board, string selfId, List<string> entityIds)
		{
			int top = (int?)call.Body["top"] ?? 0;
			int above = (int?)call.Body["above"] ?? 0;
			int below = (int?)call.Body["below"] ?? 0;
			bool userData = (bool?)call.Body["userData"] ?? true;

			var ranked = Ranked(board);
			Func<int, JObject> at = index => EntityJson(ranked[index], index + 1, userData);
			int self = ranked.FindIndex(score => score.EntityId == selfId);

			var result = new JObject
			{
				{ "leaderboard", board.Leaderboard },
				{ "topEntities", new JArray(Enumerable.Range(0, Math.Min(top, ranked.Count)).Select(at)) },
				{ "entities", new JArray(Enumerable.Range(0, ranked.Count).Where(index => entityIds.Contains(ranked[index].EntityId)).Select(at)) },
				{ "aboveEntities", new JArray(self < 0 ? new JObject[0] : Enumerable.Range(Math.Max(0, self - above), self - Math.Max(0, self - above)).Select(at)) },
				{ "belowEntities", new JArray(self < 0 ? new JObject[0] : Enumerable.Range(self + 1, Math.Min(below, ranked.Count - self - 1)).Select(at)) }
			};
			result["selfEntity"] = self < 0 ? JValue.CreateNull() : at(self);
			return result;
		}

		private static List<Score> Ranked(Board board)
		{
			return board.Scores.Values.OrderByDescending(score => score.Value).ThenBy(score => score.EntityId, StringComparer.Ordinal).ToList();
		}

		private static JObject EntityJson(Score score, int rank, bool userData)
		{
			var entity = new JObject { { "entityId", score.EntityId }, { "score", score.Value }, { "deltaRank", 0 }, { "rank", rank } };
			if (userData)
			{
				entity["data"] = score.Data;
			}
			return entity;
		}

		private static List<string> StringsOf(JToken array)
		{
			return (array as JArray ?? new JArray()).Select(value => (string)value).Where(value => value != null).ToList();
		}
	}
}
