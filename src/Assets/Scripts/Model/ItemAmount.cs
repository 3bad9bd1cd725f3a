/*
 * Pairs an item reference with a quantity, read from the JSON keys "item" and "amount", and
 * derives display facts by looking the item up in ItemStore on each access. Equality compares the
 * reference and the amount.
 */
using System;
using VelrilixServices.LitJson;

namespace Model
{
    public class ItemAmount
    {
        public ItemAmount()
        {
            ItemReference = null;
            Amount = 0;
        }

        public ItemAmount(
            string itemReference,
            int amount
        )
        {
            ItemReference = itemReference;
            Amount = amount;
        }

        [JsonAlias("item", false)]
        public readonly string ItemReference;

        [JsonAlias("amount", false)]
        public readonly int Amount;

        [JsonIgnore]
        public Item Item
        {
            get { return ItemStore.Get(ItemReference); }
        }

        [JsonIgnore]
        public bool IsCurrency
        {
            // Only these two exact references count as currency; the item's Type is not consulted.
            get { return ItemReference == "soft_currency" || ItemReference == "hard_currency"; }
        }

        [JsonIgnore]
        public int CardDisplayAmount
        {
            get
            {
                // Power-ups, experts and cosmetics show their real quantity on a card; every other
                // type shows 1, so 500 of a currency item is displayed as 1.
                int displayAmount = 0;
                switch (Item.Type) {
                    case Item.Types.PowerUp:
                    case Item.Types.Expert:
                    case Item.Types.Cosmetic:
                        displayAmount = Amount;
                        break;
                    default:
                        displayAmount = 1;
                        break;
                }

                return displayAmount;
            }
        }
        
        /// <summary>
        /// Two instances are equal only when their runtime types match exactly and both reference
        /// and amount agree, so an instance of a derived type never equals a base one.
        /// </summary>
        public override bool Equals(object obj)
        {
            if ((obj == null) || this.GetType() != obj.GetType()) {
                return false;
            }
     
            ItemAmount reward = (ItemAmount) obj;
            return (ItemReference == reward.ItemReference) && (Amount == reward.Amount);
        }
    }
}
