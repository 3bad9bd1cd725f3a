/*
 * Each call builds a WebRequest for one of three endpoints under /leagues/api/, puts its arguments
 * into the request parameters and sends it through WebController; the response arrives in a
 * callback. SendEntity reports only whether the request succeeded, while GetLeague and GetEntities
 * parse the response body as JSON through Answer. The nested classes mirror the server's JSON, and
 * their aliases name the JSON fields.
 */
using System;
using System.Collections.Generic;
using Velrilix.Library.Web;
using VelrilixServices.LitJson;

/*
 * The game server's leagues: the player's entity (score and display data) in the active league, the league's
 * current season with the player's tier and latest place, and the entities around the player in their bucket.
 */
public static class LeaguesManager {
  const string BASE_URL = "/leagues/api/";
  const string SEND_ENTITY_URL = BASE_URL + "entity";
  const string GET_LEAGUE_URL = BASE_URL + "league";
  const string GET_ENTITIES_URL = BASE_URL + "entities";

  public class Entity {
    [JsonAlias("entityId")] public readonly string EntityId;
    [JsonAlias("data")] public readonly string EntityData;
    [JsonAlias("points")] public readonly long Points;
    /// <summary>
    /// Filled only from the server's JSON; the constructor leaves it at 0.
    /// </summary>
    [JsonAlias("rank")] public readonly int Rank;
    [JsonAlias("primaryReward")] public readonly int PrimaryReward;

    public Entity() { }

    public Entity(string entityId, string entityData, long points, int primaryReward) {
      EntityId = entityId;
      EntityData = entityData;
      Points = points;
      PrimaryReward = primaryReward;
    }
  }

  public class TierInfo {
    [JsonAlias("name")] public readonly string Name;
    [JsonAlias("index")] public readonly int Index;
    [JsonAlias("bucketCapacity")] public readonly int BucketCapacity;
    [JsonAlias("strategyOptions")] public readonly Dictionary<string, string> StrategyOptions;
  }

  public class LeagueInfo {
    [JsonAlias("id")] public readonly string Id;
    // End of the season asked for, in seconds since the epoch.
    [JsonAlias("curEndTime")] public readonly long CurEndTime;
    [JsonAlias("tiers")] public readonly List<TierInfo> Tiers;

    public TierInfo GetTierByIndex(int index) {
      // Null when the league has no tiers or none has this index.
      return Tiers == null ? null : Tiers.Find(tier => tier.Index == index);
    }
  }

  public class LeagueResponse {
    [JsonAlias("league")] public readonly LeagueInfo League;
    [JsonAlias("tier")] public readonly TierInfo Tier;
    [JsonAlias("latestRank")] public readonly long LatestRank;
    [JsonAlias("latestScore")] public readonly long LatestScore;
  }

  public class LeagueEntitiesResponse {
    [JsonAlias("aboveEntities")] public readonly List<Entity> AboveEntities;
    [JsonAlias("selfEntity")] public readonly Entity SelfEntity;
    [JsonAlias("belowEntities")] public readonly List<Entity> BelowEntities;
    [JsonAlias("totalEntityNumber")] public readonly long TotalEntityNumber;
  }

  public class LeagueEntitiesRequest {
    [JsonAlias("maxEntitiesAbove")] public readonly int MaxEntitiesAbove;
    [JsonAlias("maxEntitiesBelow")] public readonly int MaxEntitiesBelow;
    [JsonAlias("offset")] public readonly int Offset;
    [JsonAlias("entityId")] public readonly string SelfEntityId;
    [JsonAlias("leagueId")] public readonly string LeagueId;
    [JsonAlias("previousSeason")] public readonly bool PreviousSeason;
    [JsonAlias("includeTotalEntityCount")] public readonly bool IncludeTotalEntityCount;

    public LeagueEntitiesRequest(int maxEntitiesAbove, int maxEntitiesBelow, int offset, string selfEntityId, string leagueId, bool previousSeason, bool includeTotalEntityCount) {
      MaxEntitiesAbove = maxEntitiesAbove;
      MaxEntitiesBelow = maxEntitiesBelow;
      Offset = offset;
      SelfEntityId = selfEntityId;
      LeagueId = leagueId;
      PreviousSeason = previousSeason;
      IncludeTotalEntityCount = includeTotalEntityCount;
    }
  }

  // Adds the entity's points to its score in the active league (placing it in a bucket the first time).
  public static void SendEntity(Entity entity, Action<bool> onComplete) {
    // onComplete may be null; it gets only whether the request succeeded.
    var request = new WebRequest(SEND_ENTITY_URL, (response, _) => {
      if (onComplete != null) {
        onComplete(response.Success);
      }
    });
    // The whole entity goes in as one parameter named entity.
    request.m_parameters["entity"] = entity;
    WebController.SendRequest(request);
  }

  /// <summary>
  /// leagueReference is sent as leagueId; previousSeason defaults to false, asking for the current
  /// season.
  /// </summary>
  public static void GetLeague(string leagueReference, string entityId, Action<LeagueResponse> onSuccess, Action onFail, bool previousSeason = false) {
    var request = new WebRequest(GET_LEAGUE_URL, (response, _) => Answer(response, onSuccess, onFail));
    request.m_parameters["leagueId"] = leagueReference;
    request.m_parameters["entityId"] = entityId;
    request.m_parameters["previousSeason"] = previousSeason;
    WebController.SendRequest(request);
  }

  public static void GetEntities(LeagueEntitiesRequest entitiesRequest, Action<LeagueEntitiesResponse> onSuccess, Action onFail) {
    var request = new WebRequest(GET_ENTITIES_URL, (response, _) => Answer(response, onSuccess, onFail));
    // The request object goes in whole, under the parameter name request.
    request.m_parameters["request"] = entitiesRequest;
    WebController.SendRequest(request);
  }

  /// <summary>
  /// A failed request, a body that throws JsonException and a body that maps to null all end in
  /// onFail; only a parsed object reaches onSuccess.
  /// </summary>
  static void Answer<T>(WebResponse response, Action<T> onSuccess, Action onFail) where T : class {
    T parsed = null;
    if (response.Success) {
      try {
        parsed = JsonMapper.ToObject<T>(response.ResponseText);
      }
      catch (JsonException) {
      }
    }

    if (parsed != null) {
      // onSuccess is called without a null check, so callers must pass one; onFail may be null.
      onSuccess(parsed);
    }
    else if (onFail != null) {
      onFail();
    }
  }
}
