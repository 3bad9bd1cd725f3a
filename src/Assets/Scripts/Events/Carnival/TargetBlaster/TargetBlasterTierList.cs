/*
 * Shows a scrolling ladder of event tiers around the player's current tier, with the local user's
 * avatar placed on that tier's anchor, and replays the outcome of a round. Initialize must run
 * first: it stores the optional results, picks the window of tiers, builds one entry per tier and
 * records where the window starts so tier indices map to list positions. The animation methods
 * then chain entry animations through an ActionQueue, each step resuming the next.
 */
using Model;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Utilities;

public class TargetBlasterTierList : MonoBehaviour
{
	[SerializeField]
	private ScrollList tierList = null;
	[SerializeField]
	PrefabInstantiator avatarInstantiator = null;
	[SerializeField]
	private SpriteDictionary tierFrameSprites = null;
	[SerializeField]
	private TweenAnimator tweenAnimator = null;
	
	/// <summary>
	/// Half this panel's height in pixels. It is used as the scroll offset so the current tier
	/// lands mid-view.
	/// </summary>
	private int MidPoint
	{
		get { return (int)((transform as RectTransform).rect.height / 2f); }
	}

	private UserAvatarDisplay avatar;

	private TargetBlasterHelper.ResultsData resultsData;
	private int currentTierIndex;
	private int firstTierIndexInList;
	
	public void Initialize(FlashEvent evnt, TargetBlasterHelper.ResultsData? resultsData = null, 
		int maxNumTiersBelow = int.MaxValue, int maxNumTiersAbove = int.MaxValue)
	{
		if (resultsData != null)
		{
			this.resultsData = resultsData.Value;
		}

		// Replacing the int.MaxValue defaults with the tier count keeps currentTierIndex +
		// maxNumTiersAbove from overflowing below.
		if (maxNumTiersAbove == int.MaxValue)
		{
			maxNumTiersAbove = evnt.TargetBlasterTiers.Length;
		}

		if (maxNumTiersBelow == int.MaxValue)
		{
			maxNumTiersBelow = evnt.TargetBlasterTiers.Length;
		}

		avatar = avatarInstantiator.Instantiate<UserAvatarDisplay>();
		avatar.InitializeForLocalUser(false);

		// With results, tiers are drawn as they were before the round (OldTierIndex) so the
		// animations can move them forward. Rewards count as claimed up to NewTierIndex only when
		// rewards were granted.
		currentTierIndex = resultsData != null ? resultsData.Value.OldTierIndex : TargetBlasterHelper.GetCurrentTierIndex(evnt);
		int firstUnclaimedRewardIndex = resultsData != null && resultsData.Value.GrantedRewards != null ? resultsData.Value.NewTierIndex : TargetBlasterHelper.FirstUnclaimedRewardIndex(evnt);
		// This is the window of tiers to show, clamped to the array. With 10 tiers, current 5, 2
		// below and 3 above, it spans tiers 3 to 8, six entries.
		int firstUnclaimed = Mathf.Max(0, currentTierIndex - maxNumTiersBelow);
		int lastUnclaimed = Mathf.Min(evnt.TargetBlasterTiers.Length - 1, currentTierIndex + maxNumTiersAbove);

		TargetBlasterTier[] tiers = evnt.TargetBlasterTiers.GetRange(firstUnclaimed, (lastUnclaimed - firstUnclaimed) + 1);

		tierList.AddItemsAndInit<TargetBlasterTierListEntry, TargetBlasterTier>(tiers.AsList(),
			(TargetBlasterTierListEntry item, TargetBlasterTier data, int index) => {
				SetupTier(item, data, index + firstUnclaimed, currentTierIndex, firstUnclaimedRewardIndex, evnt.TargetBlasterTiers.Length);
			},
			reuse: true);

		firstTierIndexInList = firstUnclaimed;
		
		TargetBlasterTierListEntry tierEntry = tierList.GetItemAtIndex<TargetBlasterTierListEntry>(ConvertTierIndexToIndexInScrollList(currentTierIndex));
		SetAvatarAtTier(tierEntry);
	}

	public void PlaySaveTierAnimation(UnityAction onComplete)
	{
		tierList.GetItemAtIndex<TargetBlasterTierListEntry>(ConvertTierIndexToIndexInScrollList(resultsData.OldTierIndex)).AnimateHighlightStatus(true, onComplete);
	}

	public void PlayResultsAnimation(UnityAction onComplete = null)
	{
		ActionQueue queue = new ActionQueue();

		if (resultsData.Won)
		{
			PlayAdvanceAnimation(queue);
		}
		else
		{
			PlayLossAnimation(queue);
		}

		queue.EnqueueImmediateConsuming(() => { onComplete.SafeInvoke(); });
		queue.Start();
	}

	/// <summary>
	/// An entry is complete below the current tier, has its reward claimed below
	/// firstUnclaimedRewardIndex, and is highlighted at the current tier.
	/// </summary>
	private void SetupTier(TargetBlasterTierListEntry entry, TargetBlasterTier tierData, int entryIdx, int currentTier, int firstUnclaimedRewardIndex, int tierCount)
	{
		bool complete = entryIdx < currentTier;
		bool rewardClaimed = entryIdx < firstUnclaimedRewardIndex;
		bool highlight = entryIdx == currentTier;
		// tierCount - entryIdx counts from the top. With 10 tiers, tier 9 gives 1 (gold), tier 8
		// silver, tier 7 bronze, and the rest get no frame.
		entry.Initialize(tierData, complete, rewardClaimed, highlight, true, GetFrameSprite(tierCount - entryIdx));
		entry.transform.SetAsFirstSibling();
		if (entryIdx == currentTier)
		{
			SetAvatarAtTier(entry);
		}
	}

	/// <summary>
	/// On a win the old tier dims and loses its highlight, shows its target and plays the reward
	/// grant. Only if the tier rose does the new tier light up while the avatar tweens to its
	/// anchor and is then reparented there.
	/// </summary>
	private void PlayAdvanceAnimation(ActionQueue queue)
	{
		TargetBlasterTierListEntry currentTier = tierList.GetItemAtIndex<TargetBlasterTierListEntry>(ConvertTierIndexToIndexInScrollList(resultsData.OldTierIndex));

		queue.Enqueue((resume) => { currentTier.AnimateCompleteStatus(true, resume); });
		queue.Enqueue(currentTier.ShowTargetAnimation);
		queue.Enqueue((resume) => { currentTier.RewardGrantAnimation(resultsData.GrantedRewards, resume); });
		if (resultsData.NewTierIndex > resultsData.OldTierIndex)
		{
			queue.Enqueue((resume) => {
				TargetBlasterTierListEntry newTier = tierList.GetItemAtIndex<TargetBlasterTierListEntry>(ConvertTierIndexToIndexInScrollList(resultsData.NewTierIndex));
				newTier.AnimateHighlightStatus(true);
				tweenAnimator.PlayAnimationByName("MoveAvatarToTier", null, newTier.AvatarAnchor, () => { SetAvatarAtTier(newTier); resume(); });
			});
		}
	}

	private void PlayLossAnimation(ActionQueue queue)
	{
		TargetBlasterTierListEntry currentTier = tierList.GetItemAtIndex<TargetBlasterTierListEntry>(ConvertTierIndexToIndexInScrollList(resultsData.OldTierIndex));

		if (resultsData.NewTierIndex < resultsData.OldTierIndex)
		{
			queue.Enqueue((resume) => { currentTier.AnimateHighlightStatus(false, resume); });
		}
		queue.Enqueue((resume) => { currentTier.AnimateTargetMissed(resume); });
	}

	private Sprite GetFrameSprite(int indexFromTop)
	{
		switch (indexFromTop)
		{
			case 1:
				return tierFrameSprites.Get("gold");
			case 2:
				return tierFrameSprites.Get("silver");
			case 3:
				return tierFrameSprites.Get("bronze");
			default:
				return null;
		}
	}

	private void SetAvatarAtTier(TargetBlasterTierListEntry tierEntry)
	{
		avatarInstantiator.transform.SetParent(tierEntry.AvatarAnchor.transform);
		avatarInstantiator.transform.localPosition = Vector3.zero;
	}

	/// <summary>
	/// This is valid only for tiers inside the window built by Initialize; for example, tier 5 with
	/// the window starting at 3 is list item 2.
	/// </summary>
	private int ConvertTierIndexToIndexInScrollList(int tierIndex)
	{
		return tierIndex - firstTierIndexInList;
	}

	private void OnEnable()
	{
		// Deferred to frame end, this scrolls the current tier's entry to the panel's midpoint
		// each time the panel is enabled.
		this.OnFrameEnd(() => {
			tierList.ScrollToItemOnFrameEnd(ConvertTierIndexToIndexInScrollList(currentTierIndex), MidPoint);
		});
	}
}
