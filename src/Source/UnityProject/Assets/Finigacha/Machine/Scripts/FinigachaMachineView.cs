/*
 * Drives the main machine screen: themed backgrounds, the play button and its cost, the reward
 * picker that cycles through remaining items, the collection-complete graphic, the completion
 * reward and the scrolling list of featured capsules. UpdateView stores the remaining items that
 * idle cycling and the pull animation later read, so it must run before BeginIdleAnimations or
 * AnimatePullItem. SetUpThemedAssets must run before any update that reaches the
 * collection-complete state without a completion reward, because that path instantiates the stored
 * machine icon. A pull plays as one ActionQueue sequence that calls onComplete before the play
 * button pops back in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DeviceCowl;
using LoadingUtilities;
using Model;
using Utilities;
using View;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class FinigachaMachineView : MonoBehaviour, IFinigachaMachineView
{
	[Header("Themed Assets:")]
	[SerializeField] private PrefabInstantiator mainSectionBackgroundContainer = null;
	[SerializeField] private PrefabInstantiator topSectionBackgroundContainer = null;
	[SerializeField] private PrefabInstantiator bottomSectionBackgroundContainer = null;
	[SerializeField] private PrefabInstantiator rewardPickerBackgroundContainer = null;

	[Header("Reward Picker:")]
	[SerializeField] private GameObject rewardPickerContainer = null;
	[SerializeField] private ItemAmountDisplay rewardPickerItemDisplay = null;
	[SerializeField] private JButton playButton = null;
	[SerializeField] private PrefabInstantiator playButtonCostIconContainer = null;
	[SerializeField] private Text playButtonCostText = null;

	[Header("Collection Complete Graphic:")]
	[SerializeField] private GameObject collectionCompleteContainer = null;
	[SerializeField] private PrefabInstantiator collectionCompleteFinigachaIconContainer = null;
	[SerializeField] private PrefabInstantiator collectionCompleteItemIconContainer = null;

	[Header("Bottom Section:")]
	[SerializeField] private GameObject completionRewardContainer = null;
	[SerializeField] private ItemAmountDisplay completionRewardItemDisplay = null;
	[SerializeField] private GameObject completionRewardCheckmark = null;
	[SerializeField] private GameObject completionRewardStarburst = null;
	[SerializeField] private TintGroup completionRewardTintGroup = null;
	[SerializeField] private ScrollList featuredItemsList = null;
	[SerializeField] private ScrollRect featuredItemsListScrollRect = null;
	[SerializeField] private FinigachaNumItemsCollectedDisplay numItemsCollectedDisplay = null;


	/// <summary>
	/// Themed machine icon used by the collection-complete graphic; it stays null until
	/// SetUpThemedAssets runs.
	/// </summary>
	private GameObject machineIconObj = null;

	/// <summary>
	/// Last remaining-items sequence passed to UpdateView; idle cycling and AnimatePullItem each
	/// turn it into a list when they start.
	/// </summary>
	private IEnumerable<ItemAmountWithData> allRemainingItemsInMachine;
	/// <summary>
	/// Handles for the running idle cycle and its delayed start; CancelCyclingIdleRewardPicker
	/// stops both.
	/// </summary>
	private TweenCollection idleRewardCyclingTween;
	private Coroutine idleRewardCyclingSchedule;
	/// <summary>
	/// Item currently shown in the reward picker, used so a random pick does not repeat it; set to
	/// null on the first update.
	/// </summary>
	private ItemAmountWithData currentlyDisplayedReward;




	public void SetUpThemedAssets (Func<string, GameObject> getThemedAsset)
	{
		SetThemedAsset (mainSectionBackgroundContainer, getThemedAsset ("MainSectionBackground"));
		SetThemedAsset (topSectionBackgroundContainer, getThemedAsset ("TopSectionBackground"));
		SetThemedAsset (bottomSectionBackgroundContainer, getThemedAsset ("BottomSectionBackground"));
		SetThemedAsset (rewardPickerBackgroundContainer, getThemedAsset ("RewardPickerBackground"));
		machineIconObj = getThemedAsset ("MachineIconObject");
	}

	public void RegisterPullItemButtonAction (UnityAction pullItem)
	{
		playButton.SetAction (pullItem);
	}

	public void DisableInteractivity ()
	{
		SetButtonsAndScrollersInteractable (false);
	}

	/// <summary>
	/// On the first call, the play button pops in from zero scale and the controls are enabled only
	/// when that tween completes. Later calls enable the controls at once.
	/// </summary>
	public void EnableInteractivity (bool firstTime)
	{
		if (firstTime == true)
		{
			playButton.transform.localScale = Vector3.zero;
			playButton.gameObject.SetActive (true);

			LeanTweenHelper
			.PopIn (playButton.gameObject)
			.SetOnComplete (() =>
			{
				SetButtonsAndScrollersInteractable (true);
			});
		}
		else
		{
			SetButtonsAndScrollersInteractable (true);
		}
	}

	public void UpdateView (
		bool firstUpdate,
		ItemAmount cost,
		int numCapsulesRemaining,
		int numCapsulesTotal,
		IEnumerable<FinigachaCapsuleViewData> capsulesToVisualize,
		IEnumerable<ItemAmountWithData> allRemainingItemsInMachine,
		FinigachaCapsuleViewData? completionReward)
	{
		this.allRemainingItemsInMachine = allRemainingItemsInMachine;

		// NOTE(LOCNOTE): Play Button
		if (firstUpdate == true)
		{
			// The first update hides the button at zero scale so a later EnableInteractivity(true)
			// can pop it in.
			playButton.gameObject.SetActive (false);
			playButton.transform.localScale = Vector3.zero;
		}

        // The cost icon and text are refreshed only while capsules remain; once none remain, they
        // keep their last values.
        if (numCapsulesRemaining > 0)
        {
			SetUpPlayButtonCostDisplay (cost);
		}

		// NOTE(LOCNOTE): Top Section
		numItemsCollectedDisplay.Initialize (numCapsulesRemaining, numCapsulesTotal);
		SetUpRewardPickerContainerIfApplicable (firstUpdate, numCapsulesRemaining == 0, completionReward);
		SetUpCollectionCompleteDisplayIfApplicable (numCapsulesRemaining == 0, completionReward);
		SetUpCompletionRewardIfApplicable (firstUpdate, completionReward);

		// NOTE(LOCNOTE): Bottom Section
		if (firstUpdate == true)
		{
			// The featured list is built only on the first update. Later updates leave the
			// existing capsules in place, and AnimatePullItem animates the pulled one as claimed.
			SetUpFeaturedItemsList (capsulesToVisualize.ToList (), firstUpdate);
		}
	}

	/// <summary>
	/// The first start cycles at once; later starts wait 2.2 seconds. The coroutine handle is kept
	/// so a pull can cancel it.
	/// </summary>
	public void BeginIdleAnimations (bool firstTime)
	{
		// Cycle through rewards in the playRewardPicker
		idleRewardCyclingSchedule = this.Schedule (firstTime == true ? 0f : 2.2f, BeginCyclingIdleRewardPicker);
	}
	public void AnimatePullItem (FinigachaMachineManager.PullItemResult pullItemResult, UnityAction onComplete)
	{
		var remainingItemsList = allRemainingItemsInMachine.ToList ();
		// The picker reveals only the first granted item, wrapped as an ItemAmountWithData.
		var pulledItem = new ItemAmountWithData (pullItemResult.GrantedRewards.AllItemsGranted.AsItemAmountsList ().First ());

		// Get the featuredItem capsule.
		var correspondingCapsules = featuredItemsList.Items.FindAll (capsule =>
			capsule.GetComponent<FinigachaViewCapsule> ().CapsuleReference == pullItemResult.CapsuleReference
		);
		// The capsule is matched by CapsuleReference. If no match is found, the index stays -1 and
		// the scroll and claim steps below are skipped.
		var correspondingCapsuleIndex = -1;
		FinigachaViewCapsule correspondingCapsule = null;
		if (correspondingCapsules != null && correspondingCapsules.Count > 0)
		{
			correspondingCapsule = correspondingCapsules.First ().GetComponent<FinigachaViewCapsule> ();
			correspondingCapsuleIndex = featuredItemsList.Items.IndexOf (correspondingCapsule);
		}

		// Idle cycling is stopped before the sequence, so it cannot swap the picker's item during
		// the animation, and the picker is reset to full scale.
		CancelCyclingIdleRewardPicker ();

		var actionQueue = new ActionQueue ();
		// Pop out the playButton
		actionQueue.Enqueue (resume =>
		{
			LeanTweenHelper
				.PopOut (playButton.gameObject)
				.SetOnComplete (() =>
				{
					playButton.gameObject.SetActive (false);
					resume ();
				});
		});

		// With one item or none, the fast shuffle is skipped because there would be no different
		// item to show.
		if (remainingItemsList.Count > 1)
		{
			// Show a bunch of rewards going by super fast at first, and gradually slower and slower
			const int NUM_REWARDS_COUNTER_OFFSET = 30;
			const float PROGRESSION_CURVE = 6f;
			for (var i = 0; i < NUM_REWARDS_COUNTER_OFFSET; i++)
			{
				actionQueue.EnqueueImmediateConsuming (() => {
					SetRewardPickerToDisplayRandomRemainingReward (remainingItemsList);
				});
				// The delay for step i is 0.03 + 0.5 × (i/29)^6 seconds. For i = 0 it is 0.03 s,
				// for i = 15 about 0.04 s and for i = 29 it is 0.53 s, so the shuffle stays fast
				// for most steps and slows sharply at the end.
				actionQueue.EnqueueDelay (this, 0.03f + (Mathf.Pow (i, PROGRESSION_CURVE) / Mathf.Pow (NUM_REWARDS_COUNTER_OFFSET - 1, PROGRESSION_CURVE)) * 0.5f);
			}
		}

		// Display the correct reward now in reward picker.
		actionQueue.EnqueueImmediateConsuming (() => {
			// The last item shown is the real reward, which also sets currentlyDisplayedReward for
			// the next random pick.
			SetRewardPickerToDisplayReward (pulledItem);
		});
		actionQueue.EnqueueDelay (this, 0.4f);

		// Pop in reward picker.
		actionQueue.Enqueue (resume =>
		{
			LeanTweenHelper
				.PopIn (rewardPickerItemDisplay.gameObject.gameObject, 1.22f, 0.32f)
				.SetOnComplete (resume);

		});
		actionQueue.EnqueueDelay (this, 0.22f);

		// Show ObtainRewardsView
		actionQueue.Enqueue (resume =>
		{
			// The queue continues only when the obtain-rewards view invokes onClose.
			EventManager.Trigger (EventKeys.ShowObtainRewardsView, new ObtainRewardsView.Data (
				grantedRewards: pullItemResult.GrantedRewards,
				onClose: resume,
				currencyRectTransform: rewardPickerItemDisplay.ItemRectTransform));
		});
		actionQueue.EnqueueDelay (this, 0.1f);

		// Scroll featured capsule into view if it's not in view.
		if (correspondingCapsuleIndex >= 0 && correspondingCapsule != null)
		{
			// Scrolling comes first and the claim animation runs only after the scroll resumes the
			// queue, so the capsule is in view when it changes.
			actionQueue.Enqueue (resume =>
			{
				featuredItemsList.ScrollToItemOnFrameEnd (correspondingCapsuleIndex, 100f, 0.3f, resume);
			});

			actionQueue.Enqueue (resume =>
			{
				correspondingCapsule.AnimateBecomingClaimed (resume);
			});
		}
		actionQueue.EnqueueDelay (this, 0.26f);
		// onComplete runs 0.26 s after the capsule step and before the play button is reactivated.
		actionQueue.EnqueueImmediateConsuming (onComplete);
		actionQueue.EnqueueDelay (this, 0.16f);

		// Pop in the play button.
		actionQueue.EnqueueImmediateConsuming (() =>
		{
			// The button is reactivated and set to zero scale so the following pop-in starts from
			// nothing.
			playButton.gameObject.SetActive (true);
			playButton.gameObject.transform.localScale = Vector3.zero;
		});

		actionQueue.EnqueueImmediateConsuming (() =>
		{
			LeanTweenHelper.PopIn (playButton.gameObject, 1.15f, 0.24f);
		});

		actionQueue.Start ();
	}

	/// <summary>
	/// Only shows the claim modal; onComplete is handed to the modal instead of being called here.
	/// </summary>
	public void AnimateEarnCompletionReward (GrantedRewards grantedRewards, UnityAction onComplete)
	{
		string title = TranslationStore.Get ("item_claim_modal.title.finigacha_completion_reward");
		EventManager.Trigger (EventKeys.ShowItemClaimModal, new ItemClaimModal.Data (
            title: title,
            grantedRewards: grantedRewards,
            onComplete: onComplete));
	}








	private void SetUpPlayButtonCostDisplay (ItemAmount cost)
	{
		// Set the icon
		var iconContainerDescriptor = new ItemIconHelper.ContainerDescriptor (playButtonCostIconContainer);
		var iconDescriptor = new ItemIconHelper.IconDescriptor(cost);
		ItemIconHelper.Instance.SetIcon (iconContainerDescriptor, iconDescriptor, null);
		
		// Set the text
		playButtonCostText.text = TextFormatter.Cash (cost.Amount);
	}




	private void SetUpRewardPickerContainerIfApplicable (bool firstUpdate, bool allCapsulesPulled, FinigachaCapsuleViewData? completionReward)
	{
		// This section is only visible if there are capsules left to pull or if there's a completion reward left to claim.
		var shouldSetUpRewardPicker = allCapsulesPulled == false || (completionReward != null && completionReward.Value.Claimed == false);
		rewardPickerContainer.SetActive (shouldSetUpRewardPicker);
		if (shouldSetUpRewardPicker == false)
		{
			return;
		}

		// If there's nothing left in the reward picker, hide it (this only gets called if there's still a machine completion reward to claim).
		if (allCapsulesPulled == true)
		{
			CancelCyclingIdleRewardPicker ();
			rewardPickerItemDisplay.gameObject.SetActive (false);
			return;
		}
		else
		{
			rewardPickerItemDisplay.gameObject.SetActive (true);
		}

		// On first update set a random reward in the playRewardPicker
		if (firstUpdate == true)
		{
			// Clearing the displayed reward first means the no-repeat check in the random pick
			// excludes no item.
			currentlyDisplayedReward = null;
			SetRewardPickerToDisplayRandomRemainingReward (allRemainingItemsInMachine.ToList ());
		}
	}

	private void BeginCyclingIdleRewardPicker ()
	{
		// Any earlier cycle is cancelled first, so starting again does not leave an older cycle
		// running.
		CancelCyclingIdleRewardPicker ();
		CycleIdleRewardPicker ();
	}
	private void CycleIdleRewardPicker ()
	{
		// Each step works on a fresh list of the stored items. After the picker animation and a 2
		// s delay, the step repeats itself unless that list had one item or fewer.
		var allRemainingItemsInMachine = this.allRemainingItemsInMachine.ToList ();

		idleRewardCyclingTween = CycleRewardPicker (allRemainingItemsInMachine, 1.08f, 0.8f, 2f, () =>
		{
			if (allRemainingItemsInMachine.Count <= 1)
			{
				return;
			}
			CycleIdleRewardPicker ();
		});
	}

	private TweenCollection CycleRewardPicker (
		List<ItemAmountWithData> allRemainingItemsInMachine,
		float popScale,
		float animationTime,
		float delay,
		UnityAction onComplete)
	{
		// Runs the item swap inside the helper's pop-out and pop-in tween, adds the delay and
		// chains onComplete. The returned collection is what CancelCyclingIdleRewardPicker
		// cancels.
		return LeanTweenHelper
			.PopOutDoSomethingAndPopBackIn (rewardPickerItemDisplay.gameObject, popScale, animationTime, () =>
			{
				SetRewardPickerToDisplayRandomRemainingReward (allRemainingItemsInMachine);
			})
			.AddDelay (delay)
			.AddOnComplete (onComplete);
	}

	private void CancelCyclingIdleRewardPicker ()
	{
		if (idleRewardCyclingTween != null)
		{
			idleRewardCyclingTween.Cancel ();
		}

		if (idleRewardCyclingSchedule != null)
		{
			StopCoroutine (idleRewardCyclingSchedule);
		}

		// Scale is reset because a cancelled pop tween can leave the picker at a partial scale.
		rewardPickerItemDisplay.gameObject.transform.localScale = Vector3.one;
	}

	private void SetRewardPickerToDisplayRandomRemainingReward (List<ItemAmountWithData> itemsToChooseFrom)
	{
		if (itemsToChooseFrom == null || itemsToChooseFrom.IsEmpty ())
		{
			return;
		}

		// Pick one to show for the first one
		var rewardToShow = itemsToChooseFrom.PickOne ();
		// If every item is the same, just use that item every time
		var allTheSame = itemsToChooseFrom.FindAll (reward => reward == rewardToShow).Count == itemsToChooseFrom.Count;

		// If there are at least two things to pick from that aren't all the same, pick a different one every time
		if (itemsToChooseFrom.Count > 1 && !allTheSame)
		{
			// If the one we chose is the same as the one the playRewardPicker is currently displaying, pick a different value.
			while (rewardToShow == currentlyDisplayedReward)
			{
				// Re-picks until the item differs from the one on display. The count and
				// allTheSame checks keep this from looping forever; for example, with [A, A] the
				// loop is never entered.
				rewardToShow = itemsToChooseFrom.PickOne ();
			}
		}

		SetRewardPickerToDisplayReward (rewardToShow);
	}

	private void SetRewardPickerToDisplayReward (ItemAmountWithData item)
	{
		rewardPickerItemDisplay.Initialize (item, null, null, null, true);
		currentlyDisplayedReward = item;
	}






	private void SetUpCollectionCompleteDisplayIfApplicable (
		bool pickerIsEmpty,
		FinigachaCapsuleViewData? completionReward)
	{
		// Example: with no capsules left and a claimed reward, the graphic shows the reward's
		// icon; with no reward at all, it shows the themed machine icon.
		var pickerIsEmptyAndNoUnclaimedReward = pickerIsEmpty &&
			(completionReward == null ||
			 (completionReward != null && completionReward.Value.Claimed == true));

		collectionCompleteContainer.SetActive (pickerIsEmptyAndNoUnclaimedReward);
		if (pickerIsEmptyAndNoUnclaimedReward == false)
		{
			return;
		}

		// Set the icon
		collectionCompleteItemIconContainer.gameObject.SetActive (completionReward != null);
		collectionCompleteFinigachaIconContainer.gameObject.SetActive (completionReward == null);
		if (completionReward != null)
		{
			var containerDescriptor = new ItemIconHelper.ContainerDescriptor (collectionCompleteItemIconContainer);
			var iconDescriptor = new ItemIconHelper.IconDescriptor (completionReward.Value.Item);
			ItemIconHelper.Instance.SetIcon (containerDescriptor, iconDescriptor, null);
    }
		else
		{
			// The old icon is destroyed first so repeated updates do not stack icons;
			// machineIconObj comes from SetUpThemedAssets.
			collectionCompleteFinigachaIconContainer.DestroyObject ();
			collectionCompleteFinigachaIconContainer.Instantiate (machineIconObj);
		}
	}





	private void SetUpCompletionRewardIfApplicable (bool initialSetup, FinigachaCapsuleViewData? completionReward)
	{
		completionRewardContainer.SetActive (completionReward != null);
		if (completionReward == null)
		{
			return;
		}

		if (initialSetup == true)
		{
			// The reward item is set only on initial setup; later calls just refresh its claimed
			// look.
			completionRewardItemDisplay.Initialize (completionReward.Value.Item, null, null, null, true);
		}

		var completionRewardClaimed = completionReward.Value.Claimed;
		// Unclaimed shows the starburst and removes the tint; claimed shows the checkmark and
		// tints the group.
		completionRewardStarburst.SetActive (!completionRewardClaimed);
		completionRewardCheckmark.SetActive (completionRewardClaimed);

		if (completionRewardClaimed == true)
		{
			completionRewardTintGroup.Tint ();
		}
		else
		{
			completionRewardTintGroup.UnTint ();
		}
	}
	private void SetUpFeaturedItemsList (List<FinigachaCapsuleViewData> capsuleData, bool firstUpdate)
	{
		// Clearing first means rebuilding never duplicates capsules; each capsule is initialized
		// from its own datum, and the index is unused.
		featuredItemsList.Clear ();

		featuredItemsList.AddItemsAndInit<FinigachaViewCapsule, FinigachaCapsuleViewData> (
			capsuleData,
			(viewCapsule, capsuleDatum, i) =>
			{
				viewCapsule.Initialize (capsuleDatum);
			},
			true
		);
	}





	private void SetButtonsAndScrollersInteractable (bool interactable)
	{
		playButton.Interactable = interactable;
		// Only vertical scrolling is toggled, so the featured list is locked and unlocked together
		// with the play button.
		featuredItemsListScrollRect.vertical = interactable;
	}
	private void SetThemedAsset (PrefabInstantiator container, GameObject asset)
	{
		// The existing asset is destroyed before a new one is instantiated, so calling
		// SetUpThemedAssets again replaces the backgrounds.
		container.DestroyObject ();
		container.Instantiate (asset);
	}
}
