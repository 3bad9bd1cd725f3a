/*
 * Shows a collection event's shop: shelves and item views are built from the helper's shop items,
 * and a wallet shows the available points. Initialize builds both, tells the helper the panel
 * opened, then listens for purchase success to refresh items and wallet. A refresh reuses the
 * existing item views by position unless the item count changed, in which case all item views are
 * rebuilt.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Utilities;
using Model;
using View;

public class ShopEventPanel : EventListeningBehaviour, IEventPanel
{
	[SerializeField]
	private MultiPrefabInstantiator shopItemInstantiator = null;
	[SerializeField]
	private MultiPrefabInstantiator shelfInstantiator = null;
	[SerializeField]
	private int shopItemLayoutColumns = 0;
	[SerializeField]
	private ItemAmountDisplay collectionPointWallet = null;

	private CollectionEvent evnt = null;
	/// <summary>
	/// Item views are kept in the same order as the helper's item list, and UpdateShopItems pairs
	/// them by index.
	/// </summary>
	private List<ShopEventItem> shopItems = null;
	
	public void Initialize(IEvent evnt, EventView view, JButton infoButton, bool openedForFirstTime, UnityAction onIntroComplete)
	{
		// This is a direct cast, so a non-CollectionEvent throws InvalidCastException here.
		this.evnt = (CollectionEvent)evnt;
		InitializeShop();
		InitializeCollectionPointWallet();
		ShopEventHelper.GetInstance(this.evnt).UpdateStateUponShopPanelOpened(); // must happen after ShopItems are instantiated
		Listen(EventKeys.ShopEventPurchaseSuccess, () => {
			UpdateShop();
			UpdateCollectionPointWallet();
		});
		onIntroComplete.SafeInvoke();
	}

	public void OnShown()
	{

	}

	private void InitializeShop()
	{
		List<ShopEventHelper.ShopItem> items = ShopEventHelper.GetInstance(evnt).GetShopItems();
		InstantiateShelves(items.Count);
		InstantiateShopItems(items);
	}

	private void UpdateShop()
	{
		List<ShopEventHelper.ShopItem> items = ShopEventHelper.GetInstance(evnt).GetShopItems();
		UpdateShopItems(items);
	}

	private void InitializeCollectionPointWallet()
	{
		collectionPointWallet.Initialize(new ItemAmountWithData("shop_event_item", ShopEventHelper.GetInstance(evnt).GetAvailablePoints()), null);
	}

	private void UpdateCollectionPointWallet()
	{
		collectionPointWallet.UpdateAmount(ShopEventHelper.GetInstance(evnt).GetAvailablePoints());
	}

	private void InstantiateShopItems(List<ShopEventHelper.ShopItem> shopItems)
	{
		shopItemInstantiator.DestroyAllObjects();
		this.shopItems = new List<ShopEventItem>();
		foreach (ShopEventHelper.ShopItem shopItem in shopItems)
		{
			ShopEventItem obj = shopItemInstantiator.InstantiateOneOfMany<ShopEventItem>();
			obj.Initialize(evnt, shopItem);
			this.shopItems.Add(obj);
		}
	}

	private void UpdateShopItems(List<ShopEventHelper.ShopItem> shopItems)
	{
		// A changed count rebuilds every item view, but the shelves are not rebuilt here, so their
		// number stays as set in InitializeShop.
		if (shopItems.Count != this.shopItems.Count)
		{
			InstantiateShopItems(shopItems);
			return;
		}

		for (int i = 0; i < shopItems.Count; i++)
		{
			this.shopItems[i].UpdateDisplay(evnt, shopItems[i]);
		}
	}

	private void InstantiateShelves(int numItems)
	{
		shelfInstantiator.DestroyAllObjects();
		// Rounds up so a partly filled row still gets a shelf: 7 items in 3 columns gives 3
		// shelves, and 0 items gives none.
		int numShelves = Mathf.CeilToInt((float)numItems / (float)shopItemLayoutColumns);
		shelfInstantiator.InstantiateMany<GameObject>(numShelves);
	}
}
