/*
 * Tracks a player's place in the active league, keeping local state in UserDataStore:
 * registration, the stored season end time, the most recent tier and the last rank and score seen.
 * Server calls go through LeaguesManager. Each fetch flow is a queue of callbacks: a step calls
 * Consume when its request succeeds, passing along the responses gathered so far. The usual order
 * is to register if needed, fetch the league, fetch the entries around the player, then build
 * display data. UpdateLeagues can run a season-rollover check before the current-season fetch and
 * then publishes LeagueData. Rollover results are saved as PlayerData until GrantRewards grants
 * them and overwrites the record with an empty one.
 */
using HubAssets;
using Model;
using VelrilixServices;
using VelrilixServices.LitJson;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using LeagueResponse = LeaguesManager.LeagueResponse;
using LeagueEntitiesResponse = LeaguesManager.LeagueEntitiesResponse;
using Entity = LeaguesManager.Entity;

public static class LeaguesHelper {
  /// <summary>
  /// Default retry budget for SendScoreAndRetryOnFail, so a failing score is sent at most 11 times:
  /// one first try plus 10 retries, each scheduled SCORE_RETRY_DELAY after the last failure.
  /// </summary>
  const int MAX_SCORE_RETRY_ATTEMPTS = 10;
  const float SCORE_RETRY_DELAY = 5F;

  /// <summary>
  /// Keys for values kept in UserDataStore. SEASON_ROLLOVER_DATA is the PlayerData key that
  /// SeasonRolloverData reads.
  /// </summary>
  const string USER_REGISTERED = "leagues.user_registered";
  const string CUR_SEASON_END_TIME = "leagues.cur_season_end_time";
  const string MOST_RECENT_TIER_REF = "leagues.most_recent_tier_ref";
  const string LAST_SEEN_RANK = "leagues.last_seen_rank";
  const string LAST_SEEN_SCORE = "leagues.last_seen_score";
  const string SEASON_ROLLOVER_DATA = "season_rollover_data";

  /// <summary>
  /// Tier index used when no tier reference is stored or the stored reference doesn't match a tier
  /// of the active league.
  /// </summary>
  const int DEFAULT_LEAGUE_TIER_IDX = 0;

  // Used to set the SERVER for which leagues to fetch. Leave null when you want to test actual leagues
  public static string DebugOverrideActiveLeagueReference { get; set; }
  /// <summary>
  /// Null until the first successful UpdateLeagues. RegisterUserIfApplicable also sets it to a
  /// placeholder with no entries and a null league.
  /// </summary>
  public static LeagueDisplayData? LeagueData { get; private set; }
  public static bool LeaguesModalShownAutomaticallyThisSession { get; set; }

  /// <summary>
  /// Read from settings on every access, so it is not cached here.
  /// </summary>
  public static int MaxDividerEntries { get { return SettingsStore.GetInt("leagues_max_divider_entries"); } }
  public static int ActiveLeagueUnlockLevel { get { return GetActiveLeague().MinLevel; } }

  public static LeagueTier MostRecentTier {
    get {
      var mostRecentTierRef = UserDataStore.GetString(MOST_RECENT_TIER_REF, string.Empty);
      // An empty or unknown stored reference falls back to the tier at DEFAULT_LEAGUE_TIER_IDX.
      return GetActiveLeague().GetTierByReference(mostRecentTierRef) ?? GetActiveLeague().GetTierByIndex(DEFAULT_LEAGUE_TIER_IDX);
    }
    set {
      UserDataStore.Set(MOST_RECENT_TIER_REF, value.Reference);
    }
  }

  public static bool UserRegistered {
    get { return UserDataStore.GetBool(USER_REGISTERED, false); }
    set { UserDataStore.Set(USER_REGISTERED, value); }
  }

  public static long CurSeasonEndTime {
    get { return UserDataStore.GetLong(CUR_SEASON_END_TIME, 0); }
    set { UserDataStore.Set(CUR_SEASON_END_TIME, value); }
  }

  public static bool IsAtMaxTier {
    get {
      var activeLeague = GetActiveLeague();
      // True only when the stored tier has the highest index among the active league's tiers.
      return MostRecentTier != null && activeLeague != null &&
        MostRecentTier.Index == activeLeague.Tiers.Max(t => t.Index, int.MinValue);
    }
  }

  static long LastSeenRank {
    // Int64.MaxValue means no rank has been seen yet. It is the same value ReportScoreAndRankSeen
    // stores for hidden ranks, so a first real rank counts as a rise in RankChangeData.
    get { return UserDataStore.GetLong(LAST_SEEN_RANK, Int64.MaxValue); }
    set { UserDataStore.Set(LAST_SEEN_RANK, value); }
  }

  static long LastSeenScore {
    get { return UserDataStore.GetLong(LAST_SEEN_SCORE, 0); }
    set { UserDataStore.Set(LAST_SEEN_SCORE, value); }
  }

  /// <summary>
  /// The checks run in order and any failure returns false without touching the session flag. Only
  /// a full pass sets it, so the modal opens automatically at most once per session. It also stays
  /// closed while valid rollover data is stored.
  /// </summary>
  public static bool ShouldShowLeaguesOnLobbyEnter(int userLevel) {
    if (!ABTests.IsActive("auto_show_leagues")) {
      return false;
    }

    if (LeaguesModalShownAutomaticallyThisSession) {
      return false;
    }

    if (!EligibleForLeagues(userLevel)) {
      return false;
    }

    if (!FeatureManager.Introduced("leagues")) {
      return false;
    }

    var rolloverData = SeasonRolloverData();
    if (rolloverData != null && rolloverData.IsValid) {
      return false;
    }

    LeaguesModalShownAutomaticallyThisSession = true;
    return true;
  }

  public static League GetActiveLeague() {
    // A debug override returns LeagueStore.Get's result as it is; otherwise the first league not
    // marked IsDebug is used.
    if (DebugOverrideActiveLeagueReference != null) {
      var debugLeague = LeagueStore.Get(DebugOverrideActiveLeagueReference);
      return debugLeague;
    }

    var leagues = LeagueStore.All(league => !league.IsDebug);

    return leagues.First();
  }

  public static bool HighEnoughLevelForActiveLeague(int userLevel) {
    return GetActiveLeague().MinLevel <= userLevel;
  }

  public static bool EligibleForLeaguesNotConsideringLevel() {
    // Passing the league's own MinLevel makes the level check pass every time, so only the
    // authentication, league store and feature flag checks remain.
    return EligibleForLeagues(GetActiveLeague().MinLevel);
  }

  public static LeagueSeasonRolloverData SeasonRolloverData() {
    return PlayerData.Read<LeagueSeasonRolloverData>(SEASON_ROLLOVER_DATA);
  }

  /// <summary>
  /// Builds a queue of up to three steps and starts it. The steps are a rollover check (only when
  /// the user's level is high enough), the current-season fetch, and storing the result. Both
  /// fetches pass a null onFail, so a failed request stops the chain and leaves LeagueData as it
  /// was.
  /// </summary>
  public static void UpdateLeagues() {
    if (!EligibleForLeaguesNotConsideringLevel()) {
      return;
    }

    // Add all the fetch actions to a queue to guarantee order of operations
    var fetchQueue = new Queue<Action<LeagueDisplayData>>();

    // Check for season rollover first
    if (EligibleForLeagues(Millionaire.Instance.User.Level)) {
      // Whether or not a rollover happened, the chain continues with default data, because the
      // fetch step ignores its argument.
      fetchQueue.Enqueue(_ => {
        CheckSeasonRollover(rolloverData => {
          EventManager.Trigger(EventKeys.LeagueSeasonRollover, rolloverData);
          // Start the fetch chain
          fetchQueue.Consume(default(LeagueDisplayData));
        },
        () => {
          // Start the fetch chain
          fetchQueue.Consume(default(LeagueDisplayData));
        },
        null);
      });
    }

    fetchQueue.Enqueue(_ => {
      // Fetch new league
      GetLeagueDisplayData(
        leagueData => fetchQueue.Consume(leagueData),
        null);
    });

    // Storing the fetched score and rank as seen makes them the baseline for the next
    // RankChangeData, so the same change is not reported twice.
    fetchQueue.Enqueue(leagueData => {
      LeagueData = leagueData;
      EventManager.Trigger(EventKeys.LeaguesUpdated);
      ReportScoreAndRankSeen(leagueData.RankChangeData.NewScore, leagueData.RankChangeData.NewRank);
    });

    fetchQueue.Consume(default(LeagueDisplayData));
  }

  /// <summary>
  /// Requires authentication, at least one league in LeagueStore, the "leagues" feature enabled,
  /// and the user's level at or above the active league's MinLevel.
  /// </summary>
  public static bool EligibleForLeagues(int userLevel) {
    if (!AuthenticationStore.IsAuthenticated) {
      return false;
    }

    if (LeagueStore.All().IsEmpty()) {
      return false;
    }

    if (!FeatureStore.Get("leagues").Enabled) {
      return false;
    }

    if (!HighEnoughLevelForActiveLeague(userLevel)) {
      return false;
    }
    return true;
  }

  public static void SendScore(int scoreDelta, Action<bool> onComplete = null) {
    // The score goes to the server as the points of the player's own entity. RegisterUser sends a
    // delta of 0 to enrol the player.
    LeaguesManager.SendEntity(SelfEntity(scoreDelta), onComplete);
  }

  public static void SendScoreAndRetryOnFail(int scoreDelta, int retries = MAX_SCORE_RETRY_ATTEMPTS) {
    // Each failure schedules another try with one fewer retry. With the default of 10, the calls
    // run 10, 9, …, 0, and at 0 a failure is dropped. A success stops the chain.
    SendScore(scoreDelta, success => {
      if (!success && retries > 0) {
        Millionaire.Instance.Schedule(SCORE_RETRY_DELAY, () => SendScoreAndRetryOnFail(scoreDelta, retries - 1));
      }
    });
  }

  public static void ReportScoreAndRankSeenAsMostRecentValues() {
    GetLeagueDisplayData(data => ReportScoreAndRankSeen(data.RankChangeData.NewScore, data.RankChangeData.NewRank), null);
  }

  /// <summary>
  /// Ranks below 1 (the server's -1 for hidden users, and 0) become Int64.MaxValue, so a later real
  /// rank reads as an improvement.
  /// </summary>
  public static void ReportScoreAndRankSeen(long score, long rank) {
    // Rank of -1 implies a hidden user, so set it to the max value
    if (rank < 1) {
      rank = Int64.MaxValue;
    }

    LastSeenRank = rank;
    LastSeenScore = score;
  }

  /// <summary>
  /// Chains five steps and passes earlier responses forward as queue arguments. They register if
  /// needed, fetch the previous-season league, fetch the current-season league, fetch the
  /// previous-season entries, then decide. Any failed request calls onFail and ends the chain.
  /// Exactly one of onDidRollOver and onDidNotRollOver is called on success.
  /// </summary>
  public static void CheckSeasonRollover(Action<LeagueSeasonRolloverData> onDidRollOver, Action onDidNotRollOver, Action onFail) {
    var fetchQueue = new Queue<Action<LeagueResponse, LeagueResponse, LeagueEntitiesResponse>>();

    // Do these fetches in order of usage to avoid redundant API calls
    fetchQueue.Enqueue((_1, _2, _3) =>
      RegisterUserIfApplicable(
        () => fetchQueue.Consume(),
        onFail));

    fetchQueue.Enqueue((_1, _2, _3) =>
      FetchActiveLeagueData(
        response => fetchQueue.Consume(response),
        onFail,
        true));

    // The previous-season response from the step before is passed on in the first slot, next to
    // the new current-season response.
    fetchQueue.Enqueue((prevSeasonResponse, _2, _3) =>
      FetchActiveLeagueData(
        response => fetchQueue.Consume(prevSeasonResponse, response),
        onFail));

    fetchQueue.Enqueue((prevSeasonResponse, curSeasonResponse, _1) =>
      FetchActiveLeagueEntities(
        prevSeasonResponse,
        response => fetchQueue.Consume(prevSeasonResponse, curSeasonResponse, response),
        onFail,
        true));

    fetchQueue.Enqueue((prevSeasonResponse, curSeasonResponse, prevSeasonEntities) => {
      // The current season's tier becomes MostRecentTier whatever the outcome below.
      MostRecentTier = GetActiveLeague().GetTierByReference(curSeasonResponse.Tier.Name);
      // With no stored end time, the current season's end is recorded as a baseline and no
      // rollover is reported.
      if (CurSeasonEndTime == 0) {
        CurSeasonEndTime = curSeasonResponse.League.CurEndTime;
        onDidNotRollOver();
        return;
      }

      // They already saw the rollover
      if (CurSeasonEndTime > prevSeasonResponse.League.CurEndTime) {
        onDidNotRollOver();
        return;
      }

      // TierIndexDelta is the current tier index minus the previous one. For example, index 2 to 3
      // gives +1 (promoted), and 2 to 1 gives -1. The bucket size comes from the entity count the
      // previous-season fetch asked the server for.
      var rolloverData = new LeagueSeasonRolloverData(
        BuildLeagueDisplayData(prevSeasonResponse, prevSeasonEntities),
        prevSeasonResponse.Tier.Name,
        curSeasonResponse.Tier.Name,
        prevSeasonResponse.LatestRank,
        prevSeasonResponse.LatestScore,
        prevSeasonEntities.TotalEntityNumber,
        curSeasonResponse.Tier.Index - prevSeasonResponse.Tier.Index,
        prevSeasonResponse.League.CurEndTime
      );

      // The tier is logged 1-based, so index 0 is logged as tier 1.
      SingletonMonoBehaviour<MillionaireLogger>.Instance.LeagueTierPlacement(SeasonLoggingReference(curSeasonResponse.League.CurEndTime), curSeasonResponse.Tier.Index + 1);

      // The new season's first values become the baseline, so its rank change doesn't start from
      // last season's numbers.
      ReportScoreAndRankSeen(curSeasonResponse.LatestScore, curSeasonResponse.LatestRank);

      // The new end time and the pending rollover record are saved in one transaction, so one is
      // never saved without the other.
      using (var transaction = new Transaction()) {
        CurSeasonEndTime = curSeasonResponse.League.CurEndTime;
        rolloverData.Write(true);
        transaction.Commit();
      }

      onDidRollOver(rolloverData);
    });

    // Consume the first (dummy) action
    fetchQueue.Consume();
  }

  /// <summary>
  /// Runs three requests in order: register if needed, fetch the current-season league, fetch the
  /// entries around the player. It then refreshes MostRecentTier from the server's tier name and
  /// builds the display data. A failed request calls onFail and skips onSuccess.
  /// </summary>
  public static void GetLeagueDisplayData(Action<LeagueDisplayData> onSuccess, Action onFail) {
    var fetchQueue = new Queue<Action<LeagueResponse, LeagueEntitiesResponse>>();

    // Do these fetches in order of usage to avoid redundant API calls
    fetchQueue.Enqueue((_1, _2) =>
      RegisterUserIfApplicable(
        () => fetchQueue.Consume(),
        onFail));

    fetchQueue.Enqueue((_1, _2) =>
      FetchActiveLeagueData(
        response => fetchQueue.Consume(response),
        onFail));

    fetchQueue.Enqueue((leagueResponse, _2) =>
      FetchActiveLeagueEntities(
        leagueResponse,
        entitiesResponse => fetchQueue.Consume(leagueResponse, entitiesResponse),
        onFail
      ));

    fetchQueue.Enqueue((leagueResponse, entitiesResponse) => {
      MostRecentTier = GetActiveLeague().GetTierByReference(leagueResponse.Tier.Name);

      onSuccess(BuildLeagueDisplayData(leagueResponse, entitiesResponse));
    });

    // Consume the first (dummy) action
    fetchQueue.Consume();
  }

  public static GrantedRewards GrantRewards(LeagueSeasonRolloverData rolloverData) {
    // Already granted for this rollover (the season results flow reaches here twice)
    if (rolloverData.GrantedRewards != null) return rolloverData.GrantedRewards;

    // Store this in-case the player reopens the game before viewing the season rollover modal
    rolloverData.GrantedRewards = new GrantedRewards();

    var rewards = rolloverData.GetRewards();
    string seasonLoggingReference = SeasonLoggingReference(rolloverData.PrevSeasonEndTime);

    using (var transaction = new Transaction()) {
      if (rewards != null && !rewards.IsEmpty()) {
        var data = new TransactionData("league_reward_receive", seasonLoggingReference);
        // Logged with a 1-based tier and the final rank of the previous season.
        data.Data.SetTier(rolloverData.PrevTier.Index + 1).SetRank((int)rolloverData.PrevEndingRank);

        rolloverData.GrantedRewards = Millionaire.Instance.User.Grant(new ItemsToGrant(rewards), data);
      }

      // Delete the pending rewards from device
      new LeagueSeasonRolloverData().Write(true);
      transaction.Commit();
    }
    return rolloverData.GrantedRewards;
  }

  // The active league's tier at the given index, as display data with no entries (its board is not fetched).
  public static LeagueDisplayData GetLeagueDisplayDataForRank(int tierIndex) {
    var league = GetActiveLeague();
    // The next and previous tiers are looked up at the given index plus and minus one. The season
    // end comes from the stored CurSeasonEndTime, and the rank change and percentages are zeroed.
    return new LeagueDisplayData(new List<LeagueDisplayDataEntry>(), league, league.GetTierByIndex(tierIndex), league.GetTierByIndex(tierIndex + 1), league.GetTierByIndex(tierIndex - 1),
      default(RankChangeData), Gilbert.DateTimeUtcFromSecondsSinceEpoch(CurSeasonEndTime), 0f, 0f);
  }

  /// <summary>
  /// Maps an insertion index in Entries to the dividers drawn there. A divider goes where the
  /// hard-currency reward changes between neighbouring entries. Promotion and demotion boundaries
  /// are added at NumPromote and at Count - NumDemote.
  /// </summary>
  public static Dictionary<int, List<LeaderboardEntry.Data>> GetLeagueDividersByInsertionIndex(LeagueDisplayData leagueData) {
    const string itemTypeToShowOnDivider = "hard_currency";

    var entries = leagueData.Entries;
    var dividersByInsertionIdx = new Dictionary<int, List<LeaderboardEntry.Data>>();

    var numPromote = leagueData.NumPromote;
    // This is the index where the demotion zone starts, not a count. For example, 10 entries with
    // NumDemote 2 give 8.
    var numDemote = leagueData.Entries.Count - leagueData.NumDemote;

    var shouldShowPromotionBoundary = leagueData.NumPromote > 0;
    var shouldShowDemotionBoundary = leagueData.NumDemote > 0;

    if (entries.Count == 1) {
      // A lone entry gets a divider after it (index 1) only when its score is above 0.
      var boundaryIdx = entries[0].Score > 0 ? 1 : 0;
      if (boundaryIdx > 0) {
        var divider = LeaderboardEntry.Data.FromDividerParams(
          numPromote: leagueData.NumPromote > 0 ? (int?)leagueData.NumPromote : null,
          numDemote: null,
          promoteToTier: leagueData.NextTier,
          demoteToTier: leagueData.PrevTier,
          reward: entries[0].PossibleRewards.Find(item => item.ItemReference == itemTypeToShowOnDivider));

        dividersByInsertionIdx.CreateOrAddToList(boundaryIdx, divider);
      }
    } else if (entries.Count > 1) {
      bool promotionUsed = false;
      // The loop bound is the largest of the entry count and both boundary indexes. Iterations
      // past the last entry find no rewards and are skipped by the null check below.
      for (int boundaryIdx = Math.Max(entries.Count, Math.Max(numPromote, numDemote)), entryIdx = 1; entryIdx < boundaryIdx; entryIdx++) {
        bool isPastLastEntry = entryIdx >= entries.Count;

        var prevReward = isPastLastEntry ? null : entries[entryIdx - 1].PossibleRewards.Find(item => item.ItemReference == itemTypeToShowOnDivider);
        var currReward = isPastLastEntry ? null : entries[entryIdx].PossibleRewards.Find(item => item.ItemReference == itemTypeToShowOnDivider);

        if (prevReward == null) {
          // Previous user wasn't eligible for reward. Keep skipping till we find one that was
          continue;
        }

        bool isLastBoundary = entryIdx == boundaryIdx - 1;

        // Don't show dividers if compared rewards are the same
        if (!isLastBoundary && currReward != null && prevReward.Amount == currReward.Amount) {
          continue;
        }

        // A zero reward on the last entry adds no closing divider.
        if (isLastBoundary && currReward != null && currReward.Amount == 0) {
          continue;
        }

        bool isPromotion = entryIdx == numPromote && shouldShowPromotionBoundary;

        var usePrevReward = isLastBoundary;
        // Inner boundaries carry the reward of the entry above them. The last boundary goes after
        // the final entry and carries that entry's reward.
        var rewardAfterBoundary = usePrevReward ? currReward : prevReward;
        var boundaryIndex = usePrevReward ? entryIdx + 1 : entryIdx;

        var divider = LeaderboardEntry.Data.FromDividerParams(
          numPromote: isPromotion ? (int?)leagueData.NumPromote : null,
          numDemote: null,
          promoteToTier: leagueData.NextTier,
          demoteToTier: leagueData.PrevTier,
          reward: rewardAfterBoundary
        );

        dividersByInsertionIdx.CreateOrAddToList(boundaryIndex, divider);
        // This records whether the loop already placed the promotion boundary, so the step after
        // the loop doesn't add it twice.
        promotionUsed |= isPromotion;
      }

      // If we can promote, and the promotion bounds do not intersect our last iteration, we should force add it here
      if (!promotionUsed && shouldShowPromotionBoundary) {
        dividersByInsertionIdx.CreateOrAddToList(numPromote, LeaderboardEntry.Data.FromDividerParams(leagueData.NumPromote, null, leagueData.NextTier, leagueData.PrevTier, null));
      }

      if (shouldShowDemotionBoundary) {
        dividersByInsertionIdx.CreateOrAddToList(numDemote, LeaderboardEntry.Data.FromDividerParams(null, leagueData.NumDemote, leagueData.NextTier, leagueData.PrevTier, null));
      }
    }

    return dividersByInsertionIdx;
  }

  public static string SeasonLoggingReference(long secondsSinceEpoch) {
    // Builds the season's logging reference from its end time, given in seconds since the epoch
    // and turned into a UTC date.
    return "league_season_ending_" + Gilbert.StringFromDate(Gilbert.DateTimeUtcFromSecondsSinceEpoch(secondsSinceEpoch), true);
  }

  public static LeagueTier GetLeagueTierOrDefaultFromReference(string reference) {
    var activeLeague = GetActiveLeague();
    var tier = activeLeague.GetTierByReference(reference);

    if (tier == null) {
      // Unknown or unmatched references fall back to the tier at DEFAULT_LEAGUE_TIER_IDX.
      tier = GetDefaultLeagueTier();
    }

    return tier;
  }

  public static LeagueTier GetDefaultLeagueTier() {
    var activeLeague = GetActiveLeague();
    return activeLeague.GetTierByIndex(DEFAULT_LEAGUE_TIER_IDX);
  }

  static LeagueDisplayData BuildLeagueDisplayData(LeagueResponse leagueResponse, LeagueEntitiesResponse entitiesResponse) {
    // The player's own entity sits between the entries above and below. It can be null and is
    // filtered out further down.
    var entities = Gilbert.ConcatLists(entitiesResponse.AboveEntities, new List<Entity> { entitiesResponse.SelfEntity }, entitiesResponse.BelowEntities);

    // The league is looked up by the response's league id, not through GetActiveLeague.
    var activeLeague = LeagueStore.Get(leagueResponse.League.Id);
    var leagueTier = activeLeague.GetTierByReference(leagueResponse.Tier.Name);

    const string RANK_STRATEGY_TOP_KEY = "RANK_PERCENTAGE_STRATEGY_TOP";
    const string RANK_STRATEGY_BOTTOM_KEY = "RANK_PERCENTAGE_STRATEGY_BOTTOM";
    // Invariant culture makes a value such as "12.5" parse the same whatever the device's locale.
    float percentPromote = float.Parse(leagueResponse.Tier.StrategyOptions[RANK_STRATEGY_TOP_KEY], CultureInfo.InvariantCulture);
    float percentDemote = float.Parse(leagueResponse.Tier.StrategyOptions[RANK_STRATEGY_BOTTOM_KEY], CultureInfo.InvariantCulture);

    // A percentage of 0 or less means no promotion or demotion boundary, so that neighbour tier
    // stays null. Otherwise the server's tier at index ±1 is mapped to a local tier by name.
    var nextTier = percentPromote <= 0 ? null : activeLeague.GetTierByReference(leagueResponse.League.GetTierByIndex(leagueResponse.Tier.Index + 1).Name);
    var prevTier = percentDemote <= 0 ? null : activeLeague.GetTierByReference(leagueResponse.League.GetTierByIndex(leagueResponse.Tier.Index - 1).Name);

    var nonNullEntities = entities.FindAll(entity => entity != null);
    var displayEntries =
      nonNullEntities.Map(entity => {
        bool isSelf = entity.EntityId == AuthenticationStore.UserId;
        var entityData = isSelf ? LeaderboardHelper.EntityData.SelfData() : LeaderboardHelper.EntityData.Parse(entity.EntityData);

        string name = isSelf ? AuthenticationStore.UserName : entityData.Name;
        // Rewards are computed with the bucket size set to the number of non-null entries
        // returned.
        var possibleRewards = leagueTier.GetRewards(entity.Rank, entity.Points, nonNullEntities.Count, true /* includeSelf */);

        return new LeagueDisplayDataEntry(name, entityData.FbId, isSelf, entity.Points, entity.Rank, entityData.AvatarHat, entityData.AvatarFrame, entityData.ScoreboardStamp, entity.EntityId, possibleRewards, leagueTier);
      });

    // Server doesn't guarantee player result so let's check and back-fill if needed
    if (displayEntries.FindAll(entry => entry.IsSelf).IsEmpty()) {
      // Example: if 9 other entries came back without the player, the player is appended at rank
      // 10 with a bucket of 10 and a score of 0.
      var selfRank = displayEntries.Count + 1;
      displayEntries.Add(DefaultSelfDisplayEntry(leagueTier, selfRank, displayEntries.Count + 1 /* numUsersInBucket */));
    }

    return new LeagueDisplayData(displayEntries, activeLeague, leagueTier, nextTier, prevTier, BuildRankChangeData(leagueResponse), Gilbert.DateTimeUtcFromSecondsSinceEpoch(leagueResponse.League.CurEndTime),
      percentPromote, percentDemote);
  }

  static RankChangeData BuildRankChangeData(LeagueResponse leagueResponse) {
    // This handles the edge case for a user with a rollover but meets CurSeasonEndTime == leagueResponse.League.CurEndTime
    if (leagueResponse.League.CurEndTime != CurSeasonEndTime) {
      ReportScoreAndRankSeen(leagueResponse.LatestScore, leagueResponse.LatestRank);
    }

    // Otherwise the change is measured against the last values reported as seen.
    return new RankChangeData(LastSeenRank, leagueResponse.LatestRank, LastSeenScore, leagueResponse.LatestScore);
  }

  static void FetchActiveLeagueEntities(LeagueResponse leagueResponse, Action<LeagueEntitiesResponse> onSuccess, Action onFail, bool previousSeason = false) {
    // Asking for up to the bucket capacity above and below the player covers the whole bucket
    // wherever the player ranks. The total count is used as the bucket size for rollover rewards.
    var totalEntities = leagueResponse.Tier.BucketCapacity;
    var entitiesRequest = new LeaguesManager.LeagueEntitiesRequest(
      maxEntitiesAbove: totalEntities,
      maxEntitiesBelow: totalEntities,
      offset: 0,
      selfEntityId: SelfEntity().EntityId,
      leagueId: leagueResponse.League.Id,
      previousSeason: previousSeason,
      includeTotalEntityCount: true
    );
    LeaguesManager.GetEntities(entitiesRequest, entitiesResponse => onSuccess(entitiesResponse), () => onFail.SafeInvoke());
  }

  static void FetchActiveLeagueData(Action<LeagueResponse> onSuccess, Action onFail = null, bool previousSeason = false) {
    // Uses the active league's reference and the player's entity id. The previousSeason flag picks
    // last season instead of the current one.
    LeaguesManager.GetLeague(GetActiveLeague().Reference, SelfEntity().EntityId, onSuccess, () => onFail.SafeInvoke(), previousSeason);
  }

  static void RegisterUserIfApplicable(Action onSuccess, Action onFail) {
    // Registration is remembered in UserDataStore, so after the first success this calls onSuccess
    // at once with no request.
    if (UserRegistered) {
      onSuccess();
      return;
    }

    // For ineligible users, don't register them so they don't count against the bucket size
    if (!ABTests.IsActive("ftue_leagues")) {
      // Without the "ftue_leagues" test, registration happens at once with no cutoff check.
      RegisterUser(onSuccess, onFail);
    } else {
      FetchActiveLeagueData(data => {
        var curSeasonEndTime = Gilbert.DateTimeUtcFromSecondsSinceEpoch(data.League.CurEndTime);
        // Publishes placeholder display data for the current season before deciding, using the
        // stored tier for all three tier slots.
        LeagueData = new LeagueDisplayData(new List<LeagueDisplayDataEntry>(), null, MostRecentTier, MostRecentTier, MostRecentTier, new RankChangeData(), curSeasonEndTime, 0, 0);
        var minutesLeftForRegistration = Gilbert.TimeUntil(curSeasonEndTime).TotalMinutes;
        // Registration is refused close to the season's end. For example, with a cutoff of 60
        // minutes and 45 left, listeners are told to refresh and onFail is called.
        if (minutesLeftForRegistration < SettingsStore.GetInt("league_enroll_cutoff_mins")) {
          EventManager.Trigger(EventKeys.LeaguesUpdated);
          onFail.SafeInvoke();
        } else {
          RegisterUser(onSuccess, onFail);
        }
      });
    }
  }

  static void RegisterUser(Action onSuccess, Action onFail) {
    // Sending a zero score delta enrols the player. Only a successful send marks the player as
    // registered.
    SendScore(0, success => {
      if (!success) {
        onFail.SafeInvoke();
        return;
      }

      UserRegistered = true;
      // The chain continues before the logging fetch below. That fetch has no failure callback and
      // doesn't hold up the caller.
      onSuccess();

      FetchActiveLeagueData(data => {
        SingletonMonoBehaviour<MillionaireLogger>.Instance.LeagueTierPlacement(SeasonLoggingReference(data.League.CurEndTime), data.Tier.Index + 1);
      });
    });
  }

  static Entity SelfEntity(int scoreDelta = 0) {
    // The score delta becomes the entity's points. The entity data is the player's own data as
    // JSON.
    return new Entity(AuthenticationStore.UserId, LeaderboardHelper.EntityData.SelfData().AsJson(), scoreDelta, 0);
  }

  static LeagueDisplayDataEntry DefaultSelfDisplayEntry(LeagueTier leagueTier, int rank, int numUsersInBucket) {
    var userData = LeaderboardHelper.EntityData.SelfData();
    var possibleRewards = leagueTier.GetRewards(rank, 0, numUsersInBucket, true /* includeSelf */);
    // The placeholder entry has a score of 0 and the entity id "-1".
    return new LeagueDisplayDataEntry(userData.Name, userData.FbId, true, 0, rank, userData.AvatarHat, userData.AvatarFrame, userData.ScoreboardStamp, "-1", possibleRewards, leagueTier);
  }

  public struct LeagueDisplayData {
    public readonly List<LeagueDisplayDataEntry> Entries;
    public readonly League League;
    public readonly LeagueTier LeagueTier;
    public readonly LeagueTier NextTier;
    public readonly LeagueTier PrevTier;
    public readonly RankChangeData RankChangeData;
    public readonly DateTime SeasonEndTime;
    public readonly float PercentPromote;
    public readonly float PercentDemote;

    public LeagueDisplayData(List<LeagueDisplayDataEntry> entries, League league, LeagueTier leagueTier, LeagueTier nextTier, LeagueTier prevTier, RankChangeData rankChangeData, DateTime seasonEndTime,
        float percentPromote, float percentDemote) {
      Entries = entries;
      League = league;
      LeagueTier = leagueTier;
      NextTier = nextTier;
      PrevTier = prevTier;
      RankChangeData = rankChangeData;
      SeasonEndTime = seasonEndTime;
      PercentPromote = percentPromote;
      PercentDemote = percentDemote;
    }

    /// <summary>
    /// A lone entry with any positive percentage still promotes one player. Otherwise the helper
    /// rounds Entries.Count * PercentPromote / 100. For example, 10 entries at 20% give 2.
    /// </summary>
    public int NumPromote {
      get {
        if (Entries.Count == 1 && PercentPromote > 0) {
          return 1;
        }

        return Gilbert.CorrectFloatingPointImprecisionCeil(Entries.Count * (PercentPromote / 100.0f));
      }
    }

    public int NumDemote {
      // Same calculation as NumPromote, using PercentDemote, with no special case for a single
      // entry.
      get { return Gilbert.CorrectFloatingPointImprecisionCeil(Entries.Count * (PercentDemote / 100.0f)); }
    }
  }

  public struct LeagueDisplayDataEntry {
    public readonly string UserName;
    public readonly string UserFbId;
    public readonly bool IsSelf;
    public readonly long Score;
    public readonly int Rank;
    public readonly string EntityId;
    public List<ItemAmountWithData> PossibleRewards;
    public LeagueTier Tier;
    public string Hat;
    public string Frame;
    public string Stamp;

    public LeagueDisplayDataEntry(string userName, string userFbId, bool isSelf, long score, int rank, string hat, string frame, string stamp, string entityId, List<ItemAmountWithData> possibleRewards, LeagueTier tier) {
      UserName = userName;
      UserFbId = userFbId;
      IsSelf = isSelf;
      Score = score;
      Rank = rank;
      Hat = hat;
      Frame = frame;
      Stamp = stamp;
      EntityId = entityId;
      PossibleRewards = possibleRewards;
      Tier = tier;
    }
  }

  public struct RankChangeData {
    public readonly long PrevRank;
    public readonly long NewRank;
    public readonly long PrevScore;
    public readonly long NewScore;

    public long RankChange {
      // A lower rank number is better, so the change is previous minus new. For example, going
      // from 12 to 5 gives 7, and RankIncreased is true.
      get { return PrevRank - NewRank; }
    }

    public long ScoreChange {
      get { return NewScore - PrevScore; }
    }

    public bool RankIncreased {
      get { return RankChange > 0; }
    }

    public bool RankDecreased {
      get { return RankChange < 0; }
    }

    public RankChangeData(long prevRank, long newRank, long prevScore, long newScore) {
      PrevRank = prevRank;
      NewRank = newRank;
      PrevScore = prevScore;
      NewScore = newScore;
    }
  }

  [SQLiteModelName("league_season_rollover_data")]
  public class LeagueSeasonRolloverData : PlayerData {
    [JsonAlias("prev_tier")]
    public readonly string PrevTierReference;

    [JsonAlias("new_tier")]
    public readonly string NewTierReference;

    [JsonAlias("ending_rank")]
    public readonly long PrevEndingRank;
    [JsonAlias("ending_score")]
    public readonly long PrevEndingScore;
    [JsonAlias("tier_index_delta")]
    public readonly int TierIndexDelta;
    [JsonAlias("num_users_in_bucket")]
    public readonly long PrevTierNumUsersInBucket;
    [JsonAlias("prev_end_time")]
    public readonly long PrevSeasonEndTime;

    [JsonIgnore]
    public readonly LeagueDisplayData PrevLeagueDisplayData;

    [JsonIgnore]
    public LeagueTier PrevTier { get { return LeaguesHelper.GetActiveLeague().GetTierByReference(PrevTierReference); } }
    [JsonIgnore]
    public LeagueTier NewTier { get { return LeaguesHelper.GetActiveLeague().GetTierByReference(NewTierReference); } }

    /// <summary>
    /// Empty tier references make up the record that GrantRewards writes to clear a pending
    /// rollover.
    /// </summary>
    public LeagueSeasonRolloverData() : base("season_rollover_data") {
      PrevTierReference = string.Empty;
      NewTierReference = string.Empty;
    }

    public LeagueSeasonRolloverData(LeagueDisplayData prevLeagueDisplayData, string prevTier, string newTier, long prevEndingRank, long prevEndingScore, long prevTierNumUsersInBucket,
        int tierIndexDelta, long prevSeasonEndTime) : base("season_rollover_data") {
      PrevLeagueDisplayData = prevLeagueDisplayData;
      PrevTierReference = prevTier;
      NewTierReference = newTier;
      PrevEndingRank = prevEndingRank;
      PrevEndingScore = prevEndingScore;
      PrevTierNumUsersInBucket = prevTierNumUsersInBucket;
      TierIndexDelta = tierIndexDelta;
      PrevSeasonEndTime = prevSeasonEndTime;
    }

    [JsonIgnore]
    public bool IsValid { get { return PrevTier != null && NewTier != null; } }

    [JsonIgnore]
    public bool DidNotParticipate { get { return PrevEndingRank <= 0 || PrevEndingScore == 0; } }

    // The tier a player who was not promoted could have advanced to (one up, if there is one); else the season's tier.
    [JsonIgnore]
    public int WouldHaveAdvancedRank {
      // Example: previous index 1 with delta 0 gives 2 if a tier at index 2 exists, otherwise 1. A
      // promotion (delta above 0) always gives the previous index.
      get { return TierIndexDelta <= 0 && LeaguesHelper.GetActiveLeague().GetTierByIndex(PrevTier.Index + 1) != null ? PrevTier.Index + 1 : PrevTier.Index; }
    }

    [JsonIgnore]
    public GrantedRewards GrantedRewards { get; set; }

    public List<ItemAmountWithData> GetRewards() {
      // Rewards are worked out from the previous tier using the final rank, the final score and
      // that season's bucket size.
      return PrevTier.GetRewards(PrevEndingRank, PrevEndingScore, PrevTierNumUsersInBucket);
    }
  }
}
