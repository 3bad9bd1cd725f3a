/*
 * Connects the game's leaderboard definitions to LeaderboardManager. Score submissions go only to
 * leaderboards that match the objective and entity kind and are still running. Score fetches for
 * the player and friends are stored in static dictionaries and raise update events.
 * CheckForRewards requests results since the last stored check and turns ranks into mailbox
 * rewards, or hands unknown leaderboards to collection events. Player metadata travels as
 * EntityData JSON.
 */
using System.Collections.Generic;
using VelrilixServices.LitJson;

public static class LeaderboardHelper {

  /// <summary>
  /// JsonAlias maps the short JSON keys onto these read-only fields when JsonMapper reads or writes
  /// them.
  /// </summary>
  public class EntityData {
    [JsonAlias("name")]
    public readonly string Name;

    [JsonAlias("fbid")]
    public readonly string FbId;

    [JsonAlias("league_tier")]
    public readonly string LeagueTier;

    [JsonAlias("hat")]
    public readonly string AvatarHat;

    [JsonAlias("frame")]
    public readonly string AvatarFrame;

    [JsonAlias("stamp")]
    public readonly string ScoreboardStamp;

    public EntityData() { }

    public EntityData(string name, string fbId, string leagueTier = null, string hat = null, string frame = null, string stamp = null) {
      Name = name;
      FbId = fbId;
      LeagueTier = leagueTier;

      AvatarHat = hat;
      AvatarFrame = frame;
      ScoreboardStamp = stamp;
    }

    /// <summary>
    /// Null or empty JSON yields an instance with every field null, without calling the mapper.
    /// </summary>
    public static EntityData Parse(string json) {
      return string.IsNullOrEmpty(json) ? new EntityData() : JsonMapper.ToObject<EntityData>(json);
    }

    public static EntityData DefaultData() {
      return new EntityData(TranslationStore.Get("default_player_name"), string.Empty, null);
    }

    /// <summary>
    /// Captures the local player: name, Facebook credential as the id, latest league tier reference
    /// (null if none) and the equipped cosmetic reference for each slot.
    /// </summary>
    public static EntityData SelfData() {
      var recentTier = LeaguesHelper.MostRecentTier;
      var mostRecentTierReference = recentTier == null ? null : recentTier.Reference;

      return new EntityData(AuthenticationStore.UserName, AuthenticationStore.CredentialFor(FacebookManager.AuthProvider), mostRecentTierReference,
                            Model.EquippedItems.GetEquippedItemRef(Model.EquippableItem.Slots.Hat),
                            Model.EquippedItems.GetEquippedItemRef(Model.EquippableItem.Slots.Frame),
                            Model.EquippedItems.GetEquippedItemRef(Model.EquippableItem.Slots.Stamp));
    }

    public string AsJson() {
      return JsonMapper.ToJson(this);
    }

    public Model.LeagueTier GetLeagueTier() {
      return LeaguesHelper.GetActiveLeague().GetTierByReference(LeagueTier);
    }

  }
  public static Dictionary<string, LeaderboardManager.LeaderboardScores> LeaderboardScores { get; set; }

  public static Dictionary<string, LeaderboardManager.LeaderboardScores> MillionDollarWinners { get; set; }

  public static int MaxEntries {
    get { return SettingsStore.GetInt("leaderboard_max_entry_count"); }
  }

  private const string LAST_RESULTS_CHECK = "last_leaderboard_check";

  /// <summary>
  /// Server time of the last CheckForRewards request. It becomes the stored check time only when
  /// ProcessLeaderboardResults runs, so results are requested from the older time until a response
  /// is processed.
  /// </summary>
  private static long lastUpdateRequestTime = 0;

  /// <summary>
  /// Does nothing without authentication and server time. It sends the player's own entity only to
  /// user-id leaderboards for this objective; an empty match list sends nothing.
  /// </summary>
  public static void SendProgressSelf(string objective, int score, bool absolute = false) {
    if (!AuthenticationStore.IsAuthenticated || !SystemTime.HasServerTime) {
      return;
    }

    var toSend = GetLeaderboardsForObjective(objective, true);

    if (toSend.IsEmpty()) {
      return;
    }

    LeaderboardManager.SendProgress(toSend, SelfEntity(score), absolute);
	}

  /// <summary>
  /// Targets leaderboards whose EntityIsUserId is false and sends the given id, data and score as
  /// the entity.
  /// </summary>
  public static void SendProgressAbstractEntity(string objective, int score, string entityId, string data = "", bool absolute = false) {
    if (!AuthenticationStore.IsAuthenticated || !SystemTime.HasServerTime) {
      return;
    }

    var toSend = GetLeaderboardsForObjective(objective, false);

    if (toSend.IsEmpty()) {
      return;
    }

    LeaderboardManager.Entity entity = new LeaderboardManager.Entity(entityId, data, score);
    LeaderboardManager.SendProgress(toSend, entity, absolute);
  }

  /// <summary>
  /// The list goes to EventHelper.GetActiveEventLeaderboards before the empty check. Scores are
  /// then requested for the user id followed by any Facebook friend ids, capped at MaxEntries.
  /// </summary>
  public static void UpdateLeaderboardScores() {
    var leaderboards = GetActiveLeaderboards(global::Model.Leaderboard.FetchGroups.Regular);
    EventHelper.GetActiveEventLeaderboards(leaderboards);

    if (leaderboards.IsEmpty()) {
      return;
    }

    var friendIds = FriendManager.GetFriendIds("facebook");
    var ids = new List<string> { AuthenticationStore.UserId };
    if (!friendIds.IsEmpty()) {
      ids.AddRange(friendIds);
    }

    LeaderboardManager.GetLeaderboardEntityScores(OnUpdateLeaderboardResponse, leaderboards, MaxEntries, ids);
  }

  public static void UpdateMillionDollarWinners() {
    var leaderboards = GetActiveLeaderboards(global::Model.Leaderboard.FetchGroups.MillionDollarWinners);

    if (leaderboards.IsEmpty()) {
      return;
    }

    var ids = new List<string> { AuthenticationStore.UserId };
    LeaderboardManager.GetLeaderboardEntityScores(OnUpdateMillionDollarWinnersResponse, leaderboards, SettingsStore.GetInt("million_dollar_winners_loaded"), ids);
  }

  /// <summary>
  /// Records the request time first, then asks for results since the stored check time, using 0
  /// when none is stored.
  /// </summary>
  public static void CheckForRewards() {
    if (!SystemTime.HasServerTime) {
      return;
    }

    lastUpdateRequestTime = SystemTime.Now.SecondsSinceEpoch();

    LeaderboardManager.GetLeaderboardResults(ProcessLeaderboardResults, UserDataStore.GetLong(LAST_RESULTS_CHECK, 0), new List<string> { "team_a", "team_b" });
  }

  /// <summary>
  /// A leaderboard qualifies when the objective matches, EntityIsUserId equals self, and it either
  /// has a positive Interval or ends after now. Each one is converted with the fixed shard_1
  /// argument.
  /// </summary>
  private static List<LeaderboardManager.Leaderboard> GetLeaderboardsForObjective(string objective, bool self) {
    var leaderboards = LeaderboardStore.All((leaderboard) => {
      return objective == leaderboard.Objective && leaderboard.EntityIsUserId == self &&
      (leaderboard.Interval > 0 || leaderboard.EndTime > SystemTime.Now);
    });

    return leaderboards.Map((leaderboard) => leaderboard.GetSendableLeaderboard("shard_1"));
  }

  private static List<LeaderboardManager.Leaderboard> GetActiveLeaderboards(global::Model.Leaderboard.FetchGroups fetchGroup) {
    var leaderboards = LeaderboardStore.All((leaderboard) => {
      return leaderboard.EntityIsUserId && (leaderboard.Interval > 0 || leaderboard.EndTime > SystemTime.Now) && leaderboard.FetchGroup == fetchGroup;
    });

    return leaderboards.Map((leaderboard) => leaderboard.GetSendableLeaderboard("shard_1"));
  }

  /// <summary>
  /// All changes happen inside one Transaction committed at the end. An unknown reference is
  /// offered to each collection event until one reports handling it. While leagues are enabled,
  /// known leaderboards add no mailbox reward here.
  /// </summary>
  private static void ProcessLeaderboardResults(LeaderboardManager.GetResultsResponse response) {
    if (!SystemTime.HasServerTime) {
      return;
    }

    using (var commit = new Transaction()) {
      foreach (var leaderboardResult in response.Leaderboards) {
        var leaderboard = LeaderboardStore.Get(leaderboardResult.Leaderboard.Reference);

        if (leaderboard == null) {
          foreach (var collectionEvent in CollectionEventStore.All()) {
            if (collectionEvent.ProcessLeaderboardResult(leaderboardResult)) {
              break;
            }
          }

          continue;
        }

        if (FeatureStore.Get("leagues").Enabled) {
          // Handled by CollectionEvent.ProcessLeaderboardResult
          continue;
        }

        var reward = leaderboard.RewardForRank(leaderboardResult.Entity.Rank);
        if (reward != null) {
          MailboxMessageStore.AddNewMessage(global::Model.MailboxMessage.NewLeaderboardReward(reward.ItemReference, reward.Amount, leaderboard.Name, leaderboardResult.Entity.Rank));
        }
      }

      // Saved even when no reward was found, so the next check starts from this request's time.
      UserDataStore.Set(LAST_RESULTS_CHECK, lastUpdateRequestTime);

      commit.Commit();
    }
  }

  /// <summary>
  /// The id is the user id, and the data is the current SelfData as JSON; score and rank default to
  /// 0.
  /// </summary>
  public static LeaderboardManager.Entity SelfEntity(int score = 0, int rank = 0) {
    return new LeaderboardManager.Entity(AuthenticationStore.UserId, EntityData.SelfData().AsJson(), score, rank);
  }

  private static void OnUpdateLeaderboardResponse(LeaderboardManager.GetEntityScoresResponse response) {
    LeaderboardScores = response.ScoresByReference;
    EventManager.Trigger(EventKeys.LeaderboardsUpdated);
  }

  private static void OnUpdateMillionDollarWinnersResponse(LeaderboardManager.GetEntityScoresResponse response) {
    MillionDollarWinners = response.ScoresByReference;
    EventManager.Trigger(EventKeys.MillionDollarWinnersUpdated);
  }
}
