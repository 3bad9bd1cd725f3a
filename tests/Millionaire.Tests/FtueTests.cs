using System.Linq;
using Xunit;
using static LobbyPlay;

// The first-time flows of the shipped tutorial version (3): the guided steps of the FTUE depot, the starter questions, the new
// player's coins, the experts tab's guide and the console's FTUE commands.
public class FtueTests
{
	[Fact]
	public void TheFirstGamesMatchmakingWaitsForItsGuidedStepToBeTappedAway()
	{
		Play.ToLobby();
		GamePlay.Click(Field<JButton>(GamePlay.Stages(), "playButton"));
		Play.Until(() => FTUEManager.IsActive("ftue_matchmaking"), 30, "the matchmaking's step");
		FTUEModal step = Opened<FTUEModal>();
		Assert.Equal("We found you an opponent! Answer more questions right than they do to win the round.", Field<UnityEngine.UI.Text>(step, "description").text);
		Play.Frames(300);
		Assert.Same(step, TopModal<FTUEModal>());

		// a tap anywhere: on to the ladder's step, then the first question
		Click(Field<JButton>(step, "fullScreenButton"));
		GamePlay.UntilQuestion();
		Assert.True(PlayerAchievementStore.IsComplete("ftue_matchmaking"));
		Assert.True(PlayerAchievementStore.IsComplete("ftue_money_ladder_rules"));
		Play.Frames(30);
		Assert.False(step.gameObject.activeInHierarchy, "the guided step is still on screen");
	}

	[Fact]
	public void TheFirstGameServesTheStarterQuestionsOnePerDifficulty()
	{
		Play.ToLobby();
		Command("ABAssign easy_question_ftue");
		GamePlay.StartFromLobby();

		for (int difficulty = 1; difficulty <= 15; difficulty++)
		{
			Model.FtueQuestion starter = FtueQuestionStore.All(q => q.Game == 1 && q.Difficulty == difficulty).Single();
			Assert.Equal(starter.QuestionReference, GamePlay.Question.Question.Reference);
			GamePlay.Answer(true);
			GamePlay.Continue();
		}
		Assert.Equal("Results", Play.Scene);
	}

	[Fact]
	public void AfterTheStarterGamesTheQuestionsComeFromThePacks()
	{
		Play.ToLobby();
		Command("ABAssign easy_question_ftue");
		Command("PlayerStatsSetGameCount 3");
		GamePlay.StartFromLobby();

		// drawn at random among the pack's questions of each difficulty (the starter ones among them)
		Assert.NotEqual(FtueQuestionStore.All(q => q.Game == 1).OrderBy(q => q.Difficulty).Select(q => q.QuestionReference), GamePlay.GameLogic.TierInfos.Select(tier => tier.Question.Reference));
	}

	[Fact]
	public void ANewPlayersCoinsAreToppedUpForTheFirstThreeGamesOnly()
	{
		Play.ToLobby();
		Command("ItemConsume soft_currency 950");
		Reenter();
		Assert.Equal(1000, User.ItemCount("soft_currency"));

		// one game played: enough for the two left
		long cost = StageStore.Get("stage_01").SoftCost;
		Command("PlayerStatsSetGameCount 1");
		Command("ItemConsume soft_currency 950");
		Reenter();
		Assert.Equal(1000 - cost, User.ItemCount("soft_currency"));

		Command("PlayerStatsSetGameCount 3");
		Command("ItemConsume soft_currency " + (1000 - cost - 50));
		Reenter();
		Assert.Equal(50, User.ItemCount("soft_currency"));
	}

	[Fact]
	public void TheExpertsTabExplainsItselfOnTheFirstVisitOnly()
	{
		Play.ToLobby();

		Tab<ExpertView>();
		ExpertInfoModal guide = TopModal<ExpertInfoModal>();
		Assert.NotNull(guide);
		Click(Field<JButton[]>(guide, "closeButtons")[0]);
		Assert.True(PlayerAchievementStore.IsComplete("ftue_experts_screen_overview"));

		Tab<HomeView>();
		Tab<ExpertView>();
		Assert.Null(TopModal<ExpertInfoModal>());
	}

	[Fact]
	public void FTUECompleteAndFTUEResetMarkFirstTimeStepsDoneAndUndone()
	{
		Play.ToLobby();

		// the free box's first collect: the step after which the results offer to play again
		Command("FTUEComplete ftue_lobby_collect_bank");
		Assert.True(PlayerAchievementStore.IsComplete("ftue_lobby_collect_bank"));
		Command("FTUEReset ftue_lobby_collect_bank");
		Assert.False(PlayerAchievementStore.IsComplete("ftue_lobby_collect_bank"));

		// without a name: every guided step
		Command("FTUEComplete");
		Assert.All(FTUEStore.AllKeys(), step => Assert.True(PlayerAchievementStore.IsComplete(step)));
		Command("FTUEReset");
		Assert.DoesNotContain(FTUEStore.AllKeys(), PlayerAchievementStore.IsComplete);
	}
}
