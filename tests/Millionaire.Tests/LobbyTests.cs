using System.Collections.Generic;
using System.Linq;
using Opencoding.CommandHandlerSystem;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;
using static LobbyPlay;

// The lobby as the player drives it: its tabs, the buttons on screen and the modals over them.
public static class LobbyPlay
{
	public static LobbyController Current { get { return Object.FindObjectOfType<LobbyController>(); } }

	public static Model.User User { get { return Millionaire.Instance.User; } }

	// A field of a scene object, as the scene data links it.
	public static T Field<T>(object owner, string name)
	{
		return (T)Scenes.Get(owner, name);
	}

	// A tap on a button the player can see, and a frame.
	public static void Click(JButton button)
	{
		GamePlay.Click(button);
		Play.Frames(1);
	}

	// A tap on the navigation bar's cell of a lobby tab; the tab's panel.
	public static T Tab<T>() where T : LobbyNavigationPanel
	{
		LobbyPanelController panels = Field<LobbyPanelController>(Current, "lobbyPanels");
		Click(Field<JButton>(panels.GetNavigationBarCell<T>(), "button"));
		Play.Frames(10);
		return panels.GetPanel<T>();
	}

	public static List<IModal> Modals { get { return Field<List<IModal>>(Object.FindObjectOfType<ModalView>(), "stack"); } }

	public static T TopModal<T>() where T : GenericModal
	{
		return Modals.Count == 0 ? null : Modals[Modals.Count - 1].ModalObj as T;
	}

	// The modal on top, which must be of that kind.
	public static T Opened<T>() where T : GenericModal
	{
		T modal = TopModal<T>();
		Assert.NotNull(modal);
		return modal;
	}

	// A line typed on the debug console.
	public static void Command(string line)
	{
		CommandHandlers.ExecuteCommand(line);
	}

	// Leaves the lobby and comes back to it (the console's scene reload), as after a game.
	public static void Reenter()
	{
		LobbyController old = Current;
		Command("DebugReloadScene");
		Play.Until(() => Play.Scene == "Lobby" && Current != null && Current != old, what: "the Lobby again");
		Play.Frames(30);
	}

	// Taps through the gift box opening until it closes (or until a modal comes over it).
	public static void OpenBox()
	{
		BoxOpenView view = Field<BoxOpenView>(Current, "boxOpenView");
		int modals = Modals.Count;
		for (int i = 0; i < 100 && view.IsActive && Modals.Count == modals; i++)
		{
			Play.Frames(60);
			if (view.IsActive && Modals.Count == modals) Click(Field<JButton>(view, "clickAnywhereButton"));
		}
		Assert.True(!view.IsActive || Modals.Count > modals, "the box is still opening");
	}
}

public class LobbyTests
{
	[Fact]
	public void EachTabOfTheNavigationBarShowsItsPanel()
	{
		Play.ToLobby();
		LobbyPanelController panels = Field<LobbyPanelController>(Current, "lobbyPanels");
		Assert.IsType<HomeView>(panels.ActivePanel);

		Assert.Same(Tab<StoreView>(), panels.ActivePanel);
		Assert.Same(Tab<GachaView>(), panels.ActivePanel);
		Assert.False(panels.GetPanel<StoreView>().gameObject.activeSelf);
		Assert.Same(Tab<HomeView>(), panels.ActivePanel);
		Assert.True(panels.ActivePanel.gameObject.activeSelf);
	}

	[Fact]
	public void ABoxBoughtWithGemsOpensWithItsCardsAndTheForcedDraws()
	{
		Play.ToLobby();
		// the forced draws of a first box (the tracker is reset: its count outlives a restart within one process)
		Command("ABAssign rigged_boxes");
		Command("BoxResetForceDraws");
		long gems = User.ItemCount("hard_currency"), lifelines = User.ItemCount("powerup_fifty_fifty");

		Tab<GachaView>();
		GachaMenuItem bronze = Object.FindObjectsOfType<GachaMenuItem>().First(item => Field<Model.GiftBox>(item, "giftBox").Reference == "bronze");
		Click(Field<JButton>(bronze, "buyButton"));
		Click(Field<JButton>(TopModal<BoxPreviewModal>(), "buyButton"));
		OpenBox();

		// the first box opened holds the forced draws (an expert, a lifeline) and a currency card
		Assert.True(PlayerExpertStore.IsExpertOwned("expert_historian"));
		Assert.Equal(lifelines + 1, User.ItemCount("powerup_fifty_fifty"));
		Assert.InRange(User.ItemCount("hard_currency"), gems - 5, gems - 5 + 3);
		Assert.Equal(1, Model.GiftBoxForcedDrawTracker.BoxesOpened);
	}

	[Fact]
	public void TheFreeBoxOpensWhenCollectedAndComesBackAfterItsInterval()
	{
		Play.ToLobby();
		Command("PlayerStatsSetGameCount 3");
		Reenter();
		View.FreeCoins freeBox = Object.FindObjectOfType<View.FreeCoins>();
		long coins = User.ItemCount("soft_currency"), gems = User.ItemCount("hard_currency");

		Click(Field<JButton>(freeBox, "collectButton"));
		BoxOpenView view = Field<BoxOpenView>(Current, "boxOpenView");
		Assert.True(view.IsActive);
		Assert.Equal("basic", Field<string>(view, "giftBoxReference"));
		OpenBox();

		// every box holds a card of coins or gems
		Assert.True(User.ItemCount("soft_currency") > coins || User.ItemCount("hard_currency") > gems);
		Assert.False(Field<JButton>(freeBox, "collectButton").gameObject.activeSelf);
		Assert.InRange((Model.MoneyPot.ReadyTime - SystemTime.Now).TotalMinutes, 239, 240);
	}

	// A first start; the last free box of a streak (after two collected), collected: the better box, and after it the offer of a box for money.
	static BoxPurchaseModal StreakOffer()
	{
		Play.ToLobby();
		Command("ABAssign free_box_streak");
		Command("PlayerStatsSetGameCount 3");
		Reenter();
		Command("FreeBoxStreakAdvance 2");
		Click(Field<JButton>(Object.FindObjectOfType<View.FreeCoins>(), "collectButton"));
		Assert.Equal("bronze", Field<string>(Field<BoxOpenView>(Current, "boxOpenView"), "giftBoxReference"));
		OpenBox();
		return Opened<BoxPurchaseModal>();
	}

	[Fact]
	public void TheFreeBoxStreaksLastBoxIsBetterAndOffersABoxForMoneyThatIsCancelled()
	{
		BoxPurchaseModal offer = StreakOffer();
		Assert.Equal(0, Model.FreeGiftboxStreak.Instance.Streak);
		string[] cards = GiftBoxItemStore.All(item => item.Id == "cards").Select(item => item.Reward).ToArray();
		long[] held = cards.Select(card => User.ItemCount(card)).ToArray();

		Click(Field<JButton>(offer, "buyButton"));
		Play.Until(() => TopModal<ConfirmationModal>() != null, 5f, "the failed purchase's message");

		Assert.Equal(held, cards.Select(card => User.ItemCount(card)).ToArray());
		Assert.Equal(0, PlayerStats.GetUserInstance().TotalSpent);
		Assert.Contains(Modals, m => m.ModalObj == offer);
	}

	[Fact]
	public void AConfirmationModalsButtonsRunTheirActionsAndDismissIt()
	{
		BoxPurchaseModal offer = StreakOffer();

		// closing the offer asks first: "yes" keeps the offer
		Click(Field<JButton[]>(offer, "closeButtons")[0]);
		ConfirmationModal question = Opened<ConfirmationModal>();
		Assert.Equal("Open this box now?", Field<Text>(question, "description").text);
		Click(Field<JButton>(question, "okButton"));
		Assert.Same(offer, TopModal<BoxPurchaseModal>());

		// its close button leaves the offer, and the box opening ends
		Click(Field<JButton[]>(offer, "closeButtons")[0]);
		Click(Field<JButton[]>(TopModal<ConfirmationModal>(), "closeButtons")[0]);
		Assert.DoesNotContain(Modals, m => m.ModalObj is ConfirmationModal || m.ModalObj is BoxPurchaseModal);
		Assert.False(Field<BoxOpenView>(Current, "boxOpenView").IsActive);
	}

	// In the experts tab (its guide, shown the first time, closed), taps the expert's card: its modal.
	static ExpertModal OpenExpert(string expert)
	{
		Tab<ExpertView>();
		ExpertInfoModal guide = TopModal<ExpertInfoModal>();
		if (guide != null) Click(Field<JButton[]>(guide, "closeButtons")[0]);
		ExpertMenuItem card = Object.FindObjectsOfType<ExpertMenuItem>().First(item => item.Expert != null && item.Expert.Reference == expert);
		Click(Field<JButton>(card, "button"));
		return Opened<ExpertModal>();
	}

	[Fact]
	public void AnExpertWithTheCardsAndCoinsForItLevelsUp()
	{
		Play.ToLobby();
		// the first card unlocks the expert, the two others are what level 2 asks, with 200 coins
		Command("ItemGrant expert_historian 3");
		long coins = User.ItemCount("soft_currency");

		Click(Field<JButton>(OpenExpert("expert_historian"), "upgradeButton"));
		ExpertUpgradeView upgrade = Field<ExpertUpgradeView>(Current, "expertUpgradeView");
		Assert.True(upgrade.gameObject.activeSelf);
		Play.Frames(120);
		Click(Field<JButton>(upgrade, "clickAnywhereButton"));

		Assert.False(upgrade.gameObject.activeSelf);
		Assert.Equal(2, PlayerExpertStore.Get("expert_historian").Level);
		Assert.Equal(0, User.ItemCount("expert_historian"));
		Assert.Equal(coins - 200, User.ItemCount("soft_currency"));
	}

	[Fact]
	public void AnExpertUpgradeWithoutTheCoinsOpensTheOutOfCoinsModal()
	{
		Play.ToLobby();
		Command("ItemGrant expert_historian 3");
		Command("ItemConsume soft_currency 900");

		Click(Field<JButton>(OpenExpert("expert_historian"), "upgradeButton"));

		Assert.NotNull(TopModal<OutOfCurrencyModal>());
		Assert.Equal(1, PlayerExpertStore.Get("expert_historian").Level);
		Assert.Equal(2, User.ItemCount("expert_historian"));
		Assert.Equal(100, User.ItemCount("soft_currency"));
	}

	[Fact]
	public void AStageOpenedByTheLevelIsShownOnComingBackUntilTapped()
	{
		Play.ToLobby();
		Command("ABAssign stage_unlock_rewards Control");
		Command("XPLevel 2");
		Reenter();

		View.StageUnlock unlock = Object.FindObjectOfType<View.StageUnlock>();
		Assert.NotNull(unlock);
		Assert.Equal(StageStore.Get("stage_02").Name, Field<Text>(unlock, "stageNameText").text);
		Play.Until(() => Field<JButton>(unlock, "tapAnywhereButton").Interactable, 5f, "the stage to come in");
		Click(Field<JButton>(unlock, "tapAnywhereButton"));
		Play.Frames(30);

		Assert.False(unlock.gameObject.activeInHierarchy);
		// the lobby's queue goes on: it shows the next of its offers
		Reenter();
		Assert.Null(Object.FindObjectOfType<View.StageUnlock>());
	}

	[Fact]
	public void ACosmeticBoughtWithGemsCanBeWorn()
	{
		Play.ToLobby();
		Command("ABAssign purchasable_ar");
		Reenter();
		long gems = User.ItemCount("hard_currency");

		Tab<CustomizationView>();
		CosmeticMenuItem hat = Object.FindObjectsOfType<CosmeticMenuItem>().First(item => item.ItemReference == "hat_top_hat");
		Click(Field<JButton>(hat, "button"));
		Click(Field<JButton>(TopModal<PurchaseConfirmationModal>(), "purchaseButton"));
		Play.Until(() => TopModal<CosmeticItemReceivedModal>() != null, 15f, "the new item's modal");
		Assert.Equal(gems - 20, User.ItemCount("hard_currency"));
		Assert.Equal(1, User.ItemCount("hat_top_hat"));

		Click(Field<JButton[]>(TopModal<CosmeticItemReceivedModal>(), "closeButtons")[0]);
		Click(Field<JButton>(hat, "button"));
		Assert.Equal("hat_top_hat", Model.EquippedItems.GetEquippedItemRef(Model.EquippableItem.Slots.Hat));
		Assert.True(Field<GameObject>(hat, "checkMark").activeSelf);
	}

	[Fact]
	public void ADailyGoalReachedGrantsItsRewardWhenClaimed()
	{
		Play.ToLobby();
		Command("XPLevel 1");
		Reenter();

		Click(Field<NotificationBadgeButton>(Object.FindObjectOfType<HomeView>(), "goalsButton").Button);
		Play.Frames(60);
		GoalEntry entry = Object.FindObjectsOfType<GoalEntry>().First(e => !e.PlayerGoalData.ProgressCompleted);
		Model.PlayerGoal goal = entry.PlayerGoalData;
		Assert.False(Field<JButton>(entry, "claimButton").gameObject.activeSelf);
		Command("GoalApplyProgress " + goal.GoalReference + " " + goal.ProgressRequirement);
		Play.Frames(60);
		long coins = User.ItemCount("soft_currency");

		entry = Object.FindObjectsOfType<GoalEntry>().First(e => e.PlayerGoalData.GoalReference == goal.GoalReference);
		Assert.True(goal.ProgressCompleted);
		Play.Until(() => Field<JButton>(entry, "claimButton").gameObject.activeInHierarchy, 10f, "the claim button");
		Click(Field<JButton>(entry, "claimButton"));
		Play.Until(() => !Object.FindObjectsOfType<GoalEntry>().Any(e => e.PlayerGoalData.GoalReference == goal.GoalReference), 15f, "the claimed goal to go");

		Assert.Equal(coins + goal.GoalModel.FirstReward.Amount, User.ItemCount("soft_currency"));
		Assert.True(goal.RewardClaimed);
	}

	[Fact]
	public void AnAchievementsTierReachedGrantsItsRewardWhenClaimed()
	{
		Play.ToLobby();
		Command("ABAssign achievements");
		Command("XPLevel 1");
		Reenter();
		Command("AchievementRecordProgress finish_games 10");
		long gems = User.ItemCount("hard_currency");

		Click(Field<NotificationBadgeButton>(Object.FindObjectOfType<HomeView>(), "goalsButton").Button);
		Click(Field<JButton>(Field<View.TabButton>(Object.FindObjectOfType<GoalsView>(), "achievementsTabButton"), "button"));
		AchievementEntry entry = Object.FindObjectsOfType<AchievementEntry>().First(e => e.Achievement.Reference == "finish_games");
		Play.Until(() => Field<JButton>(entry, "claimButton").gameObject.activeInHierarchy, 10f, "the claim button");
		AchievementEntry notReached = Object.FindObjectsOfType<AchievementEntry>().First(e => e.Achievement.Reference == "win_coins");
		Assert.False(Field<JButton>(notReached, "claimButton").gameObject.activeInHierarchy);
		Click(Field<JButton>(entry, "claimButton"));
		Play.Frames(600);

		Assert.Equal(gems + 5, User.ItemCount("hard_currency"));
		Assert.False(PlayerAchievementStore.IsClaimable("finish_games"));
	}

	[Fact]
	public void AMailedGiftIsGrantedWhenOpened()
	{
		Play.ToLobby();
		Command("MailboxCreate hard_currency 7");
		NotificationBadgeButton mailbox = Field<NotificationBadgeButton>(Object.FindObjectOfType<HomeView>(), "mailboxButton");
		Assert.Equal("1", Field<Text>(mailbox.Badge, "notificationText").text);
		long gems = User.ItemCount("hard_currency");

		Click(mailbox.Button);
		Assert.False(mailbox.Badge.gameObject.activeSelf);
		View.MailboxMessage gift = Object.FindObjectsOfType<View.MailboxMessage>().First(m => m.MessageModel.MessageType == Model.MailboxMessage.ADMIN_GRANT);
		Click(Field<JButton>(gift, "openButton"));
		Play.Frames(10);

		Assert.Equal(gems + 7, User.ItemCount("hard_currency"));
		Assert.NotNull(TopModal<ItemClaimModal>());
		Assert.DoesNotContain(Object.FindObjectsOfType<View.MailboxMessage>(), m => m.MessageModel.MessageType == Model.MailboxMessage.ADMIN_GRANT);
		Assert.Empty(MailboxMessageStore.AllValid());
	}

	[Fact]
	public void AnExpertsModalShowsAFreshCardFromThePrefabEachTime()
	{
		Play.ToLobby();
		ExpertModal modal = OpenExpert("expert_historian");
		Utilities.PrefabInstantiator frame = Field<Utilities.PrefabInstantiator>(modal, "expertFrameInstantiator");
		ExpertMenuItem first = frame.InstantiatedObject.GetComponent<ExpertMenuItem>();
		Assert.Equal("expert_historian", first.Expert.Reference);
		Click(Field<JButton[]>(modal, "closeButtons")[0]);

		OpenExpert("expert_scientist");
		ExpertMenuItem second = frame.InstantiatedObject.GetComponent<ExpertMenuItem>();

		Assert.NotSame(first, second);
		Assert.False(first, "the first card is still there");
		Assert.Equal("expert_scientist", second.Expert.Reference);
		Assert.Same(frame.transform, second.transform.parent);
		Assert.True(second.gameObject.activeInHierarchy);
		// the prefab itself stays as it was
		Assert.Null(Resources.Load<GameObject>("Prefabs/Host/ExpertMenuItem").GetComponent<ExpertMenuItem>().Expert);
	}

	[Fact]
	public void TheDailyCalendarGrantsEachDaysRewardOnce()
	{
		Play.ToLobby();
		Command("ABAssign daily_calendar");
		Command("XPLevel 2");
		Reenter();
		NotificationBadgeButton calendar = Field<NotificationBadgeButton>(Object.FindObjectOfType<HomeView>(), "calendarButton");
		Assert.True(calendar.Badge.gameObject.activeSelf);
		long coins = User.ItemCount("soft_currency"), lifelines = User.ItemCount("powerup_fifty_fifty");

		Click(calendar.Button);
		DailyCalendarModal modal = TopModal<DailyCalendarModal>();
		Click(Field<JButton>(modal, "collectButton"));
		Assert.Equal(coins + 100, User.ItemCount("soft_currency"));
		Assert.False(Field<JButton>(modal, "collectButton").gameObject.activeSelf);
		Play.Frames(10);
		Assert.False(calendar.Badge.gameObject.activeSelf);

		try
		{
			// the next day: the second day's reward (or, when a month ends, the first day's of the next month)
			bool monthEnds = SystemTime.Now.AddDays(1).Month != SystemTime.Now.Month;
			Command("ServerTimeAdjust 24");
			Play.Frames(10);
			Assert.True(calendar.Badge.gameObject.activeSelf);
			Click(Field<JButton[]>(modal, "closeButtons")[0]);
			Click(calendar.Button);
			Click(Field<JButton>(TopModal<DailyCalendarModal>(), "collectButton"));
			Assert.Equal(monthEnds ? lifelines : lifelines + 1, User.ItemCount("powerup_fifty_fifty"));
			Assert.Equal(monthEnds ? coins + 200 : coins + 100, User.ItemCount("soft_currency"));
		}
		finally { Command("ServerTimeReturn"); }
	}

	// A first start, a game from the lobby won up to the fifth question's box (lost at the seventh), then back in the lobby: the
	// box's cell, its unlock started from its preview.
	static View.GiftBoxCell BoxUnlocking()
	{
		Play.ToLobby();
		GamePlay.StartFromLobby();
		GamePlay.LoseAt(6);
		GamePlay.ResultsToLobby();
		Play.UntilLobby();
		View.GiftBoxCell cell = Field<GiftBoxCellContainer>(Object.FindObjectOfType<HomeView>(), "giftBoxCellContainer").Cells.First(c => !c.CellModel.IsEmpty);
		Assert.Equal(Model.GiftBoxCell.GiftBoxCellStates.Locked, cell.CellModel.GetBoxCellState());
		Click(Field<JButton>(cell, "cellButton"));
		Click(Field<JButton>(TopModal<BoxPreviewModal>(), "startButton"));
		Assert.Equal(Model.GiftBoxCell.GiftBoxCellStates.Active, cell.CellModel.GetBoxCellState());
		return cell;
	}

	[Fact]
	public void TheConsolesBoxCollectAllOpensTheBoxesOfTheFullCellsAndPassesTheEmptyOnes()
	{
		View.GiftBoxCell cell = BoxUnlocking();

		Assert.True(PlatformUi.Command("BoxCollectAll"));
		Assert.True(cell.CellModel.IsEmpty);
		Assert.True(Field<BoxOpenView>(Current, "boxOpenView").IsActive);
	}

	[Fact]
	public void ABoxWonInAGameIsUnlockedAndRushedWithGemsFromItsCell()
	{
		View.GiftBoxCell cell = BoxUnlocking();

		Command("ServerTimeFreeze");
		try
		{
			// rushing it without the gems (the clock stands still, so that the rush's price, which falls with the time left, stays)
			Command("ItemConsume hard_currency " + User.ItemCount("hard_currency"));
			Click(Field<JButton>(cell, "cellButton"));
			Click(Field<JButton>(TopModal<BoxPreviewModal>(), "rushButton"));
			Assert.NotNull(TopModal<OutOfCurrencyModal>());
			Assert.Equal(Model.GiftBoxCell.GiftBoxCellStates.Active, cell.CellModel.GetBoxCellState());
			Command("ForceCloseModals");

			// and with them: the gems go, the box opens
			Command("ItemGrant hard_currency " + cell.CellModel.CompleteCost);
			Click(Field<JButton>(cell, "cellButton"));
			Click(Field<JButton>(TopModal<BoxPreviewModal>(), "rushButton"));
			BoxOpenView view = Field<BoxOpenView>(Current, "boxOpenView");
			Assert.True(view.IsActive);
			Assert.True(cell.CellModel.IsEmpty);
			// (what is left is what the box's cards hold)
			Assert.Equal(Field<Model.GrantedItems>(view, "rewards").Total.Amount("hard_currency"), User.ItemCount("hard_currency"));
		}
		finally { Command("ServerTimeReturn"); }
	}

	[Fact]
	public void ClaimedGoalsFillTheMetaGoalWhoseRewardIsClaimedOnceFull()
	{
		Play.ToLobby();
		Command("ABAssign goal_completion_reward");
		Command("XPLevel 1");
		Reenter();
		Click(Field<NotificationBadgeButton>(Object.FindObjectOfType<HomeView>(), "goalsButton").Button);
		Play.Frames(60);
		Assert.Equal("weekly_1", PlayerMetaGoalHelper.GetActiveMetaGoal().Reference);

		// a daily goal claimed counts one point
		Model.PlayerGoal goal = Object.FindObjectsOfType<GoalEntry>().First(e => !e.PlayerGoalData.ProgressCompleted).PlayerGoalData;
		Command("GoalApplyProgress " + goal.GoalReference + " " + goal.ProgressRequirement);
		Play.Until(() => Object.FindObjectsOfType<GoalEntry>().Any(e => e.PlayerGoalData == goal && Field<JButton>(e, "claimButton").gameObject.activeInHierarchy), 10f, "the goal's claim button");
		Click(Field<JButton>(Object.FindObjectsOfType<GoalEntry>().First(e => e.PlayerGoalData == goal), "claimButton"));
		Assert.Equal(1, PlayerMetaGoalHelper.GetActiveMetaGoal().Progress);

		// the meta goal filled one point past its three, its reward is claimed and the next one starts with that point
		Command("MetaGoalApplyProgress 3");
		MetaGoalView meta = Object.FindObjectOfType<MetaGoalView>();
		Play.Until(() => Field<JButton>(meta, "claimButton").gameObject.activeInHierarchy, 10f, "the meta goal's claim button");
		long gems = User.ItemCount("hard_currency");
		Click(Field<JButton>(meta, "claimButton"));

		Assert.Equal(gems + 10, User.ItemCount("hard_currency"));
		Assert.Equal("weekly_2", PlayerMetaGoalHelper.GetActiveMetaGoal().Reference);
		Assert.Equal(1, PlayerMetaGoalHelper.GetActiveMetaGoal().Progress);
		Command("MetaGoalApplyProgress 1");
		Assert.Equal(2, PlayerMetaGoalHelper.GetActiveMetaGoal().Progress);
	}

	// The stage carousel left on its last stage, an event's stage goes: the stages open again on the fewer stages left.
	[Fact]
	public void TheStagesOpenAgainWhenAnEventsStageWentWhileTheyWereLeftOnTheLast()
	{
		Play.ToLobby();
		Command("EventStart target_blaster");
		Play.Frames(60);
		StageView stages = GamePlay.Stages();
		GenericCarousel carousel = Field<GenericCarousel>(stages, "stageCarousel");
		for (int i = carousel.CurrentCarouselIndex; i < carousel.NumberOfItems - 1; i++)
		{
			Click(Field<JButton>(carousel, "nextPanelArrow"));
			Play.Frames(30);
		}
		Assert.False(Field<JButton>(carousel, "nextPanelArrow").gameObject.activeInHierarchy);
		Click(Field<JButton>(stages, "backButton"));
		Play.Frames(30);

		Command("EventStop target_blaster");
		Play.Frames(90);
		stages = GamePlay.Stages();

		Assert.True(stages.gameObject.activeInHierarchy);
		Assert.Equal(StageStore.Get("stage_01").Name, Field<Text>(stages, "stageNameText").text);
	}

	[Fact]
	public void AnAdTakesItsMinutesOffABoxsUnlockAndTheReadyBoxIsCollected()
	{
		View.GiftBoxCell cell = BoxUnlocking();
		Assert.InRange((cell.CellModel.CompleteTime - SystemTime.Now).TotalMinutes, 14, 15);

		// the bronze box's quarter of an hour goes with the half hour an ad takes off
		Click(Field<JButton>(cell, "cellButton"));
		BoxPreviewModal preview = TopModal<BoxPreviewModal>();
		Click(Field<JButton>(Field<RewardedAdButton>(preview, "rewardedAdButton"), "actionButton"));
		Assert.Equal(Model.GiftBoxCell.GiftBoxCellStates.Ready, cell.CellModel.GetBoxCellState());
		Click(Field<JButton[]>(preview, "closeButtons")[0]);

		Click(Field<JButton>(cell, "cellButton"));
		Assert.True(Field<BoxOpenView>(Current, "boxOpenView").IsActive);
		Assert.True(cell.CellModel.IsEmpty);
	}
}
