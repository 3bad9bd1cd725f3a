/*
 * Describes one catalogue item read from JSON through the JsonAlias names: its reference, kind,
 * starting value, rarity, rank and the translation key of its name. Name resolves the display name
 * on each read. Expert items use the expert record from ExpertStore. Collection points may switch
 * to a team-b translation while a tug-of-war event runs. Everything else reads TranslationStore
 * with NameRawReference. CollectionEventIfApplicable links collection-point items to an event
 * through EventHelper, and Name reuses it.
 */
using System;
using CodeStage.AntiCheat.Detectors;
using VelrilixServices.LitJson;
using UnityEngine;

namespace Model
{
    public class Item
    {
        public enum Rarities
        {
            None,
            Common,
            Uncommon,
            Rare,
            Epic,
            Legendary
        }

        public enum Types
        {
            None,
            Currency,
            UserStat,
            CollectionPoint,
            PowerUp,
            Expert,
            GiftBox,
            RandomCard,
            Cosmetic,
            VIPProduct
        }

        public Item()
        {
            Reference = null;
            Type = Types.None;
            InitialValue = 0;
            Rarity = Rarities.None;
            Rank = 0;
            NameRawReference = null;
        }

        public Item(
            string reference,
            Types type,
            int initialValue,
            Rarities rarity,
            int rank,
            string nameRawReference
        )
        {
            Reference = reference;
            Type = type;
            InitialValue = initialValue;
            Rarity = rarity;
            Rank = rank;
            NameRawReference = nameRawReference;
        }

        [JsonAlias("reference", false)]
        public readonly string Reference;

        [JsonAlias("type", false)]
        public readonly Types Type;

        [JsonAlias("initial_value", false)]
        public readonly int InitialValue;

        [JsonAlias("rarity", false)]
        public readonly Rarities Rarity;

        [JsonAlias("rank", false)]
        public readonly int Rank;

        [JsonAlias("name_raw", false)]
        public readonly string NameRawReference;

        [JsonIgnore]
        public Translation NameRaw
        {
            get { return TranslationStore.Get(NameRawReference); }
        }

        [JsonIgnore]
        public string Name
        {
            get
            {
                // Expert items take the name from ExpertStore; if no expert matches the reference,
                // control falls through to the later checks and ends at NameRaw.
                if (Type == Types.Expert)
                {
                    var expert = ExpertStore.Get(Reference);
                    if (expert != null)
                    {
                        return expert.Name;
                    }
                }
                if (Type == Types.CollectionPoint)
                {
                    var activeEvent = CollectionEventIfApplicable;
                    // For a tug-of-war event whose board team is anything other than "team_a", the
                    // last character of the name key is replaced with 'b', e.g. "x_a" becomes
                    // "x_b". The key must be non-empty, since Remove throws on an empty string.
                    if (activeEvent != null && activeEvent.Type == CollectionEvent.Types.TugOfWar && activeEvent.TugOfWarBoards.Team != "team_a")
                    {
                        var teamBReference = NameRawReference.Remove(NameRawReference.Length - 1) + 'b';
                        return TranslationStore.Get(teamBReference);
                    }
                }
                return NameRaw;
            }
        }

        [JsonIgnore]
        public CollectionEvent CollectionEventIfApplicable
        {
            get
            {
                // Non-collection-point items never look up events; otherwise this returns the most
                // recent event that uses this item's reference as its point type, which may be
                // null.
                return Type != Types.CollectionPoint ? null : EventHelper.GetMostRecentEventWithPointType(Reference);
            }
        }

        public string GetLocalizedRarityString()
        {
            // Builds the key from the lower-cased enum name, e.g. Rarity Epic gives
            // "item.card.epic", and Rarities.None gives "item.card.none".
            var key = string.Format("item.card.{0}", Rarity.ToString().ToLowerInvariant());
            return TranslationStore.Get(key);
        }
    }
}
