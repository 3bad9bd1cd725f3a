using System.Collections.Generic;
using UnityEngine;
using Utilities;

// The row of gift box cells: a View.GiftBoxCell for each of the player's cells. The buttons of the cells show when the gift box cells
// feature is on; a cell's button shines when that cell is the one to act on (see GiftBoxCell.UpdateButtonShine).
public class GiftBoxCellContainer : MonoBehaviour
{
	[SerializeField] private MultiPrefabInstantiator cellInstantiator;

	private readonly List<View.GiftBoxCell> cells = new List<View.GiftBoxCell>();

	public List<View.GiftBoxCell> Cells { get { return cells; } }

	public void Initialize(List<Model.GiftBoxCell> cellModels, bool gcFeatureEnabled)
	{
		cellInstantiator.DestroyAllObjects();
		cells.Clear();

		foreach (Model.GiftBoxCell cellModel in cellModels)
		{
			var cell = cellInstantiator.InstantiateOneOfMany<View.GiftBoxCell>();
			cell.Initialize(cellModel, gcFeatureEnabled);
			cell.OnCellDisplayUpdate += UpdateButtonShines;
			cells.Add(cell);
		}
		UpdateButtonShines();
	}

	public void UpdateCellButtonColors(Color color)
	{
		cells.ForEach(cell => cell.UpdateButtonColor(color));
	}

	private void UpdateButtonShines()
	{
		bool aCellActive = cells.Exists(cell => cell.GetCellState() == Model.GiftBoxCell.GiftBoxCellStates.Active);
		cells.ForEach(cell => cell.UpdateButtonShine(aCellActive));
	}
}
