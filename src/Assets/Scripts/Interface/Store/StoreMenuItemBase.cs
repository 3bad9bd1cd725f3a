/*
 * Fills one store item row from a purchase and turns its buy button into a request for a purchase
 * confirmation modal. Initialize must run first. It stores the purchase, the bonus and savings
 * values and the badge type that later methods read. It then sets the icons, colors, cost and
 * stickers, and subscribes to VIP status changes so the output amount and VIP badge refresh. The
 * logging context and out-of-currency message setters only store values that BeginPurchase
 * forwards later, so they must be called before the button is pressed to have any effect.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class StoreMenuItemBase : EventListeningBehaviour
{
	[SerializeField, Header("Base References")]
	private SpriteDictionary currencyIcons;
	[SerializeField]
	private SpriteDictionary storeIcons;
	[SerializeField]
	private ColorDictionary flashLightColorsDictionary;
	[SerializeField]
	private Image flashLight;
	[SerializeField]
	private JButton buyButton;
	[SerializeField]
	private BonusSticker savingsSticker;
	[SerializeField]
	private BonusSticker bonusSticker;
	[SerializeField]
	private GameObject vipBadge;
	[SerializeField]
	private Image costIcon;
	[SerializeField]
	private PurchasePrice costText;
	[SerializeField]
	private Text outputAmountText;
	[SerializeField]
	private GameObject adFreeIcon;

	[SerializeField]
	private List<Image> outputIcons;

	private bool showAdFree;

	private Model.Purchase purchase;
	private int bonusStickerDisplayValue;
	private int savingsStickerDisplayValue;
	private StoreBadges.Type badgeType;
	private MiniStoreData miniStoreLoggingContext;
	private string outOfCurrencyMiniStoreOptionalMessage;

	public virtual void Initialize(Model.Purchase purchase, int itemIdx, int bonus, int savings, StoreBadges.Type badgeType)
	{
		// The ad-free marker shows only while interstitial ads are still enabled and this purchase
		// disables them. The same flag adds a trailing plus to the output amount text.
		showAdFree = Ads.InterstitialAdsDisabled == false && purchase.DisablesAds;
		this.purchase = purchase;
		this.bonusStickerDisplayValue = bonus;
		this.savingsStickerDisplayValue = savings;
		this.badgeType = badgeType;
		// This reads showAdFree and purchase, so it must come after both are assigned above.
		UpdateOutputAmountDisplay();
		outputIcons.ForEach(icon => icon.sprite = storeIcons.Get(purchase.Reference));
		buyButton.SetAction(BeginPurchase);
		// Only the first output entry, with the user's bonuses applied, drives the flash color,
		// the amount text and the VIP check.
		var itemRef = purchase.GetOutputWithBonuses(Millionaire.Instance.User)[0].ItemReference;
		flashLight.color = flashLightColorsDictionary.Get(itemRef);
		adFreeIcon.SetActive(showAdFree);
		costText.Initialize(purchase);
		// The second argument is itemIdx != 0, so the item at index 0 passes false and every later
		// item passes true. The savings sticker always passes false.
		bonusSticker.Initialize(bonusStickerDisplayValue, itemIdx != 0);
		savingsSticker.Initialize(savingsStickerDisplayValue, false);

		// Only a purchase paid with "hard_currency" keeps its cost icon. Any other input item
		// hides the icon object.
		var isHardPurchase = purchase.InputItem == "hard_currency";
		if (isHardPurchase)
		{
			costIcon.sprite = currencyIcons.Get(purchase.InputItem);
		}
		else
		{
			costIcon.gameObject.SetActive(false);
		}

		UpdateVipBadgeAndOutputAmount();
		// The event's bool is ignored, and any VIP status change reruns the same refresh.
		Listen<bool>(EventKeys.OnVipStatusChanged, (vipActive) =>
		{
			UpdateVipBadgeAndOutputAmount();
		});
	}

	public void UpdateLoggingContext(MiniStoreData miniStoreData)
	{
		miniStoreLoggingContext = miniStoreData;
	}

	public void UpdateOutOfCurrencyMiniStoreOptionalMessage(string message)
	{
		outOfCurrencyMiniStoreOptionalMessage = message;
	}

	public void DisableAdsBanner()
	{
		// This writes the plain Cash() amount without the trailing plus and hides the ad-free
		// icon.
		outputAmountText.text = purchase.GetOutputWithBonuses(Millionaire.Instance.User)[0].Amount.Cash();
		adFreeIcon.SetActive(false);
	}

	public void ScaleOutputIcon(float scaleFactor)
	{
		outputIcons[0].transform.AddLocalScaleXY(scaleFactor);
	}

	private void BeginPurchase()
	{
		var confirmationModalDataBuilder = PurchaseConfirmationModalData.Builder.BuilderForStoreContext(purchase)
			.SetCustomOutputItemSprite(storeIcons.Get(purchase.Reference))
			.SetEfficiencyBadgeType(badgeType)
			.SetPurchaseButtonActionForStoreContext(purchase, "store", miniStoreLoggingContext, outOfCurrencyMiniStoreOptionalMessage);

		// A sticker's value is passed to the modal only while that sticker component is active and
		// enabled.
		if (bonusSticker.isActiveAndEnabled)
		{
			confirmationModalDataBuilder.ShowBonusSticker(bonusStickerDisplayValue);
		}

		if (savingsSticker.isActiveAndEnabled)
		{
			confirmationModalDataBuilder.ShowSavingsSticker(savingsStickerDisplayValue);
		}

		EventManager.Trigger(EventKeys.ShowPurchaseConfirmationModal, confirmationModalDataBuilder.Build(), true);
	}

	private void UpdateOutputAmountDisplay()
	{
		var outputItem = purchase.GetOutputWithBonuses(Millionaire.Instance.User)[0];
		// When showAdFree is true, the text is the Cash() string followed by " +". Otherwise it is
		// the Cash() string alone.
		outputAmountText.text = showAdFree ? $"{outputItem.Amount.Cash()} +" : outputItem.Amount.Cash();
	}

	private void UpdateVipBadgeAndOutputAmount()
	{
		UpdateOutputAmountDisplay();

		// Unity's object check skips the badge when vipBadge is unassigned or destroyed.
		if (vipBadge)
		{
			// The badge appears only when the VIP shop coin bonus applies and the first output is
			// "soft_currency".
			bool eligibleForBonus = VIPBenefitsHelper.EligibleForBonusCoinsFromShop &&
				purchase.GetOutputWithBonuses(Millionaire.Instance.User)[0].ItemReference == "soft_currency";
			vipBadge.gameObject.SetActive(eligibleForBonus);
		}
	}
}
