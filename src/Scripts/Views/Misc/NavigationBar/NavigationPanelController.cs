/*
 * Generic base that creates one panel per prefab in the dictionary and one navigation bar cell per
 * visible panel, then switches between them. Invisible prefabs are still instantiated but skipped,
 * so panel and cell indices count visible panels only. A switch, whether from SelectPanel in code
 * or from a bar click, disables bar input and hides the active panel. When the hide completes, the
 * selected panel is shown and input is re-enabled. Panels report notification changes through
 * UpdatePanelNotification.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class NavigationPanelController<T> : MonoBehaviour where T : NavigationPanel {
  [SerializeField] private int initialPanelIndex;
  [SerializeField] private NavigationBar navigationBar;
  [SerializeField] private PrefabDictionary panelPrefabs;
  [SerializeField] private GameObject panelContainer;

  private bool panelsCreated = false;
  /// <summary>
  /// activePanelIndex is the panel on screen; selectedPanelIndex is the target of the switch in
  /// progress, which ShowNewPanel reads once the hide completes.
  /// </summary>
  private int activePanelIndex = -1;
  private int selectedPanelIndex = -1;


  public int InitialPanelIndex { get { return initialPanelIndex; } }

  public List<T> Panels { get; private set; }
  public T ActivePanel { get { return (activePanelIndex >= 0) ? Panels[activePanelIndex] : null; } }
  public int Count { get { return Panels.Count; } }
  public T this[int i] { get { return Panels[i]; } }

  public void UpdateAllNotifications() {
    for (int index = 0; index < Panels.Count; index++) {
      navigationBar.SetNotification(index, Panels[index].Notification);
    }
  }

  public void UpdatePanelNotification(int index) {
    navigationBar.SetNotification(index, Panels[index].Notification);
  }

  public NavigationBarCell GetNavigationBarCell(int index) {
    return navigationBar.GetCell(index);
  }

  protected void CreatePanels() {
    // Once the panels exist, later calls are ignored.
    if (panelsCreated) { return; }

    Panels = new List<T>();

    // Create prefabs from dictionary.
    for (int i = 0, length = panelPrefabs.Length; i < length; i++) {
      GameObject clone = Instantiate(panelPrefabs[i], panelContainer.transform, false);
      T panel = clone.GetComponent<T>();
      if (!panel.Visible) { continue; }

      int count = Panels.Count;
      panel.PanelIndex = count;
      Panels.Add(panel);
      panel.InitializePanel(UpdatePanelNotification);
      
      string panelName = TranslationStore.Get(panel.PanelNameTranslationKey);
      navigationBar.AddCell(count, panelName, panel.UnselectedIcon, panel.SelectedIcon, panel.Visible);
    }

    UpdateAllNotifications();
    panelsCreated = true;
  }

  protected void SelectPanel(int index) {
    navigationBar.SelectCell(index);
    UpdatePanels(index, false);
  }

  private void SelectPanelFromNavBar(int index) {
    MillionaireLogger.Instance.UIEvent(Panels[index].UIEventName, null);
    UpdatePanels(index, true);
  }

  private void UpdatePanels(int selectedIndex, bool playAnimation) {
    navigationBar.ToggleInput(false);
    selectedPanelIndex = selectedIndex;
    // The hide animation plays only for clicks that change panel; SelectPanel, or clicking the
    // active panel, hides without it.
    bool updateTransition = activePanelIndex != selectedPanelIndex && playAnimation;

    if (activePanelIndex >= 0) {
      Panels[activePanelIndex].OnHide(updateTransition, ShowNewPanel);
    } else {
      ShowNewPanel();
    }
  }

  private void ShowNewPanel() {
    navigationBar.ToggleInput(true);
    bool didChange = activePanelIndex != selectedPanelIndex;

    if (activePanelIndex >= 0 && didChange) {
      Panels[activePanelIndex].gameObject.SetActive(false);
      // The outgoing panel's badge is refreshed as it is hidden.
      navigationBar.SetNotification(activePanelIndex, Panels[activePanelIndex].Notification);
    }

    Panels[selectedPanelIndex].gameObject.SetActive(true);
    // The enter animation is requested only when the panel actually changed.
    Panels[selectedPanelIndex].OnShow(didChange);
    activePanelIndex = selectedPanelIndex;
  }

  private void OnEnable() {
    // Subscribed only while enabled, so clicks do not switch panels while this controller is
    // disabled.
    navigationBar.CellClick += SelectPanelFromNavBar;
  }

  private void OnDisable() {
    navigationBar.CellClick -= SelectPanelFromNavBar;
  }
}
