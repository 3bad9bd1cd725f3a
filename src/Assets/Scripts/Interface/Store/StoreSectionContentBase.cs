/*
 * Defines the read-only per-section settings that a store section passes to its content. It also
 * defines a base content component that keeps those settings and offers an overridable ads-banner
 * hook.
 */
using UnityEngine;

public struct StoreSectionData
{
	/// <summary>
	/// This enum controls what section gets showed in the store.
	/// </summary>
	public enum CurrencyTypes
	{
		Currency,
		Offer,
	}

	public readonly CurrencyTypes CurrencyType;
	public readonly string Currency;
	public readonly bool EligibleToShowAdFreeBanner;
	public readonly bool IsInMiniStore;

	public StoreSectionData(CurrencyTypes currencyType, string currency, bool isInMiniStore, bool showAdFreeBanner)
	{
		CurrencyType = currencyType;
		Currency = currency;
		IsInMiniStore = isInMiniStore;
		EligibleToShowAdFreeBanner = showAdFreeBanner;
	}
}

public class StoreSectionContentBase : EventListeningBehaviour
{
	/// <summary>
	/// Assigned only by Initialize, so it holds a default struct until Initialize runs.
	/// </summary>
	public StoreSectionData CurrencyData { get; private set; }

	public virtual void Initialize(StoreSectionData data)
	{
		CurrencyData = data;
	}

	/// <summary>
	/// Does nothing by default. Content subclasses override it to react when the ads banner is
	/// disabled.
	/// </summary>
	public virtual void DisableAdsBanner()
	{
	}
}
