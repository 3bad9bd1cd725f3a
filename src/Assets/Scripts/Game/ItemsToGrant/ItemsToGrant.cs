/*
 * Describes items to be granted as base amounts that carry item data, plus bonus amounts with a
 * reason. Total resolves each base entry through ReplacedByAltIfNeeded before merging in the
 * bonuses, while GetBaseAmount sums the stored references without replacement.
 */
using System.Collections.Generic;
using Model;

namespace Model
{
	public class ItemsToGrant
	{
		public readonly List<ItemAmountWithData> BaseItemAmounts;
		public readonly List<BonusItemAmount> BonusItemAmounts;

		public ItemsToGrant(List<ItemAmountWithData> baseItemAmounts = null, List<BonusItemAmount> bonusItemAmounts = null)
		{
			// Null lists are swapped for empty ones below, so neither field is ever null.
			BaseItemAmounts = baseItemAmounts;
			BonusItemAmounts = bonusItemAmounts;
			if (BaseItemAmounts == null)
			{
				BaseItemAmounts = new List<ItemAmountWithData>();
			}
			if (BonusItemAmounts == null)
			{
				BonusItemAmounts = new List<BonusItemAmount>();
			}
		}

		public ItemAmounts Total
		{
			get
			{
				return new ItemAmounts(
					Gilbert.ConcatLists(BaseItemAmounts.Map(baseAmt => baseAmt.ReplacedByAltIfNeeded().ItemAmount),
						BonusItemAmounts.Map(bonusAmt => new ItemAmount(bonusAmt.Item, bonusAmt.Amount))));
			}
		}

		public int GetTotalAmountOfItemDueToBonus(string item, BonusItemReason? reason = null)
		{
			// A null reason sums all bonus entries for the item; otherwise only entries with that
			// exact reason count.
			return BonusItemAmounts.FindAll(record => record.Item == item && (!reason.HasValue || (record.Reason == reason.Value && reason.HasValue))).Map(record => record.Amount).Reduce((sum, amount) => sum + amount, 0);
		}

		public int GetTotalAmount(string item)
		{
			return Total.Amount(item);
		}
		
		public int GetBaseAmount(string hardCurrency)
		{
			// Sums every base entry whose reference matches, for any item despite the parameter
			// name; alternates are not applied here.
			return BaseItemAmounts.FindAll(item => item.ItemReference == hardCurrency)
				.Map(item => item.Amount).Reduce((sum, amt) => sum + amt, 0);
		}
	}
}
