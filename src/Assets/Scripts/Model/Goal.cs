/*
 * Describes one goal loaded from JSON, where each JsonAlias maps a key onto a readonly field, and
 * derives everything else from static stores at the moment it is read, so nothing is cached on the
 * goal. IsApplicableToUserEventually decides whether a goal may apply to a user at all.
 * GetUserDependantProgressRequirement turns the base Requirement into a user-specific target,
 * choosing the rule by Category while the expert helpers choose by Type. Name, Description and the
 * reward properties look their data up again on every read.
 */
using System;
using System.Collections.Generic;
using VelrilixServices.LitJson;
using UnityEngine;

namespace Model
{
    public class Goal
    {
        /// <summary>
        /// Each member has an explicit integer, so reordering the members leaves their values
        /// unchanged; the five Use*Expert members and WatchRewardedAd get extra applicability
        /// checks below.
        /// </summary>
        public enum FulfillmentType
        {
            None = 0,
            UseLifelines = 1,
            CorrectAnswers = 2,
            WinCoins = 3,
            WinGiftboxes = 4,
            WinBronzeBox = 5,
            WinSilverBox = 6,
            WinGoldBox = 7,
            OpenGiftboxes = 8,
            OpenBronzeBox = 9,
            OpenSilverBox = 10,
            OpenGoldBox = 11,
            UseExpert = 12,
            UseCommonExpert = 13,
            UseUncommonExpert = 14,
            UseRareExpert = 15,
            UseEpicExpert = 16,
            UseLegendaryExpert = 17,
            ReachQuestionTier = 18,
            FinishGame = 19,
            PlayGamesOnStage = 20,
            UpgradeExpert = 21,
            MillionDollarWin = 22,
            MillionDollarWinStreak = 23,
            CheckIn = 24,
            WatchRewardedAd = 25,
            ManualTrigger = 26
        };

        /// <summary>
        /// Category, not Type, picks the scaling rule in GetUserDependantProgressRequirement; names
        /// shared with FulfillmentType do not share numbers (UseLifelines is 1 there but 4 here),
        /// so the two enums cannot be converted by casting.
        /// </summary>
        public enum GoalCategory
        {
            None = 0,
            Lifelines = 1,
            CorrectAnswers = 2,
            WinCoins = 3,
            UseLifelines = 4,
            WinGiftBoxes = 5,
            OpenGiftBoxes = 6,
            UseExpert = 7,
            ReachQuestionTier = 8,
            FinishGame = 9,
            UpgradeExpert = 10,
            MillionDollarWin = 11,
            CheckIn = 12,
            WatchRewardedAd = 13,
            ManualTrigger = 14
        };

        [JsonAlias("reference")]
        public readonly string Reference;
        [JsonAlias("name")]
        public readonly string NameReference;
        [JsonAlias("description")]
        public readonly string DescriptionReference;
        [JsonAlias("type")]
        public readonly FulfillmentType Type;
        [JsonAlias("category")]
        public readonly GoalCategory Category;
        /// <summary>
        /// Base amount before user scaling; returned unchanged for categories and types that have
        /// no scaling rule.
        /// </summary>
        [JsonAlias("requirement")]
        public readonly int Requirement;
        [JsonAlias("rewards")]
        public readonly ItemAmountWithData[] Rewards;
        [JsonAlias("cooldown_hours")]
        public readonly int CooldownHours;
        [JsonAlias("meta_goal_points")]
        public readonly int MetaGoalPoints;

        [JsonAlias("level_requirement")]
        public readonly int LevelRequirement;

        [JsonAlias("difficulty")]
        public readonly int Difficulty;
        [JsonAlias("enabled")]
        public readonly bool Enabled;


        public Goal() { }

        public Goal(string reference, string nameReference, string descriptionReference, FulfillmentType type, GoalCategory category, int requirement, ItemAmountWithData[] rewards, int cooldownHours, int metaGoalPoints, int levelRequirement, int difficulty, bool enabled)
        {
            Reference = reference;
            NameReference = nameReference;
            DescriptionReference = descriptionReference;
            Type = type;
            Category = category;
            Requirement = requirement;
            Rewards = rewards;
            CooldownHours = cooldownHours;
            MetaGoalPoints = metaGoalPoints;
            LevelRequirement = levelRequirement;
            Difficulty = difficulty;
            Enabled = enabled;
        }


        /// <summary>
        /// Resolved through TranslationStore on every read, so it reflects the store's current
        /// contents.
        /// </summary>
        [JsonIgnore]
        public Translation Name
        {
            get { return TranslationStore.Get(NameReference); }
        }

        [JsonIgnore]
        public Translation Description
        {
            get { return TranslationStore.Get(DescriptionReference); }
        }

        /// <summary>
        /// Builds a new list on each read, one entry per reward in the same order, each passed
        /// through ReplacedByAltIfNeeded; a null Rewards array makes the foreach throw.
        /// </summary>
        [JsonIgnore]
        public List<ItemAmountWithData> RewardsReplacedByAltIfNeeded
        {
            get
            {
                var result = new List<ItemAmountWithData>();
                foreach (var reward in Rewards)
                    result.Add(reward.ReplacedByAltIfNeeded());
                return result;
            }
        }

        /// <summary>
        /// Reads only index 0, so an empty Rewards array throws IndexOutOfRangeException.
        /// </summary>
        [JsonIgnore]
        public ItemAmountWithData FirstReward
        {
            get { return Rewards[0].ReplacedByAltIfNeeded(); }
        }

        /// <summary>
        /// The &amp;&amp; short-circuits, so the daily placement is consulted only when daily goals
        /// are retention goals.
        /// </summary>
        [JsonIgnore]
        public bool IsRetentionGoal
        {
            get { return GoalPlacementStore.DailyGoalIsRetentionGoals && GoalPlacementStore.DailyGoalPlacement.IsAssociatedWithGoal(this); }
        }


        /// <summary>
        /// Disabled goals and users below LevelRequirement are rejected first (a user exactly at
        /// the level passes); expert-rarity and rewarded-ad types then get their own test, and
        /// every other type is applicable.
        /// </summary>
        public bool IsApplicableToUserEventually(User user)
        {
            if (!Enabled)
            {
                return false;
            }

            if (user.Level < LevelRequirement)
            {
                return false;
            }

            switch (Type)
            {
                case FulfillmentType.UseCommonExpert:
                case FulfillmentType.UseUncommonExpert:
                case FulfillmentType.UseRareExpert:
                case FulfillmentType.UseEpicExpert:
                case FulfillmentType.UseLegendaryExpert:
                    return ExpertRarityGoalIsApplicable();
                case FulfillmentType.WatchRewardedAd:
                    return RewardedAdGoalIsApplicable();
            }
            return true;
        }

        /// <summary>
        /// CorrectAnswers multiplies by the rounded-up average of the shared PlayerStats user
        /// instance (Requirement 2, average 4.3 gives 2 × 5 = 10); Lifelines adds the user's
        /// lifeline count, capped by lifeline_goal_max (3 + 5 with a cap of 6 gives 6). Only the
        /// WinCoins branch uses playerGameStats.
        /// </summary>
        public int GetUserDependantProgressRequirement(User user, PlayerStats playerGameStats, string stageReference, float goalPoolRefreshDurationInDays)
        {
            switch (Category)
            {
                case GoalCategory.CorrectAnswers:
                    return Requirement * Mathf.CeilToInt(PlayerStats.GetUserInstance().AverageCorrectQuestions);

                case GoalCategory.WinCoins:
                    return GetUserDependantProgressRequirementForWinCoinGoal(user, goalPoolRefreshDurationInDays,
                                                                             playerGameStats.AverageFinalTierIndex(stageReference));

                case GoalCategory.Lifelines:
                    return Mathf.Min(Requirement + user.LifelineCount, SettingsStore.GetInt("lifeline_goal_max"));

                case GoalCategory.UseExpert:
                    return GetUserDependantProgressRequirementForUseExpertGoal();
            }

            return Requirement;
        }


        /// <summary>
        /// Outside retention-goal mode an ad goal is always applicable; inside it, the
        /// rewarded_ad_goal_spend_restricted setting limits it to users whose TotalSpent is zero or
        /// below.
        /// </summary>
        private static bool RewardedAdGoalIsApplicable()
        {
            if (!GoalPlacementStore.DailyGoalIsRetentionGoals)
            {
                return true;
            }

            return !SettingsStore.GetBool("rewarded_ad_goal_spend_restricted") || PlayerStats.GetUserInstance().TotalSpent <= 0;
        }

        /// <summary>
        /// Maps Type to the expert rarity it needs and succeeds only if the player owns at least
        /// one expert of that rarity; any other Type yields false.
        /// </summary>
        private bool ExpertRarityGoalIsApplicable()
        {
            var requiredOwnedExpertRarity = Item.Rarities.None;
            switch (Type)
            {
                case FulfillmentType.UseCommonExpert: requiredOwnedExpertRarity = Item.Rarities.Common; break;
                case FulfillmentType.UseUncommonExpert: requiredOwnedExpertRarity = Item.Rarities.Uncommon; break;
                case FulfillmentType.UseRareExpert: requiredOwnedExpertRarity = Item.Rarities.Rare; break;
                case FulfillmentType.UseEpicExpert: requiredOwnedExpertRarity = Item.Rarities.Epic; break;
                case FulfillmentType.UseLegendaryExpert: requiredOwnedExpertRarity = Item.Rarities.Legendary; break;
                default: return false;
            }

            return PlayerExpertStore.Find(expert => expert.Rarity == requiredOwnedExpertRarity) != null;
        }

        /// <summary>
        /// Estimates the coins earned across the refresh window by simulating plays over stage
        /// unlocks. The total play count is Requirement times the window in days, truncated (3 ×
        /// 1.5 = 4.5 becomes 4). Each pass plays the highest stage unlocked for the current xp,
        /// adds that stage's payout at the average final tier for each play, and advances xp when
        /// plays remain.
        /// </summary>
        private int GetUserDependantProgressRequirementForWinCoinGoal(User user, float goalPoolRefreshDurationInDays, int avgFinalTierIndex)
        {
            var level = user.ItemCount("xp");
            var playsToNextStage = (int) (Requirement * goalPoolRefreshDurationInDays);
            var coinsOfGoal = 0;

            Stage stage;
            do
            {
                stage = StageStore.GetMaxUnlockedStage(LevelStore.GetLevel(level));
                // Example: with a 6-play window and PlaysToNextStage returning 4, the first pass
                // plays 4 times on the current stage, leaves 2 and adds 4 × XpReward xp; the
                // second pass plays the last 2 on whichever stage that xp unlocks.
                var stageTimesPlayedInDuration = Mathf.Min(StageStore.PlaysToNextStage(level), playsToNextStage);
                playsToNextStage -= stageTimesPlayedInDuration;
                coinsOfGoal += stage.CoinPayoutForTier(avgFinalTierIndex) * stageTimesPlayedInDuration;
                if (playsToNextStage > 0)
                {
                    level += stage.XpReward * stageTimesPlayedInDuration;
                }
            } while (playsToNextStage > 0);

            return coinsOfGoal;
        }

        /// <summary>
        /// Multiplies Requirement by the number of owned experts of the Type's rarity, or by all
        /// experts for UseExpert, with a floor of one so owning none still gives Requirement; for
        /// UseRareExpert, Requirement 2 with 3 rare experts gives 6.
        /// </summary>
        private int GetUserDependantProgressRequirementForUseExpertGoal()
        {
            switch (Type)
            {
                case FulfillmentType.UseExpert:
                    return Requirement * Mathf.Max(1, PlayerExpertStore.All().Count);
                case FulfillmentType.UseCommonExpert:
                    return Requirement
                        * Mathf.Max(1, PlayerExpertStore.All().CountWhere(expert => expert.Rarity == Item.Rarities.Common));
                case FulfillmentType.UseUncommonExpert:
                    return Requirement
                        * Mathf.Max(1, PlayerExpertStore.All().CountWhere(expert => expert.Rarity == Item.Rarities.Uncommon));
                case FulfillmentType.UseRareExpert:
                    return Requirement
                        * Mathf.Max(1, PlayerExpertStore.All().CountWhere(expert => expert.Rarity == Item.Rarities.Rare));
                case FulfillmentType.UseEpicExpert:
                    return Requirement
                        * Mathf.Max(1, PlayerExpertStore.All().CountWhere(expert => expert.Rarity == Item.Rarities.Epic));
                case FulfillmentType.UseLegendaryExpert:
                    return Requirement
                        * Mathf.Max(1, PlayerExpertStore.All().CountWhere(expert => expert.Rarity == Item.Rarities.Legendary));
            }

            return Requirement;
        }
    }
}
