/*
 * League definition read from JSON: reference names, a debug flag, a minimum level, its tiers, the
 * season start and the season length in seconds. Tiers are looked up by their Reference or by
 * their Index field through the Find extension on the array.
 */
using ModestTree.Util;
using System;
using VelrilixServices.LitJson;

namespace Model
{
    public class League
    {
        public League()
        {
        }

        public League(string reference, string friendlyReference, bool isDebug, int minLevel, LeagueTier[] tiers, DateTime initTime, int seasonDurationSeconds)
        {
            Reference = reference;
            FriendlyReference = friendlyReference;
            IsDebug = isDebug;
            MinLevel = minLevel;
            Tiers = tiers;
            InitTime = initTime;
            SeasonDurationSeconds = seasonDurationSeconds;
        }

        [JsonAlias("reference", false)]
        public readonly string Reference;

        [JsonAlias("friendly_reference", false)]
        public readonly string FriendlyReference;

        [JsonAlias("is_debug", false)]
        public readonly bool IsDebug;

        [JsonAlias("min_level", false)]
        public readonly int MinLevel;

        [JsonAlias("tiers", false)]
        public LeagueTier[] Tiers { get; set; }

        [JsonAlias("init_time", false)]
        public DateTime InitTime { get; set; }

        [JsonAlias("season_duration_seconds", false)]
        public readonly int SeasonDurationSeconds;

        [JsonIgnore]
        public TimeSpan SeasonDuration
        {
            // Seconds go straight into TimeSpan with zero hours and minutes, so e.g. 604800 gives
            // seven days.
            get { return new TimeSpan(0, 0, SeasonDurationSeconds); }
        }

        public LeagueTier GetTierByReference(string reference)
        {
            return Tiers.Find(tier => tier.Reference == reference);
        }

        public LeagueTier GetTierByIndex(int index)
        {
            // Matches each tier's Index field, not its position in Tiers.
            return Tiers.Find(tier => tier.Index == index);
        }
    }
}
