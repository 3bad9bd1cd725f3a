/*
 * Holds one achievement's reference data, read from JSON through LitJson's JsonAlias keys or set
 * by the full constructor. Several arrays are indexed by tier, and each reward records its own
 * tier. RewardsForTier gathers a tier's items from Rewards. GetFormattedDescription fills the
 * description translation with either a stage name or the tier's required progress, depending on
 * ActionRequired.
 */
using VelrilixServices.LitJson;
using System.Collections.Generic;
using Model;

namespace Model {
    using System;

    public class Achievement {

        /// <summary>
        /// Each member has an explicit number, so stored numeric values keep their meaning if
        /// members are reordered.
        /// </summary>
        public enum Action {
            None = 0,
            FinishGame = 1,
            DayStreak = 2,
            WinCoins = 3,
            ReachQuestionTier = 4,
            EarnGiftbox = 5,
            OpenBronzeBox = 6,
            OpenSilverBox = 7,
            OpenGoldBox = 8,
            UnlockStage = 9,
            ReceiveExpert = 10,
            UpgradeExpert = 11,
            UseLifeline = 12,
            UseExpert = 13,
            AnswerCorrect = 14
        }

        public enum ActionConsequences {
            None = 0,
            AddProgress = 1,
            SetProgress = 2
        }

        [JsonAlias("reference")]
        public readonly string Reference;
        [JsonAlias("name")]
        public readonly string NameReference;
        [JsonAlias("description_reference")]
        public readonly string DescriptionReference;
        [JsonAlias("visible")]
        public readonly bool Visible;
        [JsonAlias("enabled")]
        public readonly bool Enabled;
        [JsonAlias("action_required")]
        public readonly Action ActionRequired;
        /// <summary>
        /// Indexed by tier. For UnlockStage, GetFormattedDescription reads the entry as a stage
        /// reference for StageStore.
        /// </summary>
        [JsonAlias("required_action_parameter_by_tier")]
        public readonly string[] RequiredActionParameterByTier;
        [JsonAlias("action_consequence")]
        public readonly ActionConsequences ActionConsequence;
        [JsonAlias("num_tiers")]
        public readonly int NumTiers;
        /// <summary>
        /// Indexed by tier. GetFormattedDescription uses the entry as the description's number for
        /// every action except UnlockStage.
        /// </summary>
        [JsonAlias("progress_required_for_tier")]
        public readonly int[] ProgressRequiredForTier;
        [JsonAlias("show_progress_bar")]
        public readonly bool ShowProgressBar;
        /// <summary>
        /// Each reward names its tier, and several rewards may share a tier.
        /// </summary>
        [JsonAlias("rewards")]
        public AchievementReward[] Rewards { get; set; }
        [JsonAlias("reset_progress_on_reach_new_tier")]
        public readonly bool ResetProgressOnReachNewTier;
        [JsonAlias("grant_progress_retroactively")]
        public readonly bool GrantProgressRetroactively;
        /// <summary>
        /// Leaves every field at its default, for construction by a deserializer.
        /// </summary>
        public Achievement() { }
        public Achievement(
            string reference,
            string nameReference,
            string descriptionReference,
            bool visible,
            bool enabled,
            Action actionRequired,
            string[] requiredActionParameterByTier,
            ActionConsequences actionConsequence,
            int numTiers,
            int[] progressRequiredForTier,
            bool showProgressBar,
            AchievementReward[] rewards,
            bool resetProgressOnReachNewTier,
            bool grantProgressRetroactively
        ) {
            Reference = reference;
            NameReference = nameReference;
            DescriptionReference = descriptionReference;
            Visible = visible;
            Enabled = enabled;
            ActionRequired = actionRequired;
            RequiredActionParameterByTier = requiredActionParameterByTier;
            ActionConsequence = actionConsequence;
            NumTiers = numTiers;
            ProgressRequiredForTier = progressRequiredForTier;
            ShowProgressBar = showProgressBar;
            Rewards = rewards;
            ResetProgressOnReachNewTier = resetProgressOnReachNewTier;
            GrantProgressRetroactively = grantProgressRetroactively;
        }
        [JsonIgnore]
        public Translation Name { get { return TranslationStore.Get(NameReference); } }
        /// <summary>
        /// Keeps the rewards whose TierIndex equals tier and joins their ItemAmounts into one list.
        /// For example, two tier-0 rewards with 2 items and 1 item give 3 items for tier 0.
        /// </summary>
        public List<Model.ItemAmountWithData> RewardsForTier(int tier) {

            return Rewards.AsList().FindAll(reward => reward.TierIndex == tier).Map(reward => reward.ItemAmounts.AsList()).Flatten();
        }
        /// <summary>
        /// tierIndex must be valid for whichever array the action reads. For example, tierIndex 2
        /// on a non-stage action formats ProgressRequiredForTier[2] through TextFormatter.Commas.
        /// </summary>
        public string GetFormattedDescription(int tierIndex) {
            var substitution = "";

            switch (ActionRequired) {
                case Action.UnlockStage:
                    substitution = (string)StageStore.Get(RequiredActionParameterByTier[tierIndex]).Name;
                    break;

                default:
                    substitution = TextFormatter.Commas(ProgressRequiredForTier[tierIndex]);
                    break;
            }

            return TranslationStore.Format(DescriptionReference, substitution);
        }
    }
}
