namespace Utilities
{
	// The moments of a purchase that IAPManager reports to the callbacks registered for them.
	public enum IAPCallbackType
	{
		OnBeforePurchase,
		OnPurchaseSuccess,
		OnPurchaseCancelled,
		OnPurchaseFailure,
		OnPurchaseDeferred,
		OnPurchasesDisabled,
		OnPurchaseValidationFailure,
		OnPurchaseStartFailure
	}
}
