/*
 * Shows one tier of the themed event slider. The panel's InitializeTier calls Initialize to set
 * the requirement, reward, icon, cycle and special marker. SetCompletedState then marks the tier
 * done, in one of two ways. During slider setup it works quietly, swapping in the item actually
 * granted and hiding the point icon. When the tier is reached during progress, it plays pop
 * animations instead.
 */
using UnityEngine;
using UnityEngine.UI;
using Utilities;
using Model;

public class ThemedEventTier : TieredSliderTier
{
	private const float POP_TIME = 0.3f;
	private const float POP_SCALE = 1.3f;

	[SerializeField] private PrefabInstantiator specialLineInstantiator;
	[SerializeField] private ItemAmountDisplay rewardDisplay;
	[SerializeField] private Image checkMark;
	[SerializeField] private Image pointIcon;
	[SerializeField] private Text pointsText;
	[SerializeField] private Transform line;
	[SerializeField] private GameObject rewardSpecialEffect;

	/// <summary>
	/// This is the loop index the tier was built for. The panel compares it with the event's
	/// current loop to detect a wrap.
	/// </summary>
	public int Cycle { get; private set; }
	/// <summary>
	/// The reward is read back from the display, so after a completion swap it reflects the granted
	/// item rather than the initial reward.
	/// </summary>
	public ItemAmountWithData Reward
	{
		get
		{
			return rewardDisplay.DisplayedAmount;
		}
	}
	public RectTransform RewardTransform
	{
		get
		{
			return rewardDisplay.ItemRectTransform;
		}
	}

	private ItemAmountWithData reward;
	private string eventReference;

	public void Initialize(int progress, ItemAmountWithData reward, string stageReference, Sprite icon, string eventReference, int cycle, bool isSpecial, GameObject specialLinePrefab)
	{
		this.reward = reward;
		this.ProgressValue = progress;
		rewardDisplay.Initialize(reward, stageReference: stageReference);
		checkMark.gameObject.SetActive(false);
		pointIcon.transform.localScale = Vector3.one;
		pointIcon.gameObject.SetActive(true);
		pointsText.text = progress.ToString();
		pointIcon.sprite = icon;
		this.eventReference = eventReference;
		Cycle = cycle;
		rewardSpecialEffect.SetActive(isSpecial);

		// Any earlier special line is removed first, so rebuilding tiers for a new cycle does not
		// stack lines.
		specialLineInstantiator.DestroyObject();
		if (isSpecial)
		{
			specialLineInstantiator.Instantiate<Transform>(specialLinePrefab);
		}
	}

	public override void SetCompletedState(bool initializingSlider = false)
	{
		checkMark.gameObject.SetActive(true);
		rewardSpecialEffect.SetActive(false);
		specialLineInstantiator.DestroyObject();

		// Since we're in here for the first time
		if (initializingSlider)
		{
			// The display is re-initialized only when the source lookup returns a different item
			// object from the one already shown.
			ItemAmount derivedFromSource = CosmeticItemSources.GrantedItemFromSource(reward, eventReference);
			if (!ReferenceEquals(derivedFromSource, reward.ItemAmount)) // if they're not just the same ref
			{
				rewardDisplay.Initialize(derivedFromSource);
			}
		}

		if (initializingSlider)
		{
			pointIcon.gameObject.SetActive(false);
		}
		else
		{
			LeanTweenHelper.PopAndFadeInImage(new ImageOrCanvasGroup(checkMark), POP_SCALE, POP_TIME);
			LeanTweenHelper.PopOut(pointIcon.gameObject, POP_SCALE, POP_TIME);
		}
	}

	public void SetLineParent(Transform transform)
	{
		line.SetParent(transform);
	}
}
