using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Opencoding.CommandHandlerSystem;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

// The lobby as the player drives it: its tabs, the buttons on screen and the modals over them.
public static class LobbyPlay
{
	public static LobbyController Current { get { return Object.FindObjectOfType<LobbyController>(); } }

	public static Model.User User { get { return Millionaire.Instance.User; } }

	// A field of a scene object, as the scene data links it.
	public static T Field<T>(object owner, string name)
	{
		for (Type t = owner.GetType(); t != null; t = t.BaseType)
		{
			FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
			if (f != null) return (T)f.GetValue(owner);
		}
		throw new MissingFieldException(owner.GetType().Name, name);
	}

	// A tap on a button the player can see.
	public static void Click(JButton button)
	{
		Assert.True(button.gameObject.activeInHierarchy, button.name + " is not on screen");
		button.ButtonComponent.onClick.Invoke();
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
		LobbyPanelController panels = LobbyPlay.Field<LobbyPanelController>(LobbyPlay.Current, "lobbyPanels");
		Assert.IsType<HomeView>(panels.ActivePanel);

		Assert.Same(LobbyPlay.Tab<StoreView>(), panels.ActivePanel);
		Assert.Same(LobbyPlay.Tab<GachaView>(), panels.ActivePanel);
		Assert.False(panels.GetPanel<StoreView>().gameObject.activeSelf);
		Assert.Same(LobbyPlay.Tab<HomeView>(), panels.ActivePanel);
		Assert.True(panels.ActivePanel.gameObject.activeSelf);
	}

	[Fact]
	public void ABoxBoughtWithGemsOpensWithItsCardsAndTheForcedDraws()
	{
		Play.ToLobby();
		// the forced draws of a first box (the tracker is reset: its count outlives a restart within one process)
		LobbyPlay.Command("ABAssign rigged_boxes");
		LobbyPlay.Command("BoxResetForceDraws");
		long gems = LobbyPlay.User.ItemCount("hard_currency"), lifelines = LobbyPlay.User.ItemCount("powerup_fifty_fifty");

		LobbyPlay.Tab<GachaView>();
		GachaMenuItem bronze = Object.FindObjectsOfType<GachaMenuItem>().First(item => LobbyPlay.Field<Model.GiftBox>(item, "giftBox").Reference == "bronze");
		LobbyPlay.Click(LobbyPlay.Field<JButton>(bronze, "buyButton"));
		LobbyPlay.Click(LobbyPlay.Field<JButton>(LobbyPlay.TopModal<BoxPreviewModal>(), "buyButton"));
		LobbyPlay.OpenBox();

		// the first box opened holds the forced draws (an expert, a lifeline) and a currency card
		Assert.True(PlayerExpertStore.IsExpertOwned("expert_historian"));
		Assert.Equal(lifelines + 1, LobbyPlay.User.ItemCount("powerup_fifty_fifty"));
		Assert.InRange(LobbyPlay.User.ItemCount("hard_currency"), gems - 5, gems - 5 + 3);
		Assert.Equal(1, Model.GiftBoxForcedDrawTracker.BoxesOpened);
	}

	[Fact]
	public void TheFreeBoxOpensWhenCollectedAndComesBackAfterItsInterval()
	{
		Play.ToLobby();
		LobbyPlay.Command("PlayerStatsSetGameCount 3");
		LobbyPlay.Reenter();
		View.FreeCoins freeBox = Object.FindObjectOfType<View.FreeCoins>();
		long coins = LobbyPlay.User.ItemCount("soft_currency");

		LobbyPlay.Click(LobbyPlay.Field<JButton>(freeBox, "collectButton"));
		Assert.True(LobbyPlay.Field<BoxOpenView>(LobbyPlay.Current, "boxOpenView").IsActive);
		LobbyPlay.OpenBox();

		Assert.True(LobbyPlay.User.ItemCount("soft_currency") > coins);
		Assert.False(LobbyPlay.Field<JButton>(freeBox, "collectButton").gameObject.activeSelf);
		Assert.InRange((Model.MoneyPot.ReadyTime - SystemTime.Now).TotalMinutes, 239, 240);
	}

	// The last free box of a streak (after two collected), collected: the better box, and after it the offer of a box for money.
	static BoxPurchaseModal StreakOffer()
	{
		LobbyPlay.Command("ABAssign free_box_streak");
		LobbyPlay.Command("PlayerStatsSetGameCount 3");
		LobbyPlay.Reenter();
		LobbyPlay.Command("FreeBoxStreakAdvance 2");
		LobbyPlay.Click(LobbyPlay.Field<JButton>(Object.FindObjectOfType<View.FreeCoins>(), "collectButton"));
		Assert.Equal("bronze", LobbyPlay.Field<string>(LobbyPlay.Field<BoxOpenView>(LobbyPlay.Current, "boxOpenView"), "giftBoxReference"));
		LobbyPlay.OpenBox();
		BoxPurchaseModal offer = LobbyPlay.TopModal<BoxPurchaseModal>();
		Assert.NotNull(offer);
		return offer;
	}

	[Fact]
	public void TheFreeBoxStreaksLastBoxIsBetterAndOffersABoxForMoneyThatIsCancelled()
	{
		Play.ToLobby();
		long goldBoxes = LobbyPlay.User.ItemCount("gold"), coins = LobbyPlay.User.ItemCount("soft_currency");

		BoxPurchaseModal offer = StreakOffer();
		LobbyPlay.Click(LobbyPlay.Field<JButton>(offer, "buyButton"));
		Play.Until(() => LobbyPlay.TopModal<ConfirmationModal>() != null, 5f, "the failed purchase's message");

		Assert.Equal(0, Model.FreeGiftboxStreak.Instance.Streak);
		Assert.True(LobbyPlay.User.ItemCount("soft_currency") > coins);
		Assert.Equal(goldBoxes, LobbyPlay.User.ItemCount("gold"));
		Assert.Equal(0, PlayerStats.GetUserInstance().TotalSpent);
	}

	[Fact]
	public void AConfirmationModalsButtonsRunTheirActionsAndDismissIt()
	{
		Play.ToLobby();
		BoxPurchaseModal offer = StreakOffer();

		// closing the offer asks first: "yes" keeps the offer
		LobbyPlay.Click(LobbyPlay.Field<JButton[]>(offer, "closeButtons")[0]);
		ConfirmationModal question = LobbyPlay.TopModal<ConfirmationModal>();
		Assert.NotNull(question);
		Assert.Equal("Open this box now?", LobbyPlay.Field<Text>(question, "description").text);
		LobbyPlay.Click(LobbyPlay.Field<JButton>(question, "okButton"));
		Assert.Same(offer, LobbyPlay.TopModal<BoxPurchaseModal>());

		// its close button leaves the offer, and the box opening ends
		LobbyPlay.Click(LobbyPlay.Field<JButton[]>(offer, "closeButtons")[0]);
		LobbyPlay.Click(LobbyPlay.Field<JButton[]>(LobbyPlay.TopModal<ConfirmationModal>(), "closeButtons")[0]);
		Assert.DoesNotContain(LobbyPlay.Modals, m => m.ModalObj is ConfirmationModal || m.ModalObj is BoxPurchaseModal);
		Assert.False(LobbyPlay.Field<BoxOpenView>(LobbyPlay.Current, "boxOpenView").IsActive);
	}

	// In the experts tab (its guide, shown the first time, closed), taps the expert's card: its modal.
	static ExpertModal OpenExpert(string expert)
	{
		LobbyPlay.Tab<ExpertView>();
		ExpertInfoModal guide = LobbyPlay.TopModal<ExpertInfoModal>();
		if (guide != null) LobbyPlay.Click(LobbyPlay.Field<JButton[]>(guide, "closeButtons")[0]);
		ExpertMenuItem card = Object.FindObjectsOfType<ExpertMenuItem>().First(item => item.Expert != null && item.Expert.Reference == expert);
		LobbyPlay.Click(LobbyPlay.Field<JButton>(card, "button"));
		ExpertModal modal = LobbyPlay.TopModal<ExpertModal>();
		Assert.NotNull(modal);
		return modal;
	}

	[Fact]
	public void AnExpertWithTheCardsAndCoinsForItLevelsUp()
	{
		Play.ToLobby();
		// the first card unlocks the expert, the two others are what level 2 asks, with 200 coins
		LobbyPlay.Command("ItemGrant expert_historian 3");
		long coins = LobbyPlay.User.ItemCount("soft_currency");

		LobbyPlay.Click(LobbyPlay.Field<JButton>(OpenExpert("expert_historian"), "upgradeButton"));
		ExpertUpgradeView upgrade = LobbyPlay.Field<ExpertUpgradeView>(LobbyPlay.Current, "expertUpgradeView");
		Assert.True(upgrade.gameObject.activeSelf);
		Play.Frames(120);
		LobbyPlay.Click(LobbyPlay.Field<JButton>(upgrade, "clickAnywhereButton"));

		Assert.False(upgrade.gameObject.activeSelf);
		Assert.Equal(2, PlayerExpertStore.Get("expert_historian").Level);
		Assert.Equal(0, LobbyPlay.User.ItemCount("expert_historian"));
		Assert.Equal(coins - 200, LobbyPlay.User.ItemCount("soft_currency"));
	}

	[Fact]
	public void AnExpertUpgradeWithoutTheCoinsOpensTheOutOfCoinsModal()
	{
		Play.ToLobby();
		LobbyPlay.Command("ItemGrant expert_historian 3");
		LobbyPlay.Command("ItemConsume soft_currency 900");

		LobbyPlay.Click(LobbyPlay.Field<JButton>(OpenExpert("expert_historian"), "upgradeButton"));

		Assert.NotNull(LobbyPlay.TopModal<OutOfCurrencyModal>());
		Assert.Equal(1, PlayerExpertStore.Get("expert_historian").Level);
		Assert.Equal(2, LobbyPlay.User.ItemCount("expert_historian"));
		Assert.Equal(100, LobbyPlay.User.ItemCount("soft_currency"));
	}

	[Fact]
	public void ACosmeticBoughtWithGemsCanBeWorn()
	{
		Play.ToLobby();
		LobbyPlay.Command("ABAssign purchasable_ar");
		LobbyPlay.Reenter();
		long gems = LobbyPlay.User.ItemCount("hard_currency");

		LobbyPlay.Tab<CustomizationView>();
		CosmeticMenuItem hat = Object.FindObjectsOfType<CosmeticMenuItem>().First(item => item.ItemReference == "hat_top_hat");
		LobbyPlay.Click(LobbyPlay.Field<JButton>(hat, "button"));
		LobbyPlay.Click(LobbyPlay.Field<JButton>(LobbyPlay.TopModal<PurchaseConfirmationModal>(), "purchaseButton"));
		Play.Until(() => LobbyPlay.TopModal<CosmeticItemReceivedModal>() != null, 15f, "the new item's modal");
		Assert.Equal(gems - 20, LobbyPlay.User.ItemCount("hard_currency"));
		Assert.Equal(1, LobbyPlay.User.ItemCount("hat_top_hat"));

		LobbyPlay.Click(LobbyPlay.Field<JButton[]>(LobbyPlay.TopModal<CosmeticItemReceivedModal>(), "closeButtons")[0]);
		LobbyPlay.Click(LobbyPlay.Field<JButton>(hat, "button"));
		Assert.Equal("hat_top_hat", Model.EquippedItems.GetEquippedItemRef(Model.EquippableItem.Slots.Hat));
		Assert.True(LobbyPlay.Field<GameObject>(hat, "checkMark").activeSelf);
	}

	[Fact]
	public void ADailyGoalReachedGrantsItsRewardWhenClaimed()
	{
		Play.ToLobby();
		LobbyPlay.Command("XPLevel 1");
		LobbyPlay.Reenter();

		LobbyPlay.Click(LobbyPlay.Field<NotificationBadgeButton>(Object.FindObjectOfType<HomeView>(), "goalsButton").Button);
		Play.Frames(60);
		GoalEntry entry = Object.FindObjectsOfType<GoalEntry>().First(e => !e.PlayerGoalData.ProgressCompleted);
		Model.PlayerGoal goal = entry.PlayerGoalData;
		Assert.False(LobbyPlay.Field<JButton>(entry, "claimButton").gameObject.activeSelf);
		LobbyPlay.Command("GoalApplyProgress " + goal.GoalReference + " " + goal.ProgressRequirement);
		Play.Frames(60);
		long coins = LobbyPlay.User.ItemCount("soft_currency");

		entry = Object.FindObjectsOfType<GoalEntry>().First(e => e.PlayerGoalData.GoalReference == goal.GoalReference);
		Assert.True(goal.ProgressCompleted);
		Play.Until(() => LobbyPlay.Field<JButton>(entry, "claimButton").gameObject.activeInHierarchy, 10f, "the claim button");
		LobbyPlay.Click(LobbyPlay.Field<JButton>(entry, "claimButton"));
		Play.Until(() => !Object.FindObjectsOfType<GoalEntry>().Any(e => e.PlayerGoalData.GoalReference == goal.GoalReference), 15f, "the claimed goal to go");

		Assert.Equal(coins + goal.GoalModel.FirstReward.Amount, LobbyPlay.User.ItemCount("soft_currency"));
		Assert.True(goal.RewardClaimed);
	}

	[Fact]
	public void AnAchievementsTierReachedGrantsItsRewardWhenClaimed()
	{
		Play.ToLobby();
		LobbyPlay.Command("ABAssign achievements");
		LobbyPlay.Command("XPLevel 1");
		LobbyPlay.Reenter();
		LobbyPlay.Command("AchievementRecordProgress finish_games 10");
		long gems = LobbyPlay.User.ItemCount("hard_currency");

		LobbyPlay.Click(LobbyPlay.Field<NotificationBadgeButton>(Object.FindObjectOfType<HomeView>(), "goalsButton").Button);
		LobbyPlay.Click(LobbyPlay.Field<JButton>(LobbyPlay.Field<View.TabButton>(Object.FindObjectOfType<GoalsView>(), "achievementsTabButton"), "button"));
		AchievementEntry entry = Object.FindObjectsOfType<AchievementEntry>().First(e => e.Achievement.Reference == "finish_games");
		Play.Until(() => LobbyPlay.Field<JButton>(entry, "claimButton").gameObject.activeInHierarchy, 10f, "the claim button");
		AchievementEntry notReached = Object.FindObjectsOfType<AchievementEntry>().First(e => e.Achievement.Reference == "win_coins");
		Assert.False(LobbyPlay.Field<JButton>(notReached, "claimButton").gameObject.activeInHierarchy);
		LobbyPlay.Click(LobbyPlay.Field<JButton>(entry, "claimButton"));
		Play.Frames(600);

		Assert.Equal(gems + 5, LobbyPlay.User.ItemCount("hard_currency"));
		Assert.False(PlayerAchievementStore.IsClaimable("finish_games"));
	}

	[Fact]
	public void AMailedGiftIsGrantedWhenOpened()
	{
		Play.ToLobby();
		LobbyPlay.Command("MailboxCreate hard_currency 7");
		NotificationBadgeButton mailbox = LobbyPlay.Field<NotificationBadgeButton>(Object.FindObjectOfType<HomeView>(), "mailboxButton");
		Assert.Equal("1", LobbyPlay.Field<Text>(mailbox.Badge, "notificationText").text);
		long gems = LobbyPlay.User.ItemCount("hard_currency");

		LobbyPlay.Click(mailbox.Button);
		Assert.False(mailbox.Badge.gameObject.activeSelf);
		View.MailboxMessage gift = Object.FindObjectsOfType<View.MailboxMessage>().First(m => m.MessageModel.MessageType == Model.MailboxMessage.ADMIN_GRANT);
		LobbyPlay.Click(LobbyPlay.Field<JButton>(gift, "openButton"));
		Play.Frames(10);

		Assert.Equal(gems + 7, LobbyPlay.User.ItemCount("hard_currency"));
		Assert.NotNull(LobbyPlay.TopModal<ItemClaimModal>());
		Assert.DoesNotContain(Object.FindObjectsOfType<View.MailboxMessage>(), m => m.MessageModel.MessageType == Model.MailboxMessage.ADMIN_GRANT);
		Assert.Empty(MailboxMessageStore.AllValid());
	}

	[Fact]
	public void AnExpertsModalShowsAFreshCardFromThePrefabEachTime()
	{
		Play.ToLobby();
		ExpertModal modal = OpenExpert("expert_historian");
		Utilities.PrefabInstantiator frame = LobbyPlay.Field<Utilities.PrefabInstantiator>(modal, "expertFrameInstantiator");
		ExpertMenuItem first = frame.InstantiatedObject.GetComponent<ExpertMenuItem>();
		Assert.Equal("expert_historian", first.Expert.Reference);
		LobbyPlay.Click(LobbyPlay.Field<JButton[]>(modal, "closeButtons")[0]);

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
}
