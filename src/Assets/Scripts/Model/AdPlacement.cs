/*
 * Holds one ad placement's settings, read from JSON keys or set by the full constructor, along
 * with string constants naming the known placements.
 */
using VelrilixServices.LitJson;
namespace Model {
    public class AdPlacement {
        /// <summary>
        /// Placement reference strings, for comparing against Reference instead of repeating
        /// literals.
        /// </summary>
        public const string GLOBAL = "global";
        public const string LOBBY = "lobby";
        public const string LEVEL_UP = "level_up";
        public const string GIFT_BOX_TIME = "gift_box_time";
        public const string EXPERT_COOLDOWN_TIME = "expert_cooldown_time";
        public const string RESULTS_BONUS_XP = "results_bonus_xp";
        public const string RESULTS_BONUS_COINS = "results_bonus_coins";
        public const string RESULTS_BONUS_EVENT_POINTS = "results_bonus_event_points";
        public const string EXTRA_CARD = "extra_card";
        public const string RESULTS_GLOBAL = "results_global";
        public const string DAILY_GOAL = "daily_goal";
        public const string MINI_STORE = "mini_store";
        public const string AD_THEATRE = "ad_theatre";

        [JsonAlias("reference")]
        public readonly string Reference;
        [JsonAlias("unlock_level")]
        public readonly int UnlockLevel;
        [JsonAlias("period_length_minutes")]
        public readonly int PeriodLengthMinutes;
        [JsonAlias("max_ads_per_period")]
        public readonly int MaxAdsPerPeriod;
        [JsonAlias("spend_restricted")]
        public readonly bool SpendRestricted;
        [JsonAlias("enabled")]
        public readonly bool Enabled;
        [JsonAlias("count_for_global")]
        public readonly bool CountForGlobal;
        [JsonAlias("count_for_rewarded_ad_goal")]
        public readonly bool CountForRewardedAdGoal;

        /// <summary>
        /// Leaves every field at its default, for construction by a deserializer. The fields are
        /// readonly, so only a constructor or the deserializer sets them.
        /// </summary>
        public AdPlacement() { }
        /// <summary>
        /// Sets all eight fields in the order of its parameters.
        /// </summary>
        public AdPlacement(
                string reference,
                int unlockLevel,
                int periodLengthMinutes,
                int maxAdsPerPeriod,
                bool spendRestricted,
                bool enabled,
                bool countForGlobal,
                bool countForRewardedAdGoal
        ) {
            Reference = reference;
            UnlockLevel = unlockLevel;
            PeriodLengthMinutes = periodLengthMinutes;
            MaxAdsPerPeriod = maxAdsPerPeriod;
            SpendRestricted = spendRestricted;
            Enabled = enabled;
            CountForGlobal = countForGlobal;
            CountForRewardedAdGoal = countForRewardedAdGoal;
        }
    }
}
