/*
 * Drives one store section header and its content. Initialize records the section data, sets the
 * title and both banner icons from the currency, initializes the content, and then applies offer
 * visibility. Later calls relay ad, message and logging updates to the content. Each call casts
 * the content to the offer or currency class that matches the section's CurrencyType, so the
 * assigned content component must be of that class.
 */
using UnityEngine;
using UnityEngine.UI;

public class StoreSection : MonoBehaviour
{
	[SerializeField]
	private StoreSectionContentBase storeSectionContent;
	[SerializeField]
	private SpriteDictionary bannerImages;
	[SerializeField]
	private Image currencyIconLeft;
	[SerializeField]
	private Image currencyIconRight;
	[SerializeField]
	private Text title;

    public string Currency { get; private set; }
    private StoreSectionData sectionData;

    public void Initialize(StoreSectionData data)
	{
		Currency = data.Currency;
        sectionData = data;
		// Offer sections use the special offer title. Every other section looks up a translation
		// keyed "item." plus its currency.
		title.text = data.CurrencyType == StoreSectionData.CurrencyTypes.Offer ? TranslationStore.Get("lto_title_special_offer") : TranslationStore.Get($"item.{data.Currency}");
		currencyIconLeft.sprite = bannerImages.Get(data.Currency);
		currencyIconRight.sprite = bannerImages.Get(data.Currency);
		storeSectionContent.Initialize(data);

        UpdateOffers();
    }

    /// <summary>
    /// Only offer sections react here. They hide when there is neither an active offer nor a VIP
    /// purchase to show. Otherwise they show and refresh the offer content.
    /// </summary>
    public void UpdateOffers()
    {
        if (sectionData.CurrencyType != StoreSectionData.CurrencyTypes.Offer)
        {
            return;
        }

        if (!OfferManager.HasActiveOffer && !VIPHelper.ShouldShowVIPPurchaseInStore)
        {
            gameObject.SetActive(false);
        }
        else
		{
            gameObject.SetActive(true);
			((StoreSectionContentOffer)storeSectionContent).UpdateOffers();
        }
    }

	public void DisableAdsBanner()
	{
		storeSectionContent.DisableAdsBanner();
	}

	/// <summary>
	/// Only currency sections forward this call. Sections of other types ignore it, as do the two
	/// methods below.
	/// </summary>
	public void UpdateOptionalInfoMessage(string optionalMessage)
	{
		if (sectionData.CurrencyType == StoreSectionData.CurrencyTypes.Currency)
		{
			((StoreSectionContentCurrency)storeSectionContent).UpdateOptionalInfoMessage(optionalMessage);
		}
	}

	public void PassLoggingContextToPurchases(MiniStoreData miniStoreData)
	{
		if (sectionData.CurrencyType == StoreSectionData.CurrencyTypes.Currency)
		{
			((StoreSectionContentCurrency)storeSectionContent).PassLoggingContextToPurchases(miniStoreData);
		}
	}

	public void PassOutOfCurrencyMinistoreOptionalMessageToPurchases(string message)
	{
		if (sectionData.CurrencyType == StoreSectionData.CurrencyTypes.Currency)
		{
			((StoreSectionContentCurrency)storeSectionContent).PassOutOfCurrencyMinistoreOptionalMessage(message);
		}
	}
}
