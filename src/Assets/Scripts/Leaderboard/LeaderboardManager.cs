/*
 * Wraps the game's scoreboard web API, where each static request method posts JSON parameters to
 * one endpoint and, on a successful response, parses the body into one of the nested response
 * types before invoking the caller's callback. Responses group boards by Leaderboard.Reference,
 * the part of a board name before its first hyphen. Entity and Leaderboard are both sent as
 * request parameters and mapped back from responses. When a request fails or its body does not
 * parse, the callback is never invoked, so callers cannot rely on always hearing back.
 */
using System.Collections.Generic;

using UnityEngine;

using VelrilixServices;
using VelrilixServices.LitJson;

using Velrilix;
using Velrilix.Library.Web;

public static class LeaderboardManager
{
	const string SCOREBOARD_BASE_URL = "/scoreboard/api/";

	const string POST_SCORE_URL = SCOREBOARD_BASE_URL + "score";
	const string GET_SCORE_URL = SCOREBOARD_BASE_URL + "getscore";
	const string GET_RESULT_URL = SCOREBOARD_BASE_URL + "getresult";
	const string GET_ENTITIES_SCORES_URL = SCOREBOARD_BASE_URL + "get_entities_score";

	public class Entity
	{
		[JsonAlias("entityId")]
		public readonly string EntityId;

		[JsonAlias("data")]
		public readonly string Data;

		[JsonAlias("score")]
		public readonly long Score;

		[JsonAlias("deltaRank")]
		public readonly int DeltaRank;

		[JsonAlias("rank")]
		public int Rank { get; set; }

		public Entity() { }

		/// <summary>
		/// Rank is mutable while the other values are fixed at construction. DeltaRank is always
		/// zero for objects built here.
		/// </summary>
		public Entity(string entityId, string data, long score = 0, int rank = 0)
		{
			EntityId = entityId;
			Data = data;
			Score = score;
			Rank = rank;

			DeltaRank = 0;
		}

		/// <summary>
		/// The copy keeps id, data, score and rank but not DeltaRank. An entity with DeltaRank 3
		/// comes back with 0.
		/// </summary>
		public LeaderboardManager.Entity Clone()
		{
			return new Entity(EntityId, Data, Score, Rank);
		}
	}

	public class Leaderboard
	{
		[JsonAlias("endTime")]
		public readonly long EndTime;

		[JsonAlias("finalValue")]
		public readonly long FinalValue;

		[JsonAlias("name")]
		public readonly string Name;

		[JsonAlias("shardId")]
		public readonly string ShardId;

		[JsonAlias("typeId")]
		public readonly string TypeId;

		[JsonIgnore]
		public string Reference {
			// The name is cut at the first hyphen, so "weekly-eu-3" gives "weekly" and a name with
			// no hyphen is returned whole.
			get { return Name.Split('-')[0]; }
		}

		public Leaderboard() { }

		public Leaderboard(string name, string type, string shard, long end)
		{
			Name = name;
			TypeId = type;
			ShardId = shard;

			// Only the exact string "TIME" stores end as EndTime. Any other type stores it as
			// FinalValue and leaves EndTime at zero.
			if(type == "TIME")
			{
				EndTime = end;
			}
			else
			{
				FinalValue = end;
			}
		}
	}

	public class LeaderboardResult
	{
		[JsonAlias("leaderboard")]
		public readonly Leaderboard Leaderboard;

		[JsonAlias("selfEntity")]
		public readonly Entity Entity;
	}

	public class GetResultsResponse
	{
		[JsonAlias("lastResultTime")]
		public readonly long LastResultTime;

		[JsonAlias("leaderboards")]
		public readonly List<LeaderboardResult> Leaderboards;

		public static GetResultsResponse Parse(string json)
		{
			return JsonMapper.ToObject<GetResultsResponse>(json);
		}
	}

	public class LeaderboardScores
	{
		[JsonAlias("entities")]
		public readonly List<Entity> Entities;

		[JsonAlias("aboveEntities")]
		public readonly List<Entity> AboveEntities;

		[JsonAlias("belowEntities")]
		public readonly List<Entity> BelowEntities;

		[JsonAlias("leaderboard")]
		public readonly Leaderboard Leaderboard;

		[JsonAlias("selfEntity")]
		public Entity SelfEntity { get; set; }

		[JsonAlias("topEntities")]
		public readonly List<Entity> TopEntities;

		/// <summary>
		/// TopEntities is matched by reference, not by contents, and answers with the separately
		/// parsed SelfEntity. Any other list is searched for the signed-in user's id, and a null
		/// list gives null.
		/// </summary>
		public Entity FindSelf(List<Entity> entityList) {
			if (entityList == TopEntities)
				return SelfEntity;
			
			return entityList?.Find(entity => entity.EntityId == AuthenticationStore.UserId);
		}
        
		/// <summary>
		/// Sorts by the server rank and then renumbers from one, closing gaps. Server ranks 5, 2, 9
		/// become 2→1, 5→2, 9→3.
		/// </summary>
		public void RankEntities()
		{
			if(Entities == null) 
			{
				return;
			}
			
			Entities.Sort(delegate(Entity a, Entity b) {
				return a.Rank.CompareTo(b.Rank);
			});

			for(int i = 0; i < Entities.Count; i ++)
			{
				Entities[i].Rank = i + 1;
			}
		}
	}

	public class GetScoresResponse
	{
		[JsonAlias("entityResults")]
		public readonly Dictionary<string, List<LeaderboardScores>> Scores;

		public static GetScoresResponse Parse(string json)
		{
			return JsonMapper.ToObject<GetScoresResponse>(json);
		}

		/// <summary>
		/// Entries without a leaderboard are removed from the stored list itself before keying by
		/// Reference. ToDictionary throws if two boards share a Reference.
		/// </summary>
		public Dictionary<string, LeaderboardScores> GetScoresForEntity(string entityId) {
			if (!Scores.ContainsKey(entityId))
				return null;
			
			Scores[entityId].RemoveAll(scores => scores.Leaderboard == null);
			return Scores[entityId].ToDictionary(scores => scores.Leaderboard.Reference, scores => scores);
		}

		/// <summary>
		/// Returns null when either the entity or the board reference is absent.
		/// </summary>
		public LeaderboardScores GetScoresForBoard(string entityId, string leaderboardReference) {
			var scoresForEntity = GetScoresForEntity(entityId);

			if (scoresForEntity == null || !scoresForEntity.ContainsKey(leaderboardReference))
				return null;

			return scoresForEntity[leaderboardReference];
		}
	}

	public class GetEntityScoresResponse
	{
		[JsonAlias("leaderboardScores")]
		public readonly List<LeaderboardScores> Scores;

		[JsonIgnore]
		public Dictionary<string, LeaderboardScores> ScoresByReference
		{
			get
			{
				// The getter prunes Scores in place and builds a fresh dictionary on each read.
				Scores.RemoveAll(scores => scores.Leaderboard == null);
				return Scores.ToDictionary(scores => scores.Leaderboard.Reference, scores => scores);
			}
		}

		public static GetEntityScoresResponse Parse(string json)
		{
			GetEntityScoresResponse result = JsonMapper.ToObject<GetEntityScoresResponse>(json);

			foreach(var score in result.Scores)
			{
				if(score.Entities != null)
				{
					// The signed-in user is looked up in the full entity list and cloned, so later
					// changes to that listed entry's Rank, such as from RankEntities, do not alter
					// SelfEntity.
					var self = score.FindSelf(score.Entities);
					if(self != null)
					{
						score.SelfEntity = self.Clone();
					}
				}
			}
				
			return result;
		}
	}

	/// <summary>
	/// Fire-and-forget: the response callback is empty, so the caller learns nothing of success or
	/// failure.
	/// </summary>
	public static void SendProgress(List<Leaderboard> leaderboards, Entity entity, bool absolute = false)
	{
		WebController.SendRequest(new WebRequest(POST_SCORE_URL, delegate(WebResponse response, WebRequest reqObject) {
		})
		{
			m_parameters = {
				{ "entity", entity },
				{ "leaderboards", leaderboards },
				{ "absolute", absolute },
			},

			sendType = VelrilixRequestType.Sequential
		});
	}

	/// <summary>
	/// Wraps the multi-board overload for one board and one entity. The callback may receive null
	/// when the server returns no scores for that pair.
	/// </summary>
	public static void GetLeaderboardScores(System.Action<LeaderboardScores> callback, Leaderboard leaderboard, string entityId, int top, int above = 0, int below = 0, bool getUserData = true)
	{
		System.Action<GetScoresResponse> onScores = delegate(GetScoresResponse results) {
			callback(results.GetScoresForBoard(entityId, leaderboard.Reference));
		};
				
		var leaderboards = new List<Leaderboard>() { leaderboard };

		GetLeaderboardScores(onScores, leaderboards, new List<string>() { entityId }, top, above, below, getUserData);
	}

	public static void GetLeaderboardScores(System.Action<GetScoresResponse> callback, List<Leaderboard> leaderboards, List<string> entityIds, int top, int above = 0, int below = 0, bool getUserData = true)
	{
		// A null id list defaults to just the signed-in user.
		if (entityIds == null)
			entityIds = new List<string>() { AuthenticationStore.UserId };
		
		// The callback runs only on a successful response whose body parses. Otherwise a parse
		// failure is logged and a failed response is silently dropped.
		WebController.SendRequest(new WebRequest(GET_SCORE_URL, delegate(WebResponse response, WebRequest reqObject) {
			if(response.Success)
			{
				GetScoresResponse responseJson = GetScoresResponse.Parse(response.ResponseText);
				if(responseJson != null)
				{
					callback(responseJson);
				}
				else
					VelrilixLogger.Error("Get Scores response parsing error: " + response.ResponseText);
			}
		})
		{
			m_parameters = {
				{ "above", above },
				{ "below", below },
				{ "top", top},
				{ "entityIDs", entityIds },
				{ "leaderboards", leaderboards },
				{ "userData", getUserData }
			},

			sendType = VelrilixRequestType.Sequential
		});
	}

	/// <summary>
	/// Unlike GetLeaderboardScores, a null entityIds is passed to the server as is. Parsing fills
	/// each board's SelfEntity from its entity list.
	/// </summary>
	public static void GetLeaderboardEntityScores(System.Action<GetEntityScoresResponse> callback, List<Leaderboard> leaderboards, int top, List<string> entityIds, bool getUserData = true)
	{
		WebController.SendRequest(new WebRequest(GET_ENTITIES_SCORES_URL, delegate(WebResponse response, WebRequest reqObject) {
			if(response.Success)
			{
				GetEntityScoresResponse responseJson = GetEntityScoresResponse.Parse(response.ResponseText);
				if(responseJson != null)
				{
					callback(responseJson);
				}
				else
					VelrilixLogger.Error("Get Entities Scores response parsing error: " + response.ResponseText);
			}
		})
		{
			m_parameters = {
				{ "top", top},
				{ "entityIDs", entityIds },
				{ "leaderboards", leaderboards },
				{ "userData", getUserData }
			},

			sendType = VelrilixRequestType.Sequential
		});
	}

	public static void GetLeaderboardResults(System.Action<GetResultsResponse> callback, long lastResultTime, List<string> entityIds = null)
	{
		// The signed-in user's id is appended to the caller's own list, which therefore grows on
		// each call that reuses it.
		if (entityIds == null)
			entityIds = new List<string>();
		entityIds.Add(AuthenticationStore.UserId);

		WebController.SendRequest(new WebRequest(GET_RESULT_URL, delegate(WebResponse response, WebRequest reqObject) {
			if(response.Success)
			{
				GetResultsResponse responseJson = GetResultsResponse.Parse(response.ResponseText);
				if(responseJson != null)
				{
					callback(responseJson);
				}
				else
					VelrilixLogger.Error("Leaderboard result response parsing error: " + response.ResponseText);
			}
		})
		{
			// lastResultTime is passed through unchanged, and the response's LastResultTime can be
			// fed into the next call.
			m_parameters = {
				{ "lastResultTime", lastResultTime },
				{ "entityIDs", entityIds },
			},

			sendType = VelrilixRequestType.Sequential
		});
	}
}
