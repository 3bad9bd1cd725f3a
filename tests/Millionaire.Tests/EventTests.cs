using System;
using System.Linq;
using Opencoding.CommandHandlerSystem;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// Live events: the shipped Star Hunt collection event; Double XP, Capsule Fever, Prize Shop, Coach Quest, Team Clash and the
// coin bonus, speed-up, bonus drop and discount days flash events started from the debug console.
public class EventTests : IDisposable
{
	// As a new process would, the next start reads the shipped reference data again (the console changes events in memory) on the real clock.
	public void Dispose()
	{
		SystemTime.Return();
		Velrilix.Library.Web.ServerStandIn.ClockAhead = TimeSpan.Zero;
		ReferenceDataStore.Unload();
	}

	[Fact]
	public void ShippedEventIsActiveAndAGameEarnsItsPointsKeptAcrossRestarts()
	{
		Play.ToLobby();
		Assert.Contains(EventHelper.GetActiveEvents(), evnt => evnt.Reference == "star_hunt");

		ResultsData results = Player.PlayGame(6);

		Assert.True(results.CollectionEventPoints > 0);
		Assert.Equal(results.CollectionEventPoints, PlayerEventProgressStore.Get("star_hunt").Progress);
		Play.ToLobby(false);
		Assert.Equal(results.CollectionEventPoints, PlayerEventProgressStore.Get("star_hunt").Progress);
	}

	[Fact]
	public void EventPageFromTheLobbyGrantsTheTiersReachedOnce()
	{
		Play.ToLobby();
		CommandHandlers.ExecuteCommand("EventAddProgress star_hunt 70");
		long coins = Millionaire.Instance.User.ItemCount("soft_currency");
		long gems = Millionaire.Instance.User.ItemCount("hard_currency");

		OpenEventPage();

		// tiers at 20 and 60 points: 200 coins and 5 gems; the one at 150 waits
		Assert.Equal(coins + 200, Millionaire.Instance.User.ItemCount("soft_currency"));
		Assert.Equal(gems + 5, Millionaire.Instance.User.ItemCount("hard_currency"));
		Assert.Equal(70, PlayerEventProgressStore.Get("star_hunt").AppliedProgress);
		Player.ToLobby();
		OpenEventPage();
		Assert.Equal(coins + 200, Millionaire.Instance.User.ItemCount("soft_currency"));
	}

	[Fact]
	public void ConsoleStartsAFlashEventWhoseBonusXpTheGameGrants()
	{
		Play.ToLobby();
		CommandHandlers.ExecuteCommand("ABAssign extra_life_lifeline Control");
		Assert.DoesNotContain(EventHelper.GetActiveEvents(), evnt => evnt.Reference == "double_xp");
		CommandHandlers.ExecuteCommand("EventStart double_xp");
		Assert.Contains(EventHelper.GetActiveEvents(), evnt => evnt.Reference == "double_xp");
		long xp = Millionaire.Instance.User.ItemCount("xp");

		Player.PlayGame(2);

		// the first stage's XP, and as much again
		Assert.Equal(xp + 2 * StageStore.Get("stage_01").XpReward, Millionaire.Instance.User.ItemCount("xp"));
	}

	[Fact]
	public void ConsoleStopEndsAnEventAndTheLobbyDropsIt()
	{
		Play.ToLobby();
		EventButton button = (EventButton)Scenes.Get(Object.FindObjectOfType<HomeView>(), "eventButton");
		Assert.True(button.gameObject.activeSelf);

		CommandHandlers.ExecuteCommand("EventStop star_hunt");
		Play.Frames(90);

		Assert.Empty(EventHelper.GetActiveEvents());
		Assert.False(button.gameObject.activeSelf);
	}

	[Fact]
	public void DisabledFeatureKeepsItsEventOff()
	{
		Play.ToLobby();
		CommandHandlers.ExecuteCommand("EnableFeature collection_events false");
		Assert.DoesNotContain(EventHelper.GetActiveEvents(), evnt => evnt.Reference == "star_hunt");
	}

	[Fact]
	public void EventsTabListsTheCurrentAndTheEndedEvents()
	{
		Play.ToLobby();
		CommandHandlers.ExecuteCommand("ABAssign event_tab");
		CommandHandlers.ExecuteCommand("EventStop star_hunt 5");
		CommandHandlers.ExecuteCommand("EventStart double_xp");
		CommandHandlers.ExecuteCommand("ServerTimeAdjust 0 0 10");
		Player.ToLobby();
		Player.CloseModals();

		GamePlay.Click((JButton)Scenes.Get(Object.FindObjectOfType<HomeView>().GetComponentInChildren<EventButton>(), "button"));
		Play.Frames(30);

		ScrollList list = (ScrollList)Scenes.Get(Object.FindObjectOfType<LobbyEventView>(), "scrollList");
		Assert.Equal(new[] { "Double XP: Now on", "Star Hunt: Ended" }, list.Items.ConvertAll(banner =>
			((UnityEngine.UI.Text)Scenes.Get(banner, "titleText")).text + ": " + ((UnityEngine.UI.Text)Scenes.Get(banner, "optionalSubtitleText")).text));
		GamePlay.Click((JButton)Scenes.Get(list.Items[1], "button"));
		Play.Frames(30);
		Assert.NotNull(PlatformUi.OnScreen<InactiveEventModal>());
	}

	[Fact]
	public void EndingSoonModalShowsOnceOnEnteringTheLobby()
	{
		Play.ToLobby();
		CommandHandlers.ExecuteCommand("ABAssign event_ending_modals");
		CommandHandlers.ExecuteCommand("EventStop star_hunt 3600");

		Player.ToLobby();
		Assert.NotNull(PlatformUi.OnScreen<EventEndingSoonModal>());
		Player.CloseModals();
		Player.ToLobby();
		Assert.Null(PlatformUi.OnScreen<EventEndingSoonModal>());
	}

	// An hour and a half before the shipped events end, each Lobby shows the next one's "ends soon", with what the player does in it.
	[Fact]
	public void EachShippedEventEndingSoonSaysWhatThePlayerDoesInIt()
	{
		Play.ToLobby();
		CommandHandlers.ExecuteCommand("FTUEComplete");
		CommandHandlers.ExecuteCommand("ServerTimeAdjust 0 " + (int)(new DateTime(2026, 1, 2, 22, 30, 0, DateTimeKind.Utc) - SystemTime.Now).TotalMinutes);
		var shown = new System.Collections.Generic.List<string>();
		for (string description; (description = EndingSoonOnEnteringTheLobby()) != null; ) shown.Add(description);

		// all but Star Hunt, which runs for years yet
		var ending = EventHelper.GetActiveEvents().FindAll(evnt => evnt.Reference != "star_hunt");
		Assert.Equal(11, ending.Count);
		Assert.Equal(ending.ConvertAll(evnt => TranslationStore.Format("event_ending_soon_modal.description", (string)evnt.Name, (string)evnt.ProgressionPhrase)).OrderBy(text => text), shown.OrderBy(text => text));
	}

	// The Lobby entered again: the text of the "ends soon" among its modals, if there is one; the modals are closed.
	static string EndingSoonOnEnteringTheLobby()
	{
		Player.ToLobby();
		string description = null;
		GenericModal modal;
		for (int round = 0; round < 10 && (modal = PlatformUi.OnScreen<GenericModal>()) != null; round++)
		{
			if (modal is EventEndingSoonModal) description = ((UnityEngine.UI.Text)Scenes.Get(modal, "description")).text;
			GamePlay.Click(GamePlay.CloseButton(modal));
			Play.Frames(120);
		}
		return description;
	}

	[Fact]
	public void TugOfWarFromTheConsolePaysItsTeamAndRankRewardsThroughTheMailbox()
	{
		Play.ToLobby();
		// a copy of the shipped Team Clash running for an hour, with three team mates scoring 0, 100 and 200
		CommandHandlers.ExecuteCommand("TOWFake team_clash 60 3");
		CommandHandlers.ExecuteCommand("TOWSelfProgress 250");
		Play.Frames(10);

		// two hours on, the boards have ended: the lobby fetches the results
		Velrilix.Library.Web.ServerStandIn.ClockAhead = TimeSpan.FromHours(2);
		CommandHandlers.ExecuteCommand("ServerTimeAdjust 2 0 0");
		Player.ToLobby();
		Player.CloseModals();
		long coins = Millionaire.Instance.User.ItemCount("soft_currency");
		long gems = Millionaire.Instance.User.ItemCount("hard_currency");
		GamePlay.Click(((NotificationBadgeButton)Scenes.Get(Object.FindObjectOfType<HomeView>(), "mailboxButton")).Button);
		Play.Frames(30);
		ScrollList mail = (ScrollList)Scenes.Get(Object.FindObjectOfType<MailboxView>(), "scrollList");
		MonoBehaviour result = mail.Items.Find(item => ((View.MailboxMessage)item).MessageModel.ItemReference.StartsWith("team_clash"));
		GamePlay.Click((JButton)Scenes.Get(result, "openButton"));
		Play.Frames(60);
		GamePlay.Click((JButton)Scenes.Get(Object.FindObjectOfType<TugOfWarRewardsModal>(), "claimButton"));
		Play.Frames(300);
		Player.CloseModals();

		// first of the team: 10 gems, and the winning team's prize for first place: 500 coins
		Assert.Equal(gems + 10, Millionaire.Instance.User.ItemCount("hard_currency"));
		Assert.Equal(coins + 500, Millionaire.Instance.User.ItemCount("soft_currency"));
	}

	[Fact]
	public void FinigachaEventMachineGivesACapsuleForItsPrice()
	{
		Play.ToLobby();
		CommandHandlers.ExecuteCommand("EventStart capsule_fever");
		long gems = Millionaire.Instance.User.ItemCount("hard_currency");

		OpenEventPage("Capsule Fever");
		GamePlay.Click((JButton)Scenes.Get(Object.FindObjectOfType<FinigachaMachineView>(), "playButton"));
		Play.Frames(600);
		Player.CloseModals();

		PlayerFinigachaClaimedReward capsule = Assert.Single(PlayerFinigachaMachineStore.Instance.GetMachine("lucky_capsules").ClaimedRewards);
		Assert.Equal(gems - 5 + (capsule.ItemReference == "hard_currency" ? capsule.AmountRewarded : 0), Millionaire.Instance.User.ItemCount("hard_currency"));
	}

	[Fact]
	public void FinigachaMachineIsPulledAgainOnceItsCapsuleIsClaimed()
	{
		Play.ToLobby();
		CommandHandlers.ExecuteCommand("EventStart capsule_fever");
		// each pull costs more gems than the one before
		CommandHandlers.ExecuteCommand("ItemGrant hard_currency 100");

		OpenEventPage("Capsule Fever");
		JButton play = (JButton)Scenes.Get(Object.FindObjectOfType<FinigachaMachineView>(), "playButton");
		for (int pull = 0; pull < 3; pull++)
		{
			Play.Until(() => play.gameObject.activeInHierarchy && play.Interactable, 30, "the play button");
			GamePlay.Click(play);
			Play.Frames(600);
			Player.CloseModals();
		}

		Assert.Equal(3, PlayerFinigachaMachineStore.Instance.GetMachine("lucky_capsules").ClaimedRewards.Count);
		Play.Until(() => play.gameObject.activeInHierarchy, 30, "the play button");
	}

	[Fact]
	public void ShopEventSellsAPrizeForTicketsWhileInStock()
	{
		Play.ToLobby();
		CommandHandlers.ExecuteCommand("EventStart prize_shop");
		CommandHandlers.ExecuteCommand("EventAddProgress prize_shop 100");
		long gems = Millionaire.Instance.User.ItemCount("hard_currency");

		OpenEventPage("Prize Shop");
		View.ShopEventItem prize = Array.Find(Object.FindObjectsOfType<View.ShopEventItem>(), item => ((ShopEventHelper.ShopItem)Scenes.Get(item, "shopItemData")).Reward.ItemReference == "hard_currency");
		JButton buy = (JButton)Scenes.Get(prize, "actionButton");
		GamePlay.Click(buy);
		Play.Frames(30);
		GamePlay.Click((JButton)Scenes.Get(Object.FindObjectOfType<PurchaseConfirmationModal>(), "purchaseButton"));
		Play.Frames(300);
		Player.CloseModals();

		// 10 gems for 60 of the 100 tickets; the only one in stock
		Assert.Equal(gems + 10, Millionaire.Instance.User.ItemCount("hard_currency"));
		Assert.Equal(40, PlayerEventProgressStore.Get("prize_shop").Progress);
		Assert.False(buy.Interactable);
	}

	[Fact]
	public void ExpertEventUnlocksItsExpertThenGivesMoreCards()
	{
		Play.ToLobby();
		CommandHandlers.ExecuteCommand("EventStart coach_quest");
		CommandHandlers.ExecuteCommand("EventAddProgress coach_quest 160");
		Assert.False(PlayerExpertStore.IsExpertOwned("expert_coach"));

		OpenEventPage("Coach Quest");

		// 50 stars unlock the Coach, 100 more give a card of the Coach; 10 are left
		Assert.True(PlayerExpertStore.IsExpertOwned("expert_coach"));
		Assert.Equal(1, PlayerEventProgressStore.Get("coach_quest").CurrentTierLoop);
		Assert.Equal(10, PlayerEventProgressStore.Get("coach_quest").Progress);
	}

	[Fact]
	public void CoinBonusFlashEventPaysHalfAGamesCoinsAgain()
	{
		Play.ToLobby();
		CommandHandlers.ExecuteCommand("EventStart coin_bonus");
		long coins = Millionaire.Instance.User.ItemCount("soft_currency");

		ResultsData results = Player.PlayGame(6);

		// the first stage costs 100 coins
		int won = results.PlayerRewards.Amounts.GetBaseAmount("soft_currency");
		Assert.True(won > 0);
		Assert.Equal(won / 2, results.PlayerRewards.Amounts.GetTotalAmountOfItemDueToBonus("soft_currency", Model.BonusItemReason.FlashEventBonusSoftCurrency));
		Assert.Equal(coins - 100 + won + won / 2, Millionaire.Instance.User.ItemCount("soft_currency"));
	}

	[Fact]
	public void SpeedUpFlashEventHalvesTheUnlockOfABoxWonInAGame()
	{
		Play.ToLobby();
		CommandHandlers.ExecuteCommand("EventStart speed_up");
		Player.PlayGame(6);
		Player.CloseModals();

		View.GiftBoxCell cell = LobbyPlay.Field<GiftBoxCellContainer>(Object.FindObjectOfType<HomeView>(), "giftBoxCellContainer").Cells.Find(c => !c.CellModel.IsEmpty);
		LobbyPlay.Click(LobbyPlay.Field<JButton>(cell, "cellButton"));
		LobbyPlay.Click(LobbyPlay.Field<JButton>(LobbyPlay.TopModal<BoxPreviewModal>(), "startButton"));

		// the bronze box's quarter of an hour, halved
		Assert.Equal("bronze", cell.CellModel.GiftBoxReference);
		Assert.InRange((cell.CellModel.CompleteTime - SystemTime.Now).TotalMinutes, 7, 7.5);
		Assert.InRange(cell.CellModel.FlashEventTimeDiscount, 7.49, 7.5);
	}

	[Fact]
	public void BonusDropFlashEventPageSellsBoxesWhoseLifelinesComeWithOneMore()
	{
		Play.ToLobby();
		// the first box opened holds a 50:50 (forced draws)
		CommandHandlers.ExecuteCommand("ABAssign rigged_boxes");
		CommandHandlers.ExecuteCommand("BoxResetForceDraws");
		CommandHandlers.ExecuteCommand("EventStart bonus_drop");
		long lifelines = Millionaire.Instance.User.ItemCount("powerup_fifty_fifty");

		OpenEventPage("Bonus Drop");
		ScrollList shop = (ScrollList)Scenes.Get(Object.FindObjectOfType<EventPanelMiniGachaView>(), "scrollList");
		Assert.Equal(new[] { "bronze", "silver", "gold" }, shop.Items.ConvertAll(item => ((Model.GiftBox)Scenes.Get(item, "giftBox")).Reference));
		LobbyPlay.Click((JButton)Scenes.Get(shop.Items[0], "buyButton"));
		BoxPreviewModal preview = LobbyPlay.TopModal<BoxPreviewModal>();
		Play.Frames(30);
		Assert.Equal("Includes a bonus Lifeline (x1)!", ((UnityEngine.UI.Text)Scenes.Get(preview, "bonusInfoText")).text);
		LobbyPlay.Click((JButton)Scenes.Get(preview, "buyButton"));
		Model.GrantedItems cards = (Model.GrantedItems)Scenes.Get(Scenes.Get(LobbyPlay.Current, "boxOpenView"), "rewards");
		LobbyPlay.OpenBox();

		int drawn = cards.BaseItemAmounts.Amount("powerup_fifty_fifty");
		Assert.True(drawn > 0);
		Assert.Equal(drawn, cards.GetTotalAmountOfItemDueToBonus("powerup_fifty_fifty", Model.BonusItemReason.FlashEventBonusDrop));
		Assert.Equal(lifelines + 2 * drawn, Millionaire.Instance.User.ItemCount("powerup_fifty_fifty"));
	}

	[Fact]
	public void DiscountDaysFlashEventHalvesTheCostOfItsStage()
	{
		Play.ToLobby();
		// (the reference data read again, as after an update: the stages the carousel shows are the new ones)
		CommandHandlers.ExecuteCommand("DebugReloadRefData");
		CommandHandlers.ExecuteCommand("DebugSkipEarlyGame");
		Play.UntilLobby();
		CommandHandlers.ExecuteCommand("ABAssign flash_event_discount_days");
		CommandHandlers.ExecuteCommand("EventStart discount_days");
		Player.ToLobby();
		Player.CloseModals();
		long coins = Millionaire.Instance.User.ItemCount("soft_currency");

		StageView stages = GamePlay.Stages();
		GamePlay.Click((JButton)Scenes.Get(Scenes.Get(stages, "stageCarousel"), "previousPanelArrow"));
		Play.Frames(30);

		// Prime Time's 300 coins, half off, rounded up to a hundred
		Assert.Equal(StageStore.Get("stage_02").Name, ((UnityEngine.UI.Text)Scenes.Get(stages, "stageNameText")).text);
		Assert.Equal(TextFormatter.Cash(200, 1, true), ((UnityEngine.UI.Text)Scenes.Get(stages, "costCurrencyText")).text);
		Assert.Equal("50% off", ((UnityEngine.UI.Text)Scenes.Get(Scenes.Get(stages, "flashEventRibbon"), "labelText")).text);
		GamePlay.Click((JButton)Scenes.Get(stages, "playButton"));
		GamePlay.UntilQuestion();
		Assert.Equal(coins - 200, Millionaire.Instance.User.ItemCount("soft_currency"));
	}

	[Fact]
	public void DiscountDaysStayOffOutsideTheirABTest()
	{
		Play.ToLobby();
		CommandHandlers.ExecuteCommand("ABAssign flash_event_discount_days Control");
		CommandHandlers.ExecuteCommand("EventStart discount_days");

		Assert.DoesNotContain(EventHelper.GetActiveEvents(), evnt => evnt.Reference == "discount_days");
		Assert.Equal(300, StageStore.Get("stage_02").GetEventAdjustedCost(Millionaire.Instance.User.Level).Amount("soft_currency"));
	}

	// The home screen's event button, the list of events, the event's banner; then (closeModals) the modals shown over the page,
	// such as the info modal of a first visit, are closed.
	internal static void OpenEventPage(string name = "Star Hunt", bool closeModals = true)
	{
		HomeView home = Object.FindObjectOfType<HomeView>();
		GamePlay.Click((JButton)Scenes.Get(home.GetComponentInChildren<EventButton>(), "button"));
		Play.Frames(30);
		ScrollList list = (ScrollList)Scenes.Get(Object.FindObjectOfType<EventListView>(), "scrollList");
		GamePlay.Click((JButton)Scenes.Get(list.Items.Find(banner => ((UnityEngine.UI.Text)Scenes.Get(banner, "titleText")).text == name), "button"));
		Play.Frames(60);
		if (!closeModals) return;
		Player.CloseModals();
		Play.Frames(300);
	}
}

// The player's hands in the tests of events, leaderboards and leagues.
static class Player
{
	// Closes the modals shown, and those that follow them, until none is left.
	public static void CloseModals()
	{
		for (int round = 0; round < 10; round++)
		{
			GenericModal modal = PlatformUi.OnScreen<GenericModal>();
			if (modal == null) return;
			GamePlay.Click(GamePlay.CloseButton(modal));
			Play.Frames(120);
		}
	}

	// Back to the Lobby the debug console's way.
	public static void ToLobby()
	{
		CommandHandlers.ExecuteCommand("DebugLoadScene Lobby");
		Play.UntilLobby();
		Play.Frames(30);
	}

	// From the Lobby, a game of the first stage: `correct` right answers, then a wrong one; back to the Lobby. Returns what the game ended with.
	public static ResultsData PlayGame(int correct)
	{
		GamePlay.StartFromLobby();
		GamePlay.LoseAt(correct);
		ResultsData results = Millionaire.Instance.ResultsData;
		ToLobby();
		return results;
	}
}
