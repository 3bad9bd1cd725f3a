/*
 * Drives the themed collection-event panel: a non-interactive tiered slider shows the event's
 * tiers, and pending event points are moved onto it in an animated loop. Initialize builds the
 * slider from applied progress only. It also sizes the scroll content to the tier count and
 * optionally auto-opens the info modal. OpenWallet is then reached from OnShown or from that
 * modal's close callback, and it applies pending points through ApplyPointsForCycle. Each pass
 * runs the wallet show, add points, hide wallet and progress animations. The progress animation
 * pauses at every reached tier to play its reward. PostRewardFlow then either shows the completion
 * modal and refreshes for the next cycle, starts another wallet pass while unapplied progress
 * remains, or ends with AnimationsComplete.
 */
using UnityEngine;
using UnityEngine.UI;
using Model;
using View;
using Utilities;
using UnityEngine.Events;

public partial class ThemedEventPanel : EventListeningBehaviour, IEventPanel
{
	[SerializeField] private TweenAnimator tweenAnimator;
	[SerializeField] private Utilities.MultiPrefabInstantiator iconInstantiator;
	[SerializeField] private GameObject wallet;
	[SerializeField] private Text walletPointText;
	[SerializeField] private TieredSlider collectionMountain;
	[SerializeField] private ScrollRect scrollRect;
	[SerializeField] private RectTransform fill;
	[SerializeField] private ParticleSystem sparkles;
	[SerializeField] private PrefabInstantiator avatarInstantiator;
	[SerializeField] private Transform tierLinesTransform;
	[SerializeField] private RectTransform progressOverlay;

	/// <summary>
	/// Height given to each tier. It sets the scroll content height and the progress overlay's top
	/// offset once every tier is complete.
	/// </summary>
	[SerializeField] private float tierSpacing = 150;

	private CollectionEvent evnt;
	private Sprite pointIcon;
	private EventView view;
	/// <summary>
	/// True while the info modal that opened itself on first entry is up. It stops OnShown from
	/// opening the wallet, so the wallet flow starts from that modal's close callback instead.
	/// </summary>
	private bool infoAutoShowing;

	/// <summary>
	/// Holds results from repeated OpenWallet calls. The first call stores its result, and later
	/// calls merge into it through UpdateWithNewerResult.
	/// </summary>
	private CollectionEvent.ApplyPointsResultData? currentApplyPointsResultData;

	private UnityEngine.Events.UnityAction onIntroComplete;

	/// <summary>
	/// Write-only. It changes only the vertical normalized scroll and keeps x, so passing slider
	/// values makes the view follow progress.
	/// </summary>
	private float ScrollRectYPos
	{
		set
		{
			scrollRect.normalizedPosition = new Vector2(scrollRect.normalizedPosition.x, value);
		}
	}

	public void Initialize(IEvent evnt, EventView view, JButton infoButton, bool openedForFirstTime, UnityEngine.Events.UnityAction onIntroComplete)
	{
		// The event must be a CollectionEvent; any other type casts to null and the Icon read on
		// the next lines throws.
		this.evnt = evnt as CollectionEvent;
		this.view = view;
		this.onIntroComplete = onIntroComplete;
		pointIcon = this.evnt.Icon;
		// The content is resized before the slider is built and before the scroll position is
		// taken from the slider value.
		AdjustMountainSize();
		// The slider starts at applied progress only. Unapplied points are added later by
		// OpenWallet through the animated flow.
		collectionMountain.Initialize<ThemedEventTier>(
			this.evnt.Progress.AppliedProgress,
			this.evnt.RewardTiers.Length,
			this.evnt.Progress.CurrentTierLoop,
			InitializeTier,
			PositionTierLine);
		collectionMountain.Interactable = false;
		ScrollRectYPos = collectionMountain.SliderValue;
		// This covers an event that is already fully complete when the panel opens, by raising the
		// overlay straight away.
		CheckCompleted();

		var avatarPrefab = this.view.GetEventSpecificPrefab("avatar");
		var profile = avatarInstantiator.Instantiate<UserAvatarDisplay>(avatarPrefab);
		profile.InitializeForLocalUser(true);

		sparkles.DisableEmission();

		SetupInfo(infoButton, openedForFirstTime);
	}

	public void OnShown()
	{
		if (!infoAutoShowing)
		{
			// The wallet opening is deferred through OnFrameEnd rather than run immediately. When
			// the info modal is auto-showing, its onClose opens the wallet instead.
			this.OnFrameEnd(OpenWallet, 1);
		}
	}

	private void SetupInfo(JButton infoButton, bool openedForFirstTime)
	{
		infoButton.gameObject.SetActive(true);
		// The info button opens the modal with no close callback, so only the automatic
		// first-entry path continues into the wallet flow.
		infoButton.SetAction(EventManager.Action(EventKeys.ShowThemedEventInfoModal, new CollectionEventInfoModal.Data(evnt)));

		if (openedForFirstTime && SettingsStore.GetBool("trigger_collection_event_info_on_first_enter"))
		{
			infoAutoShowing = true;
			EventManager.Trigger(EventKeys.ShowThemedEventInfoModal, new CollectionEventInfoModal.Data(evnt, onClose: () =>
			{
				infoAutoShowing = false;
				OpenWallet();
			}));
		}
	}

	private void AdjustMountainSize()
	{
		// Example: 150 spacing with 10 tiers gives a content height of 1500. If the content was
		// 1200 and the fill 1100, the offset is 100 and the fill becomes 1400, which keeps the gap
		// between them.
		float newYsize = tierSpacing * evnt.RewardTiers.Length;

		float contentOffset = scrollRect.content.sizeDelta.y - fill.sizeDelta.y;
		scrollRect.content.sizeDelta = new Vector2(scrollRect.content.sizeDelta.x, newYsize);
		fill.sizeDelta = new Vector2(fill.sizeDelta.x, newYsize - contentOffset);
	}

	private void OpenWallet()
	{
		CollectionEvent.ApplyPointsResultData resultData = evnt.ApplyPointsForCycle(Millionaire.Instance.User);
		if (!currentApplyPointsResultData.HasValue)
		{
			currentApplyPointsResultData = resultData;
		}
		else
		{
			currentApplyPointsResultData = currentApplyPointsResultData.Value.UpdateWithNewerResult(resultData);
		}

		// The wallet shows the unapplied amount from before this application. A value of zero or
		// less hides the wallet and skips straight to AnimationsComplete.
		int walletAmount = resultData.InitialUnappliedProgress;
		wallet.SetActive(walletAmount > 0);

		if (walletAmount > 0)
		{
			// Input stays off while the wallet sequence plays.
			view.ToggleInput(false);
			walletPointText.text = TextFormatter.Commas(walletAmount);
			tweenAnimator.PlayAnimationByName("show_wallet", onComplete: () =>
			{
				TweenPointsFromWallet(resultData);
			});
		}
		else
		{
			AnimationsComplete();
		}
	}

	private void TweenPointsFromWallet(CollectionEvent.ApplyPointsResultData resultData)
	{
		// The text counts down from the unapplied amount by the points added. For example, 500
		// unapplied with 300 added tweens 500 to 200; what is left over is picked up by a later
		// wallet pass in PostRewardFlow.
		LeanTweenHelper.TweenCashWithComma(walletPointText,
			resultData.InitialUnappliedProgress, resultData.InitialUnappliedProgress - resultData.PtsAdded, 1);

		//Add a certain amount of icons to fly towards the progress bar
		var prefabToClone = view.GetEventSpecificPrefab("flying_object");
		// Ten flying icons are spawned before the add_points animation plays, and HideWallet
		// destroys them all.
		int itemsPerPool = 10;
		for (int i = 0; i < itemsPerPool; i++)
		{
			FlyingObject obj = iconInstantiator.InstantiateOneOfMany<FlyingObject>(prefabToClone);
			obj.SetSprite(evnt.Icon);
		}

		tweenAnimator.PlayAnimationByName("add_points", onComplete: () => { PostAddPoints(resultData); });
	}

	private void PostAddPoints(CollectionEvent.ApplyPointsResultData resultData)
	{
		HideWallet();
		AnimateProgress(resultData.FinalPts, resultData);
	}

	private void AnimateProgress(int progress, CollectionEvent.ApplyPointsResultData resultData)
	{
		// Sparkles run while the slider moves. OnTierReached turns them off at each tier and its
		// resume callback turns them back on.
		sparkles.EnableEmission();
		var mountain = collectionMountain;
		// The callbacks handle three things: the end of the whole animation, each reached tier
		// (the slider waits until resume is invoked) and each slider step, which drives the scroll
		// position.
		mountain.AnimateProgress<ThemedEventTier>(
			progress,
			1,
			() =>
			{
				AfterProgressAnimation(resultData);
			},
			(tier, resume) =>
			{
				OnTierReached(tier, resultData.GrantedRewards, resume);
			},
			sliderVal =>
			{
				ScrollRectYPos = sliderVal;
			});
	}

	private void HideWallet()
	{
		iconInstantiator.DestroyAllObjects();
		tweenAnimator.PlayAnimationByName("hide_wallet", onComplete: () => { wallet.SetActive(false); });
	}

	private void AfterProgressAnimation(CollectionEvent.ApplyPointsResultData resultData)
	{
		CheckCompleted();

		// we need to capture this _before_ we potentially tell the local player they've moved on to the next cycle
		ThemedEventTier lastCompletedTier = collectionMountain.GetLastCompletedTier(collectionMountain.Progress) as ThemedEventTier;

		GrantedRewards allGrantedRewards = resultData.GrantedRewards;
		// Gift-box rewards open the box view first; otherwise the post animations play. Both paths
		// continue into PostRewardFlow with the tier captured above.
		if (allGrantedRewards.GiftBoxRewards != null && allGrantedRewards.GiftBoxRewards.Count > 0)
		{
			EventManager.Trigger(EventKeys.ShowBoxOpenView, new BoxOpenView.Data(allGrantedRewards, onClose: () =>
			{
				PostRewardFlow(lastCompletedTier, resultData);
			}));
		}
		else
		{
			RewardAnimationSequenceHelper.PlayPostAnimations(() =>
			{
				PostRewardFlow(lastCompletedTier, resultData);
			});
		}
	}

	private void PostRewardFlow(ThemedEventTier lastCompletedTier, CollectionEvent.ApplyPointsResultData resultData)
	{
		sparkles.DisableEmission();

		// If the panel was deactivated during the animations, no completion modal or further
		// wallet pass is started.
		bool active = gameObject.activeInHierarchy;
		if (active && resultData.ReachedLastTier)
		{
			int cycle = lastCompletedTier.Cycle;
			// If the tier's cycle is behind the event's current loop, progress has already
			// wrapped. For example, tier cycle 2 with loop 3 means the slider is rebuilt for cycle
			// 3 after the modal closes.
			bool cycled = cycle < evnt.Progress.CurrentTierLoop;
			EventManager.Trigger(EventKeys.ShowCollectionEventCompletedModal, new CollectionEventCompletedModal.Data(evnt, cycle, onClose: () =>
			{
				if (cycled)
				{
					UpdateForNewCycleAndContinueAnimations(lastCompletedTier);
				}
				else
				{
					AnimationsComplete();
				}
			}));
		}
		else if (active && evnt.Progress.UnAppliedProgress > 0)
		{
			// Points that are still unapplied start another full wallet pass.
			OpenWallet();
		}
		else
		{
			AnimationsComplete();
		}
	}

	private void UpdateForNewCycleAndContinueAnimations(ThemedEventTier lastCompletedTier)
	{
		int curCycle = lastCompletedTier.Cycle;
		collectionMountain.Refresh<ThemedEventTier>(
			lastCompletedStepProgress: 0, // our progress values are _reset_ for each new cycle
			curCycle: curCycle + 1, // but the cycle index is _one greater_
			InitializeTier,
			PositionTierLine);
		// After the rebuild for the next cycle, the scroll is re-synced and the wallet reopens, so
		// each completed cycle loops back through OpenWallet.
		ScrollRectYPos = collectionMountain.SliderValue;

		OpenWallet();
	}

	/// <summary>
	/// The slider calls this for each tier. Requirements scale with the cycle. A reached tier whose
	/// repeat override came from this event's source shows that override instead of the normal
	/// reward, and only unreached tiers can be marked special.
	/// </summary>
	private void InitializeTier(ThemedEventTier tier, int index, int curCycle, int curProgress)
	{
		CollectionRewardTier rewardTier = evnt.RewardTiers[index];
		int scaledRequirements = rewardTier.GetScaledRequirements(curCycle);
		bool progressSufficient = scaledRequirements <= curProgress;
		ItemAmountWithData repeatOverride = rewardTier.GetRepeatRewardOverride(curCycle);
		bool isOwned = repeatOverride != null && progressSufficient && CosmeticItemSources.IsItemFromSource(repeatOverride.ItemReference, evnt.Reference);
		var reward = isOwned ? repeatOverride : rewardTier.GetReward(evnt, curCycle);
		bool showSpecialReward = !progressSufficient && evnt.RewardTiers[index].IsInterestingSpecialReward(evnt, curCycle);

		// This uses the event's first affected stage, so the event needs at least one.
		tier.Initialize(
			scaledRequirements,
			reward,
			evnt.AffectedStages[0].SpecificStageReference,
			pointIcon,
			evnt.Reference,
			curCycle,
			isSpecial: showSpecialReward,
			specialLinePrefab: view.GetEventSpecificPrefab("special_line"));
	}

	private void PositionTierLine(ThemedEventTier tier)
	{
		tier.SetLineParent(tierLinesTransform);
	}

	private void OnTierReached(ThemedEventTier tier, GrantedRewards allGrantedRewards, UnityAction resumeProgressAnimation)
	{
		// Passing false plays the pop animations instead of the quiet setup path.
		tier.SetCompletedState(false);
		sparkles.DisableEmission();

		UnityAction onComplete = () =>
		{
			resumeProgressAnimation.Invoke();
			sparkles.EnableEmission();
		};

		// Gift-box rewards resume after a 0.5 delay through Schedule. Other rewards resume through
		// onComplete directly.
		RewardAnimationSequenceHelper.AnimateReward(tier.Reward.ItemAmount, allGrantedRewards, tier.RewardTransform, onComplete, giftBoxAnim: () =>
		{
			this.Schedule(0.5f, onComplete);
		});
	}

	private void CheckCompleted()
	{
		// Every tier counts as complete when applied progress reaches the slider's total. The
		// overlay's top edge then moves up by one tier spacing.
		var allTiersComplete = evnt.Progress.AppliedProgress >= collectionMountain.TotalProgress;
		if (allTiersComplete)
		{
			progressOverlay.offsetMax = new Vector2(progressOverlay.offsetMax.x, tierSpacing);
		}
	}

	private void SendEnteredEventRoomLog(CollectionEvent.ApplyPointsResultData applyPointsResultData)
	{
		// The time field reports the final cycle plus one.
		var eventEnterLoggingData = new EventData()
			.SetEventClass(evnt.GetLoggingClass())
			.SetTier(applyPointsResultData.Bucket)
			.SetRewardTier(applyPointsResultData.RewardTier)
			.SetEventReference(evnt.GetLoggingReference())
			.SetPointsEarned(applyPointsResultData.FinalPts)
			.SetQuantity(applyPointsResultData.PtsToNextTier)
			.SetLocation(view.LocationOpenedFrom)
			.SetTime(applyPointsResultData.FinalCycle + 1);
		MillionaireLogger.Instance.UIEvent("themed_event_enter", eventEnterLoggingData);
	}

	private void SendAddedCollectionPtsLogIfApplicable(CollectionEvent.ApplyPointsResultData applyPointsResultData)
	{
		// A pass that added no points logs no transaction.
		if (applyPointsResultData.PtsAdded <= 0)
		{
			return;
		}
		var adLogTransaction = new TransactionData("event_add_pts", evnt.GetLoggingReference());
		adLogTransaction.Data
			.SetEventClass(evnt.GetLoggingClass())
			.SetTier(applyPointsResultData.Bucket)
			.SetRewardTier(applyPointsResultData.RewardTier)
			.SetTime(applyPointsResultData.FinalCycle + 1);
		// The points added are logged as a negative amount of the collection point and a positive
		// amount gained.
		MillionaireLogger.Instance.Transaction(evnt.CollectionPointReference, -applyPointsResultData.PtsAdded, applyPointsResultData.PtsAdded, data: adLogTransaction);
	}
}
