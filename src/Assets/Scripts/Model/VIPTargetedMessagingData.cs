/*
 * Settings for a targeted message about a VIP benefit, read from JSON under the JsonAlias names or
 * given to the constructor. They hold translation references for a title, a description and a
 * retroactive-bonus blurb, plus an enabled flag, cooldowns measured in minutes and in completed
 * actions, and a retroactive flag. The JsonIgnore properties turn references into translations and
 * minutes into a TimeSpan each time they are read. GetDescription takes the benefit it belongs to,
 * because that benefit decides whether the description gets a number.
 */
using VelrilixServices.LitJson;

namespace Model {
    public class VIPTargetedMessagingData {
        [JsonAlias("title")]
        public readonly string TitleReference;
        [JsonAlias("raw_description")]
        public readonly string RawDescriptionReference;
        [JsonAlias("retroactive_bonus_blurb")]
        public readonly string RetroactiveBonusBlurbReference;

        [JsonAlias("enabled")]
        public readonly bool   Enabled;
        [JsonAlias("cooldown_mins")]
        public readonly int    CooldownMins;
        [JsonAlias("cooldown_actions_completed")]
        public readonly int    CooldownActionsCompleted;
        [JsonAlias("apply_retroactively")]
        public readonly bool   ApplyRetroactively;

        public VIPTargetedMessagingData() {}
        public VIPTargetedMessagingData(string titleReference, string rawDescriptionReference, string retroactiveBonusBlurbReference, bool enabled, int cooldownMins, int cooldownActionsCompleted, bool applyRetroactively) {
            TitleReference          = titleReference;
            RawDescriptionReference = rawDescriptionReference;
            RetroactiveBonusBlurbReference = retroactiveBonusBlurbReference;

            Enabled                  = enabled;
            CooldownMins             = cooldownMins;
            CooldownActionsCompleted = cooldownActionsCompleted;
            ApplyRetroactively       = applyRetroactively;
        }
        [JsonIgnore]
        public Translation Title {
            get {
                return TranslationStore.Get(TitleReference);
            }
        }
        [JsonIgnore]
        public Translation RawDescription {
            get {
                return TranslationStore.Get(RawDescriptionReference);
            }
        }
        [JsonIgnore]
        public Translation RetroactiveBonusBlurb {
            get {
                return TranslationStore.Get(RetroactiveBonusBlurbReference);
            }
        }
        [JsonIgnore]
        public System.TimeSpan CooldownTime {
            get {
                // Computed on every read from CooldownMins, so it always matches the stored minute
                // count.
                return CooldownMins.TimeSpanFromMinutes();
            }
        }

        public string GetDescription(VIPBenefit associatedBenefit) {
            // The benefit must not be null because its Type is read straight away. Only
            // BonusCoinsFromShop fills the description, using its multiplier as a percentage;
            // every other type returns the plain translation.
            switch(associatedBenefit.Type) {
                case VIPBenefit.Types.BonusCoinsFromShop: 
                return TranslationStore.Format(RawDescriptionReference, TextFormatter.Percent(associatedBenefit.BonusCoinsFromShopMultiplier));
                default:
                return TranslationStore.Get(RawDescriptionReference);
            }
        }
    }
}
