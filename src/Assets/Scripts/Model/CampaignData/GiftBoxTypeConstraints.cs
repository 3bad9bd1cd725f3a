/*
 * Per-box rule, read from JSON, on how many cards of one item type or one specific item a gift box
 * opening draws. Constraints that share an Id apply together to each GiftBox whose
 * TypeConstraintId matches.
 */
using VelrilixServices.LitJson;

namespace Model
{
    public class GiftBoxTypeConstraints
    {
        [JsonAlias("reference", false)]
        public readonly string Reference;

        [JsonAlias("id", false)]
        public readonly string Id;

        /// <summary>
        /// Draws are assigned to this constraint, in list order, until its count reaches Min.
        /// </summary>
        [JsonAlias("min", false)]
        public readonly int Min;

        /// <summary>
        /// Free draws skip this constraint's items once its count reaches Max.
        /// </summary>
        [JsonAlias("max", false)]
        public readonly int Max;

        /// <summary>
        /// Relative chance of this constraint being chosen for a free draw.
        /// </summary>
        [JsonAlias("weight", false)]
        public readonly float Weight;

        [JsonAlias("item", false)]
        public readonly string ItemReference;

        /// <summary>
        /// When None, the constraint matches only the item named by ItemReference.
        /// </summary>
        [JsonAlias("item_type", false)]
        public readonly Item.Types ItemType;


        public GiftBoxTypeConstraints() { }

        public GiftBoxTypeConstraints(string reference, string id, int min, int max, float weight,
            string itemReference, Item.Types itemType)
        {
            Reference = reference;
            Id = id;
            Min = min;
            Max = max;
            Weight = weight;
            ItemReference = itemReference;
            ItemType = itemType;
        }

        [JsonIgnore]
        public Item Item { get { return ItemStore.Get(ItemReference); } }

        public override bool Equals(object obj)
        {
            if (obj == null || GetType() != obj.GetType())
            {
                return false;
            }

            GiftBoxTypeConstraints rhs = (GiftBoxTypeConstraints)obj;
            return Reference == rhs.Reference && Id == rhs.Id && Min == rhs.Min
                && Max == rhs.Max && Weight == rhs.Weight && ItemReference == rhs.ItemReference && ItemType == rhs.ItemType;
        }
    }
}
