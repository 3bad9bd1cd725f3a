/*
 * Holds one goal's state for the player: the placement and goal it came from, progress against a
 * per-player requirement, claim state, games played and its time window. SetNewGoalAndLog retires
 * whatever was held before, fills in the new goal and resets progress. Progress arrives in two
 * steps: pending progress builds up in memory through SetPendingProgress and AddPendingProgress,
 * and ApplyPendingProgress folds it into Progress. Most mutators write the record immediately.
 */
using System;

using UkenServices.LitJson;

namespace Model
{
    [SQLiteModelNameAttribute("player_goal")]
    public class PlayerGoal : PlayerData
    {
        // Player model references and information
        [JsonAlias("goal_placement_reference", false)]
        public string GoalPlacementReference { get; private set; }
        [JsonAlias("goal_reference", false)]
        public string GoalReference { get; private set; }
        [JsonAlias("progress", false)]
        public int Progress { get; private set; }
        [JsonAlias("progress_last_seen", false)]
        public int ProgressLastSeen { get; private set; }
        [JsonAlias("claimed", false)]
        public bool RewardClaimed { get; private set; }
        [JsonAlias("start_date", false)]
        public DateTime StartDate { get; private set; }
        [JsonAlias("expiration_date_string", false)]
        public string ExpirationDateString { get; private set; }
        [JsonIgnore]
        public DateTime ExpirationDate { get { return Gilbert.UTCDateFromString(ExpirationDateString); } }
        [JsonAlias("progress_requirement", false)]
        public int ProgressRequirement { get; private set; }
        [JsonAlias("games_played", false)]
        public int GamesPlayed { get; private set; }
        [JsonAlias("stage", false)]
        public string StageReference { get; private set; }
        

        // Public getters for model information
        [JsonIgnore]
        public GoalPlacement GoalPlacementModel { get { return GoalPlacementStore.Get(GoalPlacementReference); } }
        [JsonIgnore]
        public Goal GoalModel { get { return GoalStore.Get(GoalReference); } }

        // State inquiries
        [JsonIgnore]
        public bool IsValid { get { return GoalPlacementModel != null && GoalModel != null && GoalModel.Enabled && GoalPlacementModel.IsAssociatedWithGoal(GoalModel); } }
        [JsonIgnore]
        public bool IsActive { get { return IsValid && !IsExpired; } }
        [JsonIgnore]
        public TimeSpan TimeRemaining { get { var t = ExpirationDate - SystemTime.Now; return t < TimeSpan.Zero ? TimeSpan.Zero : t; } }
        /// <summary>
        /// Zero time remaining counts as expired, so the goal expires exactly at its expiration
        /// time.
        /// </summary>
        [JsonIgnore]
        public bool IsExpired { get { return TimeRemaining <= TimeSpan.Zero; } }
        [JsonIgnore]
        public bool ProgressCompleted { get { return Progress >= ProgressRequirement; } }
        [JsonIgnore]
        public bool HasUnseenProgress { get { return !(Progress == ProgressLastSeen); } }
        [JsonIgnore]
        public bool CanClaimReward { get { return IsActive && ProgressCompleted && !RewardClaimed; } }
        [JsonIgnore]
        public int CurrentPendingProgress { get; private set; }
        [JsonIgnore]
        public bool CanBeDiscarded { get { return GoalModel.IsRetentionGoal && !(CanClaimReward) && (SystemTime.Now - (Utilities.GoalHelper.IndependentTimers ? StartDate : GoalPlacementModel.CurrentPlayerData.LastRefreshDate)).TotalHours > GoalPlacementModel.RefreshIntervalHours; } }
        
        // Constructors
        public PlayerGoal() { }
        public PlayerGoal(string reference) : base(reference)
        {
            GoalReference = string.Empty;
        }

        // Applicators
        public void SetPendingProgress(int value) { CurrentPendingProgress = value; }
        public void AddPendingProgress(int progressDiff) { SetPendingProgress(CurrentPendingProgress + progressDiff); }

        public void SetNewGoalAndLog(GoalPlacement originatingPool, Goal goal, User user, DateTime startTime, DateTime endTime, PlayerStats playerGameStats)
        {
            // Logs the old goal's end if it expired, then clears and writes the old references
            // before the new ones are set.
            RetireAndLogIfNecessary();

            GoalPlacementReference = originatingPool.Reference;    // Goal asset file reference of the associated goal pool asset file
            GoalReference = goal.Reference;      // Goal asset file reference of the associated Goal asset file

            // Determining which stage this goal is based on
            var stage = StageStore.GetMaxUnlockedStage(user.Level).Reference;
            StageReference = stage;

            SetStartDate(startTime);
            SetExpirationDate(endTime);
            // The interval is passed in days, so a 36-hour refresh interval becomes 1.5.
            ProgressRequirement = goal.GetUserDependantProgressRequirement(user, playerGameStats, stage, (float)TimeSpan.FromHours(originatingPool.RefreshIntervalHours).TotalDays);   // Assessment of user before assigning the progress requirement to this player goal

            // Runs after the requirement is set and also zeroes pending progress.
            ResetAllProgress(user);

            Utilities.PlayerGoalHelper.LogGoalReceived(this);
        }

        public void RetireAndLogIfNecessary()
        {
            // The end is logged only for an expired goal that still resolves; the references are
            // cleared either way.
            if (GoalModel != null && IsExpired)
            {
                Utilities.PlayerGoalHelper.LogGoalEnded(this);
            }
            ClearAllData();
        }

        public void ClearAllData()
        {
            GoalPlacementReference = string.Empty;
            GoalReference = string.Empty;
            Write();
        }

        public void SetStartDate(DateTime startDate) { StartDate = startDate; Write(); }
        public void SetExpirationDate(DateTime expirationDate) { ExpirationDateString = Gilbert.StringFromDate(expirationDate); Write(); }
        public void ResetAllProgress(User user)
        {
            Progress = 0;
            ProgressLastSeen = 0;
            RewardClaimed = false;

            GamesPlayed = 0;
            ClearPendingProgress();
            Write();
        }
        public void ClearPendingProgress() { CurrentPendingProgress = 0; }
        public void ApplyPendingProgress()
        {
            // Apply pending progress
            Progress = UnityEngine.Mathf.Clamp(Progress + CurrentPendingProgress, 0, ProgressRequirement);

            ClearPendingProgress();

            Write();
        }

        public void IncrementGamesPlayedCount() { ++GamesPlayed; Write(); }
        public void RecordProgressSeenByUser()
        {
            // Record that we are looking at user progress
            ProgressLastSeen = Progress;

            Write();
        }

        public GrantedRewards ClaimReward(User user, string loggingReference, EventData data = null)
        {
            GrantedRewards grantedRewards = null;
            // Checks only whether the reward is claimed and the progress complete, not expiry;
            // CanClaimReward adds the IsActive check.
            if (RewardClaimed || !ProgressCompleted)
            {
                return null;
            }
            TransactionData transactionData = new TransactionData(loggingReference, GoalReference, data);
            using(Transaction transaction = new Transaction())
            {
                // Set inside the transaction, so the flag is written together with the grant.
                RewardClaimed = true;
                grantedRewards = user.Grant(GoalModel.RewardsReplacedByAltIfNeeded, transactionData);
                Write();
                transaction.Commit();
            }
            return grantedRewards;
        }

        public void FixBrokenStageReferencesIfNecessary(string defaultStageRef)
        {

            // Only goals that hold a goal reference are repaired, and Write is not called here.
            if (!string.IsNullOrEmpty(GoalReference))
            {
                if (StageStore.Get(StageReference) == null)
                {
                    StageReference = defaultStageRef;
                }
            }
        }
    }
}
