using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// The player's progress that a game leaves: kept in the player data and read back by the next start of the program.
public class ProgressTests
{
	static void Restart()
	{
		Play.Stop();
		Play.Start(false);
		Play.Until(() => Play.Scene == "Lobby" && Object.FindObjectOfType<LobbyController>() != null, what: "the Lobby");
	}

	[Fact]
	public void AFinishedGamesWinningsGameCountAndXpAreKeptAfterARestart()
	{
		Play.ToLobby();
		GamePlay.StartFromLobby();
		while (GamePlay.Question.Index < 6)
		{
			GamePlay.Answer(true);
			GamePlay.Continue();
		}
		GamePlay.Answer(false);
		GamePlay.Continue();
		Assert.Equal("Results", Play.Scene);
		long coins = Millionaire.Instance.User.ItemCount("soft_currency");

		Restart();

		PlayerStats stats = PlayerStats.GetUserInstance();
		Assert.Equal(1, stats.GameCount);
		Assert.Equal(1000, stats.TotalWinnings);
		Assert.Equal(50, Millionaire.Instance.User.ItemCount("xp"));
		Assert.Equal(coins, Millionaire.Instance.User.ItemCount("soft_currency"));
		Assert.Equal(1000, PlayerStageDataManager.GetCashTotalForStage("stage_01"));
	}
}
