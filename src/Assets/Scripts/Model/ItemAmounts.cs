/*
 * A dictionary of item reference to count, where each constructor passes every entry to
 * CreateOrAddToCount, so repeated references are meant to be combined. For example, coins 5 and
 * coins 3 are intended to give coins 8. Amount returns 0 for a missing reference, and
 * AddItemAmounts merges another set the same way.
 */
using System.Collections.Generic;
using Model;

namespace Model
{
	public class ItemAmounts : Dictionary<string, int>
	{
		public ItemAmounts()
		{
		}

		public ItemAmounts(ItemAmount itemAmount)
		{
			this.CreateOrAddToCount(itemAmount.ItemReference, itemAmount.Amount);
		}
		
		public ItemAmounts(ItemAmount[] itemAmounts)
		{
			itemAmounts.ForEach(itemAmount => this.CreateOrAddToCount(itemAmount.ItemReference, itemAmount.Amount));
		}

		public ItemAmounts(List<ItemAmount> itemAmounts)
		{
			itemAmounts.ForEach(itemAmount => this.CreateOrAddToCount(itemAmount.ItemReference, itemAmount.Amount));
		}

		public int Amount(string reference)
		{
			return ContainsKey(reference) ? this[reference] : 0;
		}

		public List<string> ByType(Item.Types type)
		{
			// Copies the keys first, and each key must resolve in ItemStore because its Type is
			// read without a null check.
			return new List<string>(Keys).Filter(key => ItemStore.Get(key).Type == type);
		}

		public List<ItemAmount> AsItemAmountsList()
		{
			return Keys.AsList().Map(key => new ItemAmount(key, this[key]));
		}

		public void AddItemAmounts(ItemAmounts otherItemAmounts)
		{
			// A null set adds nothing.
			if (otherItemAmounts == null)
			{
				return;
			}
			foreach (var kvp in otherItemAmounts)
			{
				this.CreateOrAddToCount(kvp.Key, kvp.Value);
			}
		}
	}
}
