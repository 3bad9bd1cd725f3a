/*
 * Displays one gift box slot backed by a Model.GiftBoxCell. UpdateDisplay reads the cell state
 * (Empty, Active, Locked or Ready) and toggles backgrounds, panels, texts, the clock and the box
 * prefab. It reruns whenever the model raises OnCellStatusChanged or the clock finds the time used
 * up, and each rerun raises OnCellDisplayUpdate for listeners. While a cell is Active, a
 * SimpleClock polls CheckTime for the remaining time. Initialize has to run first, since most
 * members read CellModel.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Utilities;

namespace View
{
  public class GiftBoxCell : MonoBehaviour
  {
    [SerializeField]
    private GameObject backgroundImageEmpty;
    [SerializeField]
    private GameObject backgroundImageActive;
    [SerializeField]
    private GameObject backgroundImageReady;
    [SerializeField]
    private GameObject buttonShine;
    [SerializeField]
    private Text timeText;
    [SerializeField]
    private Text completeCostText;
    [SerializeField]
    private Text boxTypeText;
    [SerializeField]
    private JButton cellButton;
    [SerializeField]
    private Image completePanel;
    [SerializeField]
    private Image claimPanel;
    [SerializeField]
    private Image lockedPanel;
    [SerializeField]
    private GameObject inactiveMessageOne;
    [SerializeField]
    private GameObject inactiveMessageTwo;
    [SerializeField]
    private SimpleClock clock;
    [SerializeField]
    private PrefabInstantiator giftBoxInstantiator;

    public Model.GiftBoxCell CellModel { get; private set; }
    /// <summary>
    /// Both properties forward to the model and need Initialize to have set it.
    /// </summary>
    public bool IsEmpty { get { return CellModel.IsEmpty; } }

    public bool JustRewarded { get { return CellModel.JustRewarded; } }

    private bool showButtons;

    public event Action OnCellDisplayUpdate;

    /// <summary>
    /// Subscribes to the model's status changes. OnDestroy removes the handler, so the model does
    /// not keep calling a destroyed view.
    /// </summary>
    public void Initialize(Model.GiftBoxCell cellModel, bool showButtons)
    {
      CellModel = cellModel;
      this.showButtons = showButtons;

      UpdateDisplay();
      cellButton.SetAction(CellButtonClick);

      if (CellModel != null)
      {
        CellModel.OnCellStatusChanged += OnStatusChanged;
        if (!CellModel.IsEmpty && !CellModel.HasStarted)
        {
          // The tag marks a box that is filled but not started, so FTUE code can look it up by
          // tag.
          gameObject.tag = "ftue_lobby_giftbox";
        }
      }

      FTUEButtonColorModification();
    }

    public void UpdateButtonShine(bool aCellActive)
    {
      var state = CellModel.GetBoxCellState();
      // Example: an Active cell always shines. A Locked cell shines only when no other cell is
      // active, and neither shines when buttons are hidden.
      var shouldButtonShine = showButtons && (state == Model.GiftBoxCell.GiftBoxCellStates.Active || (!aCellActive && state == Model.GiftBoxCell.GiftBoxCellStates.Locked));
      buttonShine.SetActive(shouldButtonShine);
    }

    public void HideRewardBox()
    {
        giftBoxInstantiator.gameObject.SetActive(false);
    }

    public void StartRewardAnimation(RectTransform newBoxTransform, UnityEngine.Events.UnityAction onComplete)
    {
        // The box is hidden for 0.1 seconds and then reappears at newBoxTransform. It then tweens
        // back to its own slot over 0.8 seconds before onComplete runs.
        giftBoxInstantiator.gameObject.SetActive(false);
        this.Schedule(0.1f, () =>
        {
          giftBoxInstantiator.gameObject.SetActive(true);
          // The display is refreshed before the slot position is captured, so the box prefab
          // exists and sits at its slot.
          OnStatusChanged();
          var oldBoxPosition = giftBoxInstantiator.transform.position;
          giftBoxInstantiator.transform.position = newBoxTransform.position;

          var tween = LeanTween.move(giftBoxInstantiator.gameObject, oldBoxPosition, 0.8f)
              .setEase(LeanTweenType.easeInOutBack);
          tween.setOnComplete(() => onComplete.SafeInvoke());
        });
      }

    public void UpdateButtonColor(Color color)
    {
      this.completePanel.color = color;
      this.lockedPanel.color = color;
      this.claimPanel.color = color;
    }

    public void SetShowButton(bool visible)
    {
      showButtons = visible;
      UpdateDisplay();
    }

    public Model.GiftBoxCell.GiftBoxCellStates GetCellState()
    {
      return CellModel.GetBoxCellState();
    }

    private TimeSpan CheckTime()
    {
      // Empty cells report zero without touching the clock.
      if (CellModel.IsEmpty)
      {
        return TimeSpan.Zero;
      }

      var remainingTime = CellModel.RemainingTime.AfterDiscount;
      // Once time runs out, the clock stops and the display refreshes, so the cell can switch to
      // its next state; zero is returned to the clock.
      if (remainingTime <= TimeSpan.Zero)
      {
        clock.StopTicking();
        OnStatusChanged();
        return TimeSpan.Zero;
      }

      // The cost text is rewritten on each tick from the model's current value.
      completeCostText.text = TextFormatter.Commas(CellModel.CompleteCost);

      return remainingTime;
    }

    private void UpdateDisplay()
    {
      var state = CellModel.GetBoxCellState();
      inactiveMessageOne.SetActive(state == Model.GiftBoxCell.GiftBoxCellStates.Empty);
      inactiveMessageTwo.SetActive(state == Model.GiftBoxCell.GiftBoxCellStates.Empty);
      cellButton.SetActive(showButtons);
      completePanel.gameObject.SetActive(state == Model.GiftBoxCell.GiftBoxCellStates.Active && showButtons);
      claimPanel.gameObject.SetActive(state == Model.GiftBoxCell.GiftBoxCellStates.Ready && showButtons);
      boxTypeText.gameObject.SetActive((state == Model.GiftBoxCell.GiftBoxCellStates.Active || state == Model.GiftBoxCell.GiftBoxCellStates.Locked) && showButtons);
      lockedPanel.gameObject.SetActive(state == Model.GiftBoxCell.GiftBoxCellStates.Locked && showButtons);
      clock.gameObject.SetActive((state == Model.GiftBoxCell.GiftBoxCellStates.Active || state == Model.GiftBoxCell.GiftBoxCellStates.Locked)  && showButtons);
      UpdateGiftBox(state != Model.GiftBoxCell.GiftBoxCellStates.Empty);
      UpdateBackground(state);

      // The stage name is only looked up when the cell has a stage. An unknown stage clears the
      // label text.
      if (!string.IsNullOrEmpty(CellModel.Stage))
      {
        var stageModel = StageStore.Get(CellModel.Stage);
        boxTypeText.text = stageModel != null ? stageModel.Name : string.Empty;
      }

      if (state == Model.GiftBoxCell.GiftBoxCellStates.Locked)
      {
        timeText.text = TextFormatter.AbbreviatedDuration(CellModel.RemainingTime.AfterDiscount);
      }

      // Only Active cells start the ticking clock. Locked cells show a fixed duration instead.
      if (state == Model.GiftBoxCell.GiftBoxCellStates.Active)
      {
        clock.Initialize(CheckTime);
        clock.StartTicking();
        completeCostText.text = TextFormatter.Commas(CellModel.CompleteCost);
      }
    }

    private void UpdateBackground(Model.GiftBoxCell.GiftBoxCellStates boxState)
    {
      // Locked cells share the empty background.
      backgroundImageEmpty.SetActive(boxState == Model.GiftBoxCell.GiftBoxCellStates.Empty || boxState == Model.GiftBoxCell.GiftBoxCellStates.Locked);
      backgroundImageActive.SetActive(boxState == Model.GiftBoxCell.GiftBoxCellStates.Active);
      backgroundImageReady.SetActive(boxState == Model.GiftBoxCell.GiftBoxCellStates.Ready);
    }

    private void UpdateGiftBox(bool hasItem)
    {
      if (hasItem)
      {
        // An existing box is reused, so repeated refreshes do not stack new prefabs. Only a
        // missing box is instantiated.
        if (giftBoxInstantiator.InstantiatedObject == null)
        {
          var box = giftBoxInstantiator.Instantiate<Box>();
          box.Initialize(CellModel.GiftBoxReference, CellModel.Stage);
        }
      }
      else
      {
        giftBoxInstantiator.DestroyObject();
      }
    }

    private void CellButtonClick()
    {
      // Clicking an empty cell does nothing. Otherwise the cell model is broadcast with a true
      // flag for a preview.
      if (!CellModel.IsEmpty)
      {
        EventManager.Trigger(EventKeys.GiftBoxCellPreview, CellModel, true);
      }
    }

    private void OnStatusChanged()
    {
      UpdateDisplay();
      OnCellDisplayUpdate.SafeInvoke();
    }

    private void OnDestroy()
    {
      if (CellModel != null)
      {
        CellModel.OnCellStatusChanged -= OnStatusChanged;
      }
    }

    private void FTUEButtonColorModification()
    {
      var userInstance = PlayerStats.GetUserInstance();
      // For FTUE version 4 players with fewer than two games, the locked and complete panels take
      // the claim panel's sprite.
      if (FTUEManager.Version == 4 && userInstance.GameCount < 2)
      {
        this.lockedPanel.sprite = this.claimPanel.sprite;
        this.completePanel.sprite = this.claimPanel.sprite;
      }
    }

  }
}
