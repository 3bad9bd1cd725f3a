/*
 * Stores a player's saved progress against one achievement, identified by Reference. Tier
 * thresholds are read from the Achievement that AchievementStore returns for that reference,
 * looked up again on every access.
 */
using System;
using VelrilixServices.LitJson;

namespace Model
{
    [SQLiteModelName("player_achievement")]
    public class PlayerAchievement : PlayerData
    {
        #region Fields
        [JsonAlias("quantity")]
        public int Progress { get; set; }

        [JsonAlias("progress_last_seen")]
        public int ProgressLastSeen { get; set; }

        [JsonAlias("curTierIndex")]
        public int CurTierIndex { get; set; }

        [JsonAlias("completed")]
        public bool Complete { get; set; }

        [JsonAlias("dateCompleted")]
        public DateTime DateCompleted { get; set; }

        /// <summary>
        /// The constructor sets this to -1, which means no tier reward has been claimed yet.
        /// </summary>
        [JsonAlias("highestTierIndexClaimed")]
        public int HighestTierIndexClaimed { get; set; }

        [JsonAlias("retroactiveProgressGranted")]
        public bool RetroactiveProgressGranted { get; set; }
        #endregion

        [JsonIgnore]
        public Achievement Achievement { get { return AchievementStore.Get(Reference); } }

        /// <summary>
        /// Indexes the tier thresholds by CurTierIndex, so CurTierIndex must stay below NumTiers.
        /// For example, thresholds [10, 50, 100] with index 1 give 50, and CurTierComplete becomes
        /// true at Progress 50.
        /// </summary>
        [JsonIgnore]
        public int ProgressRequiredForCurTier { get { return Achievement.ProgressRequiredForTier[CurTierIndex]; } }

        [JsonIgnore]
        public bool CurTierComplete { get { return Progress >= ProgressRequiredForCurTier; } }

        /// <summary>
        /// With NumTiers 3, this is true only at index 2.
        /// </summary>
        [JsonIgnore]
        public bool OnLastTier { get { return CurTierIndex == Achievement.NumTiers - 1; } }

        public PlayerAchievement()
        {
            //Need default no args constructor for json
        }

        public PlayerAchievement(string reference, int progress = 0)
            : base(reference)
        {
            Progress = progress;
            ProgressLastSeen = 0;
            CurTierIndex = 0;
            Complete = false;
            HighestTierIndexClaimed = -1;
            RetroactiveProgressGranted = false;
        }
    }
}
