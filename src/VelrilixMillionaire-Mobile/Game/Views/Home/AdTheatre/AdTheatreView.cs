/*
 * A passive view for the ad theatre screen, exposing setters and state switches that a controller
 * drives. The meta goal area has three exclusive states: in progress, claimable and completed.
 * Each state is shown by first hiding every meta goal element and then enabling a subset. The
 * goals area shows either the instantiated goal entries or a completed marker. Entries are created
 * one at a time and destroyed together through the multi-prefab instantiator.
 */
using CustomScripts;
using UnityEngine;
using UnityEngine.Events;

namespace View {
  public sealed class AdTheatreView : HomeSubView {
    [Header("Title Section")]
    [SerializeField] private JButton backButton;
    [SerializeField] private JButton infoButton;
    [Header("Meta Goal Section")]
    [SerializeField] private GameObject metaGoalTitle;
    [SerializeField] private ProgressBar metaGoalProgressBar;
    [SerializeField] private JButton metaGoalClaimButton;
    [SerializeField] private ItemAmountDisplay metaGoalReward;
    [SerializeField] private GameObject metaGoalCompletedContainer;
    [SerializeField] private SimpleClock nextGoalCountdown;
    [Header("Goals Section")]
    [SerializeField] private Utilities.MultiPrefabInstantiator goalInstantiator;
    [SerializeField] private GameObject goalsComplete;
    [Header("Bottom Section")]
    [SerializeField] private JButton shopButton;

    public RectTransform MetaGoalRewardRectTransform {
      get { return metaGoalReward.ItemRectTransform; }
    }

    public ProgressBar MetaGoalProgressBarComponent {
      get { return metaGoalProgressBar; }
    }

    public void SetCloseAction(UnityAction closeAction) {
      backButton.SetAction(closeAction);
    }

    public void SetInfoAction(UnityAction infoAction) {
      infoButton.SetAction(infoAction);
    }

    public void SetShopAction(UnityAction shopAction) {
      shopButton.SetAction(shopAction);
    }

    /// <summary>
    /// Shows the title, progress bar and reward; the claim button stays hidden until the claimable
    /// state.
    /// </summary>
    public void DisplayMetaGoalInProgress() {
      HideAllMetaGoalComponents();
      metaGoalTitle.gameObject.SetActive(true);
      metaGoalProgressBar.gameObject.SetActive(true);
      metaGoalReward.gameObject.SetActive(true);
    }

    /// <summary>
    /// Replaces the progress bar with the claim button while keeping the title and reward visible.
    /// </summary>
    public void DisplayMetaGoalClaimable() {
      HideAllMetaGoalComponents();
      metaGoalTitle.SetActive(true);
      metaGoalClaimButton.gameObject.SetActive(true);
      metaGoalReward.gameObject.SetActive(true);
    }

    /// <summary>
    /// Only the completed container remains visible, so the title, bar, button and reward are all
    /// hidden.
    /// </summary>
    public void DisplayMetaGoalCompleted() {
      HideAllMetaGoalComponents();
      metaGoalCompletedContainer.SetActive(true);
    }

    public void SetMetaGoalReward(Model.ItemAmountWithData iawd) {
      metaGoalReward.Initialize(iawd, null, null, null, false, true);
    }

    public void SetMetaGoalClaimAction(UnityAction claimAction) {
      metaGoalClaimButton.SetAction(claimAction);
    }

    /// <summary>
    /// The countdown is given a function rather than a value, so each tick asks the caller for the
    /// current remaining time.
    /// </summary>
    public void DisplayNextGoalCountdownTimer(System.Func<System.TimeSpan> getTimeRemaining) {
      nextGoalCountdown.gameObject.SetActive(true);
      nextGoalCountdown.Initialize(getTimeRemaining);
      nextGoalCountdown.StartTicking();
    }

    public void HideNextGoalCountdownTimer() {
      nextGoalCountdown.gameObject.SetActive(false);
    }

    public AdTheatreGoalEntry InstantiateNewGoal() {
      return goalInstantiator.InstantiateOneOfMany<AdTheatreGoalEntry>();
    }

    public void DestroyAllGoals() {
      goalInstantiator.DestroyAllObjects();
    }

    public void DisplayGoalsInProgress() {
      HideAllGoals();
      goalInstantiator.gameObject.SetActive(true);
    }

    /// <summary>
    /// Existing entries are destroyed before the completed marker is shown, so no stale goal
    /// entries stay under the hidden instantiator.
    /// </summary>
    public void DisplayGoalsCompleted() {
      DestroyAllGoals();
      HideAllGoals();
      goalsComplete.SetActive(true);
    }

    private void HideAllMetaGoalComponents() {
      metaGoalTitle.SetActive(false);
      metaGoalProgressBar.gameObject.SetActive(false);
      metaGoalClaimButton.gameObject.SetActive(false);
      metaGoalReward.gameObject.SetActive(false);
      metaGoalCompletedContainer.SetActive(false);
    }

    private void HideAllGoals() {
      goalInstantiator.gameObject.SetActive(false);
      goalsComplete.SetActive(false);
    }
  }
}
