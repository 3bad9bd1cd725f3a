// Stand-in for Velrilix.Library.Analog.Enums (the maker's Analog analytics library, not available here).
namespace Velrilix.Library.Analog.Enums
{
	public enum AdType
	{
		Interstitial,
		Rewarded
	}

	public enum AdStatus
	{
		Ready,
		Failed
	}

	// The currencies by their item references ("hard_currency", "soft_currency").
	public enum Currency
	{
		Hard_Currency,
		Soft_Currency
	}
}
