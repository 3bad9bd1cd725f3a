/*
 * Takes a snapshot of one store purchase and keeps it in read-only fields. The constructor copies
 * values from a Unity IAP Product and a Purchase model, so later code can read them without going
 * back to either object.
 */
using Model;
using UnityEngine.Purchasing;

public class PurchaseDetails
{
	public readonly string VelrilixTransactionId;
	public readonly string ProductName;
	public readonly string ProductId;
	public readonly string LoggingName;
	public readonly string LoggingLocation;
	public readonly double USAPrice;
	public readonly string LocalCurrency;
	public readonly double LocalPrice;
	public readonly string ProviderTransactionId;
	public readonly bool ValidOnClient;
	public readonly string PurchaseReference;
	public readonly int SegmentId;

	public PurchaseDetails(Product product, Purchase purchase, string velrilixTransactionId, string loggingName, string loggingLocation, int segmentId, bool validOnClient = false)
	{
		VelrilixTransactionId = velrilixTransactionId;
		ProductName = product.definition.id;
		ProductId = product.definition.storeSpecificId;
		// InputQuantity is divided by 100.0, so it is treated as hundredths of the US price. For
		// example, 499 becomes 4.99.
		USAPrice = purchase.InputQuantity / 100.0;
		LocalCurrency = product.metadata.isoCurrencyCode;
		// localizedPrice is a decimal, and this converts it to double to match the field type.
		LocalPrice = (double)(decimal)product.metadata.localizedPrice;
		ProviderTransactionId = product.transactionID;
		LoggingName = loggingName;
		LoggingLocation = loggingLocation;
		ValidOnClient = validOnClient;
		PurchaseReference = purchase.Reference;
		SegmentId = segmentId;
	}
}
