/*
 * Drives one tier row. Initialize sets its static look from a tier and flags, and the animate
 * methods tween single parts of it, each taking a callback so a caller's queue can wait on it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Model;
using View;

public class TargetBlasterTierListEntry : MonoBehaviour
{
	[SerializeField]
	private Animator highlightPulseAnimator = null;
	[SerializeField]
	private Text targetText = null;
	[SerializeField]
	private ItemAmountDisplay rewardDisplay = null;
	[SerializeField]
	private Image frame = null;
	[SerializeField]
	private GameObject highlight = null;
	[SerializeField]
	private GameObject darkOverlay = null;
	[SerializeField]
	private Image checkMark = null;
	[SerializeField]
	private Image target = null;
	[SerializeField]
	private GameObject missedTarget = null;
	[SerializeField]
	private GameObject avatarAnchor = null;
	[SerializeField]
	private TweenAnimator tweenAnimator = null;

	public GameObject AvatarAnchor { get { return avatarAnchor; } }

	public void Initialize(TargetBlasterTier tierData, bool complete, bool rewardClaimed, bool highlight, bool playPulseAnimation, Sprite frame)
	{
		targetText.text = tierData.Target.ToString();
		rewardDisplay.Initialize(tierData.Reward, null);
		this.frame.sprite = frame;
		// A null sprite hides the frame, through Unity's object-to-bool conversion.
		this.frame.gameObject.SetActive(frame);
		darkOverlay.SetActive(complete);
		target.gameObject.SetActive(complete);
		checkMark.gameObject.SetActive(rewardClaimed);
		this.highlight.SetActive(highlight);
		highlightPulseAnimator.enabled = playPulseAnimation;
	}

	public void AnimateHighlightStatus(bool highlighted, UnityAction onComplete = null)
	{
		// The highlight is switched on so the tween is visible either way; the completion callback
		// leaves it on only when highlighted.
		highlight.SetActive(true);
		tweenAnimator.PlayAnimationByName(
			highlighted ? "Highlight" : "Unhighlight",
			null,
			null,
			() => { onComplete.SafeInvoke(); highlight.SetActive(highlighted); }
		);

		// Highlighting a row that showed a miss also fades the miss marker out.
		if (missedTarget.activeSelf && highlighted)
		{
			tweenAnimator.PlayAnimationByName(
				"HideTargetMissed",
				null,
				null,
				() => { missedTarget.gameObject.SetActive(false); }
			);
		}
	}

	public void AnimateCompleteStatus(bool completed, UnityAction onComplete = null)
	{
		// As with the highlight, the overlay stays visible for the tween and is then set to its
		// final state.
		darkOverlay.SetActive(true);
		tweenAnimator.PlayAnimationByName(
			completed ? "Dim" : "UnDim", 
			null, 
			null, 
			() => { onComplete.SafeInvoke(); darkOverlay.SetActive(completed); }
		);

		// Completing a highlighted row also unhighlights it, without waiting for that tween.
		if (highlight.activeSelf && completed)
		{
			AnimateHighlightStatus(false);
		}
	}

	public void RewardGrantAnimation(GrantedRewards grantedRewards, UnityAction onComplete)
	{
		// Without granted rewards the step completes at once. Otherwise onComplete is handed to
		// the rewards view through the event, so the caller waits on that view rather than on the
		// checkmark tween.
		if (grantedRewards == null)
		{
			onComplete.Invoke();
			return;
		}
		EventManager.Trigger(EventKeys.ShowObtainRewardsView, new ObtainRewardsView.Data(grantedRewards, onComplete, currencyRectTransform: rewardDisplay.ItemRectTransform), true);
		checkMark.gameObject.SetActive(true);
		tweenAnimator.PlayAnimationByName("ShowRewardCheckmark");
	}

	public void AnimateTargetMissed(UnityAction onComplete)
	{
		missedTarget.gameObject.SetActive(true);
		tweenAnimator.PlayAnimationByName("ShowTargetMissed", null, null, onComplete);
	}

	public void ShowTargetAnimation(UnityAction onComplete)
	{
		target.gameObject.SetActive(true);
		tweenAnimator.PlayAnimationByName("ShowTarget", null, null, onComplete);
	}
}
