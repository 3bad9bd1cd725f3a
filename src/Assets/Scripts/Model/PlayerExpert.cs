/*
 * Tracks a player's copy of one expert: its level, when it was last used and the flash-event
 * speed-up captured at that moment. Static data comes from ExpertStore and ExpertLevelInfoStore by
 * Reference. Cooldown state is derived from LastUseTime, the expert's CoolDownMinutes and
 * SystemTime.Now. Upgrade spends UpgradeCost through the User inside a Transaction. Use,
 * QuickComplete and SpeedUpFromAd move the cooldown, and each saves with Write(true).
 */
using System;
using VelrilixServices.LitJson;
using UnityEngine;
using Utilities;

namespace Model
{
    [SQLiteModelName("player_expert")]
    public class PlayerExpert : PlayerData
    {
        private const int STARTING_LEVEL = 1;

        [JsonAlias("last_use_time")]
        public DateTime LastUseTime { get; private set; }

        /// <summary>
        /// Saved as ticks and read through the private TimeSpan property; Use takes a snapshot of
        /// the discount at the moment of use.
        /// </summary>
        [JsonAlias("time_discount_at_time_of_use_ticks")]
        public long FlashEventTimeDiscountAtTimeOfUseTicks { get; private set; }

        [JsonIgnore]
        private TimeSpan FlashEventTimeDiscountAtTimeOfUse
        {
            get { return new TimeSpan(FlashEventTimeDiscountAtTimeOfUseTicks); }
            set { FlashEventTimeDiscountAtTimeOfUseTicks = value.Ticks; }
        }
        [JsonAlias("level")]
        public int Level { get; private set; }

        [JsonIgnore]
        public Expert Expert { get { return ExpertStore.Get(Reference); } }

        [JsonIgnore]
        public int MaxLevel { get { return Expert.MaxLevel(); } }

        [JsonIgnore]
        public bool IsMaxLevel { get { return Level >= MaxLevel; } }

        [JsonIgnore]
        public bool IsMinLevel { get { return Level == 1; } }

        /// <summary>
        /// Empty at max level. Otherwise the costs come from the level-info entry indexed by the
        /// current Level: cards of this expert's own item unless it is Legendary, plus soft
        /// currency, which is zero while the ftue_experts_screen_upgrade tutorial is active.
        /// </summary>
        [JsonIgnore]
        public ItemAmounts UpgradeCost
        {
            get
            {
                if (IsMaxLevel)
                {
                    return new ItemAmounts();
                }

                var levelInfo = ExpertLevelInfoStore.Get(Expert.LevelInfoReference);
                ExpertStatLevel statLevel = levelInfo.StatLevel[Level];

                var cost = new ItemAmounts();

                if (!Expert.Legendary)
                {
                    cost.Add(Reference, statLevel.CardCost);
                }

                cost.Add("soft_currency", FTUEManager.IsActive("ftue_experts_screen_upgrade") ? 0 : statLevel.SoftCurrencyCost);

                return cost;
            }
        }

        /// <summary>
        /// At max level this is int.MaxValue, so any card comparison against it fails.
        /// </summary>
        [JsonIgnore]
        public int CardCost { get { return IsMaxLevel ? int.MaxValue : ExpertLevelInfoStore.Get(Expert.LevelInfoReference).StatLevel[Level].CardCost; } }

        [JsonIgnore]
        public int CompleteCost
        {
            get
            {
                // Rounds up, so a partial coin costs a full one: 91 minutes at 30 minutes per coin
                // gives 91 / 30 = 3.03, which becomes 4. Once the cooldown has passed, the
                // remaining time is negative and the result drops to zero or below.
                int minutesPerCoin = SettingsStore.GetInt("expert_cooldown_minutes_per_hc");
                return Mathf.CeilToInt((float)TimeRemaining.AfterDiscount.TotalMinutes / minutesPerCoin);
            }
        }

        [JsonIgnore]
        public RemainingTimeData TimeRemaining
        {
            get
            {
                // The cooldown end minus now, which is positive while the expert is cooling down.
                // After QuickComplete, LastUseTime is default(DateTime), so this becomes hugely
                // negative.
                var timeSpan = LastUseTime.AddMinutes(Expert.CoolDownMinutes) - SystemTime.Now;
                var timeDiscount = new TimeDiscount(FlashEventTimeDiscountAtTimeOfUse, TimeDiscount.DiscountReason.FlashEvent);
                return new RemainingTimeData(timeSpan, timeDiscount);
            }
        }

        [JsonIgnore]
        public bool IsReady { get { return TimeRemaining.AfterDiscount <= TimeSpan.Zero; } }

        [JsonIgnore]
        public bool EligibleForTimeDiscount { get { return GetFlashEventTimeDiscount() > TimeSpan.Zero; } }

        [JsonIgnore]
        public Item.Rarities Rarity { get { return ItemStore.Get(Reference).Rarity; } }

        public PlayerExpert()
        {
            // Needed for JSON deserialization.
        }

        public PlayerExpert(string reference)
            : base(reference)
        {
            Level = STARTING_LEVEL;
        }

        /// <summary>
        /// -1 means use the current Level; any other value is passed to Expert unchanged.
        /// </summary>
        public int GetSubjectStat(Question.SubjectType subject, int level = -1)
        {
            if (level == -1)
            {
                level = Level;
            }

            return Expert.GetSubjectStat(subject, level);
        }

        public int GetTotalStars(int level = -1)
        {
            if (level == -1)
            {
                level = Level;
            }

            return Expert.GetTotalStars(level);
        }

        /// <summary>
        /// A legendary expert is gated by the stars pooled from its stage's regular experts instead
        /// of by owned cards. Both kinds also need the user to afford UpgradeCost.
        /// </summary>
        public bool CanUpgrade(User user)
        {
            if (Expert.Legendary)
            {
                return !IsMaxLevel && GetLegendaryStars() >= CardCost && user.CanAfford(UpgradeCost);
            }

            return !IsMaxLevel && user.CanAfford(UpgradeCost);
        }

        public bool HasCardsToUpgrade(User user)
        {
            if (Expert.Legendary)
            {
                return !IsMaxLevel && GetLegendaryStars() >= CardCost;
            }

            return !IsMaxLevel && user.CanAfford(Reference, CardCost);
        }

        public bool Upgrade(User user, string location = "")
        {
            if (!CanUpgrade(user))
                return false;

            // The logged amount is the card count or legendary stars held before spending. The
            // level recorded is the total stars at the next level.
            int amount = Expert.Legendary ? GetLegendaryStars() : (int) user.ItemCount(Reference);
            var data = new TransactionData("upgrade_expert_spend", Reference);
            data.Data.SetExpertLevel(GetTotalStars(Level + 1))
                     .SetExpertRarity((int)Rarity)
                     .SetAmount(amount)
                     .SetLocation(location);

            // The spend, level increase, save, goal progress and achievement recording sit in one
            // Transaction, so they take effect together only when Commit is reached.
            using (var transaction = new Transaction())
            {
                user.Consume(UpgradeCost, data);
                Level++;
                Write(true);
                PlayerGoalHelper.AddProgressForAllApplicablePlayerGoals(Goal.FulfillmentType.UpgradeExpert, 1);
                PlayerAchievementHelper.RecordUpgradeExpert();
                transaction.Commit();
            }

            return true;
        }

        public void Use()
        {
            LastUseTime = SystemTime.Now;
            // Taking a snapshot of the discount at use keeps this cooldown fixed even if a flash
            // event later ends or starts.
            FlashEventTimeDiscountAtTimeOfUse = GetFlashEventTimeDiscount();
            Write(true);
        }

        public bool QuickComplete(User user)
        {
            var trData = new TransactionData("expert_recover", Reference);
            // Consume is checked first, so the cooldown is cleared only if the user could pay
            // CompleteCost in hard currency.
            if (user.Consume("hard_currency", trData, CompleteCost))
            {
                LastUseTime = default(DateTime);
                FlashEventTimeDiscountAtTimeOfUse = TimeSpan.Zero;
                Write(true);
                return true;
            }

            return false;
        }

        public void SpeedUpFromAd(TimeSpan timeInMinutes)
        {
            // Moving the last use earlier shortens the remaining cooldown by the same span; for
            // example, 30 minutes left minus 10 leaves 20.
            LastUseTime -= timeInMinutes;
            Write(true);
        }

        public void ResetLevel()
        {
            Level = STARTING_LEVEL;
            Write(true);
        }

        /// <summary>
        /// Sums GetTotalStars at the current level across every non-legendary player expert with
        /// the same UnlockStageReference. For example, two such experts at 3 and 4 stars give 7. A
        /// non-legendary expert returns 0.
        /// </summary>
        public int GetLegendaryStars()
        {
            if (!Expert.Legendary) return 0;

            return PlayerExpertStore.All()
                        .Filter(expert => expert.Expert.UnlockStageReference == Expert.UnlockStageReference && !expert.Expert.Legendary)
                        .Map(expert => expert.GetTotalStars())
                        .Reduce((sum, amt) => sum + amt, 0);
        }

        public void DebugSetToRecover(int secsUntilRecover = 0)
        {
            // Places the last use one cooldown ago plus secsUntilRecover, so the time remaining
            // before discount equals that many seconds. Nothing is saved here.
            LastUseTime = SystemTime.Now.AddMinutes(-Expert.CoolDownMinutes).AddSeconds(secsUntilRecover);
        }

        /// <summary>
        /// Returns zero unless a SpeedUp flash event is active and covers this expert; in that case
        /// the discount is computed against the full cooldown length.
        /// </summary>
        private TimeSpan GetFlashEventTimeDiscount()
        {
            var activeEvent = EventHelper.GetActiveFlashEventOfType(FlashEvent.Types.SpeedUp);
            if (activeEvent == null)
            {
                return TimeSpan.Zero;
            }

            if (!activeEvent.FlashEventDataSpeedUp.AffectsExpert(Expert))
            {
                return TimeSpan.Zero;
            }

            return activeEvent.FlashEventDataSpeedUp.GetTimeDiscount(new TimeSpan(0, Expert.CoolDownMinutes, 0));
        }
    }
}
