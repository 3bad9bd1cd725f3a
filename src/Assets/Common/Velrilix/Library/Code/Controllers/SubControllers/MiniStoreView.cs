using UnityEngine;
using UnityEngine.UI;

// The mini store shown over a scene when the player lacks a currency: the purchases of that currency, the data's message, and a close
// button that leaves the mini store.
public class MiniStoreView : MonoBehaviour
{
	[SerializeField] private Text title;
	[SerializeField] private StoreSectionContentCurrency purchases;
	[SerializeField] private JButton closeButton;

	public void Initialize()
	{
		closeButton.SetAction(() => EventManager.Trigger(EventKeys.LeaveMiniStore, true));
		gameObject.SetActive(false);
	}

	// message: what the purchases say when buying one needs yet another currency.
	public void Show(MiniStoreData data, string message)
	{
		gameObject.SetActive(true);
		title.text = TranslationStore.Get($"item.{data.Currency}");
		purchases.Initialize(new StoreSectionData(StoreSectionData.CurrencyTypes.Currency, data.Currency, true, false));
		purchases.UpdateOptionalInfoMessage(data.OptionalInfoMessage);
		purchases.PassLoggingContextToPurchases(data);
		purchases.PassOutOfCurrencyMinistoreOptionalMessage(message);
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}
}
