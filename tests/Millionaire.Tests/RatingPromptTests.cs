using Xunit;
using static LobbyPlay;

// The rating prompt's rules: play that meets a trigger (here the level milestone) opens the prompt by itself, up to
// its appearance limit and not again within its period.
public class RatingPromptTests
{
	// Levels up twice on the console (the milestone is every second level); whether the prompt opened, which is then closed.
	static bool PromptOpensAtNextMilestone()
	{
		Command("XPLevel 2");
		Play.Frames(30);
		RatingPromptModal prompt = TopModal<RatingPromptModal>();
		if (prompt != null) Click(Field<JButton[]>(prompt, "closeButtons")[0]);
		return prompt != null;
	}

	[Fact]
	public void PlayingUpToTheLevelMilestoneOpensThePromptAfterTheGame()
	{
		Play.ToLobby();
		Command("ABAssign extra_life_lifeline Control");
		Command("XPAlmostLevel");
		GamePlay.StartFromLobby();
		// a wrong answer past the first milestone ends the game, whose rewards level the player up: after its celebration, the prompt
		GamePlay.ClimbTo(5);
		GamePlay.Answer(false);
		Play.Until(() =>
		{
			if (TopModal<RatingPromptModal>() != null) return true;
			GamePlay.CloseModals();
			return false;
		}, 60, "the rating prompt");
		Assert.Equal("Game", Play.Scene);
		Assert.Equal(2, User.Level);

		// shown, it counts; closed, on to the Results
		Play.Frames(30);
		GamePlay.Continue();
		Assert.Equal("Results", Play.Scene);
		Assert.Equal(1, RatingPromptTracker.RatingPromptAppearanceCount);
	}

	[Fact]
	public void ThePromptOpensNoMoreThanItsLimit()
	{
		Play.ToLobby();
		try
		{
			for (int shown = 0; shown < 3; shown++)
			{
				Assert.True(PromptOpensAtNextMilestone());
				Command("ServerTimeAdjust 72");
			}
			Assert.False(PromptOpensAtNextMilestone());
		}
		finally { Command("ServerTimeReturn"); }
	}

	[Fact]
	public void ThePromptOpensAgainOnlyAfterItsPeriod()
	{
		Play.ToLobby();
		try
		{
			Assert.True(PromptOpensAtNextMilestone());
			Command("ServerTimeAdjust 71");
			Assert.False(PromptOpensAtNextMilestone());
			Command("ServerTimeAdjust 1");
			Assert.True(PromptOpensAtNextMilestone());
		}
		finally { Command("ServerTimeReturn"); }
	}
}
