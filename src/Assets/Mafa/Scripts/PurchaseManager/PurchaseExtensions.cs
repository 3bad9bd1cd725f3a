using System.Globalization;
using Model;

public static class PurchaseExtensions
{
	// What the player pays for a real-money Purchase: the store's price in the player's currency once the store has
	// loaded, else the US price that the Purchase holds in cents.
	public static string PriceString(this Purchase purchase)
	{
		string storePrice = Utilities.IAPManager.Instance.LocalizedPriceString(purchase);
		return storePrice ?? "$" + (purchase.InputQuantity / 100m).ToString("0.00", CultureInfo.InvariantCulture);
	}
}
