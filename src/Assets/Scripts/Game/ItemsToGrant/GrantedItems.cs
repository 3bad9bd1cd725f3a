/*
 * Holds the result of a grant as base item amounts plus bonus amounts, each tagged with a
 * BonusItemReason. Total merges both into one ItemAmounts, which the totals queries use. Optional
 * extra data travels with the grant through AdditionalDataBundle, assembled with its Builder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Model;

namespace Model
{
	public class GrantedItems
	{
		public readonly ItemAmounts BaseItemAmounts;
		public readonly List<BonusItemAmount> BonusItemAmounts;

		public GrantedItems(List<ItemAmount> baseItemAmounts)
			: this(new ItemAmounts(baseItemAmounts), null) { }

		public GrantedItems(ItemAmount[] baseItemAmounts)
			: this(new ItemAmounts(baseItemAmounts), null) { }

		public GrantedItems(ItemAmount baseItemAmount) 
			: this(new ItemAmounts(baseItemAmount), null) { }

		public GrantedItems(ItemAmounts baseItemAmounts = null, List<BonusItemAmount> bonusItemAmounts = null)
		{
			// Null arguments become empty collections, so the two fields are never null.
			BaseItemAmounts = baseItemAmounts ?? new ItemAmounts();
			BonusItemAmounts = bonusItemAmounts ?? new List<BonusItemAmount>();
		}
		
		public AdditionalDataBundle AdditionalData { get; private set; }

		public void SetAdditionalData(AdditionalDataBundle data)
		{
			AdditionalData = data;
		}

		public ItemAmounts Total
		{
			get
			{
				// Rebuilt on every access. Base and bonus entries for the same item are combined
				// by the ItemAmounts list constructor; for example, base coins 100 and bonus coins
				// 20 are meant to end up as a single coins entry of 120.
				return new ItemAmounts(
					Gilbert.ConcatLists(
						BaseItemAmounts.Keys.AsList().Map(key => new ItemAmount(key, BaseItemAmounts[key])),
						BonusItemAmounts.Map(bonusAmt => new ItemAmount(bonusAmt.Item, bonusAmt.Amount))));
			}
		}

		public bool IsEmpty { get { return BaseItemAmounts.Count == 0 && BonusItemAmounts.IsEmpty(); } }
		
		public int GetTotalAmountOfItemDueToBonus(string item, BonusItemReason? reason = null)
		{
			// A null reason sums every bonus entry for the item; otherwise only entries with that
			// reason count. No match gives 0.
			return BonusItemAmounts.FindAll(record => record.Item == item && (!reason.HasValue || (record.Reason == reason.Value && reason.HasValue))).Map(record => record.Amount).Reduce((sum, amount) => sum + amount, 0);
		}
		
		public int GetTotalAmount(string item)
		{
			if (!Total.ContainsKey(item))
			{
				return 0;
			}
			return Total[item];
		}

		public ItemAmount GetTotalItemAmount(string itemReference)
		{
			var total = Total;
			var amount = total.ContainsKey(itemReference) ? total[itemReference] : 0;
			return new ItemAmount(itemReference, amount);
		}

		public ItemAmount GetBaseItemAmount(int index = 0)
		{
			var keys = BaseItemAmounts.Keys.AsList();
			// Keys follow the dictionary's enumeration order; an index out of range gives a null
			// result instead of an exception.
			var itemRef = (index >= 0 && index < keys.Count) ? keys[index] : null;
			return GetBaseItemAmount(itemRef);
		}

		public ItemAmount GetBaseItemAmount(string itemReference)
		{
			// A non-null reference must be present in BaseItemAmounts, since the indexer is read
			// without a check.
			return itemReference == null ? null : new ItemAmount(itemReference, BaseItemAmounts[itemReference]);
		}

		public List<string> GetCosmeticItems()
		{
			// Bonus amounts are not considered; only base items whose store type is Cosmetic are
			// returned.
			var cosmetics = BaseItemAmounts.ByType(Item.Types.Cosmetic);
			return cosmetics;
		}

		public class AdditionalDataBundle
		{
			/// <summary>
			/// The private constructor forces creation through Builder.
			/// </summary>
			private AdditionalDataBundle() {}
			public List<ItemsToGrant> PotentialExtraGiftBoxCards { get; private set; }

			public class Builder
			{
				private AdditionalDataBundle data;

				public Builder() {
					data = new AdditionalDataBundle();
				}

				public Builder PotentialExtraGiftBoxCards(List<ItemsToGrant> potentialExtraGiftBoxCards)
				{
					data.PotentialExtraGiftBoxCards = potentialExtraGiftBoxCards;
					return this;
				}

				public AdditionalDataBundle Build()
				{
					// Returns the same instance the builder keeps editing, so calls made after
					// Build still change it.
					return data;
				}
			}
		}
	}
}
