/*
 * Shows one generated rival bounty as a selectable card with its cost, its reward and a title
 * formatted from its level. Tapping the card selects it and broadcasts the selection, and every
 * other listening bounty deselects itself, so at most one card shows its confirm button.
 * Confirming raises a confirmed event carrying this card, then returns it to the unselected state.
 */
using UnityEngine.UI;

namespace View
{
  public class RivalEventBounty : EventListeningBehaviour
  {
    [UnityEngine.SerializeField] private ItemAmountDisplay costDisplay = null;
    [UnityEngine.SerializeField] private ItemAmountDisplay rewardDisplay = null;
    [UnityEngine.SerializeField] private JButton fullsizeSelectButton = null;
    [UnityEngine.SerializeField] private JButton confirmButton = null;

    [UnityEngine.SerializeField] private Text rivalryTitle = null;
    [UnityEngine.SerializeField] private UnityEngine.GameObject selectedBackground = null;
    [UnityEngine.SerializeField] private UnityEngine.GameObject defaultBackground = null;

    private bool selected = false;

    public RivalEventHelper.GeneratedBounty Bounty { get; private set; }

    public void Initialize(RivalEventHelper.GeneratedBounty data)
    {
      this.Bounty = data;
      UpdateSelectedState(false);
      UpdateDisplayedBounty(this.Bounty);
      fullsizeSelectButton.SetAction(() => UpdateSelectedState(true));
      confirmButton.SetAction(() =>
      {
        EventManager.Trigger(EventKeys.RivalBountyConfirmed, this);
        // Deselecting after the trigger raises no selection broadcast, so other cards are not
        // affected.
        UpdateSelectedState(false);
      });
      this.Listen<RivalEventBounty>(EventKeys.RivalBountySelected, OnAnyRivalBountySelected);
    }

    private void UpdateSelectedState(bool selected)
    {
      this.selected = selected;
      // Only selecting broadcasts. A deselect triggered by another card's broadcast therefore
      // cannot start a chain of further broadcasts.
      if (selected)
      {
        EventManager.Trigger(EventKeys.RivalBountySelected, this);
      }
      selectedBackground.SetActive(selected);
      defaultBackground.SetActive(!selected);
      confirmButton.SetActive(selected);
      fullsizeSelectButton.SetActive(!selected);
    }

    private void UpdateDisplayedBounty(RivalEventHelper.GeneratedBounty bounty)
    {
      this.costDisplay.Initialize(bounty.Cost, null, null, null, false);
      this.rewardDisplay.Initialize(bounty.Reward, null, null, null, false, true);
      rivalryTitle.text = TranslationStore.Format("rivals_event.bounty_title", bounty.BountyLevel);
    }

    private void OnAnyRivalBountySelected(RivalEventBounty selectedBounty)
    {
      // The broadcast also reaches the sender, and without this check the card would deselect
      // itself right after being selected.
      if (selectedBounty == this)
      {
        return;
      }
      UpdateSelectedState(false);
    }
  }
}
