using Model;
using UnityEngine;
using Utilities;

// The special offers section of the store: a banner for each of the player's active offers, the VIP banner while VIP can be bought,
// and, where the section may show it, the ad-free perk banner. The VIP banners open the VIP upsell modal.
public class StoreSectionContentOffer : StoreSectionContentBase
{
	[SerializeField] private MultiPrefabInstantiator offerBannerInstantiator;
	[SerializeField] private JButton vipBanner;
	[SerializeField] private JButton adFreeBanner;

	private bool adsBannerDisabled;

	public override void Initialize(StoreSectionData data)
	{
		base.Initialize(data);
		vipBanner.SetAction(() => ShowVipUpsellModal(VipUpsellModal.ShowReason.ShopBannerTapped));
		adFreeBanner.SetAction(() => ShowVipUpsellModal(VipUpsellModal.ShowReason.ShopNoAdsBannerTapped));
	}

	public void UpdateOffers()
	{
		offerBannerInstantiator.DestroyAllObjects();
		var offers = OfferManager.CurrentlyActiveOffers;
		for (int i = 0; i < offers.Count; i++)
		{
			offerBannerInstantiator.InstantiateOneOfMany<LTOBanner>().Initialize(offers[i], i);
		}

		vipBanner.SetActive(VIPHelper.ShouldShowVIPPurchaseInStore);
		adFreeBanner.SetActive(!adsBannerDisabled && CurrencyData.EligibleToShowAdFreeBanner && VIPHelper.ShouldShowAdFreePerkBannerInStore);
	}

	public override void DisableAdsBanner()
	{
		adsBannerDisabled = true;
		adFreeBanner.SetActive(false);
	}

	private void ShowVipUpsellModal(VipUpsellModal.ShowReason reason)
	{
		Purchase purchase = VIPHelper.GetSimpleVIPPurchase();
		if (purchase == null)
		{
			return;
		}

		var data = new VipUpsellModalData(VipUpsellModal.Type.Default, reason, PurchaseExtensions.PriceString(purchase), VIPPurchaseData.ForPaidProduct(purchase));
		EventManager.Trigger(EventKeys.ShowVipUpsellModal, data, true);
	}
}
