/*
 * Read-only data for the odds modal. Each section has a title, optional totals and a list of rows,
 * and each row has a title, a count and optional odds.
 */
using System.Collections.Generic;

public struct FinigachaSeeAllViewRowData
{
	public readonly string RowTitle;
	/// <summary>
	/// Unlike a section's total, a row's count is always present, which is why any row turns on the
	/// modal's quantity header.
	/// </summary>
	public readonly int NumLeft;
	public readonly float? Odds;

	public FinigachaSeeAllViewRowData(
		string rowTitle,
		int numLeft,
		float? odds)
	{
		RowTitle = rowTitle;
		NumLeft = numLeft;
		Odds = odds;
	}
}
public struct FinigachaSeeAllViewSectionData
{
    public readonly string HeaderTitle;
    public readonly int? TotalNumLeft;
	public readonly float? TotalOdds;
	public readonly IEnumerable<FinigachaSeeAllViewRowData> Rows;

    public FinigachaSeeAllViewSectionData(
		string headerTitle,
		int? totalNumLeft,
		float? totalOdds,
		List<FinigachaSeeAllViewRowData> rows)
    {
        HeaderTitle = headerTitle;
        TotalNumLeft = totalNumLeft;
		TotalOdds = totalOdds;
		Rows = rows;
    }
}
