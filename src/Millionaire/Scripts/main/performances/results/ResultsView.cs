using System.Collections.Generic;
using System.Linq;
using Model;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Utilities;
using View;

// The results screen after a game: what was won (cash, coins, XP, event points) with the players' avatars and the rewarded ad
// bonuses, then, in turn, the gift box flying into its cell, the gift box upgrade offer, the level up, the leagues rank change, the
// mode's own results actions, the LTO and the mini store queued at the game's end. When all that is done the player may play again
// or return to the lobby.
public class ResultsView : MonoBehaviour
{
	public struct AnimationInfo
	{
		public readonly bool CanPlayAgain;
		public readonly bool CanOpenBox;
		public readonly bool CanUpgradeGiftbox;
		public readonly UnityAction<UnityAction> TriggerLTO;

		public AnimationInfo(bool canPlayAgain, bool canOpenBox, bool canUpgradeGiftbox, UnityAction<UnityAction> triggerLTO)
		{
			CanPlayAgain = canPlayAgain;
			CanOpenBox = canOpenBox;
			CanUpgradeGiftbox = canUpgradeGiftbox;
			TriggerLTO = triggerLTO;
		}
	}

	private const float BONUS_COUNT_TIME = 1f;

	[SerializeField] private Text cashText;
	[SerializeField] private Text softCurrencyText;
	[SerializeField] private Text xpText;
	[SerializeField] private Text eventPointsText;
	[SerializeField] private ResultsRewardsLayoutManager rewardsLayout;
	[SerializeField] private ResultsAvatar playerAvatar;
	[SerializeField] private ResultsAvatar opponentAvatar;
	[SerializeField] private PrefabInstantiator rewardBoxInstantiator;
	[SerializeField] private GiftBoxCellContainer giftBoxCells;
	[SerializeField] private GameObject giftBoxCellsFullMessage;
	[SerializeField] private RewardedAdButton coinsAdButton;
	[SerializeField] private RewardedAdButton xpAdButton;
	[SerializeField] private RewardedAdButton eventPointsAdButton;
	[SerializeField] private JButton playAgainButton;
	[SerializeField] private Text playAgainCostText;
	[SerializeField] private JButton lobbyButton;

	private ResultsData data;
	private bool canOpenBox;
	private bool giftBoxFound;
	private Dictionary<string, int> shownAmounts;

	public bool AnimationsComplete { get; private set; }

	// giftBoxFound: a gift box was won while every cell was full; it waits on screen for a cell.
	public void Initialize(ResultsData resultsData, ItemAmounts playAgainCost, AnimationInfo info, string playAgainLabel, bool giftBoxFound,
		List<Model.GiftBoxCell> cells, string location, UnityAction<string> onAdViewed)
	{
		data = resultsData;
		canOpenBox = info.CanOpenBox;
		shownAmounts = new Dictionary<string, int>
		{
			{ AdPlacement.RESULTS_BONUS_COINS, resultsData.TotalSoftCurrency },
			{ AdPlacement.RESULTS_BONUS_XP, resultsData.TotalXP },
			{ AdPlacement.RESULTS_BONUS_EVENT_POINTS, resultsData.CollectionEventPoints }
		};

		cashText.text = TextFormatter.Cash(resultsData.FinalTierCash);
		AmountText(AdPlacement.RESULTS_BONUS_COINS).text = TextFormatter.Commas(resultsData.TotalSoftCurrency);
		AmountText(AdPlacement.RESULTS_BONUS_XP).text = TextFormatter.Commas(resultsData.TotalXP);
		AmountText(AdPlacement.RESULTS_BONUS_EVENT_POINTS).text = TextFormatter.Commas(resultsData.CollectionEventPoints);
		rewardsLayout.Initialize(resultsData.PlayerRewards.ContainsGiftBox, resultsData.TotalSoftCurrency > 0, resultsData.TotalXP > 0,
			resultsData.ActiveCollectionEvent != null);

		playerAvatar.InitializeForLocalUser(resultsData.Won, resultsData.Won, true);
		opponentAvatar.InitializeForOpponent(resultsData.OpponentData, resultsData.Lost, true);

		coinsAdButton.Initialize(AdPlacement.RESULTS_BONUS_COINS, location, () => onAdViewed(AdPlacement.RESULTS_BONUS_COINS));
		xpAdButton.Initialize(AdPlacement.RESULTS_BONUS_XP, location, () => onAdViewed(AdPlacement.RESULTS_BONUS_XP));
		eventPointsAdButton.Initialize(AdPlacement.RESULTS_BONUS_EVENT_POINTS, location, () => onAdViewed(AdPlacement.RESULTS_BONUS_EVENT_POINTS));
		eventPointsAdButton.ForceHidden = resultsData.ActiveCollectionEvent == null;

		playAgainButton.SetLabel(playAgainLabel);
		playAgainCostText.text = playAgainCost.Count == 0 ? string.Empty : TextFormatter.Commas(playAgainCost.Values.First());
		playAgainButton.SetAction(() => EventManager.Trigger(EventKeys.PlayAgain));
		lobbyButton.SetAction(() => EventManager.Trigger(EventKeys.ReturnToLobby));

		ReinitializeGiftBoxCells(giftBoxFound, cells);
		Play(info, true);
	}

	public void Show()
	{
		gameObject.SetActive(true);
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}

	// After the waiting gift box got a cell: it flies there, then the screen ends again.
	public void RepeatGiftBoxAnim(AnimationInfo info)
	{
		Play(info, false);
	}

	public void ReinitializeGiftBoxCells(bool giftBoxFound, List<Model.GiftBoxCell> cells)
	{
		this.giftBoxFound = giftBoxFound;
		giftBoxCellsFullMessage.SetActive(giftBoxFound);
		giftBoxCells.Initialize(cells, canOpenBox);
	}

	// The gift box won was upgraded and opened: it no longer waits on screen.
	public void OnGiftboxUpgraded()
	{
		giftBoxFound = false;
		giftBoxCellsFullMessage.SetActive(false);
		rewardBoxInstantiator.DestroyObject();
	}

	// Counts the bonus a rewarded ad gave onto its amount; that ad is done for this screen.
	public void ShowAdMultiplierAnim(string placement, int bonusGained)
	{
		int shown = shownAmounts[placement];
		shownAmounts[placement] = shown + bonusGained;
		LeanTweenHelper.TweenCount(AmountText(placement), shown, shown + bonusGained, BONUS_COUNT_TIME, count => TextFormatter.Commas((int)count));
		AdButton(placement).ForceHidden = true;
	}

	private void Play(AnimationInfo info, bool firstTime)
	{
		AnimationsComplete = false;
		playAgainButton.SetActive(false);
		lobbyButton.SetActive(false);

		var queue = new ActionQueue();
		queue.Enqueue(PlayGiftBoxAnim);
		queue.Enqueue(ShowGiftboxUpgradeModal, () => info.CanUpgradeGiftbox);
		if (firstTime)
		{
			queue.Enqueue(resume => EventManager.Trigger(EventKeys.ShowLevelUpModal, new LevelUpModal.Data(resume, Millionaire.Instance.User.Level)),
				() => data.JustLevelled);
			queue.Enqueue(resume => EventManager.Trigger(EventKeys.ShowResultsLeaguesView, resume));
			foreach (IResultsAction action in data.GetAdditionalActionsSortedByPriority())
			{
				queue.Enqueue(action.Play);
			}
		}
		queue.Enqueue(info.TriggerLTO);
		if (firstTime)
		{
			queue.Enqueue(ShowQueuedMiniStore, () => data.QueuedMiniStoreDataAtGameEnd != null);
		}
		queue.EnqueueImmediateConsuming(() =>
		{
			AnimationsComplete = true;
			playAgainButton.SetActive(info.CanPlayAgain);
			lobbyButton.SetActive(true);
		});
		queue.Start();
	}

	// The gift box won flies into the cell it was put in; with every cell full it waits on screen.
	private void PlayGiftBoxAnim(UnityAction resume)
	{
		if (!data.PlayerRewards.ContainsGiftBox)
		{
			resume();
			return;
		}

		View.GiftBoxCell cell = giftBoxFound ? null : giftBoxCells.Cells.Find(c => c.JustRewarded);
		rewardBoxInstantiator.Instantiate<Box>().Initialize(data.PlayerRewards.GiftBoxReference, data.Stage.Reference);
		if (cell == null)
		{
			resume();
			return;
		}

		cell.StartRewardAnimation((RectTransform)rewardBoxInstantiator.transform, () =>
		{
			rewardBoxInstantiator.DestroyObject();
			resume();
		});
	}

	private void ShowGiftboxUpgradeModal(UnityAction resume)
	{
		View.GiftBoxCell cell = giftBoxCells.Cells.Find(c => c.JustRewarded);
		var upgradeData = new GiftboxUpgradeModal.Data(data.PlayerRewards.GiftBoxReference, cell == null ? null : cell.CellModel, data.Stage.Reference,
			data.ActiveCollectionEvent, MillionaireLogger.Instance.MatchId, "results", resume);
		EventManager.Trigger(EventKeys.ShowGiftboxUpgradeModal, upgradeData);
	}

	private void ShowQueuedMiniStore(UnityAction resume)
	{
		MiniStoreData miniStoreData = data.QueuedMiniStoreDataAtGameEnd;
		miniStoreData.SetOnComplete(resume);
		EventManager.Trigger(EventKeys.GoToStore, new GoToStoreData(miniStoreData, null, true));
	}

	private Text AmountText(string placement)
	{
		return placement == AdPlacement.RESULTS_BONUS_COINS ? softCurrencyText : placement == AdPlacement.RESULTS_BONUS_XP ? xpText : eventPointsText;
	}

	private RewardedAdButton AdButton(string placement)
	{
		return placement == AdPlacement.RESULTS_BONUS_COINS ? coinsAdButton : placement == AdPlacement.RESULTS_BONUS_XP ? xpAdButton : eventPointsAdButton;
	}
}
