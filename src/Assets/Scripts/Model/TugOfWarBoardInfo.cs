/*
 * Holds the tug-of-war settings for an event and runs the event's two leaderboards. One board
 * ranks players within their team, and the other ranks team_a against team_b. The player's team
 * comes from their user id and the scrambler, and it is cached once worked out. Board references
 * are also cached, and so are the latest score responses. These feed the bar percentage, the
 * running wallet amount and the reward tiers. When the final ranks from both boards have arrived,
 * a result message is posted to the mailbox, and RewardData later turns that message into granted
 * items.
 */
using System;
using System.Collections.Generic;
using VelrilixServices.LitJson;

namespace Model
{
    using UnityEngine;
    using UnityEngine.Events;

    public class TugOfWarBoardInfo
    {
        // CONTRACT
        [JsonAlias("team_scrambler")]
        public readonly int TeamScrambler;

        [JsonAlias("reward_tiers")]
        public readonly TugOfWarRewardTier[] RewardTiers;

        [JsonAlias("progression_info")]
        public readonly TugOfWarProgressionInfo[] ProgressionInfo;

        public static readonly EventKey TugOfWarVsBoardUpdate = new EventKey("TugOfWarVsBoardUpdate");

        public const string TEAM_A = "team_a";
        public const string TEAM_B = "team_b";

        public const string TEAM_BOARD_PREFIX = "tow";
        public const string VS_BOARD_PREFIX = "tow_vs";

        public TugOfWarBoardInfo() { }

        public TugOfWarBoardInfo(int teamScrambler, TugOfWarRewardTier[] rewardTiers, TugOfWarProgressionInfo[] progressionInfo)
        {
            TeamScrambler = teamScrambler;
            RewardTiers = rewardTiers;
            ProgressionInfo = progressionInfo;
        }

        /// <summary>
        /// Stays null until Team is first read. GetSendableLeaderboards, GetScores and
        /// RewardData.TeamIndex read this field directly, so they rely on Team having been read
        /// first.
        /// </summary>
        private string team;
        /// <summary>
        /// This will be equal to one of two strings: "team_a" or "team_b"
        /// </summary>
        [JsonIgnore]
        public string Team {
            // The team is fixed on first read, so every later call sees the same team.
            get {
                if (team == null)
                {
                    // A stored "auth_user_id" preference wins over the id in AuthenticationStore.
                    string userID = PlayerPrefs.GetString("auth_user_id", AuthenticationStore.UserId);

                    var lastCharacter = userID[userID.Length - 1];

                    // Example: if ToHexValue gives 11 and TeamScrambler is 3, the sum is 14. 14 %
                    // 16 is 14, which is not below 8, so the team is team_b.
                    var checkValue = lastCharacter.ToHexValue() + TeamScrambler;

                    // A negative sum gives a negative remainder in C#, which is below 8 and so
                    // gives team_a.
                    this.team = checkValue % 16 < 8 ? TEAM_A : TEAM_B;
                }

                return team;
            }
        }

        [JsonIgnore]
        public string OtherTeam {
            get {
                return Team == TEAM_A ? TEAM_B : TEAM_A;
            }
        }

        [JsonIgnore]
        public bool UseRiggedProgressInfo {
            get {
                // The rigged score is used only when the setting is on and at least one
                // progression entry exists.
                return SettingsStore.GetBool("enable_rigged_tow") && ProgressionInfo != null && ProgressionInfo.Length > 0;
            }
        }

        /// <summary>
        /// Set by OnVsScoreResponse and OnGetScoresResponse, and null until one of them gets a
        /// response.
        /// </summary>
        [JsonIgnore]
        public LeaderboardManager.LeaderboardScores VsBoardScore { get; private set; }

        /// <summary>
        /// Built on the first call to TeamBoardReference and kept. Later calls return it even if
        /// they pass a different event reference.
        /// </summary>
        private string teamBoardReference;

        private string vsBoardReference;

        /// <summary>
        /// Filled only by OnGetScoresResponse. When present, it is preferred over
        /// LeaderboardHelper's shared cache.
        /// </summary>
        private LeaderboardManager.LeaderboardScores teamBoardScores;

        /// <summary>
        /// Returns default(RewardData), with all fields null, when the message's event or its
        /// tug-of-war settings cannot be found.
        /// </summary>
        public static RewardData GetRewardData(MailboxMessage mailboxMessage)
        {
            var collectionEvent = CollectionEventStore.Get(mailboxMessage.ItemReference);
            if (collectionEvent == null) return default(RewardData);
            var towInfo = collectionEvent.TugOfWarBoards;
            if (towInfo == null) return default(RewardData);

            return towInfo.GetRewardDataForEvent(mailboxMessage, collectionEvent);
        }

        /// <summary>
        /// A value of -1 means that board's final rank has not arrived yet. Both must be 0 or more
        /// before a result message is created.
        /// </summary>
        private int teamResultRank = -1;
        private int vsResultRank = -1;
        public static List<LeaderboardManager.Leaderboard> LeaderboardAsList(LeaderboardManager.Leaderboard leaderboard){
            return new List<LeaderboardManager.Leaderboard>(){leaderboard};
        }

        #region public methods
        /// <summary>
        /// Returns this object's own cached scores first. If there are none, it looks in
        /// LeaderboardHelper's shared dictionary, and it returns null if neither has the board.
        /// </summary>
        public LeaderboardManager.LeaderboardScores TeamBoardScore(string eventReference)
        {
            if (teamBoardScores != null) return teamBoardScores;

            string reference = TeamBoardReference(eventReference);
            return LeaderboardHelper.LeaderboardScores != null && LeaderboardHelper.LeaderboardScores.ContainsKey(reference) ? LeaderboardHelper.LeaderboardScores[reference] : null;
        }

        public string TeamBoardReference(string eventReference)
        {
            // Example: team_a and event "spring" give "tow_team_a_spring".
            return teamBoardReference ?? (teamBoardReference = string.Join("_", new [] {TEAM_BOARD_PREFIX, Team, eventReference}));
        }

        public string VsBoardReference(string eventReference)
        {
            // Example: event "spring" gives "tow_vs_spring". Like the team reference, it is fixed
            // after the first call.
            return vsBoardReference ?? (vsBoardReference = string.Join("_", new [] {VS_BOARD_PREFIX, eventReference}));
        }

        /// <summary>
        /// Both boards close at the event's end time, given in seconds since the epoch.
        /// </summary>
        public LeaderboardManager.Leaderboard TeamBoard(CollectionEvent evnt)
        {
            return new LeaderboardManager.Leaderboard(
                TeamBoardReference(evnt.Reference),
                "TIME",
                "shard_1",
                evnt.EndTime.SecondsSinceEpoch()
            );
        }

        public LeaderboardManager.Leaderboard VsBoard(CollectionEvent evnt)
        {
            return new LeaderboardManager.Leaderboard(
                VsBoardReference(evnt.Reference),
                "TIME",
                "shard_1",
                evnt.EndTime.SecondsSinceEpoch()
            );
        }

        /// <summary>
        /// Gives the share of the bar held by the player's own team, from 0 to 1.
        /// </summary>
        public float CurrentTeamPercentage(CollectionEvent evnt)
        {
            if (UseRiggedProgressInfo) return RiggedTugOfWarHelper.GetScore(evnt);
            // Until the versus scores arrive, the bar sits at the midpoint.
            if (VsBoardScore == null) return 0.5f;

            // A team missing from TopEntities counts as a score of 0.
            var ownTeamEntity = VsBoardScore.TopEntities.Find((entity) => entity.EntityId == this.Team);
            var otherTeamEntity = VsBoardScore.TopEntities.Find((entity) => entity.EntityId == this.OtherTeam);

            long ownScore = ownTeamEntity == null ? 0 : ownTeamEntity.Score;
            long otherScore = otherTeamEntity == null ? 0 : otherTeamEntity.Score;

            // The own team goes in the "team A" argument, so either formula returns the own team's
            // share.
            return SettingsStore.GetBool ("enable_skewed_tow_score_formula") ? SkewedTeamAPercentage(ownScore, otherScore) : UnSkewedTeamAPercentage(ownScore, otherScore);
        }

        /// <summary>
        /// Pushes small leads further from the middle. The lead is taken as a fraction of the
        /// total, from -1 to 1, and its size is raised to the power 2/3.
        /// </summary>
        public float SkewedTeamAPercentage(long teamA, long teamB)
        {
            var totalScore = (float)(teamA + teamB);
            // If neither team has scored, the bar stays at 0.5, and this also avoids dividing by
            // zero.
            if (totalScore <= 0) return 0.5f;
            var baseValue = (teamA - teamB) / totalScore;
            if (baseValue == 0) return 0.5f;
            // The sign is split off because Mathf.Pow of a negative base with a fractional power
            // would give NaN.
            var baseSign = baseValue / Mathf.Abs(baseValue);

            var result = Mathf.Pow(baseValue * baseSign, 1f / 1.5f);
            // Example: with 300 against 100 the lead is 0.5. 0.5^(2/3) ≈ 0.63, and 0.63 × 0.5 +
            // 0.5 ≈ 0.815, where the plain formula would give 0.75.
            return result * baseSign * 0.5f + 0.5f;
        }

        public float UnSkewedTeamAPercentage(long teamA, long teamB)
        {
            var totalScore = (float)(teamA + teamB);

            // Example: 300 against 100 gives 300 / 400 = 0.75.
            return totalScore <= 0 ? 0.5f : teamA / totalScore;
        }

        /// <summary>
        /// Returns true only when this result completes the pair of final ranks and the result
        /// message is posted. The two boards may answer in either order.
        /// </summary>
        public bool ProcessLeaderboardResult(LeaderboardManager.LeaderboardResult result, CollectionEvent evnt)
        {
            string reference = evnt.Reference;
            // Ranks below 1 are ignored, which keeps both stored ranks at -1 or at least 1.
            if (result.Entity.Rank < 1) return false;
            if (result.Leaderboard.Name == VsBoardReference(reference) && result.Entity.EntityId == Team) {
                // When rigging is on, the helper's final rank replaces the team rank the server
                // reports.
                vsResultRank = UseRiggedProgressInfo ? RiggedTugOfWarHelper.GetFinalRankOfTeam(this) : result.Entity.Rank;
                if (teamResultRank >= 0){
                    CreateRewardsBasedOnResults(reference, evnt.Name);
                    return true;
                }
            } else if (result.Leaderboard.Name == TeamBoardReference(reference) && result.Entity.EntityId == AuthenticationStore.UserId) {
                teamResultRank = result.Entity.Rank;
                if (vsResultRank >= 0){
                    CreateRewardsBasedOnResults(reference, evnt.Name);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Adds the team board to the caller's list for sending. It also asks for the versus scores
        /// on its own, and OnVsScoreResponse handles the reply.
        /// </summary>
        public void GetSendableLeaderboards(List<LeaderboardManager.Leaderboard> leaderboards, CollectionEvent evnt)
        {
            // This must run before the request below, because TeamBoard reads Team and so fills
            // the team field that the request passes.
            leaderboards.Add(TeamBoard(evnt));
            LeaderboardManager.GetLeaderboardScores(
                new Action<LeaderboardManager.LeaderboardScores>(OnVsScoreResponse),
                VsBoard(evnt),
                team,
                3,
                0,
                0,
                false
            );

            // The server score is about to be refreshed, so locally counted points start again
            // from zero.
            pointsEarnedSinceLastLeaderboardFetch = 0;
        }

        /// <summary>
        /// Asks for both boards in one request. Team and user id are the entities to look up, and
        /// onComplete runs after the response is stored.
        /// </summary>
        public void GetScores(CollectionEvent evnt, UnityAction onComplete)
        {
            // The boards list is built before the id list, so by then Team has filled the team
            // field. Both reference fields are also set before OnGetScoresResponse reads them.
            LeaderboardManager.GetLeaderboardScores(
                new Action<LeaderboardManager.GetScoresResponse>((scores) => {
                    OnGetScoresResponse(scores);
                    onComplete.SafeInvoke();
                }),
                new List<LeaderboardManager.Leaderboard>() {TeamBoard(evnt), VsBoard(evnt)},
                new List<string>(){ team, AuthenticationStore.UserId },
                LeaderboardHelper.MaxEntries,
                0,
                0,
                true
            );
        }

        /// <summary>
        /// The same points are added to the player's entry on the team board and to the team's
        /// entry on the versus board.
        /// </summary>
        public void SendProgress(int points, CollectionEvent evnt)
        {
            LeaderboardManager.SendProgress(
                LeaderboardAsList(TeamBoard(evnt)),
                LeaderboardHelper.SelfEntity(points),
                false
            );
            LeaderboardManager.SendProgress(
                LeaderboardAsList(VsBoard(evnt)),
                new LeaderboardManager.Entity(Team, string.Empty, points, 0),
                false
            );
        }

        /// <summary>
        /// Example: with tier MaxRanks 1, 10 and 100, rank 7 gets the 10 tier. Rank 500 matches
        /// none and gets the last tier. The search expects tiers in rising MaxRank order.
        /// </summary>
        public TugOfWarRewardTier RewardTierForRank(int rank)
        {
            var tier = RewardTiers.Find((TugOfWarRewardTier t) => t.MaxRank >= rank);
            return tier ?? RewardTiers.Last();
        }

        public ItemAmountWithData TeamRewardForRank(int rank)
        {
            var info = RewardTierForRank(rank);
            return Team == TEAM_A ? info.TeamAReward : info.TeamBReward;
        }

        /// <summary>
        /// Example: MaxRanks 1, 10 and 100 give the ranges 1–1, 2–10 and 11–100. The first tier's
        /// MinRank equals its own MaxRank.
        /// </summary>
        public List<RewardTierData> GetRewardTierData()
        {
            var resultsList = new List<RewardTierData>();
            TugOfWarRewardTier prev = null;
            foreach(var rewardTier in RewardTiers){
                var tierData = new RewardTierData();

                tierData.MaxRank = rewardTier.MaxRank;
                tierData.MinRank = prev == null ? rewardTier.MaxRank : prev.MaxRank + 1;
                tierData.UserReward = rewardTier.Reward;
                tierData.TeamReward = Team == TEAM_A ? rewardTier.TeamAReward : rewardTier.TeamBReward;
                tierData.IconType = rewardTier.IconType;
                resultsList.Add(tierData);

                prev = rewardTier;
            }
            return resultsList;
        }

        /// <summary>
        /// Returns the server score plus the points counted locally before this call, and only then
        /// adds pointsJustEarned. Example: a server score of 500, 20 counted points and 30 just
        /// earned return 520, and the count becomes 50.
        /// </summary>
        public long ResultWalletAmount(string eventReference, int pointsJustEarned)
        {
            LeaderboardManager.LeaderboardScores scores = TeamBoardScore(eventReference);
            if(scores == null){
                // When no scores are known, the local count is returned and pointsJustEarned is
                // not added to it.
                return pointsEarnedSinceLastLeaderboardFetch;
            } else {
                long score = scores.SelfEntity == null ? pointsEarnedSinceLastLeaderboardFetch : scores.SelfEntity.Score + pointsEarnedSinceLastLeaderboardFetch;
                pointsEarnedSinceLastLeaderboardFetch += pointsJustEarned;
                return score;
            }
        }
        #endregion

        #region private methods

        /// <summary>
        /// Both ranks are reset right after posting, so the next pair of results starts afresh.
        /// </summary>
        private void CreateRewardsBasedOnResults(string eventReference, string featureName)
        {
            MailboxMessageStore.AddNewMessage(MailboxMessage.NewTugOfWarResult(
                eventReference,
                vsResultRank,
                featureName,
                teamResultRank
            ));
            teamResultRank = -1;
            vsResultRank = -1;
        }
        /// <summary>
        /// Always sets the user reward from the message's rank. The team reward is set only when
        /// the message's Quantity is 1, and otherwise it stays null.
        /// </summary>
        private RewardData GetRewardDataForEvent(MailboxMessage mailboxMessage, CollectionEvent evnt)
        {
			var data = new RewardData();
			data.Event = evnt;
			data.mailboxMessage = mailboxMessage;
			data.UserReward = RewardTierForRank(mailboxMessage.Rank).Reward;
			if (mailboxMessage.Quantity == 1)
			{
				data.TeamReward = TeamRewardForRank(mailboxMessage.Rank);
			}
			return data;
        }

        private void OnVsScoreResponse(LeaderboardManager.LeaderboardScores response)
        {
            // A null response keeps the earlier scores, but listeners are still notified.
            VsBoardScore = response ?? VsBoardScore;
            EventManager.Trigger(TugOfWarVsBoardUpdate);
        }

        /// <summary>
        /// Takes each board's scores out of the combined response, using the entity id and the
        /// cached reference for that board.
        /// </summary>
        private void OnGetScoresResponse(LeaderboardManager.GetScoresResponse response)
        {
            if(response == null) return;
            this.VsBoardScore = response.GetScoresForBoard(this.Team, this.vsBoardReference);
            this.teamBoardScores = response.GetScoresForBoard(AuthenticationStore.UserId, this.teamBoardReference);
        }

        /// <summary>
        /// Points counted since the last GetSendableLeaderboards call. ResultWalletAmount adds them
        /// on top of the server score.
        /// </summary>
        private int pointsEarnedSinceLastLeaderboardFetch;

        #endregion

        #region nested classes

        public struct RewardTierData {
            public int MinRank;
            public int MaxRank;
            public ItemAmountWithData TeamReward;
            public ItemAmountWithData UserReward;
            public string IconType;

            /// <summary>
            /// A negative MaxRank means the tier has no upper rank limit.
            /// </summary>
            public bool RankIsWithinRange(int rank){
                return rank >= MinRank && (MaxRank < 0 || rank <= MaxRank);
            }
        }

        public struct RewardData {
            public CollectionEvent Event;
            public ItemAmountWithData TeamReward;
            public ItemAmountWithData UserReward;

            public MailboxMessage mailboxMessage;

            public bool ShowLeaderboardDetails {
                get {
                    // True only when this event's settings hold team-board scores from GetScores.
                    return Event.TugOfWarBoards.teamBoardScores != null;
                }
            }

            public bool TeamWon {
                get {
                    // TeamReward is non-null only when GetRewardDataForEvent saw a Quantity of 1.
                    return TeamReward != null;
                }
            }

            public int TeamIndex {
                get {
                    // Gives 1 for team_a and 2 otherwise.
                    return Event.TugOfWarBoards.team == TugOfWarBoardInfo.TEAM_A ? 1 : 2;
                }
            }

            public int UserRank {
                get {
                    return mailboxMessage.Rank;
                }
            }

            /// <summary>
            /// Grants the user reward, and the team reward if there is one, in a single batch with
            /// logging data. It marks the message read and seen before the commit.
            /// </summary>
            public GrantedRewards Grant(User user)
            {
                var data = new TransactionData("event_reward_receive", Event.GetLoggingReference(), null);
                data.Data
                    .SetPlacement(TeamIndex.ToString())
                    .SetRank(UserRank)
                    .SetEventClass(Event.GetLoggingClass());
				var rewards = new List<ItemAmountWithData>() { UserReward };
				if (TeamReward != null)
				{
					rewards.Add(TeamReward);
				}
				// If Grant throws, Commit is never reached, and the using block still disposes the
				// transaction.
				using (var transaction = new Transaction())
                {
                    var granted = user.Grant(rewards, data);
					mailboxMessage.MarkAsReadAndSeen();
                    transaction.Commit();
                    return granted;
                }
            }
        }
        #endregion

    }

    /// <summary>
    /// Holds an interval and score pair read from JSON. A non-empty array of these is one of the
    /// two conditions for UseRiggedProgressInfo.
    /// </summary>
    public class TugOfWarProgressionInfo
    {
        public TugOfWarProgressionInfo() {}

        public TugOfWarProgressionInfo(float interval, float score)
        {
            Interval = interval;
            Score = score;
        }

        [JsonAlias("interval")]
        public readonly float Interval;
        [JsonAlias("score")]
        public readonly float Score;
    }
}
