/*
 * Shows one row of the odds modal: its title, its count left and, only when odds are set, an odds
 * column formatted as a rounded percent with a sign.
 */
using UnityEngine;
using UnityEngine.UI;

public class FinigachaInfoModalOddsSectionElementRow : MonoBehaviour
{
	[SerializeField] private GameObject oddsColumn = null;
	[SerializeField] private Text titleText = null;
	[SerializeField] private Text oddsText = null;
	[SerializeField] private Text quantityText = null;





	public void Initialize(FinigachaSeeAllViewRowData rowData)
	{
		titleText.text = rowData.RowTitle;
		SetUpOddsText (rowData.Odds);
		SetUpQuantityText (rowData.NumLeft);
    }
	private void SetUpOddsText (float? odds)
	{
		oddsColumn.SetActive (odds.HasValue == true);

		if (odds.HasValue == false)
		{
			return;
		}

		oddsText.text = TextFormatter.RoundedPercent (odds.Value, showSign: true);
    }
	/// <summary>
	/// The count is a non-nullable int, so the quantity text is always filled.
	/// </summary>
	private void SetUpQuantityText (int numLeft)
	{
		quantityText.text = TextFormatter.NumLeft (numLeft);
    }
}
