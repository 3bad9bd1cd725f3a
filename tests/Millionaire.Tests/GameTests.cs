using System;
using System.Reflection;
using Game;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// Drives a game as the player does: the lobby's buttons, the answers, the power-up buttons and the taps between questions.
public static class GamePlay
{
	public static object F(object owner, string name)
	{
		for (Type t = owner.GetType(); t != null; t = t.BaseType)
		{
			FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
			if (f != null) return f.GetValue(owner);
		}
		throw new MissingFieldException(owner.GetType().Name, name);
	}

	// A tap on a button on screen.
	public static void Click(object button)
	{
		JButton jButton = (JButton)button;
		Assert.True(jButton.gameObject.activeInHierarchy, jButton.name + " is on screen");
		jButton.ButtonComponent.onClick.Invoke();
	}

	public static GameController Current { get { return Object.FindObjectOfType<GameController>(); } }
	public static Logic GameLogic { get { return (Logic)F(Current, "logic"); } }
	public static ActiveQuestion Question { get { return GameLogic.ActiveQuestion; } }
	public static QuestionView QuestionScreen { get { return (QuestionView)F(F(Current, "questionController"), "view"); } }
	public static object Ladder { get { return F(F(Current, "progressController"), "view"); } }

	// The question screen waits for an answer.
	public static bool AtQuestion
	{
		get { return Play.Scene == "Game" && QuestionScreen.gameObject.activeInHierarchy && Question.Result == QuestionResult.None; }
	}

	// The home screen's campaign button, then the stage's play button, up to the first question.
	public static void StartFromLobby()
	{
		Click(F(Object.FindObjectOfType<HomeView>(), "campaignButton"));
		Play.Frames(10);
		Click(F(Object.FindObjectOfType<StageView>(), "playButton"));
		Play.Until(() => Play.Scene == "Game" && Current != null && AtQuestion, 60, "the first question");
	}

	// Taps through what stands between two questions (the versus result, tap to continue, modals) up to the next question or the Results.
	public static void Continue()
	{
		Play.Until(() =>
		{
			if (Play.Scene == "Results") return true;
			if (Play.Scene != "Game" || Current == null) return false;
			if (AtQuestion) return true;
			object view = Ladder;
			if (view is PvPProgressView && ((GameObject)F(view, "phaseResultPanel")).activeInHierarchy) Click(F(view, "phaseResultCloseButton"));
			if (((JButton)F(view, "tapToContinueButton")).gameObject.activeInHierarchy) Click(F(view, "tapToContinueButton"));
			CloseModals();
			return false;
		}, 60, "the next question or the results");
	}

	public static void CloseModals()
	{
		foreach (GenericModal modal in Object.FindObjectsOfType<GenericModal>())
			if (modal.gameObject.activeInHierarchy) Click(((JButton[])F(modal, "closeButtons"))[0]);
	}

	// Taps the right or a wrong answer of the question on screen.
	public static void Answer(bool correct)
	{
		foreach (string name in new[] { "answerA", "answerB", "answerC", "answerD" })
		{
			View.Answer answer = (View.Answer)F(QuestionScreen, name);
			if (((Model.Answer)F(answer, "answer")).Correct == correct && ((JButton)F(answer, "button")).Interactable)
			{
				Click(F(answer, "button"));
				return;
			}
		}
		Assert.Fail("no " + (correct ? "right" : "wrong") + " answer to tap");
	}

	// The power-up button of the question screen (or of the money ladder) for the power-up.
	public static View.PowerUpButton PowerUpButton(object view, string reference)
	{
		return ((System.Collections.Generic.List<View.PowerUpButton>)F(view, "powerUpButtons")).Find(b => (string)F(b, "powerupReference") == reference);
	}
}

public class GameTests
{
	static Model.User User { get { return Millionaire.Instance.User; } }

	static string Text(object owner, string field)
	{
		return ((UnityEngine.UI.Text)GamePlay.F(owner, field)).text;
	}

	static void Console(string line)
	{
		Opencoding.CommandHandlerSystem.CommandHandlers.ExecuteCommand(line);
	}

	// Answers right up to the question with the index given (the versus phase is won at the fifth).
	static void ClimbTo(int index)
	{
		while (GamePlay.Question.Index < index)
		{
			GamePlay.Answer(true);
			GamePlay.Continue();
		}
	}

	static ResultsView Results { get { return Object.FindObjectOfType<ResultsView>(); } }

	[Fact]
	public void PlayOnAStageFromTheLobbyStartsAGameOfThatStage()
	{
		Play.ToLobby();
		Console("DebugSkipEarlyGame");
		Play.Until(() => Play.Scene == "Lobby" && Object.FindObjectOfType<LobbyController>() != null, 30, "the Lobby");
		Play.Frames(30);
		GamePlay.Click(GamePlay.F(Object.FindObjectOfType<HomeView>(), "campaignButton"));
		Play.Frames(30);
		StageView stages = Object.FindObjectOfType<StageView>();
		GamePlay.Click(GamePlay.F(GamePlay.F(stages, "stageCarousel"), "previousPanelArrow"));
		Play.Frames(30);
		Assert.Equal(StageStore.Get("stage_02").Name, Text(stages, "stageNameText"));
		long coins = User.ItemCount("soft_currency");
		GamePlay.Click(GamePlay.F(stages, "playButton"));
		Play.Until(() => Play.Scene == "PvPLoader", 10, "the PvP loader");
		Play.Until(() => Play.Scene == "Game" && GamePlay.Current != null && GamePlay.AtQuestion, 60, "the first question");

		Assert.Equal("stage_02", Millionaire.Instance.GameParameters.Mode.Stage.Reference);
		Assert.Equal(coins - 300, User.ItemCount("soft_currency"));
		Assert.Equal(0, GamePlay.Question.Index);
		Assert.Equal(GamePlay.Question.Question.Text, Text(GamePlay.QuestionScreen, "questionText"));
		Assert.Equal(TextFormatter.Cash(100), Text(GamePlay.QuestionScreen, "cashText"));
	}

	[Fact]
	public void RightAnswersClimbTheLadderToTheMillion()
	{
		Play.ToLobby();
		GamePlay.StartFromLobby();
		GamePlay.Answer(true);
		GamePlay.Continue();
		Assert.Equal(1, GamePlay.Question.Index);
		Assert.Equal(TextFormatter.Cash(200), Text(GamePlay.QuestionScreen, "cashText"));

		// the ladder's questions get harder tier by tier
		int difficulty = GamePlay.Question.Question.Difficulty;
		while (GamePlay.Question.Index < 14)
		{
			GamePlay.Answer(true);
			GamePlay.Continue();
			Assert.True(GamePlay.Question.Question.Difficulty >= difficulty);
			difficulty = GamePlay.Question.Question.Difficulty;
		}
		Assert.True(difficulty > GamePlay.GameLogic.TierInfos[0].Question.Difficulty);
		GamePlay.Answer(true);
		GamePlay.Continue();

		Assert.Equal("Results", Play.Scene);
		Assert.Equal(TextFormatter.Cash(1000000), Text(Results, "cashText"));
		Assert.Equal(1000000, PlayerStats.GetUserInstance().TotalWinnings);
		Assert.Equal(1, PlayerStats.GetUserInstance().MillionDollarWins);
	}

	[Fact]
	public void AWrongAnswerEndsTheGameWithNothingBeforeAMilestone()
	{
		Play.ToLobby();
		GamePlay.StartFromLobby();
		GamePlay.Answer(true);
		GamePlay.Continue();
		GamePlay.Answer(false);
		GamePlay.Continue();

		Assert.Equal("Results", Play.Scene);
		Assert.Equal(TextFormatter.Cash(0), Text(Results, "cashText"));
		Assert.Equal(1, PlayerStats.GetUserInstance().GameCount);
	}

	[Fact]
	public void AWrongAnswerInTheClimbKeepsTheMilestoneWhereTheOpponentLost()
	{
		Play.ToLobby();
		GamePlay.StartFromLobby();
		ClimbTo(6);
		Assert.True(GamePlay.GameLogic.TierInfos[4].IsSafe);
		GamePlay.Answer(false);
		GamePlay.Continue();

		Assert.Equal(TextFormatter.Cash(1000), Text(Results, "cashText"));
		Assert.Equal(1000, PlayerStats.GetUserInstance().TotalWinnings);
		Assert.Contains(GiftBoxCellStore.All(), cell => cell.GiftBoxReference == "bronze");
	}

	[Fact]
	public void RunningOutOfTimeEndsTheGame()
	{
		Play.ToLobby();
		GamePlay.StartFromLobby();
		Play.Until(() => GamePlay.Question.Result != QuestionResult.None, 40, "the time out");
		Assert.Equal(QuestionResult.TimeOut, GamePlay.Question.Result);
		Assert.Equal("0", Text(GamePlay.QuestionScreen, "timerText"));
		GamePlay.Continue();

		Assert.Equal("Results", Play.Scene);
		Assert.Equal(1, PlayerStats.GetUserInstance().GameCount);
	}

	[Fact]
	public void WalkingAwayInTheClimbKeepsTheLastAnswersPrize()
	{
		Play.ToLobby();
		GamePlay.StartFromLobby();
		JButton walkAway = (JButton)GamePlay.F(GamePlay.QuestionScreen, "walkAwayButton");
		Assert.False(walkAway.gameObject.activeInHierarchy);
		ClimbTo(7);
		Assert.True(walkAway.gameObject.activeInHierarchy);
		GamePlay.Click(walkAway);
		GamePlay.Continue();

		Assert.Equal(TextFormatter.Cash(4000), Text(Results, "cashText"));
		Assert.Equal(4000, PlayerStats.GetUserInstance().TotalWinnings);
	}

	[Fact]
	public void FiftyFiftyTakesAwayTwoWrongAnswers()
	{
		Play.ToLobby();
		GamePlay.StartFromLobby();
		GamePlay.Click(GamePlay.F(GamePlay.PowerUpButton(GamePlay.QuestionScreen, "powerup_fifty_fifty"), "button"));

		Assert.Equal(1, User.ItemCount("powerup_fifty_fifty"));
		Assert.Equal(2, GamePlay.Question.DisabledAnswers.Count);
		Assert.DoesNotContain(GamePlay.Question.CorrectAnswerIndex, GamePlay.Question.DisabledAnswers);
		int open = 0;
		foreach (string name in new[] { "answerA", "answerB", "answerC", "answerD" })
			if (((JButton)GamePlay.F(GamePlay.F(GamePlay.QuestionScreen, name), "button")).Interactable) open++;
		Assert.Equal(2, open);
		Assert.False(((JButton)GamePlay.F(GamePlay.PowerUpButton(GamePlay.QuestionScreen, "powerup_fifty_fifty"), "button")).Interactable);
	}

	[Fact]
	public void AskingTheAudienceShowsTheirVotes()
	{
		Play.ToLobby();
		GamePlay.StartFromLobby();
		GamePlay.Click(GamePlay.F(GamePlay.PowerUpButton(GamePlay.QuestionScreen, "powerup_audience"), "button"));
		Play.Frames(30);

		Assert.Equal(1, User.ItemCount("powerup_audience"));
		AskAudienceModal modal = Object.FindObjectOfType<AskAudienceModal>();
		Assert.True(modal.gameObject.activeInHierarchy);
		float total = 0;
		foreach (UnityEngine.UI.Slider bar in (System.Collections.Generic.List<UnityEngine.UI.Slider>)GamePlay.F(modal, "barSliders")) total += bar.value;
		Assert.Equal(1f, total, 2);
	}

	[Fact]
	public void SwitchingTheQuestionServesAnotherOfTheSameTier()
	{
		Play.ToLobby();
		GamePlay.StartFromLobby();
		Model.Question before = GamePlay.Question.Question;
		GamePlay.Click(GamePlay.F(GamePlay.PowerUpButton(GamePlay.QuestionScreen, "powerup_question_swap"), "button"));
		Play.Frames(30);

		Assert.Equal(0, User.ItemCount("powerup_question_swap"));
		Assert.NotEqual(before.Reference, GamePlay.Question.Question.Reference);
		Assert.Equal(before.Difficulty, GamePlay.Question.Question.Difficulty);
		Assert.Equal(GamePlay.Question.Question.Text, Text(GamePlay.QuestionScreen, "questionText"));
		Assert.Equal(0, GamePlay.Question.Index);
		Assert.True(GamePlay.AtQuestion);
	}

	[Fact]
	public void AnExpertsFirstAnswerPointsAtTheRightAnswer()
	{
		Play.ToLobby();
		Console("ExpertGrantAll");
		GamePlay.StartFromLobby();
		GamePlay.Click(GamePlay.F(GamePlay.PowerUpButton(GamePlay.QuestionScreen, "powerup_expert"), "button"));
		Play.Frames(30);
		View.UseExpertModalItem item = Object.FindObjectOfType<UseExpertModal>().GetComponentsInChildren<View.UseExpertModalItem>()[0];
		Model.PlayerExpert expert = (Model.PlayerExpert)GamePlay.F(item, "expert");
		GamePlay.Click(GamePlay.F(item, "button"));
		Play.Frames(30);

		Assert.True(Object.FindObjectOfType<ExpertAnswerModal>().gameObject.activeInHierarchy);
		object rightAnswer = GamePlay.F(GamePlay.QuestionScreen, "answer" + "ABCD"[GamePlay.Question.CorrectAnswerIndex]);
		Assert.NotNull(((Utilities.PrefabInstantiator)GamePlay.F(rightAnswer, "expertInstantiator")).InstantiatedObject);
		Assert.False(expert.IsReady);
		Assert.Contains("powerup_expert", GamePlay.Question.UsedPowerUps);
	}

	[Fact]
	public void APowerUpWithoutItemsIsBoughtWithGemsAndCounted()
	{
		Play.ToLobby();
		Console("ItemConsume powerup_fifty_fifty 2");
		GamePlay.StartFromLobby();
		View.PowerUpButton button = GamePlay.PowerUpButton(GamePlay.QuestionScreen, "powerup_fifty_fifty");
		Assert.Equal("10", Text(button, "costText"));
		GamePlay.Click(GamePlay.F(button, "button"));

		Model.PowerUpTracker tracker = (Model.PowerUpTracker)GamePlay.F(GamePlay.Current, "powerUpTracker");
		Assert.Equal(1, tracker[PowerUpStore.Get("powerup_fifty_fifty")].ImpulsePurchaseCount);
		Assert.Equal(15, User.ItemCount("hard_currency"));
		Assert.Equal(2, GamePlay.Question.DisabledAnswers.Count);
	}

	[Fact]
	public void WithoutGemsOrItemsAPowerUpCannotBeUsed()
	{
		Play.ToLobby();
		Console("ItemConsume powerup_fifty_fifty 2");
		Console("ItemConsume hard_currency 25");
		GamePlay.StartFromLobby();
		View.PowerUpButton button = GamePlay.PowerUpButton(GamePlay.QuestionScreen, "powerup_fifty_fifty");
		GamePlay.Click(GamePlay.F(button, "button"));

		Assert.Empty(GamePlay.Question.DisabledAnswers);
		Model.PowerUpTracker tracker = (Model.PowerUpTracker)GamePlay.F(GamePlay.Current, "powerUpTracker");
		Assert.Equal(0, tracker[PowerUpStore.Get("powerup_fifty_fifty")].ImpulsePurchaseCount);
	}

	[Fact]
	public void AnExtraLifeLetsThePlayerAnswerAgain()
	{
		Play.ToLobby();
		Console("ABAssign extra_life_lifeline");
		GamePlay.StartFromLobby();
		GamePlay.Answer(false);
		Play.Frames(30);
		ExtraLifeLifelineModal modal = Object.FindObjectOfType<ExtraLifeLifelineModal>();
		Assert.True(modal.gameObject.activeInHierarchy);
		GamePlay.Click(GamePlay.F(modal, "buyButton"));
		Play.Frames(30);

		Assert.Single(GamePlay.Question.DisabledAnswers);
		GamePlay.Answer(true);
		GamePlay.Continue();
		Assert.Equal(1, GamePlay.Question.Index);
		Assert.Equal("Game", Play.Scene);
	}

	[Fact]
	public void TheMilestoneMakerMakesTheTierReachedSafe()
	{
		Play.ToLobby();
		Console("ABAssign milestone_maker");
		Console("ItemGrant powerup_milestone_maker 1");
		GamePlay.StartFromLobby();
		ClimbTo(7);
		GamePlay.Answer(true);
		Play.Until(() => ((MonoBehaviour)GamePlay.Ladder).gameObject.activeInHierarchy, 20, "the money ladder");
		Play.Frames(10);
		View.PowerUpButton button = GamePlay.PowerUpButton(GamePlay.Ladder, "powerup_milestone_maker");
		Assert.True(button.gameObject.activeInHierarchy);
		GamePlay.Click(GamePlay.F(button, "button"));

		Assert.True(GamePlay.GameLogic.TierInfos[7].IsSafe);
		Assert.Equal(0, User.ItemCount("powerup_milestone_maker"));
		GamePlay.Continue();
		GamePlay.Answer(false);
		GamePlay.Continue();
		Assert.Equal(TextFormatter.Cash(8000), Text(Results, "cashText"));
	}

	[Fact]
	public void ALevelUpIsShownOnTheResultsBeforeTheWayBackToTheLobby()
	{
		Play.ToLobby();
		Console("XPAlmostLevel");
		GamePlay.StartFromLobby();
		GamePlay.Answer(false);
		GamePlay.Continue();
		Play.Frames(120);

		Assert.Equal(2, User.Level);
		LevelUpModal levelUp = Object.FindObjectOfType<LevelUpModal>();
		Assert.True(levelUp.gameObject.activeInHierarchy);
		JButton lobby = (JButton)GamePlay.F(Results, "lobbyButton");
		Assert.False(lobby.gameObject.activeInHierarchy);
		GamePlay.Click(((JButton[])GamePlay.F(levelUp, "continueButtons"))[0]);
		Play.Until(() => lobby.gameObject.activeInHierarchy, 20, "the lobby button");
		GamePlay.Click(lobby);
		Play.Until(() => Play.Scene == "Lobby" && Object.FindObjectOfType<LobbyController>() != null, 30, "the Lobby");
	}

	[Fact]
	public void PlayAgainOnTheResultsStartsTheSameStageAgain()
	{
		Play.ToLobby();
		Console("DebugSkipEarlyGame");
		Play.Until(() => Play.Scene == "Lobby" && Object.FindObjectOfType<LobbyController>() != null, 30, "the Lobby");
		Play.Frames(30);
		// the play again offer follows the first collect of the free gift box
		GamePlay.Click(GamePlay.F(Object.FindObjectOfType<View.FreeCoins>(), "collectButton"));
		GamePlay.StartFromLobby();
		string stage = Millionaire.Instance.GameParameters.Mode.Stage.Reference;
		GamePlay.Answer(false);
		GamePlay.Continue();
		JButton again = (JButton)GamePlay.F(Results, "playAgainButton");
		Play.Until(() => again.gameObject.activeInHierarchy, 20, "the play again button");
		long coins = User.ItemCount("soft_currency");
		GamePlay.Click(again);
		Play.Until(() => Play.Scene == "Game" && GamePlay.Current != null && GamePlay.AtQuestion, 60, "the next game's first question");

		Assert.Equal(stage, Millionaire.Instance.GameParameters.Mode.Stage.Reference);
		Assert.Equal(coins - StageStore.Get(stage).SoftCost, User.ItemCount("soft_currency"));
		Assert.Equal(0, GamePlay.Question.Index);
	}

	[Fact]
	public void ATargetBlasterEventsStagePlaysToItsTargetForTheTiersReward()
	{
		Play.ToLobby();
		Console("EventStart target_blaster");
		Play.Frames(60);
		GamePlay.Click(GamePlay.F(Object.FindObjectOfType<HomeView>(), "campaignButton"));
		Play.Frames(10);
		StageView stages = Object.FindObjectOfType<StageView>();
		GamePlay.Click(GamePlay.F(GamePlay.F(stages, "stageCarousel"), "nextPanelArrow"));
		Play.Frames(30);
		Assert.Equal(StageStore.Get("stage_target_blaster").Name, Text(stages, "stageNameText"));
		GamePlay.Click(GamePlay.F(stages, "playButton"));
		Play.Until(() => Play.Scene == "Game" && GamePlay.Current != null && GamePlay.AtQuestion, 60, "the first question");
		Assert.IsType<TargetBlasterMode>(Millionaire.Instance.GameParameters.Mode);
		Assert.Equal(3, GamePlay.GameLogic.TierInfos.Count);
		long coins = User.ItemCount("soft_currency");

		for (int i = 0; i < 3; i++)
		{
			GamePlay.Answer(true);
			GamePlay.Continue();
		}

		Assert.Equal("Results", Play.Scene);
		Model.FlashEvent targetBlaster = (Model.FlashEvent)EventHelper.GetEvent("target_blaster");
		Assert.Equal(1, targetBlaster.Progress.Progress);
		Assert.Equal(coins + 500, User.ItemCount("soft_currency"));
	}

	[Fact]
	public void WatchingAnAdOnTheResultsDoublesTheXpWon()
	{
		Play.ToLobby();
		GamePlay.StartFromLobby();
		GamePlay.Answer(false);
		GamePlay.Continue();
		Play.Frames(60);
		Assert.Equal("50", Text(Results, "xpText"));
		GamePlay.Click(GamePlay.F(GamePlay.F(Results, "xpAdButton"), "actionButton"));
		Play.Frames(90);

		Assert.Equal(100, User.ItemCount("xp"));
		Assert.Equal("100", Text(Results, "xpText"));
		Assert.False(((MonoBehaviour)GamePlay.F(Results, "xpAdButton")).gameObject.activeSelf);
	}
}
