/*
 * Renders one section of the odds modal. It shows the header title, an optional total odds and an
 * optional total count, each with its own header toggled by whether the value is present. It also
 * builds one row object per entry in the section's rows.
 */
using System.Collections.Generic;
using Utilities;
using UnityEngine;
using UnityEngine.UI;

public class FinigachaInfoModalOddsSectionElement : MonoBehaviour
{
	[SerializeField] private MultiPrefabInstantiator rowsInstantiator = null;
	[SerializeField] private GameObject oddsColumnHeader = null;
	[SerializeField] private GameObject quantityColumnHeader = null;
	[SerializeField] private GameObject rowsSectionContainer = null;
	[SerializeField] private Text titleText = null;
	[SerializeField] private Text oddsText = null;
	[SerializeField] private Text quantityText = null;





	public void Initialize (FinigachaSeeAllViewSectionData sectionData)
	{
		titleText.text = sectionData.HeaderTitle;
		SetUpOddsText (sectionData.TotalOdds);
		SetUpQuantityText (sectionData.TotalNumLeft);
		SetUpRows (sectionData.Rows);
	}
	private void SetUpOddsText (float? odds)
	{
		// A missing total hides the odds header but leaves oddsText as it was, since the return
		// skips the text assignment.
		oddsColumnHeader.SetActive (odds.HasValue == true);

		if (odds.HasValue == false)
		{
			return;
		}

		oddsText.text = TextFormatter.RoundedPercent (odds.Value, showSign: true);
	}
	private void SetUpQuantityText (int? numLeft)
	{
		quantityColumnHeader.SetActive (numLeft.HasValue == true);

		if (numLeft.HasValue == false)
		{
			return;
		}

		quantityText.text = TextFormatter.NumLeft (numLeft.Value);
	}
	private void SetUpRows (IEnumerable<FinigachaSeeAllViewRowData> rowsData)
	{
		rowsInstantiator.DestroyAllObjects ();

		// Rows are cleared before this check, so a null or empty row list leaves no old rows
		// behind and hides the whole rows container.
		if (rowsData == null || rowsData.IsEmpty ())
		{
			rowsSectionContainer.SetActive (false);
			return;
		}

		rowsSectionContainer.SetActive (true);

		foreach (var rowData in rowsData)
		{
			var instantiatedRow = rowsInstantiator.InstantiateOneOfMany<FinigachaInfoModalOddsSectionElementRow> ();
			instantiatedRow.Initialize (rowData);
		}
	}
}
