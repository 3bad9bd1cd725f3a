using System;
using Opencoding.CommandHandlerSystem;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

// The rivals flash event, started from the debug console: a bounty picked on the event's page, a rival matched for it, the coins
// of the player's games raced against the rival's, and the rivalry's end paying the bounty by its outcome.
public class RivalTests : IDisposable
{
	// As a new process would, the next start reads the shipped reference data again (the console changes events in memory) on the real clock.
	public void Dispose()
	{
		SystemTime.Return();
		ReferenceDataStore.Unload();
	}

	static RivalEventHelper Rivals { get { return RivalEventHelper.GetInstance(FlashEventStore.Get("rivals")); } }

	static long Coins { get { return Millionaire.Instance.User.ItemCount("soft_currency"); } }

	[Fact]
	public void ABountyPickedOnTheEventPageMatchesARivalAndTheRivalryWonPaysIt()
	{
		ToRivalsPage();
		CommandHandlers.ExecuteCommand("ItemGrant soft_currency 1000");
		long coins = Coins;

		ActiveRivalry rivalry = PickTheFirstBounty();

		// 1000 coins for 2000; the rival's name on the page
		Assert.Equal(RivalEventHelper.State.ActiveRivalry, Rivals.GetState());
		Assert.Equal(coins - 1000, Coins);
		Assert.Equal(2000, rivalry.GeneratedBounty.Reward.Amount);
		object panel = Scenes.Get(Object.FindObjectOfType<RivalEventPanel>(), "activeRivalryContent");
		Assert.True(((Component)panel).gameObject.activeInHierarchy);
		Assert.Equal(rivalry.RivalOpponentData.Name, ((Text)Scenes.Get(panel, "opponentName")).text);

		// a game's coins count for the player; the console adds what the rival will have made by the end
		Player.ToLobby();
		ResultsData results = Player.PlayGame(6);
		Assert.Equal(results.TotalSoftCurrency, Rivals.GetActiveRivalry().PlayerScore);
		CommandHandlers.ExecuteCommand("RivalsAddProgress rivals " + rivalry.RivalOpponentData.TargetScore);
		RivalEventRewardsModal result = EndRivalry();
		coins = Coins;

		Assert.Equal("Winner", ((Text)Scenes.Get(result, "title")).text);
		GamePlay.Click((JButton)Scenes.Get(result, "claimButton"));
		Play.Frames(300);
		Player.CloseModals();
		Assert.Equal(coins + 2000, Coins);
		Assert.Equal(RivalEventHelper.State.BountySelect, Rivals.GetState());
		Assert.Equal(1, Rivals.GetPlayerWinDelta());
	}

	[Fact]
	public void ATiedRivalryPaysHalfTheBountyRoundedUpToAThousandCoins()
	{
		ToRivalsPage();
		CommandHandlers.ExecuteCommand("ItemGrant soft_currency 1000");
		ActiveRivalry rivalry = PickTheFirstBounty();
		CommandHandlers.ExecuteCommand("RivalsAddProgress rivals " + rivalry.RivalOpponentData.TargetScore);
		RivalEventRewardsModal result = EndRivalry();
		long coins = Coins;

		Assert.Equal("Tie", ((Text)Scenes.Get(result, "title")).text);
		GamePlay.Click((JButton)Scenes.Get(result, "claimButton"));
		Play.Frames(300);
		Player.CloseModals();
		Assert.Equal(coins + 1000, Coins);
		Assert.Equal(0, Rivals.GetPlayerWinDelta());
	}

	[Fact]
	public void ALostRivalryPaysNothingAndLowersTheNextRivalsTarget()
	{
		ToRivalsPage();
		CommandHandlers.ExecuteCommand("ItemGrant soft_currency 1000");
		PickTheFirstBounty();
		RivalEventRewardsModal result = EndRivalry();
		long coins = Coins;

		Assert.Equal("You lost", ((Text)Scenes.Get(result, "title")).text);
		Assert.False(((JButton)Scenes.Get(result, "claimButton")).gameObject.activeSelf);
		GamePlay.Click((JButton)Scenes.Get(result, "continueButton"));
		Play.Frames(60);
		Assert.Equal(coins, Coins);
		Assert.Equal(RivalEventHelper.State.BountySelect, Rivals.GetState());
		Assert.Equal(-1, Rivals.GetPlayerWinDelta());
	}

	[Fact]
	public void ABountyThePlayerCannotPayOffersCoinsInstead()
	{
		ToRivalsPage();
		long coins = Coins;
		Assert.True(coins < 1000);

		PickTheFirstBounty();

		Assert.NotNull(PlatformUi.OnScreen<OutOfCurrencyModal>());
		Assert.Equal(RivalEventHelper.State.BountySelect, Rivals.GetState());
		Assert.Equal(coins, Coins);
	}

	[Fact]
	public void WhenMatchmakingEndsThePageSaysTheRivalryIsOverAndTheEventEnds()
	{
		ToRivalsPage();
		// matchmaking runs six hours from the start
		CommandHandlers.ExecuteCommand("ServerTimeAdjust 7 0 0");
		Play.Frames(120);

		ConfirmationModal over = PlatformUi.OnScreen<ConfirmationModal>();
		Assert.Equal("Rivalry over", ((Text)Scenes.Get(over, "title")).text);
		GamePlay.Click((JButton)Scenes.Get(over, "okButton"));
		Play.Frames(60);

		Assert.DoesNotContain(EventHelper.GetActiveEvents(), evnt => evnt.Reference == "rivals");
	}

	[Fact]
	public void ARivalMatchedRightAfterALostGameOpensItsPage()
	{
		// two games won, then one lost at its first question: the rival's target follows the player's win rate, and may round to nothing
		Play.ToLobby();
		Player.PlayGame(6);
		Player.PlayGame(6);
		Player.PlayGame(0);
		CommandHandlers.ExecuteCommand("EventStart rivals");
		Player.ToLobby();
		Player.CloseModals();
		EventTests.OpenEventPage("Rivals");
		CommandHandlers.ExecuteCommand("ItemGrant soft_currency 1000");

		PickTheFirstBounty();

		Assert.Equal(RivalEventHelper.State.ActiveRivalry, Rivals.GetState());
		Assert.True(((Component)Scenes.Get(Object.FindObjectOfType<RivalEventPanel>(), "activeRivalryContent")).gameObject.activeInHierarchy);
	}

	// A player with a game behind them (a rival's target follows the player's record) starts the rivals event from the console
	// and opens its page, which offers the bounties.
	static void ToRivalsPage()
	{
		Play.ToLobby();
		Player.PlayGame(6);
		// (the console reloads the lobby)
		CommandHandlers.ExecuteCommand("EventStart rivals");
		Player.ToLobby();
		Player.CloseModals();
		EventTests.OpenEventPage("Rivals");
	}

	// The page's first bounty (1000 coins for 2000), selected and confirmed; the search for a rival runs its course.
	static ActiveRivalry PickTheFirstBounty()
	{
		ScrollList bounties = (ScrollList)Scenes.Get(Scenes.Get(Object.FindObjectOfType<RivalEventPanel>(), "bountySelectContent"), "bountyList");
		View.RivalEventBounty bounty = (View.RivalEventBounty)bounties.Items[0];
		GamePlay.Click((JButton)Scenes.Get(bounty, "fullsizeSelectButton"));
		GamePlay.Click((JButton)Scenes.Get(bounty, "confirmButton"));
		Play.Frames(300);
		return Rivals.GetState() == RivalEventHelper.State.ActiveRivalry ? Rivals.GetActiveRivalry() : null;
	}

	// The rivalry's two hours past: the page shows its result.
	static RivalEventRewardsModal EndRivalry()
	{
		CommandHandlers.ExecuteCommand("ServerTimeAdjust 3 0 0");
		Player.ToLobby();
		Player.CloseModals();
		EventTests.OpenEventPage("Rivals", false);
		return PlatformUi.OnScreen<RivalEventRewardsModal>();
	}
}
