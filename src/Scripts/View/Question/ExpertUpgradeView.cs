/*
 * Shows a modal that presents a change to an expert in one of three modes: upgrade, unlock or
 * legendary obtained. Each Play method registers modal hiding, stores the expert and close
 * callback, and runs the shared setup: name, expert card, and subject sliders at the current
 * level. It then fires the animator trigger for its mode. OnDoneAnimationEnter starts the star
 * sequence, which animates only for upgrades and ends by revealing the tap-to-continue message. A
 * tap closes the view only after that point. Closing hides the view, runs the callback and
 * unregisters the modal hiding. Initialize must run first to wire the tap handler.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Utilities;
using Model;

/// <summary>
/// Every time the experts change, this view will display a nice animation.
/// </summary>
public class ExpertUpgradeView : MonoBehaviour {
	[SerializeField] private Animator animator;

	[SerializeField] private PrefabInstantiator expertMenuItemInstantiator;
	[SerializeField] private PrefabInstantiator tapToContinueMessageInstantiator;

	/// <summary>
	/// Slider i is initialized with SubjectType i + 1, so the list order must follow that enum
	/// starting at its value 1.
	/// </summary>
	[SerializeField] private List<View.ExpertSubjectDisplay> subjectSliders;
	[SerializeField] private VerticalLayoutGroup subjectLayoutGroup;
	[SerializeField] private LabelBadge externalLevelStar;
	[SerializeField] private JButton clickAnywhereButton;
	[SerializeField] private Text nameText;
	[SerializeField] private Text mainRibbonText;
	[SerializeField] private float subjectUpgradeTime;
	[SerializeField] private float subjectScrollTime;
	/// <summary>
	/// In legendary mode, container i shows StageExperts[i].
	/// </summary>
	[SerializeField] private List<PrefabInstantiator> stageExpertContainers;

	private UnityAction onClose;
	private CanvasGroup tapToContinueMessage;

	private PlayerExpert expert;
	private bool readyToClose;

	private int currentLevel;
	private int nextLevel;
	/// <summary>
	/// Holds the number the badge currently shows. AnimateExpertTotalStars adds to it, so it
	/// accumulates across subjects during one upgrade.
	/// </summary>
	private int totalStars;
	private AnimationType animationType;

	private int enterAnimationTriggerId = Animator.StringToHash("EnterTrigger");
	private int unlockAnimationTriggerId = Animator.StringToHash("UnlockTrigger");
	private int legendaryEnterAnimationTriggerId = Animator.StringToHash("LegendaryEnterTrigger");

    public struct UpgradeAnimationData
	{
		public readonly PlayerExpert Expert;

		public readonly UnityAction OnClose;

		public UpgradeAnimationData(PlayerExpert expert, UnityAction onClose = null)
		{
			Expert = expert;
			OnClose = onClose;
		}
	}

	public struct UnlockAnimationData
	{
		public readonly PlayerExpert Expert;

		public readonly UnityAction OnClose;

		public UnlockAnimationData(PlayerExpert expert, UnityAction onClose = null)
		{
			Expert = expert;
			OnClose = onClose;
		}
	}

	public struct LegendaryExpertAnimationData
	{
		public readonly PlayerExpert Expert;

		public readonly List<Expert> StageExperts;

		public readonly UnityAction OnClose;

		public LegendaryExpertAnimationData(
			PlayerExpert expert,
			List<Expert> stageExperts,
			UnityAction onClose = null)
		{
			Expert = expert;
			StageExperts = stageExperts;
			OnClose = onClose;
		}
	}

	private enum AnimationType
	{
		UPGRADE,
		UNLOCK,
		LEGENDARY_OBTAINED
	}

	public void Initialize()
	{
		clickAnywhereButton.SetAction(OnViewClick);
	}

	public void PlayUpgradeAnimation(UpgradeAnimationData data)
	{
		OnShown();

		onClose = data.OnClose;
		expert = data.Expert;
		// The mode is set before the shared setup because that setup passes an "is upgrade" flag
		// to the expert card.
		animationType = AnimationType.UPGRADE;

		CommonAnimationInitialization(expert);

		mainRibbonText.text = TranslationStore.Get("expert_animation.upgrade.title");
		// The badge starts at the current level's total. For upgrades, the star sequence later
		// moves it to the next level's total.
		SetExpertLevelStar(expert.GetTotalStars(currentLevel));

		animator.SetTrigger(enterAnimationTriggerId);
	}

	public void PlayUnlockAnimation(UnlockAnimationData data)
	{
		OnShown();

		onClose = data.OnClose;
		expert = data.Expert;
		animationType = AnimationType.UNLOCK;

		CommonAnimationInitialization(expert);

		mainRibbonText.text = TranslationStore.Get("expert_animation.unlock.title");
		SetExpertLevelStar(expert.GetTotalStars(currentLevel));

		animator.SetTrigger(unlockAnimationTriggerId);
	}

	public void PlayLegendaryExpertAnimation(LegendaryExpertAnimationData data)
	{
		OnShown();

		onClose = data.OnClose;
		expert = data.Expert;
		animationType = AnimationType.LEGENDARY_OBTAINED;

		CommonAnimationInitialization(expert);
		// Containers are shown only after the shared setup, which hides and clears them first.
		SetStageExpertsActive(true, data.StageExperts);
		SetExpertLevelStar(expert.GetTotalStars(currentLevel));

		animator.SetTrigger(legendaryEnterAnimationTriggerId);
	}

	private void CommonAnimationInitialization(PlayerExpert expert)
	{
		readyToClose = false;
		// A fresh tap-to-continue message is created for each play and stays hidden until
		// SetReadyToClose.
		tapToContinueMessage = tapToContinueMessageInstantiator.Instantiate<CanvasGroup>();
		tapToContinueMessage.gameObject.SetActive(false);

		currentLevel = expert.Level;
		// For example, an expert at level 3 animates stars from level 3 to level 4.
		nextLevel = expert.Level + 1;
		SetStageExpertsActive(false);
		var expertModel = ExpertStore.Get(expert.Reference);

		nameText.text = expertModel.Name;
		expertMenuItemInstantiator.Instantiate<ExpertMenuItem>().
			Initialize(0, expertModel, (int)Millionaire.Instance.User.ItemCount(expert.Reference),
					   null, new ExpertMenuItem.ExpertOptionsData(false, false, true, true, animationType == AnimationType.UPGRADE, true, true));

		for (int i = 0; i < subjectSliders.Count; i++) {
			subjectSliders[i].Initialize(expertModel, (Question.SubjectType)(i + 1));
		}
	}

	private void OnDoneAnimationEnter() {
		PlayStarAnimation(SetReadyToClose);
	}

	private void PlayStarAnimation(UnityAction onComplete) {
		// Unlock and legendary modes skip the star animation and become closable at once.
		if (animationType != AnimationType.UPGRADE) {
			onComplete.SafeInvoke();
			return;
		}
		var actionQueue = new ActionQueue();
		// After a 0.15 s pause, each subject slider runs in list order. The next one starts only
		// after the current one resumes the queue.
		actionQueue.EnqueueDelay(this, 0.15f);
		foreach(var subjectSlider in subjectSliders) {
			EnqueueStarAnimation(actionQueue, subjectSlider);
		}
		// Once every subject has run, the badge is set to the next level's total, replacing the
		// sum built up from the per-subject additions.
		actionQueue.EnqueueImmediateConsuming(() => SetExpertLevelStar(expert.GetTotalStars(nextLevel)));
		actionQueue.EnqueueImmediateConsuming(onComplete);
		actionQueue.Start();
	}

	private void EnqueueStarAnimation(ActionQueue actionQueue, View.ExpertSubjectDisplay subjectSlider) {
		actionQueue.Enqueue(resume => {
			// resume is attached to the lock's unlock, and two keys are handed out: one to the
			// slider's slide and one to the badge bump.
			var groupLock = new GroupLock();
			groupLock.OnUnlock += resume;

			var slideCompleted = groupLock.GetNewKey();
			var animationCompleted = groupLock.GetNewKey();

			int totalStarsSubject = subjectSlider.AnimateStarsToNextLevel(currentLevel, nextLevel, 0.25f, slideCompleted);
			// When a subject gains no stars, the badge key is used immediately so the lock is not
			// left waiting for a bump.
			if (totalStarsSubject > 0) {
				AnimateExpertTotalStars(totalStarsSubject, animationCompleted);
			} else {
				animationCompleted();
			}
		});
	}

	private void AnimateExpertTotalStars(int numStarsAdded, UnityAction onComplete) {
		var actionQueue = new ActionQueue();
		// The badge grows to 1.2x over 0.2 s, pauses 0.05 s, takes the new number, pauses 0.1 s,
		// then shrinks back over 0.2 s. For example, a badge at 7 with 2 stars added ends up
		// showing 9.
		actionQueue.Enqueue(resume => LeanTween.scale(externalLevelStar.LabelObject, Vector3.one * 1.2f, 0.2f).setEase(LeanTweenType.easeOutQuad).SetOnComplete(resume));
		actionQueue.EnqueueDelay(this, 0.05f);
		actionQueue.EnqueueImmediateConsuming(() => SetExpertLevelStar(totalStars + numStarsAdded));
		actionQueue.EnqueueDelay(this, 0.1f);
		actionQueue.Enqueue(resume => LeanTween.scale(externalLevelStar.LabelObject, Vector3.one, 0.2f).setEase(LeanTweenType.easeInQuad).SetOnComplete(resume));
		actionQueue.EnqueueImmediateConsuming(onComplete);
		actionQueue.Start();
	}

	/// <summary>
	/// Caches the value so AnimateExpertTotalStars can add to what is on screen.
	/// </summary>
	private void SetExpertLevelStar(int totalStars) {
		this.totalStars = totalStars;
		externalLevelStar.UpdateText(totalStars.ToString());
	}

	private void SetReadyToClose() {
		readyToClose = true;
		tapToContinueMessage.gameObject.SetActive(true);
	}

	private void OnViewClick() {
		if (readyToClose) {
			Close();
		}
	}

	private void OnShown()
	{
		// The same key and modal list are passed to Unregister in Close, so they must match.
		ModalHider.RegisterModalsToHide("expert_upgrade_view",
			ModalHider.MODALS_TO_HIDE_DURING_EXPERT_UPGRADE_VIEW);
	}

	private void Close() {
		// The callback runs after the view is hidden and before the modals are unregistered.
		gameObject.SetActive(false);
		onClose.SafeInvoke();

		ModalHider.Unregister("expert_upgrade_view",
			ModalHider.MODALS_TO_HIDE_DURING_EXPERT_UPGRADE_VIEW);
	}

	private void SetStageExpertsActive(bool show, List<Expert> stageExperts = null) {
		// When show is true, stageExperts must be non-null and have at least as many entries as
		// there are containers. When show is false, each container's instance is destroyed.
		for (var i = 0; i < stageExpertContainers.Count; i++) {
			stageExpertContainers[i].gameObject.SetActive(show);
			if (show) {
				stageExpertContainers[i].Instantiate<ExpertMenuItem>().Initialize(0, stageExperts[i],
					(int)Millionaire.Instance.User.ItemCount(stageExperts[i].Reference), null, new ExpertMenuItem.ExpertOptionsData(false, false, false, true, false, false, true));
			} else {
				stageExpertContainers[i].DestroyObject();
			}
		}
	}
}
