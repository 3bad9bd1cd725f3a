/*
 * Describes one VIP benefit read from JSON under the JsonAlias names, or built with the full
 * constructor. It holds a reference, a type, translation references for its texts, an icon
 * reference, optional targeted-messaging settings and three numbers, each used by one type. The
 * JsonIgnore properties look up translations when they are read. DescriptionLong chooses by type
 * which of the numbers fills the placeholders in the long text.
 */
using System.Collections.Generic;
using VelrilixServices.LitJson;

namespace Model {
	public class VIPBenefit {
		public enum Types {
			None,
            RemoveAds,
            MilestoneAtSilverBox,
            FasterFreeBox,
            BonusCoinsFromShop,
            BonusCardsInShopBoxes
		}

		[JsonAlias("reference")]
		public readonly string Reference;
		[JsonAlias("type")]
		public readonly Types Type;

		/// <summary>
		/// The long text is raw because it can hold placeholders; DescriptionLong fills them and
		/// RawDescriptionLong returns the unfilled translation.
		/// </summary>
		[JsonAlias("raw_description_long")]
		public readonly string            RawDescriptionLongReference;
		[JsonAlias("description_short")]
		public readonly string            DescriptionShortReference;
        [JsonAlias("icon_reference")]
        public readonly string            IconReference;

        [JsonAlias("targeted_messaging_data")]
        public readonly VIPTargetedMessagingData TargetedMessagingData;

        // per benefit attr
        [JsonAlias("faster_free_box_interval_mins")]
        public readonly int   FasterFreeBoxIntervalMins;
        /// <summary>
        /// FasterFreeBoxIntervalMins, BonusCardsInShopBoxesAmount and BonusCoinsFromShopMultiplier
        /// are each read only for the type that matches them in DescriptionLong.
        /// </summary>
        [JsonAlias("bonus_cards_in_shop_boxes_amount")]
        public readonly int   BonusCardsInShopBoxesAmount;
        [JsonAlias("bonus_coins_from_shop_multiplier")]
        public readonly float BonusCoinsFromShopMultiplier;

        public VIPBenefit() {}
        public VIPBenefit(string reference, Types type, string rawDescriptionLongReference, string descriptionShortReference, string iconReference, VIPTargetedMessagingData targetedMessagingData, int fasterFreeBoxIntervalMins, int bonusCardsInShopBoxesAmount, float bonusCoinsFromShopMultiplier) {
            Reference                  = reference;
            Type                       = type;
            RawDescriptionLongReference = rawDescriptionLongReference;
            DescriptionShortReference  = descriptionShortReference;
            IconReference              = iconReference;

            TargetedMessagingData      = targetedMessagingData;

            FasterFreeBoxIntervalMins   = fasterFreeBoxIntervalMins;
            BonusCardsInShopBoxesAmount = bonusCardsInShopBoxesAmount;
            BonusCoinsFromShopMultiplier= bonusCoinsFromShopMultiplier;
        }

        /// <summary>
        /// Returns the names of Types ordered by their values, starting with "None".
        /// </summary>
        public static IEnumerable<string> AllTypes() {
            return System.Enum.GetNames(typeof(Types));
        }

        [JsonIgnore]
        public Translation RawDescriptionLong {
            get {
                return TranslationStore.Get(RawDescriptionLongReference);
            }
        }

        [JsonIgnore]
        public Translation DescriptionShort {
            get {
                return TranslationStore.Get(DescriptionShortReference);
            }
        }

        [JsonIgnore]
        public string DescriptionLong {
            get {
                switch (Type) {
                    case Types.FasterFreeBox:
                        // The minutes go into the TimeSpan's minutes slot, and TimeSpan carries
                        // them over, so 90 becomes 1 hour 30 minutes before it is formatted.
                        return TranslationStore.Format(RawDescriptionLongReference, TextFormatter.AbbreviatedDuration(new System.TimeSpan( 0, FasterFreeBoxIntervalMins, 0), 1));
                    case Types.BonusCoinsFromShop:
                        return TranslationStore.Format(RawDescriptionLongReference, TextFormatter.Percent(BonusCoinsFromShopMultiplier));
                    case Types.BonusCardsInShopBoxes:
                        // Only an amount above 1 takes the plural word, so 2 reads plural while 1,
                        // 0 or a negative amount read singular.
                        string pluralAffirmation = TranslationStore.Get((BonusCardsInShopBoxesAmount > 1) ? "vip.bonus_card.plural" : "vip.bonus_card.singular");
                        return TranslationStore.Format(RawDescriptionLongReference, BonusCardsInShopBoxesAmount, pluralAffirmation);
                    default:
                        // Types with no number, such as RemoveAds, MilestoneAtSilverBox and None,
                        // return the translated text unformatted.
                        return TranslationStore.Get(RawDescriptionLongReference);
                }
            }
        }

    }
}
