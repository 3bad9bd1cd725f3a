/*
 * Fills a view with one event's details. Initialize stores the Data, logs that the modal appeared,
 * wires the close button and sets the title. It builds the info section from an event-specific
 * prefab or falls back to the shared default section. It shows the shared flash-event banner when
 * the event qualifies. If the event supplies its own panel prefab, that prefab is instantiated
 * into eventContainer and given this view and the info button. OnShown is forwarded to that panel,
 * and disabling the view raises the FTUE dismissal trigger and the stored close callback.
 * Initialize must come before ToggleInput, which uses the info section it assigns.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

///<summary>
/// Shows details of an event
///</summary>
public class EventView : HomeSubView
{
  #region Public
  /// <summary>
  /// Data holds the event, where the view was opened from (exposed through LocationOpenedFrom), and
  /// an optional callback that OnDisable invokes.
  /// </summary>
  public struct Data
  {
    public readonly IEvent Evnt;
    public readonly string LocationOpenedFrom;
    public readonly UnityAction OnClose;

    public Data(IEvent evnt, string locationOpenedFrom, UnityAction onClose = null)
    {
      Evnt = evnt;
      LocationOpenedFrom = locationOpenedFrom;
      OnClose = onClose;
    }
  }
  #endregion

  #region SerializeField
  #region Rewards
  [SerializeField]
  SpriteDictionary rewardIcons;
  #endregion

  #region Header
  [SerializeField]
  PrefabDictionary eventSpecificPrefabs;
  [SerializeField]
  Text titleText;
  [SerializeField]
  JButton closeButton;
  [SerializeField]
  JButton infoButton;
  #endregion

  #region Panels
  [SerializeField]
  RectTransform eventContainer;
  [SerializeField]
  RectTransform infoContainer;
  [SerializeField]
  EventViewInfoSection defaultInfoSection;
  #endregion

  #region Common Backgrounds
  [SerializeField, Header("Common Backgrounds")]
  GameObject flashEventBackground;
  [SerializeField]
  Text flashEventRibbonTitleText;
  #endregion
  #endregion

  #region Private
  Data data;
  IEvent evnt;
  EventViewInfoSection infoSection;

  // FRONTEND
  IEventPanel eventPanel;
  #endregion

  #region Properties
  public string LocationOpenedFrom { get { return data.LocationOpenedFrom; } }
  #endregion

  #region Overrides
  public override void OnShown()
  {
    // eventPanel stays null until an event with its own panel prefab has been initialized.
    if (eventPanel != null)
    {
      eventPanel.OnShown();
    }
  }
  #endregion

  #region Methods
  public void Initialize(Data data, bool openedForFirstTime, UnityAction closeAction)
  {
    this.data = data;
    evnt = data.Evnt;

    // The info button starts hidden; the event panel receives a reference to it.
    infoButton.gameObject.SetActive(false);
    MillionaireLogger.Instance.EventUIEvent("event_info_modal_appear", evnt);
    closeButton.SetAction(closeAction);
    InitializeInfoSection();
    titleText.text = evnt.Name;

    SetUpForFlashEventIfApplicable();

    // SPECIFIC EVENT PANEL SETUP
    // Creates event custom prefab in eventContainer
    GameObject eventSpecificPrefab = evnt.EventViewPrefab(eventSpecificPrefabs);

    if (eventSpecificPrefab != null)
    {
      // The container is cleared before instantiating, so reinitializing the view doesn't stack a
      // second panel.
      eventContainer.DestroyAllChildren();
      GameObject eventPanelObject = Instantiate(eventSpecificPrefab, eventContainer, false);
      eventPanel = eventPanelObject.GetComponent<IEventPanel>();
      // The panel gets a callback that triggers LTOTrigger with the EnterEvent trigger and this
      // event's feature reference.
      eventPanel.Initialize(evnt, this, infoButton, openedForFirstTime, EventManager.Action<OfferManager.TriggerData>(EventKeys.LTOTrigger, new OfferManager.TriggerData(Model.OfferGroup.Trigger.EnterEvent, data.Evnt.Feature.Reference)));
    }
  }

  public void ToggleInput(bool toggle)
  {
    infoSection.ToggleInput(toggle);
    closeButton.Interactable = toggle;
    infoButton.Interactable = toggle;
  }

  public GameObject GetEventSpecificPrefab(string reference)
  {
    return eventSpecificPrefabs.Get(reference);
  }

  public Sprite GetRewardIcon(string name)
  {
    return rewardIcons.Get(name);
  }

  void InitializeInfoSection()
  {
    // Unloads the specific prefab if not using defaut
    if (infoSection != defaultInfoSection && infoSection != null)
    {
      // Only an instantiated custom section is destroyed; the default section is reused and never
      // destroyed.
      Destroy(infoSection.gameObject);
    }

    // A non-null info prefab reference is looked up in eventSpecificPrefabs, and the default
    // section is hidden while the custom one is used.
    if (evnt.EventInfoPrefabReference != null)
    {
      GameObject infoPrefab = GetEventSpecificPrefab(evnt.EventInfoPrefabReference);
      var instantiatedSection = Instantiate(infoPrefab, infoContainer, false);
      infoSection = instantiatedSection.GetComponent<EventViewInfoSection>();
      // Hides the default info section
      defaultInfoSection.gameObject.SetActive(false);
    }
    else
    {
      infoSection = defaultInfoSection;
      defaultInfoSection.gameObject.SetActive(true);
    }

    infoSection.Initialize(evnt);
  }

  void OnDisable()
  {
    FTUEManager.Trigger(Model.FTUE.Trigger.EventPanelDismissed);
    // This runs on any deactivation of the GameObject, not just the close button, so the FTUE
    // trigger and OnClose fire whenever the view is disabled.
    data.OnClose.SafeInvoke();
  }

  // Check if all criteria are met to show the basic event banner
  void SetUpForFlashEventIfApplicable()
  {
    // Only flash events with the flag turned on can use the background
    bool activateFlashEventBackground = evnt is Model.FlashEvent && ((Model.FlashEvent)evnt).UseSharedFlashEventBannerBg;
    if (activateFlashEventBackground)
    {
      var flashEvent = (Model.FlashEvent)evnt;
      // A bonus drop that also affects shop gift boxes turns the shared banner off, even when its
      // flag allows it.
      if (flashEvent.Type == Model.FlashEvent.Types.BonusDrop && flashEvent.FlashEventDataBonusDrop.AffectedShopGiftBoxes.Count > 0)
      {
        // Bonus Drop event cannot use the shared background if gift boxes were also included
        activateFlashEventBackground = false;
      }
    }
    flashEventBackground.SetActive(activateFlashEventBackground);
    // The ribbon title is written only when the shared banner is visible.
    if (activateFlashEventBackground == false)
    {
      return;
    }
    flashEventRibbonTitleText.text = evnt.Name;
  }
  #endregion
}
