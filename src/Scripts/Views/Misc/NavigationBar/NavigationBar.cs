/*
 * Builds one cell from the prefab per AddCell call and keeps the cells in a list. The id passed in
 * must match the cell's list position, because the notification methods, GetCell and UpdateCells
 * all index by it. SelectCell highlights a cell from code without raising CellClick. OnCellClick
 * does the same for user clicks and raises CellClick only when the selection changes. ToggleInput
 * lets the owner ignore clicks during transitions.
 */
using JetBrains.Annotations;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Controls the navigation bar instantiated at the top of the app.
/// </summary>
public class NavigationBar : MonoBehaviour {
  [SerializeField] private GameObject navBarCellPrefab;

  private List<NavigationBarCell> cells = new List<NavigationBarCell>();
  /// <summary>
  /// A value of -1 means nothing is selected yet, so the first click on any cell is broadcast.
  /// </summary>
  private int currentActiveCellId = -1;
  private bool inputEnabled = true;

  public event Action<int> CellClick;

  public void ToggleInput(bool active) {
    inputEnabled = active;
  }

  public void AddCell(int id, string name, Sprite unselectedIcon, Sprite selectedIcon, bool visible) {
    GameObject cellGameObject = Instantiate(navBarCellPrefab, gameObject.transform, false);
    NavigationBarCell cell = cellGameObject.GetComponent<NavigationBarCell>();
    cells.Add(cell);
    cell.Initialize(id, name, unselectedIcon, selectedIcon, visible, OnCellClick);
  }

  public void SelectCell(int id) {
    UpdateCells(id);
    currentActiveCellId = id;
  }

  public void SetNotification(int id, NotificationStatus notification) {
    cells[id].SetNotification(notification);
  }

  public void SetNotification(int id, string text) {
    cells[id].SetNotification(text);
  }

  public void HideNotification(int id) {
    cells[id].HideNotification();
  }

  public NavigationBarCell GetCell(int id) {
    return cells[id];
  }

  protected virtual void OnCellClick(int id) {
    if (inputEnabled) {
      UpdateCells(id);

      // We don't want to broadcast the same click event.
      // It will refresh the menu twice.
      if (currentActiveCellId != id) {
        CellClick.SafeInvoke(id);
      }

      currentActiveCellId = id;
    }
  }

  private void UpdateCells(int selectedCellId) {
    for (int index = 0; index < cells.Count; index++) {
      if (index == selectedCellId) {
        cells[index].Select();
      } else {
        cells[index].Deselect();
      }
    }
  }
}
