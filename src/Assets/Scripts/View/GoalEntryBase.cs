/*
 * Abstract base for one goal row in a list; each subclass decides when the reward is claimable or
 * the goal is completed, how rewards are claimed and how seen progress is recorded. Initialize
 * must run first: it stores the Data, fills the texts, wires the claim button and sets the bar to
 * the last seen progress. UpdateProgress then moves the bar from that value to the current
 * progress, records it as seen and calls UpdateState to set the claim button, glow and colours. A
 * claim goes from the button to ClaimRewards, and when the subclass reports the end, the row hides
 * itself and raises GoalUpdate with true.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Model;
using View;

public abstract class GoalEntryBase : MonoBehaviour {
  /// <summary>
  /// Duration passed to the progress bar animation in the animated branch of UpdateProgress.
  /// </summary>
  private const float PROGRESS_ANIMATION_TIME = 2.0f;

  [SerializeField] private ItemAmountDisplay rewardDisplay;
  [SerializeField] private TweenAnimator tweenAnimator;
  [SerializeField] private Text nameText;
  [SerializeField] private Text description;
  [SerializeField] private JButton claimButton;
  [SerializeField] private ProgressBar progressBar;
  [SerializeField] private GameObject disabledClaimButton;
  [SerializeField] private GameObject infoBackground;
  [SerializeField] private GameObject infoBackgroundGlowed;
  [SerializeField] private Image panelFrameImage;
  [SerializeField] private Sprite panelFrame;
  [SerializeField] private Sprite panelFrameGlowed;
  [SerializeField] private Image rewardBackgroundImage;
  [SerializeField] private Color rewardBackgroundColor;
  [SerializeField] private Color rewardBackgroundGlowedColor;
  [SerializeField] private GameObject claimSection;

  /// <summary>
  /// Set only by Initialize; until then it is a zeroed struct, so UpdateProgress or UpdateState
  /// called earlier read zero progress and null strings.
  /// </summary>
  private Data data;

  protected GameObject DisabledClaimButton {
    get { return disabledClaimButton; }
  }

  /// <summary>
  /// The data that this entry represents.
  /// </summary>
  public struct Data {
    public string Name;
    public string Description;
    public ItemAmountWithData Reward;
    public int Progress;
    public int ProgressRequirement;
    /// <summary>
    /// The bar starts here in Initialize, so an animated UpdateProgress shows the rise from this
    /// value to Progress.
    /// </summary>
    public int ProgressLastSeen;
    public bool ShowRewardSection;
    public bool ShowProgressBar;

    public Data(
        string name,
        string description,
        ItemAmountWithData reward,
        int progress,
        int progressRequirement,
        int progressLastSeen,
        bool showRewardSection = true,
        bool showProgressBar = true) {
      Name = name;
      Description = description;
      Reward = reward;
      Progress = progress;
      ProgressRequirement = progressRequirement;
      ProgressLastSeen = progressLastSeen;
      ShowRewardSection = showRewardSection;
      ShowProgressBar = showProgressBar;
    }
  }

  /// <summary>
  /// Updates the UI to show the progress of the underlying player goal's data.
  /// </summary>
  public virtual void UpdateProgress(bool animated, UnityAction onComplete = null) {
    // Instant path: the bar jumps, progress is recorded and the state and callback run
    // synchronously before returning.
    if (!animated) {
      progressBar.SetProgress(data.Progress);
      RecordProgressSeen();
      UpdateState();
      onComplete.SafeInvoke();
      return;
    }

    progressBar.AnimateProgress(data.Progress, PROGRESS_ANIMATION_TIME, () => {
      // Unity's bool conversion is false once the component is destroyed, so a destroyed row skips
      // UpdateState but onComplete still runs.
      if (this) {
        UpdateState();
      }
      onComplete.SafeInvoke();
    });

    // Recorded right after the animation starts, not in its callback, so progress counts as seen
    // even if the row is destroyed mid-animation.
    RecordProgressSeen();
  }

  protected virtual void OnUpdateState() {
  }

  protected virtual string FormatTitle(string title) {
    return title;
  }

  protected virtual string FormatDescription(string description) {
    // The description is a format string whose {0} receives the requirement as formatted by
    // TextFormatter.Commas.
    return string.Format(description, TextFormatter.Commas(data.ProgressRequirement));
  }

  protected void Initialize(Data data) {
    this.data = data;
    nameText.text = FormatTitle(data.Name);
    description.text = FormatDescription(data.Description);
    rewardDisplay.Initialize(data.Reward);
    claimButton.SetAction(OnClaim);
    progressBar.Initialize(data.ProgressRequirement);
    // The bar's maximum is the requirement, but it starts at last seen progress rather than
    // current progress.
    progressBar.SetProgress(data.ProgressLastSeen);
  }

  protected abstract bool GetRewardClaimable();
  protected abstract bool GetCompleted();
  protected abstract void ClaimRewards(UnityAction onComplete);
  protected abstract void RecordProgressSeen();

  /// <summary>
  /// Claimable gives the claim button, glowing frame and background and glowed reward colour;
  /// completed but not claimable glows the frame and background but keeps the disabled button and
  /// plain reward colour; neither is fully plain.
  /// </summary>
  protected virtual void UpdateState() {
    var rewardClaimable = GetRewardClaimable();
    var completed = GetCompleted();

    progressBar.gameObject.SetActive(data.ShowProgressBar);
    claimSection.SetActive(data.ShowRewardSection);
    claimButton.gameObject.SetActive(rewardClaimable);
    disabledClaimButton.gameObject.SetActive(!rewardClaimable);
    infoBackground.SetActive(!rewardClaimable && !completed);
    infoBackgroundGlowed.SetActive(rewardClaimable || completed);
    panelFrameImage.sprite = rewardClaimable || completed ? panelFrameGlowed : panelFrame;
    rewardBackgroundImage.color = rewardClaimable ? rewardBackgroundGlowedColor : rewardBackgroundColor;

    // Runs last so subclass overrides see the base visuals already applied.
    OnUpdateState();
  }

  protected void ShowObtainRewardsView(GrantedRewards grantedRewards, UnityAction onComplete) {
    // Nothing to show means the callback runs at once and no rewards view is requested.
    if (grantedRewards == null || grantedRewards.IsEmpty) {
      onComplete.SafeInvoke();
      return;
    }

    EventManager.Trigger(EventKeys.ShowObtainRewardsView, new View.ObtainRewardsView.Data(
        grantedRewards, onComplete, null, rewardDisplay.ItemRectTransform, false));
  }

  /// <summary>
  /// Replaces the serialized display, which later Initialize and ShowObtainRewardsView calls then
  /// use.
  /// </summary>
  protected void SetRewardDisplay(ItemAmountDisplay rewardDisplay) {
    this.rewardDisplay = rewardDisplay;
  }

  private void OnClaim() {
    ClaimRewards(OnClaimAnimationEnd);
  }

  private void OnClaimAnimationEnd() {
    gameObject.SetActive(false);
    // GoalsView listens for GoalUpdate and rebuilds its list in response.
    EventManager.Trigger(EventKeys.GoalUpdate, true);
  }
}
