/*
 * Holds one purchasable choice inside an offer and measures how good its deal is in gems.
 * GetValueRatio prices each output of the choice's purchase with GetGemValue. It then compares
 * that value per unit of input with the gem purchase whose input is closest, using
 * ClosestPurchase. Bonus and Savings turn that ratio into whole percentages for display.
 */
using System;
using System.Collections.Generic;
using VelrilixServices.LitJson;
using UnityEngine;

namespace Model
{
	public class OfferChoice
	{
		/// <summary>
		/// PurchaseReference and OldPurchaseReference are resolved through PurchaseStore each time
		/// Purchase or OldPurchase is read.
		/// </summary>
		[JsonAlias("purchase", false)] public readonly string PurchaseReference;
		[JsonAlias("old_purchase", false)] public readonly string OldPurchaseReference;

		public OfferChoice() { }

		public OfferChoice(string purchaseReference, string oldPurchaseReference)
		{
			PurchaseReference = purchaseReference;
			OldPurchaseReference = oldPurchaseReference;
		}

		[JsonIgnore] public Purchase Purchase => PurchaseStore.Get(PurchaseReference);
		[JsonIgnore] public Purchase OldPurchase => PurchaseStore.Get(OldPurchaseReference);

		[JsonIgnore]
		public int Bonus => Mathf.RoundToInt((GetValueRatio() - 1) * 100);

		[JsonIgnore]
		public int Savings => Mathf.RoundToInt((1 - 1 / GetValueRatio()) * 100);

		private List<Purchase> PurchasesForCurrency(string reference)
		{
			// Only non-LTO purchases that give exactly one output of the given item count as
			// reference prices.
			return PurchaseStore.All(purchase =>
				purchase.Output.Length == 1
				&& purchase.Output[0].ItemReference == reference
				&& !purchase.IsLTO);
		}

		// A purchase could fit into two categories: either it's the lowest value purchase
		// that still is greater than the input amount, or it's the highest value purchase
		// that's less the input amount. We can do this because we assume that purchases with
		// inputs less than our input have smaller outputs and purchases with input greater
		// than our input have greater outputs.
		private Purchase ClosestPurchase(string reference, float amount, bool compareInput = false)
		{
			var user = Millionaire.Instance.User;
			Purchase bestPurchase = null;
			var bestOutput = 0;
			foreach (var purchase in PurchasesForCurrency(reference))
			{
				var currentQ = compareInput
					? purchase.InputQuantity
					: purchase.GetOutputWithBonuses(user)[0].Amount;
				// The first candidate is always taken. A later one replaces it when it moves
				// closer from below, or when the current best is above the amount and the
				// candidate is smaller. For a target of 600 with amounts 1000, 100 and 500, the
				// result moves 1000, then 100, then 500. With no candidates the result is null.
				if (bestPurchase == null || currentQ <= amount && currentQ > bestOutput ||
				    bestOutput > amount && currentQ < bestOutput)
				{
					bestPurchase = purchase;
					bestOutput = currentQ;
				}
			}

			return bestPurchase;
		}

		private float GetGemValue(ItemAmount itemAmount)
		{
			// Hard currency is the unit of value, so it counts one to one.
			if (itemAmount.ItemReference == "hard_currency")
				return itemAmount.Amount;

			var user = Millionaire.Instance.User;
			switch (itemAmount.Item.Type)
			{
				case Item.Types.GiftBox:
					var giftBox = GiftBoxStore.Get(itemAmount.ItemReference);
					return giftBox.HardCurrencyCost * itemAmount.Amount;
				case Item.Types.Expert:
					var expert = ExpertStore.Get(itemAmount.ItemReference);
					return expert.GemValue * itemAmount.Amount;
				case Item.Types.PowerUp:
					var powerUp = PowerUpStore.Get(itemAmount.ItemReference);
					return powerUp.BaseCost * itemAmount.Amount;
				case Item.Types.Cosmetic:
					var equippable = EquippableItemStore.Get(itemAmount.ItemReference);
					return equippable.GemValue * itemAmount.Amount;
				case Item.Types.Currency:
					// Converts by the closest purchase's output per input unit. For example, an
					// input of 50 that yields 5000 gives a ratio of 100, so 20000 of the currency
					// is worth 200.
					var purchase = ClosestPurchase(itemAmount.ItemReference, itemAmount.Amount);
					var ratio = (float) purchase.GetOutputWithBonuses(user)[0].Amount / purchase.InputQuantity;
					return itemAmount.Amount / ratio;
				// Any other item type adds nothing to the value.
				default:
					return 0;
			}
		}

		private float GetValueRatio()
		{
			var user = Millionaire.Instance.User;
			var purchase = PurchaseStore.Get(PurchaseReference);
			var baseValue = 0f;
			foreach (var output in purchase.GetOutputWithBonuses(user))
				baseValue += GetGemValue(output.ItemAmount);

			// The comparison gem pack is matched on input quantity rather than on output.
			var bestGemPurchase = ClosestPurchase("hard_currency", purchase.InputQuantity, true);
			if (bestGemPurchase == null)
				return 1;
			var gemValue = (float) bestGemPurchase.GetOutputWithBonuses(user)[0].Amount /
			               Mathf.RoundToInt(bestGemPurchase.InputQuantity);
			var costValue = baseValue / Mathf.RoundToInt(purchase.InputQuantity);

			// For example, a value of 600 for an input of 5 gives 120 per unit. Against a gem pack
			// of 500 for 5, which gives 100 per unit, the ratio is 1.2.
			return costValue / gemValue;
		}
	}
}
