using System.Globalization;
using Model;

public static class PurchaseExtensions
{
	// What the player pays for a Purchase: for a real-money one the store's price in the player's currency once the store
	// has loaded, else the US price that the Purchase holds in cents; for one paid in a currency, its amount.
	public static string PriceString(this Purchase purchase)
	{
		if (!purchase.InAppPurchase)
		{
			return purchase.InputQuantity.Cash();
		}
		string storePrice = Utilities.IAPManager.Instance.LocalizedPriceString(purchase);
		return storePrice ?? "$" + (purchase.InputQuantity / 100m).ToString("0.00", CultureInfo.InvariantCulture);
	}
}
