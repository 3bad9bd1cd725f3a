/*
 * Builds the odds section of the machine's info modal. Initialize wires the close button, sets the
 * translated title, decides from all the section data which column headers to show, and then
 * rebuilds one element per section. The section data is read twice: once as a list for the header
 * check and once in the element loop. Because of this, it must be a sequence that can be
 * enumerated more than once. Each element then fills in its own rows.
 */
using System.Collections.Generic;
using System.Linq;
using Utilities;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class FinigachaInfoModalOddsSection : MonoBehaviour
{
	[SerializeField] private MultiPrefabInstantiator oddsElementsInstantiator = null;
	[SerializeField] private GameObject quantityColumnHeader = null;
	[SerializeField] private GameObject oddsColumnHeader = null;
	[SerializeField] private JButton closeButton = null;
	[SerializeField] private Text titleText = null;





	public void Initialize (string machineOrEventName, IEnumerable<FinigachaSeeAllViewSectionData> rewardsSectionData, UnityAction closeAction)
	{
		closeButton.SetAction (closeAction);
		SetUpTitle (machineOrEventName);
		SetUpColumnHeaders (rewardsSectionData);
		SetUpElements (rewardsSectionData);
	}
	private void SetUpTitle (string machineOrEventName)
	{
		titleText.text = TranslationStore.Format ("finigacha_view.all_items_modal.title", machineOrEventName);
	}
	private void SetUpColumnHeaders (IEnumerable<FinigachaSeeAllViewSectionData> rewardsSectionData)
	{
		var rewardsSectionDataList = rewardsSectionData.ToList ();

		// The quantity header appears if any section has a total count or a non-empty row list.
		// Rows need no further check because a row's count is never null.
		var hasNumLeft = rewardsSectionDataList.FindAll (section =>
			section.TotalNumLeft.HasValue || (section.Rows != null && section.Rows.ToList ().Count > 0)
		).Count > 0;

		// The odds header appears if any section has total odds or at least one row with odds set.
		// A null Rows is treated as no rows.
		var hasOdds = rewardsSectionDataList.FindAll (section =>
			section.TotalOdds.HasValue || (section.Rows != null && section.Rows.ToList ().FindAll (row => 
				row.Odds.HasValue
			).Count > 0)
		).Count > 0;

		quantityColumnHeader.SetActive (hasNumLeft);
		oddsColumnHeader.SetActive (hasOdds);
	}
	private void SetUpElements (IEnumerable<FinigachaSeeAllViewSectionData> rewardsSectionData)
	{
		// Old elements are destroyed first, so calling Initialize again replaces the elements
		// rather than appending to them.
		oddsElementsInstantiator.DestroyAllObjects ();
		foreach (var sectionData in rewardsSectionData)
		{
			var instantiatedSection = oddsElementsInstantiator.InstantiateOneOfMany<FinigachaInfoModalOddsSectionElement> ();
			instantiatedSection.Initialize (sectionData);
		}
	}




	private void OnEnable ()
	{
		this.OnFrameEnd (() =>
		{
			// Wait a frame for layout groups to get set. Then make sure our class is aware of its final size.
			LayoutRebuilder.MarkLayoutForRebuild (oddsElementsInstantiator.transform as RectTransform);
		});
	}
}
