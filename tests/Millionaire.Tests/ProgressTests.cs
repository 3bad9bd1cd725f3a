/*
 * Checks that progress survives a restart in the same process. A first start plays one game to a
 * loss at question six, then a second start without wiping data reads the player data back. The
 * second test raises the last level entry's required XP on the server and checks that a level-30
 * player still starts, with XP set to that requirement.
 */
using Newtonsoft.Json.Linq;
using Xunit;

// The player's progress that a game leaves: kept in the player data and read back by the next start of the program.
public class ProgressTests
{
	[Fact]
	public void AFinishedGamesWinningsGameCountAndXpAreKeptAfterARestart()
	{
		Play.ToLobby();
		GamePlay.StartFromLobby();
		GamePlay.LoseAt(6);
		Assert.Equal("Results", Play.Scene);
		long coins = Millionaire.Instance.User.ItemCount("soft_currency");

		// Passing false skips wiping the database, files and prefs, so only what the game saved is
		// read back.
		Play.ToLobby(false);

		PlayerStats stats = PlayerStats.GetUserInstance();
		Assert.Equal(1, stats.GameCount);
		Assert.Equal(1000, stats.TotalWinnings);
		Assert.Equal(50, Millionaire.Instance.User.ItemCount("xp"));
		Assert.Equal(coins, Millionaire.Instance.User.ItemCount("soft_currency"));
		Assert.Equal(1000, PlayerStageDataManager.GetCashTotalForStage("stage_01"));
	}

	[Fact]
	public void APlayerAtTheTopLevelStillStartsAfterTheLevelCurveIsRaised()
	{
		Play.ToLobby();
		PlatformUi.Command("XPLevel 29");
		Assert.Equal(30, Millionaire.Instance.User.Level);
		JObject refData = JObject.Parse(DataTests.ShippedRefData);
		// Only the last entry in the copied reference data changes, and it goes to the server.
		refData["level22.0.0"]["entities"].Last["document"]["required_xp"] = 50000;
		DataTests.OnServer(server => server["Depots"] = refData);

		Play.ToLobby(false);

		Assert.Equal(30, Millionaire.Instance.User.Level);
		Assert.Equal(50000, Millionaire.Instance.User.ItemCount("xp"));
	}
}
