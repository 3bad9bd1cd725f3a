/*
 * Shows stacked mini store requests: each Show pushes its data and Hide pops the top entry. After
 * a hard currency purchase, if the entry below is a soft currency store, the popped entry
 * completes and that store is shown again. Otherwise the view closes and the OnComplete of every
 * entry left on the stack fires. Initialize must run before Show, because it creates the stack.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class MiniStoreController : MonoBehaviour, ISubViewController
{
	[SerializeField] MiniStoreView view;

	Stack<MiniStoreData> datas;
	bool hardCurrencyPurchased;

	public bool Showing { get; private set; }

	bool showCoins;
	bool showGems;
    
    UnityAction onShow;
	UnityAction onHide;

	public void Initialize(bool showCoins, bool showGems, UnityAction onShow = null, UnityAction onHide = null)
	{
		this.showCoins = showCoins;
		this.showGems = showGems;
		this.onShow = onShow;
		this.onHide = onHide;
		datas = new Stack<MiniStoreData>();
		view.Initialize();
	}

	public string GetLoggingName()
	{
		return "mini_store";
	}

	public void Show(object data = null)
	{
		// Data that is null or not MiniStoreData is ignored, and nothing is pushed or shown.
		if(data == null || !(data is MiniStoreData))
            return;
        
		MiniStoreData miniStoreData = (MiniStoreData)data;
		hardCurrencyPurchased = false;
		datas.Push(miniStoreData);
		
		onShow.SafeInvoke();

		string message = null;
		if(miniStoreData.Currency == "soft_currency")
			message = TranslationStore.Get("store.mini.results_out_of_currency_message.soft_currency");

		view.Show(miniStoreData, message);
		
		MillionaireLogger.Instance.ImpulseShopAppear(miniStoreData);

		if (GameTopBarHelper.Applicable)
			GameTopBarHelper.OverrideTopBarConfigurationForMiniStore(showCoins, showGems);

		Showing = true;
	}

	public void Hide()
	{
		MiniStoreData data = datas.Pop();

		// Example: a soft currency store opens a hard currency store, and gems are bought there;
		// on Hide, the gem store completes and the soft currency store reopens.
		bool queuedStorePurchase = hardCurrencyPurchased && datas.Count > 0 && datas.Peek().Currency == "soft_currency";
		hardCurrencyPurchased = false;

		if(queuedStorePurchase)
		{
			data.OnComplete.SafeInvoke();

			//Pop and show the queued up currency store
			MiniStoreData queued = datas.Pop();
			// Show pushes this entry back, calls onShow again and clears the purchase flag.
			Show(queued);
			return;
		}

		if (GameTopBarHelper.Applicable)
			GameTopBarHelper.ReturnToConfigurationForLastViewState();

		view.Hide();
		
		onHide.SafeInvoke();

		Showing = false;
		data.OnComplete.SafeInvoke();

		while(datas.Count > 0)
		{
			MiniStoreData remainder = datas.Pop();
			remainder.OnComplete.SafeInvoke();
		}
	}

	public void OnPurchaseSuccess(GrantedRewards rewards)
	{
		// True only when the grant holds some hard_currency; every Show and Hide clears it.
		hardCurrencyPurchased = rewards.GrantedItems.GetTotalAmount("hard_currency") > 0;
	}
}
