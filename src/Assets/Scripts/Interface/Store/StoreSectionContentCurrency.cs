/*
 * Initialize rebuilds the section from scratch. It destroys the old items, picks the purchases for
 * the section's currency, sorts them by price and adds one item for each through AddItem, which
 * keeps them in items in display order. The other public methods forward logging context, the
 * out-of-currency message or the ad banner switch to every item built.
 */
using System.Collections.Generic;
using Model;
using UnityEngine;
using UnityEngine.UI;
using Utilities;

// The purchases of one currency in a store section: those of the player's IAP segment when there is one, else every plain
// (non-LTO) purchase of that currency, cheapest first, each with its bonus and savings over the cheapest.
public class StoreSectionContentCurrency : StoreSectionContentBase
{
	[SerializeField] private MultiPrefabInstantiator itemInstantiator;
	[SerializeField] private Text optionalInfoMessage;

	private readonly List<StoreMenuItemBase> items = new List<StoreMenuItemBase>();

	public override void Initialize(StoreSectionData data)
	{
		base.Initialize(data);
		// Clearing both the objects and the list lets Initialize run again without duplicate
		// items.
		itemInstantiator.DestroyAllObjects();
		items.Clear();

		var segment = IAPSegmentHelper.GetSegmentForShop(PlayerStats.GetUserInstance());
		// Only segment purchases whose first output is this currency count; when there are none,
		// even if a segment exists, the store's own purchases are used instead.
		var segmentPurchases = segment == null ? new List<IAPSegmentPurchase>()
			: segment.SegmentPurchases.Filter(sp => sp.Purchase != null && sp.Purchase.Output[0].ItemReference == data.Currency);
		// Sorted by InputQuantity, smallest first: purchases of 5, 20 and 1 show as 1, 5, 20.
		segmentPurchases.Sort((a, b) => a.Purchase.InputQuantity.CompareTo(b.Purchase.InputQuantity));

		if (segmentPurchases.Count > 0)
		{
			foreach (IAPSegmentPurchase segmentPurchase in segmentPurchases)
			{
				Purchase purchase = segmentPurchase.Purchase;
				// A segment's badge override wins over the purchase's own badge unless the
				// override is None.
				StoreBadges.Type badge = segmentPurchase.BadgeTypeOverrideEnum != StoreBadges.Type.None ? segmentPurchase.BadgeTypeOverrideEnum : purchase.BadgeTypeEnum;
				AddItem(purchase, StoreItemHelper.CalculateBonusForSegmentPurchases(purchase, segmentPurchases),
					StoreItemHelper.CalculateSavingsForSegmentPurchases(purchase, segmentPurchases), badge);
			}
		}
		else
		{
			// Only purchases that output this one currency and nothing else, and are not LTOs.
			var purchases = PurchaseStore.All(p => p.Output.Length == 1 && p.Output[0].ItemReference == data.Currency && !p.IsLTO);
			purchases.Sort((a, b) => a.InputQuantity.CompareTo(b.InputQuantity));
			foreach (Purchase purchase in purchases)
			{
				AddItem(purchase, StoreItemHelper.CalculateBonusForPurchase(purchase), StoreItemHelper.CalculateSavingsForPurchase(purchase), purchase.BadgeTypeEnum);
			}
		}

		UpdateOptionalInfoMessage(null);
	}

	public override void DisableAdsBanner()
	{
		items.ForEach(item => item.DisableAdsBanner());
	}

	public void UpdateOptionalInfoMessage(string message)
	{
		optionalInfoMessage.text = message;
		// A null or empty message hides the text.
		optionalInfoMessage.gameObject.SetActive(!string.IsNullOrEmpty(message));
	}

	public void PassLoggingContextToPurchases(MiniStoreData miniStoreData)
	{
		items.ForEach(item => item.UpdateLoggingContext(miniStoreData));
	}

	public void PassOutOfCurrencyMinistoreOptionalMessage(string message)
	{
		items.ForEach(item => item.UpdateOutOfCurrencyMiniStoreOptionalMessage(message));
	}

	// The mini store lists its purchases in rows, the lobby store in cards.
	private void AddItem(Purchase purchase, int bonus, int savings, StoreBadges.Type badge)
	{
		StoreMenuItemBase item = CurrencyData.IsInMiniStore
			? (StoreMenuItemBase)itemInstantiator.InstantiateOneOfMany<StoreMenuItemListStyle>()
			: itemInstantiator.InstantiateOneOfMany<StoreMenuItem>();
		// items.Count is the new item's position, 0 for the first.
		item.Initialize(purchase, items.Count, bonus, savings, badge);
		items.Add(item);
	}
}
