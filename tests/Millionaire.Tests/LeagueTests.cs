/*
 * Drives the Lobby's leaderboards through the home screen's leagues button: the weekly coins
 * board, the league tab locked below level 5, the bronze league joined at that level, game coins
 * added to the league score and a season's end with its reward. Helpers raise the level through
 * the debug console, restart the Lobby and open the board. The season test moves
 * ServerStandIn.ClockAhead seven days forward, and Dispose, run after each test, sets it back to
 * zero.
 */
using System;
using Opencoding.CommandHandlerSystem;
using UnityEngine;
using UnityEngine.UI;
using Velrilix.Library.Web;
using Xunit;
using Object = UnityEngine.Object;

// The home screen's leaderboards: the weekly coins board and, from the league's level, the player's league and its seasons.
public class LeagueTests : IDisposable
{
	/// <summary>
	/// Without this reset the seven days added by the season test would carry into the next test,
	/// and its league would start as an already ended season.
	/// </summary>
	public void Dispose()
	{
		ServerStandIn.ClockAhead = TimeSpan.Zero;
	}

	[Fact]
	public void WeeklyBoardOnTheHomeScreenShowsTheCoinsOfAGame()
	{
		Play.ToLobby();
		ResultsData results = Player.PlayGame(6);
		Assert.True(results.TotalSoftCurrency > 0);

		View.LeaderboardView board = OpenLeaderboards();
		// Below the league level the board opens on index 1 (see the locked-tab test), so the
		// first tab is clicked to show the weekly coins board.
		GamePlay.Click(Tab(board, 0));
		Play.Frames(10);

		LeaderboardManager.Entity self = LeaderboardHelper.LeaderboardScores["weekly_coins"].SelfEntity;
		Assert.Equal(results.TotalSoftCurrency, self.Score);
		Assert.Equal(1, self.Rank);
		Assert.Equal(TextFormatter.Cash(self.Score), ((Text)Scenes.Get(Scenes.Get(board, "userEntry"), "scoreText")).text);
	}

	[Fact]
	public void BelowTheLeagueLevelTheLeagueTabIsLocked()
	{
		Play.ToLobby();
		View.LeaderboardView board = OpenLeaderboards();

		Assert.Equal(1, Scenes.Get(board, "currentLeaderboardIndex"));
		Assert.True(((GameObject)Scenes.Get(board, "leaguesLockedSection")).activeSelf);
		Assert.Equal("Leagues unlock at level 5", ((Text)Scenes.Get(board, "leaguesLockedSectionText")).text);
	}

	[Fact]
	public void PlayerReachingTheLeagueLevelJoinsTheBronzeLeague()
	{
		ToLobbyAtLeagueLevel();

		Assert.True(LeaguesHelper.UserRegistered);
		View.LeaderboardView board = OpenLeaderboards();
		Assert.False(((GameObject)Scenes.Get(board, "leaguesLockedSection")).activeSelf);
		LeaguesHelper.LeagueDisplayData league = LeaguesHelper.LeagueData.Value;
		Assert.Equal("bronze", league.LeagueTier.Reference);
		Assert.Equal(AuthenticationStore.UserName, Assert.Single(league.Entries).UserName);
	}

	[Fact]
	public void GameCoinsAddToTheLeagueScore()
	{
		ToLobbyAtLeagueLevel();
		ResultsData results = Player.PlayGame(6);

		OpenLeaderboards();

		Assert.Equal(results.TotalSoftCurrency, Assert.Single(LeaguesHelper.LeagueData.Value.Entries).Score);
	}

	[Fact]
	public void SeasonEndShowsTheResultsOnceAndGrantsTheRankReward()
	{
		ToLobbyAtLeagueLevel();
		// The score of 300 is sent before the clock moves seven days ahead, so the restarted Lobby
		// finds a finished season whose ending score is 300.
		CommandHandlers.ExecuteCommand("LeaguesSendScore 300");
		Play.Frames(10);
		ServerStandIn.ClockAhead = TimeSpan.FromDays(7);
		Restart();
		// Read after the restart but before the board opens, so the later +500 counts the rank
		// reward alone.
		long coins = Millionaire.Instance.User.ItemCount("soft_currency");
		LeaguesHelper.LeagueSeasonRolloverData rollover = LeaguesHelper.SeasonRolloverData();
		Assert.True(rollover.IsValid);
		Assert.Equal(300, rollover.PrevEndingScore);

		// the results show over the leaderboards
		OpenLeaderboards();
		Player.CloseModals();

		// first of a bucket of one: the bronze tier's best reward
		Assert.Equal(coins + 500, Millionaire.Instance.User.ItemCount("soft_currency"));
		// Once shown, the rollover data is no longer valid: a second restart and opening leave the
		// coins at +500, so the reward is granted once.
		Assert.False(LeaguesHelper.SeasonRolloverData().IsValid);
		Restart();
		OpenLeaderboards();
		Player.CloseModals();
		Assert.Equal(coins + 500, Millionaire.Instance.User.ItemCount("soft_currency"));
	}

	// A fresh player raised to the league's level (5) with the debug console, back in the Lobby.
	static void ToLobbyAtLeagueLevel()
	{
		Play.ToLobby();
		CommandHandlers.ExecuteCommand("XPLevel 4");
		Player.ToLobby();
		Play.Frames(60);
	}

	static void Restart()
	{
		Play.ToLobby(false);
		Play.Frames(90);
	}

	// The home screen's leagues button (the leaderboards button while leagues are off).
	static View.LeaderboardView OpenLeaderboards()
	{
		Player.CloseModals();
		HomeView home = Object.FindObjectOfType<HomeView>();
		GamePlay.Click((JButton)Scenes.Get(Scenes.Get(home, "leaguesButton"), "button"));
		Play.Frames(30);
		return Object.FindObjectOfType<View.LeaderboardView>();
	}

	static JButton Tab(View.LeaderboardView board, int index)
	{
		// The board's leaderboards array is read through Array.GetValue, then its Button entry and
		// that entry's JButton.
		return (JButton)Scenes.Get(Scenes.Get(((Array)Scenes.Get(board, "leaderboards")).GetValue(index), "Button"), "button");
	}
}
