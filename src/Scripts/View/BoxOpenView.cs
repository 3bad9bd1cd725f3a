/*
 * Runs the gift box opening sequence. A box drops and opens, then releases its reward cards one
 * per screen tap, and finally shows a grid of flipped summary cards and any legendary expert
 * notifications before the next queued box. ShowBoxOpening loads the granted rewards and pops the
 * first box. OnViewClick then drives the State machine through card reveal, an optional bonus
 * card, the summary and ready-to-advance. When the queue runs out, a better-box streak bonus can
 * open a purchase modal whose result refills the queue; otherwise the view closes and calls the
 * caller's close callback. Initialize must run first, because it creates the card info and bonus
 * section that every later step uses.
 */
using Opencoding.CommandHandlerSystem;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Utilities;
using View;

public class BoxOpenView : MonoBehaviour {
	[SerializeField]
	private PrefabInstantiator rewardCardInfoInstantiator;
	[SerializeField]
	private PrefabInstantiator bonusCardSectionInstantiator;
	[SerializeField]
	private PrefabInstantiator boxContainer;
	[SerializeField]
	private JButton clickAnywhereButton;
	[SerializeField]
	private GameObject summaryRewardTransform;
	[SerializeField]
	private GridLayoutGroup summaryGridLayout;
	[SerializeField]
	private MultiPrefabInstantiator summaryRewardCardInstantiator;
	[SerializeField]
	private LegendaryExpertNotification legendaryExpertNotification;

	/// <summary>
	/// Input to ShowBoxOpening. StageReference is passed to each spawned Box, and OnClose is called
	/// once the view closes.
	/// </summary>
	public struct Data {
		public GrantedRewards GrantedRewards;
		public UnityAction OnClose;
		public string StageReference;

		public Data(GrantedRewards grantedRewards, string stageReference = null, UnityAction onClose = null) {
			GrantedRewards = grantedRewards;
			StageReference = stageReference;
			OnClose = onClose;
		}
	}

	public bool IsActive { get; private set; }
	private Data data;
	private RewardCardInfo rewardCardInfo;
	private BonusCardSection bonusCardSection;
	private GiftBoxAnimator boxAnimator;

	/// <summary>
	/// In REVEAL_CARDS a tap releases the next card, and in BONUS_AD_CARD a tap only finishes the
	/// bonus reveal. SUMMARY ignores taps, and in READY_TO_ADVANCE a tap moves to the next box.
	/// STREAK_BONUS makes the end of the drop animation open the purchase modal instead of opening
	/// the box.
	/// </summary>
	private enum State {
		REVEAL_CARDS,
		BONUS_AD_CARD,
		STREAK_BONUS,
		SUMMARY,
		READY_TO_ADVANCE
	}

	private State state;

	/// <summary>
	/// Boxes still to open, consumed one by one by GetNextQueuedBoxRewards. Its count also limits
	/// the bonus card offer to the last box.
	/// </summary>
	private GiftBoxRewards queuedRewards;
	private Model.GrantedItems rewards;
	private Model.GrantedItems bonusCardRewards;
	/// <summary>
	/// Merges the base and bonus item lists of the box and the bonus card, so that the summary and
	/// the expert notifications include the bonus card. With no bonus card it returns rewards
	/// itself.
	/// </summary>
	private Model.GrantedItems AllRewards {
		get {
			if (bonusCardRewards != null) {
				return new Model.GrantedItems(new Model.ItemAmounts(Gilbert.ConcatLists(rewards.BaseItemAmounts.AsItemAmountsList(), bonusCardRewards.BaseItemAmounts.AsItemAmountsList())),
											  Gilbert.ConcatLists(rewards.BonusItemAmounts, bonusCardRewards.BonusItemAmounts));
			}
			return rewards;
		}
	}
	private string giftBoxReference;
	/// <summary>
	/// currentRewardIndex counts the cards revealed from the current box and is reset to 0 by
	/// ResetBox. currentRewardCount is the card count still shown on the box.
	/// </summary>
	private int currentRewardIndex;
	private int currentRewardCount;
	/// <summary>
	/// Walks the base item keys of the current box and moves forward once per RevealACard call.
	/// </summary>
	private IEnumerator<string> enumerator;
	private UnityAction onClose;
	private UnityAction bonusCardRevealComplete;
	private List<RewardCard> summaryRewardCards;

	/// <summary>
	/// Both instantiated sections are reused for every box, and the tap button stays bound to
	/// OnViewClick for the life of the view.
	/// </summary>
	public void Initialize() {
		clickAnywhereButton.SetAction(OnViewClick);
		clickAnywhereButton.gameObject.SetActive(true);
		rewardCardInfo = rewardCardInfoInstantiator.Instantiate<RewardCardInfo>();
		bonusCardSection = bonusCardSectionInstantiator.Instantiate<BonusCardSection>();
	}

	public void ShowBoxOpening(Data data) {
		this.data = data;
		gameObject.SetActive(true);
		clickAnywhereButton.gameObject.SetActive(true);
		IsActive = true;

		this.data.GrantedRewards.PrepareForAnimations();
		queuedRewards = this.data.GrantedRewards.GiftBoxRewards;
		// This must run before ResetBox, because it sets giftBoxReference, which ResetBox uses to
		// build the box.
		GetNextQueuedBoxRewards();

		onClose = this.data.OnClose;
		ResetBox();
		boxAnimator.PlayBoxDropAnimation(OnBoxDropFinished);
	}

	/// <summary>
	/// Called when a drop animation ends. In STREAK_BONUS it offers the streak purchase, with
	/// OnBonusBoxPurchaseComplete for a purchase and CloseView for any other outcome.
	/// </summary>
	private void OnBoxDropFinished() {
		if (state == State.STREAK_BONUS) {
			var streakBonus = data.GrantedRewards.GiftBoxStreakBonus;
			var purchase = PurchaseStore.Get(streakBonus.IAPBoxReference);
			var giftBox = GiftBoxStore.Get(giftBoxReference);
			var maxUnlockedStageIndex = StageStore.GetMaxUnlockedStageIndex(Millionaire.Instance.User.Level);
			EventManager.Trigger(EventKeys.ShowBoxPurchase,
							new BoxPurchaseModal.Data(purchase,
							giftBox,
							maxUnlockedStageIndex,
							OnBonusBoxPurchaseComplete,
							CloseView), true);
		} else {
			PlayBoxOpenAnimation();
		}
	}

	private void PlayBoxOpenAnimation() {
		// Once the box is open, RevealACard shows the first card without waiting for a tap.
		boxAnimator.PlayBoxOpenAnimation(new GiftBoxAnimator.CardCountData(currentRewardCount, false), RevealACard);
	}

	private void PlayCardReleaseAnimation(GiftBoxAnimator.CardCountData cardCount) {
		boxAnimator.PlayCardReleaseAnimation(cardCount);
		SoundManager.PlaySound("Whoosh", 1f, 1f);
	}

	/// <summary>
	/// Replaces the granted rewards with the purchased ones and refills the queue. It opens the box
	/// straight away because CheckStreakBonus has already dropped it.
	/// </summary>
	private void OnBonusBoxPurchaseComplete(GrantedRewards grantedRewards) {
		data.GrantedRewards = grantedRewards;
		data.GrantedRewards.PrepareForAnimations();
		queuedRewards = grantedRewards.GiftBoxRewards;
		GetNextQueuedBoxRewards();
		PlayBoxOpenAnimation();
	}

	/// <summary>
	/// FirstKey is read before PopNext, so the reference matches the popped box. Clearing
	/// bonusCardRewards stops a previous box's bonus card from reaching AllRewards. For example,
	/// items with display amounts 3 and 2 give currentRewardCount 5.
	/// </summary>
	private void GetNextQueuedBoxRewards() {
		giftBoxReference = queuedRewards.FirstKey();
		rewards = queuedRewards.PopNext();
		bonusCardRewards = null;
		if (rewards != null) {
			state = State.REVEAL_CARDS;
			enumerator = rewards.BaseItemAmounts.Keys.GetEnumerator();
			currentRewardCount = rewards.Total.AsItemAmountsList().Sum(ia => ia.CardDisplayAmount);
		} else {
			CheckStreakBonus();
		}
	}

	/// <summary>
	/// Only a better_box bonus with a non-empty IAP reference is offered, and the box shown is the
	/// first output item of that IAP box. Otherwise the sequence ends here.
	/// </summary>
	private void CheckStreakBonus() {
		var streakBonus = data.GrantedRewards.GiftBoxStreakBonus;
		if (streakBonus != null && streakBonus.Type == Model.GiftBoxStreakBonus.BonusType.better_box && !string.IsNullOrEmpty(streakBonus.IAPBoxReference)) {
			giftBoxReference = streakBonus.IAPBox.Output[0].ItemReference;
			ResetBox();
			state = State.STREAK_BONUS;
			boxAnimator.PlayBoxDropAnimation(OnBoxDropFinished);
		} else {
			CloseView();
		}
	}

	/// <summary>
	/// Rebuilds the grid with one card per total item amount, each fitted to the grid cell size and
	/// shown without a bonus badge.
	/// </summary>
	private void FillSummaryCards(Model.GrantedItems grantedItems) {
		summaryRewardCardInstantiator.DestroyAllObjects();
		summaryRewardCards = new List<RewardCard>();
		foreach (Model.ItemAmount grantedItem in grantedItems.Total.AsItemAmountsList()) {
			string item = grantedItem.ItemReference;
			var rewardCard = summaryRewardCardInstantiator.InstantiateOneOfMany<RewardCard>();
			((RectTransform)rewardCard.transform).FitDimensions(summaryGridLayout.cellSize, true, true);
			rewardCard.InitializeCardInfo(item);
			rewardCard.SetNewCardCountText(grantedItem.Amount);
			rewardCard.ShowBonusBadge(false);
			summaryRewardCards.Add(rewardCard);
		}
	}

	/// <summary>
	/// Each call moves the enumerator and the index forward. While the index is at most the number
	/// of base items, the call shows that item's card; the call after that one leads to the bonus
	/// offer or the summary. With 2 items, calls 1 and 2 reveal cards, and call 3 ends the box. The
	/// count on the box drops from 5 to 2 to 0.
	/// </summary>
	private void RevealACard() {
		enumerator.MoveNext();
		currentRewardIndex++;
		if (currentRewardIndex <= rewards.BaseItemAmounts.Count) {
			var itemAmount = rewards.GetTotalItemAmount(enumerator.Current);
			if (!rewardCardInfo.gameObject.activeSelf) {
				rewardCardInfo.gameObject.SetActive(true);
			}
			currentRewardCount -= itemAmount.CardDisplayAmount;
			PlayCardReleaseAnimation(new GiftBoxAnimator.CardCountData(currentRewardCount, false));
			var reference = itemAmount.ItemReference;
			rewardCardInfo.PlayCardAnimation(Millionaire.Instance.User, reference, rewards.BaseItemAmounts.Amount(reference),
				rewards.GetTotalAmountOfItemDueToBonus(reference), data.GrantedRewards.GetLeftToAnimate(reference), false);
			// This is recorded after PlayCardAnimation, so GetLeftToAnimate was read before this
			// card's amount was counted.
			data.GrantedRewards.RecordAnimated(reference, itemAmount.Amount);
		} else {
			DisplayRewardedAdCardIfApplicable(DisplayResults);
		}
	}

	/// <summary>
	/// Card taps only count once rewardCardInfo reports ReadyToSkip, and ResetBox clears that flag.
	/// If nothing is left to pop, GetNextQueuedBoxRewards has already handled the streak bonus or
	/// closed the view, so no new drop starts.
	/// </summary>
	private void OnViewClick() {
		if (state == State.BONUS_AD_CARD && rewardCardInfo.ReadyToSkip) {
			bonusCardRevealComplete();
		} else if (state == State.REVEAL_CARDS && rewardCardInfo.ReadyToSkip) {
			RevealACard();
		} else if (state == State.READY_TO_ADVANCE) {
			GetNextQueuedBoxRewards();
			if (rewards != null) {
				ResetBox();
				boxAnimator.PlayBoxDropAnimation(OnBoxDropFinished);
			}
		}
	}

	/// <summary>
	/// Destroys the previous box, builds one for giftBoxReference and rebinds boxAnimator to it. It
	/// also hides the card info, the summary and the notification.
	/// </summary>
	private void ResetBox() {
		rewardCardInfo.gameObject.SetActive(false);
		rewardCardInfo.ResetReadyToSkip();
		boxContainer.DestroyObject();
		currentRewardIndex = 0;
		summaryRewardTransform.SetActive(false);
		legendaryExpertNotification.gameObject.SetActive(false);
		var box = boxContainer.Instantiate<Box>();
		box.Initialize(giftBoxReference, data.StageReference);
		boxAnimator = box.gameObject.GetComponent<GiftBoxAnimator>();
	}

	/// <summary>
	/// Refreshes the top bar before the close callback runs.
	/// </summary>
	private void CloseView() {
		gameObject.SetActive(false);
		IsActive = false;
		TopBar.UpdateValues(true);
		onClose.SafeInvoke();
	}

	/// <summary>
	/// The bonus card is offered only when all of these hold: this is the last box, the rewards
	/// list potential extra cards, the user can get one by ad or by hard currency, and the roll
	/// succeeds. Otherwise onComplete runs at once, and only the first potential card is ever used.
	/// </summary>
	private void DisplayRewardedAdCardIfApplicable(UnityAction onComplete) {
		if (queuedRewards.Count > 0) {
			onComplete();
			return;
		}

		var user = Millionaire.Instance.User;
		var eligibleForFreeAdCard = GiftboxExtraAdCardHelper.EligibleForBonusCardFromAd(user);
		var eligibleForSpendingCard = GiftboxExtraAdCardHelper.EligibleForBonusCardFromHardCurrencySpend(user);
		var hasAdditionalCards = rewards.AdditionalData != null && rewards.AdditionalData.PotentialExtraGiftBoxCards != null &&
								 rewards.AdditionalData.PotentialExtraGiftBoxCards.Count > 0;
		if (!hasAdditionalCards || (!eligibleForFreeAdCard && !eligibleForSpendingCard)) {
			onComplete();
			return;
		}

		var giftBox = GiftBoxStore.Get(giftBoxReference);

		if (!GiftboxExtraAdCardHelper.RollForExtraCard(giftBox)) {
			onComplete();
			return;
		}

		state = State.BONUS_AD_CARD;

		var adCost = giftBox.BonusCardHardCurrencyCost;
		var adCardRewards = rewards.AdditionalData.PotentialExtraGiftBoxCards.First();

		// Logs that the bonus card appeared, with fields read from the last gift box transaction.
		var transactionData = LoggingDataHelper.GetLastGiftBoxTransaction();
		MillionaireLogger.Instance.GiftBoxBonusCardAppear(giftBoxReference,
														  transactionData.Source,
														  transactionData.Data.SafeGetString("match_id"),
														  transactionData.Data.SafeGetString("box_id"),
														  transactionData.Data.SafeGetString("location"),
														  LoggingDataHelper.GetLastGiftBoxTransactionSourceEventClass(),
														  LoggingDataHelper.GetLastGiftBoxTransactionSourceEventReference());

		// This local shadows the data field. The section gets the hard currency purchase attempt,
		// the grant, the reveal and onComplete, which leads to DisplayResults.
		var data = new BonusCardSection.Data(eligibleForFreeAdCard,
											 eligibleForSpendingCard,
											 onAttemptFinished => GiftboxExtraAdCardHelper.AttemptToPurchaseBonusCardWithHardCurrency(adCost, onAttemptFinished),
											 hardCurrencyCost: adCost,
											 grantBonusCard: () => GrantBonusCards(adCardRewards),
											 revealBonusCard: RevealBonusCard,
											 onComplete: onComplete);

		// Disable progression while showing bonus card reward
		clickAnywhereButton.gameObject.SetActive(false);
		rewardCardInfo.gameObject.SetActive(false);

		bonusCardSection.Show(data);
		// Plays the release animation with a count of 0, because every regular card has already
		// left the box.
		PlayCardReleaseAnimation(new GiftBoxAnimator.CardCountData(0, true));
	}

	/// <summary>
	/// Keeps the granted items in the field so that AllRewards adds them to the summary.
	/// </summary>
	private GrantedRewards GrantBonusCards(Model.ItemsToGrant bonusCardRewards) {
		var grantedRewards = GiftboxExtraAdCardHelper.GrantBonusCard(bonusCardRewards);
		this.bonusCardRewards = grantedRewards.GrantedItems;
		return grantedRewards;
	}

	/// <summary>
	/// Shows the first base item of the bonus grant and turns tapping back on. onComplete is stored
	/// so that the next tap in BONUS_AD_CARD, once ReadyToSkip is set, calls it.
	/// </summary>
	private void RevealBonusCard(GrantedRewards grantedRewards, UnityAction onComplete) {
		var grantedItems = grantedRewards.GrantedItems;
		var adCardReference = grantedItems.BaseItemAmounts.Keys.AsList().First();
		if (!rewardCardInfo.gameObject.activeSelf) {
			rewardCardInfo.gameObject.SetActive(true);
		}
		clickAnywhereButton.gameObject.SetActive(true);
		rewardCardInfo.PlayCardAnimation(Millionaire.Instance.User,
										 adCardReference,
										 grantedItems.GetBaseItemAmount(adCardReference).Amount,
										 grantedItems.GetTotalAmountOfItemDueToBonus(adCardReference),
										 grantedItems.GetTotalAmount(adCardReference),
										 true);
		bonusCardRevealComplete = onComplete;
	}

	/// <summary>
	/// Flips the summary cards 0.1 seconds apart and then plays the expert notifications. Only
	/// after that does it enter READY_TO_ADVANCE, so taps during the summary do nothing.
	/// </summary>
	private void DisplayResults() {
		state = State.SUMMARY;

		boxAnimator.PlayBoxFinishedReleasingCardsAnimation();

		FillSummaryCards(AllRewards);
		rewardCardInfo.gameObject.SetActive(false);
		summaryRewardTransform.SetActive(true);
		clickAnywhereButton.gameObject.SetActive(true);

		var actionQueue = new ActionQueue();

		foreach (var card in summaryRewardCards) {
			actionQueue.EnqueueImmediateConsuming(() => card.PlayCardFlipAnimation());
			actionQueue.EnqueueDelay(this, 0.1f);
		}

		actionQueue.Enqueue(resume => ShowLegendaryExpertNotification(resume));
		actionQueue.EnqueueImmediateConsuming(() => state = State.READY_TO_ADVANCE);

		actionQueue.Start();
	}

	/// <summary>
	/// Picks the rewarded experts whose unlock stage has no legendary expert owned yet, one per
	/// distinct stage in reward order. Each notification waits for its resume callback. With no
	/// stages, a 0.7 second pause replaces the notifications.
	/// </summary>
	private void ShowLegendaryExpertNotification(UnityAction onComplete) {
		var earnedExpertItemAmounts = AllRewards.Total.AsItemAmountsList().FindAll(rewardAmount => ExpertStore.Get(rewardAmount.ItemReference) != null);
		var earnedExperts = earnedExpertItemAmounts.Map(itemAmount => ExpertStore.Get(itemAmount.ItemReference));
		var stageReferences = earnedExperts
			.FindAll(expert => !string.IsNullOrEmpty(expert.UnlockStageReference) && !PlayerExpertStore.HasLegendaryExpertForStage(expert.UnlockStageReference))
			.Map(expert => expert.UnlockStageReference)
			.DistinctPreservingOrder();
		var handler = new ActionQueue();
		if (stageReferences.Count <= 0) {
			handler.EnqueueDelay(this, .7f);
		} else {
			foreach (var stageReference in stageReferences) {
				handler.Enqueue(resume => {
					var legendaryExpert = ExpertStore.Find(expert => expert.Legendary && expert.UnlockStageReference == stageReference);
					legendaryExpertNotification.PlayAnimation(legendaryExpert, earnedExpertItemAmounts, resume);
				});
			}
		}
		handler.EnqueueImmediateConsuming(onComplete);
		handler.Start();
	}
}
