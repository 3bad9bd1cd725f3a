/*
 * InitializeStore sets up the three sections once, OnShow refreshes the offers each time the panel
 * opens, and the other methods pass requests on to the sections in their listed order.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// The lobby's store panel: the special offers section, then the hard and the soft currency sections, in a scroll view.
public class StoreView : LobbyNavigationPanel
{
	[SerializeField] private ScrollRect scrollRect;
	[SerializeField] private StoreSection offerSection;
	[SerializeField] private StoreSection hardCurrencySection;
	[SerializeField] private StoreSection softCurrencySection;

	/// <summary>
	/// A new list on each call, in scroll order; ScrollToItem relies on that order.
	/// </summary>
	private List<StoreSection> Sections { get { return new List<StoreSection> { offerSection, hardCurrencySection, softCurrencySection }; } }

	public void InitializeStore()
	{
		offerSection.Initialize(new StoreSectionData(StoreSectionData.CurrencyTypes.Offer, "offer", false, true));
		hardCurrencySection.Initialize(new StoreSectionData(StoreSectionData.CurrencyTypes.Currency, "hard_currency", false, true));
		softCurrencySection.Initialize(new StoreSectionData(StoreSectionData.CurrencyTypes.Currency, "soft_currency", false, true));
	}

	public override void OnShow(bool playAnimation)
	{
		base.OnShow(playAnimation);
		offerSection.UpdateOffers();
	}

	public void DisableAdsBanner()
	{
		Sections.ForEach(section => section.DisableAdsBanner());
	}

	// Scrolls to the section that sells the item.
	public void ScrollToItem(string itemReference)
	{
		List<StoreSection> sections = Sections;
		int index = sections.FindIndex(section => section.Currency == itemReference);
		if (index >= 0)
		{
			// The section index maps linearly onto the vertical position, with 1 at the top: with
			// three sections, index 0 gives 1, index 1 gives 0.5 and index 2 gives 0.
			scrollRect.normalizedPosition = new Vector2(scrollRect.normalizedPosition.x, 1f - (float)index / (sections.Count - 1));
		}
	}
}
