/*
 * GamePlay drives a game through the same buttons the player taps. Click calls a button's
 * listeners once it is on screen, and the properties reach the running GameController's logic and
 * views through Scenes.Get. The Until-based helpers tap through guided steps, the ladder's screens
 * and modals until the wanted state is reached. GameTests uses these helpers from the Lobby:
 * console commands set up A/B tests and items, StartFromLobby reaches the first question, and each
 * Answer is followed by Continue before the next step. The properties find the controller anew on
 * each access, so they work only while the Game scene runs.
 */
using Game;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;
using static LobbyPlay;

// Drives a game as the player does: the lobby's buttons, the answers, the power-up buttons and the taps between questions.
public static class GamePlay
{
	// A tap on a button on screen.
	public static void Click(object button)
	{
		// The argument is an object because Scenes.Get returns one. Anything but a JButton fails
		// here with a cast exception rather than an assertion.
		JButton jButton = (JButton)button;
		// The listeners are called directly rather than through a pointer event. This check is
		// what keeps a test from tapping a button the player could not see. Interactable is not
		// checked here; callers that need it (Answer, Stages) check or wait for it themselves.
		Assert.True(jButton.gameObject.activeInHierarchy, jButton.name + " is not on screen");
		jButton.ButtonComponent.onClick.Invoke();
	}

	/// <summary>
	/// Each property looks the controller up again, so after the Game scene is left Current is
	/// null. The properties built on it then fail instead of returning stale objects.
	/// </summary>
	public static GameController Current { get { return Object.FindObjectOfType<GameController>(); } }
	public static Logic GameLogic { get { return (Logic)Scenes.Get(Current, "logic"); } }
	public static ActiveQuestion Question { get { return GameLogic.ActiveQuestion; } }
	public static QuestionView QuestionScreen { get { return (QuestionView)Scenes.Get(Current, "questionController.view"); } }
	public static object Ladder { get { return Scenes.Get(Current, "progressController.view"); } }

	// The question screen waits for an answer (no guided step over it).
	public static bool AtQuestion
	{
		// The checks run in this order so that the controller and its views are only read while
		// the Game scene is loaded. A question counts as waiting only while its Result is still
		// None and no guided step covers it.
		get { return Play.Scene == "Game" && Current != null && QuestionScreen.gameObject.activeInHierarchy && Question.Result == QuestionResult.None && !FTUEManager.IsActive(); }
	}

	// Up to the first question, tapping away the guided steps of a first game (and the ladder's tap to continue, where the mini store is on).
	public static void UntilQuestion()
	{
		// Each pass does at most one kind of tap before checking again, so the screen can move on
		// between passes. A guided step is closed first; otherwise the ladder's tap to continue is
		// pressed if it shows.
		Play.Until(() =>
		{
			// GamePlay's own CloseModals closes a guided step through its full-screen button (see
			// CloseButton).
			if (FTUEManager.IsActive()) CloseModals();
			else if (Play.Scene == "Game" && Current != null && ((JButton)Scenes.Get(Ladder, "tapToContinueButton")).gameObject.activeInHierarchy) Click(Scenes.Get(Ladder, "tapToContinueButton"));
			return AtQuestion;
		}, 60, "the first question");
	}

	// The home screen's campaign button: the stage carousel (its guided step of a first visit tapped away; a stage the level opened is
	// unlocked on it first: its note tapped, its gift collected).
	public static StageView Stages()
	{
		Click(Scenes.Get(Object.FindObjectOfType<HomeView>(), "campaignButton"));
		Play.Frames(30);
		// A first visit to the carousel opens a guided step over it, which would hide the play
		// button.
		if (FTUEManager.IsActive()) CloseModals();
		StageView stages = Object.FindObjectOfType<StageView>();
		JButton play = (JButton)Scenes.Get(stages, "playButton");
		// A play button that is not interactable means a stage the level opened still waits to be
		// unlocked. Each pass taps the unlock note once its button responds and closes what
		// follows, such as the gift. The loop waits until CalculateDistanceToHus at the player's
		// level is zero and play can be tapped.
		if (!play.Interactable) Play.Until(() =>
		{
			View.StageUnlock unlock = Object.FindObjectOfType<View.StageUnlock>();
			if (unlock != null && ((JButton)Scenes.Get(unlock, "tapAnywhereButton")).Interactable) Click(Scenes.Get(unlock, "tapAnywhereButton"));
			CloseModals();
			return StageUnlockHelper.CalculateDistanceToHus(User.Level) == 0 && play.Interactable;
		}, 20, "the stages the level opened");
		return stages;
	}

	// The home screen's campaign button, then the stage's play button, up to the first question.
	public static void StartFromLobby()
	{
		Click(Scenes.Get(Stages(), "playButton"));
		UntilQuestion();
	}

	// Taps through what stands between two questions (the versus result, tap to continue, modals) up to the next question or the Results.
	public static void Continue()
	{
		// The Results check comes first, because once the Game scene is gone Current is null. Any
		// other scene, such as one still loading, returns false so polling goes on. AtQuestion is
		// checked before any tap, so nothing is pressed over the next question. Then the versus
		// result panel, the tap to continue and any modal are dismissed in that order.
		Play.Until(() =>
		{
			if (Play.Scene == "Results") return true;
			if (Play.Scene != "Game" || Current == null) return false;
			if (AtQuestion) return true;
			object view = Ladder;
			if (view is PvPProgressView && ((GameObject)Scenes.Get(view, "phaseResultPanel")).activeInHierarchy) Click(Scenes.Get(view, "phaseResultCloseButton"));
			if (((JButton)Scenes.Get(view, "tapToContinueButton")).gameObject.activeInHierarchy) Click(Scenes.Get(view, "tapToContinueButton"));
			CloseModals();
			return false;
		}, 60, "the next question or the results");
	}

	/// <summary>
	/// This is a single pass with no frames between taps. A modal opened by closing another one
	/// stays open, which is why the callers run it inside Until loops that come back to it.
	/// </summary>
	public static void CloseModals()
	{
		foreach (GenericModal modal in Object.FindObjectsOfType<GenericModal>())
			if (modal.gameObject.activeInHierarchy) Click(CloseButton(modal));
	}

	// The button that closes a modal: its close button (the level up modal has none: its continue button; a guided step's: its tap anywhere).
	public static JButton CloseButton(GenericModal modal)
	{
		// A level up modal is closed through its first continue button, and a guided step through
		// its full-screen button. Any other modal is closed through its first close button, so a
		// modal with an empty closeButtons array throws here.
		if (modal is LevelUpModal) return ((JButton[])Scenes.Get(modal, "continueButtons"))[0];
		return modal is FTUEModal ? (JButton)Scenes.Get(modal, "fullScreenButton") : ((JButton[])Scenes.Get(modal, "closeButtons"))[0];
	}

	// Taps the right or a wrong answer of the question on screen.
	public static void Answer(bool correct)
	{
		// Only interactable buttons are taken. After a 50:50, for example, Answer(false) skips the
		// two disabled wrong answers and taps the one wrong answer left. The assertion below fails
		// only when no button of the kind asked for can be tapped.
		foreach (string name in new[] { "answerA", "answerB", "answerC", "answerD" })
		{
			View.Answer answer = (View.Answer)Scenes.Get(QuestionScreen, name);
			if (((Model.Answer)Scenes.Get(answer, "answer")).Correct == correct && ((JButton)Scenes.Get(answer, "button")).Interactable)
			{
				Click(Scenes.Get(answer, "button"));
				return;
			}
		}
		Assert.Fail("no " + (correct ? "right" : "wrong") + " answer to tap");
	}

	// Answers right up to the question with the index given (the versus phase is won at the fifth).
	public static void ClimbTo(int index)
	{
		// Question.Index counts from zero. ClimbTo(6) answers indexes 0 to 5 right and stops with
		// index 6 waiting on screen. An index at or below the current one answers nothing.
		while (Question.Index < index)
		{
			Answer(true);
			Continue();
		}
	}

	// Answers right up to the question with the index given, and wrong there: on to the Results.
	public static void LoseAt(int index)
	{
		// LoseAt(1), for example, answers the first question right and the second wrong. Continue
		// then runs until the Results, or until a next question comes, as happens when a modal
		// such as the extra life one intervenes.
		ClimbTo(index);
		Answer(false);
		Continue();
	}

	// The power-up button of the question screen (or of the money ladder) for the power-up.
	public static View.PowerUpButton PowerUpButton(object view, string reference)
	{
		// Both the question screen and the money ladder keep a powerUpButtons list, so the same
		// lookup serves both. Find returns null when no button has that reference.
		return ((System.Collections.Generic.List<View.PowerUpButton>)Scenes.Get(view, "powerUpButtons")).Find(b => (string)Scenes.Get(b, "powerupReference") == reference);
	}

	// A tap on the question screen's button of the power-up.
	public static void UsePowerUp(string reference)
	{
		Click(Scenes.Get(PowerUpButton(QuestionScreen, reference), "button"));
	}

	// The Results' lobby button, once the modals over it are closed.
	public static void ResultsToLobby()
	{
		// The button is found once, before waiting, because only its visibility changes. A level
		// up modal, for instance, keeps it hidden until that modal is closed.
		JButton lobby = (JButton)Scenes.Get(Object.FindObjectOfType<ResultsView>(), "lobbyButton");
		Play.Until(() => { CloseModals(); return lobby.gameObject.activeInHierarchy; }, 20, "the lobby button");
		Click(lobby);
	}
}

/// <summary>
/// Each test starts from the Lobby. Tests that answer wrong and expect the Results pin
/// extra_life_lifeline to Control, since with it on a wrong answer opens the extra life modal
/// instead.
/// </summary>
public class GameTests
{
	static string Text(object owner, string field)
	{
		return ((UnityEngine.UI.Text)Scenes.Get(owner, field)).text;
	}

	static ResultsView Results { get { return Object.FindObjectOfType<ResultsView>(); } }

	[Fact]
	public void PlayOnAStageFromTheLobbyStartsAGameOfThatStage()
	{
		Play.ToLobby();
		Command("DebugSkipEarlyGame");
		Play.UntilLobby();
		StageView stages = GamePlay.Stages();
		// The carousel does not open on stage_02; one step back reaches it. Stage_02 costs 300
		// coins, as the coin check below shows.
		GamePlay.Click(Scenes.Get(Scenes.Get(stages, "stageCarousel"), "previousPanelArrow"));
		Play.Frames(30);
		Assert.Equal(StageStore.Get("stage_02").Name, Text(stages, "stageNameText"));
		long coins = User.ItemCount("soft_currency");
		GamePlay.Click(Scenes.Get(stages, "playButton"));
		// This wait confirms that the route to the question passes through the PvP loader scene.
		Play.Until(() => Play.Scene == "PvPLoader", 10, "the PvP loader");
		GamePlay.UntilQuestion();

		Assert.Equal("stage_02", Millionaire.Instance.GameParameters.Mode.Stage.Reference);
		Assert.Equal(coins - 300, User.ItemCount("soft_currency"));
		Assert.Equal(0, GamePlay.Question.Index);
		Assert.Equal(GamePlay.Question.Question.Text, Text(GamePlay.QuestionScreen, "questionText"));
		// The first question is played for the ladder's first rung, 100.
		Assert.Equal(TextFormatter.Cash(100), Text(GamePlay.QuestionScreen, "cashText"));
	}

	// Before the first answer, the ladder names the opponent and shows nothing banked.
	[Fact]
	public void TheLadderNamesTheOpponentTheMatchmakingFoundAndBanksNothingYet()
	{
		Play.ToLobby();
		GamePlay.StartFromLobby();

		string name = Millionaire.Instance.GameParameters.Mode.OpponentData.Name;
		Assert.False(string.IsNullOrEmpty(name));
		Assert.Equal(name, Text(GamePlay.Ladder, "opponentNameText"));
		Assert.Equal(TextFormatter.Cash(0), Text(GamePlay.Ladder, "bankedCashText"));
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
		// The questions have indexes 0 to 14. The loop answers up to index 14, checking that each
		// new question is no easier than the last. The answer after the loop, at index 14, wins
		// the million.
		while (GamePlay.Question.Index < 14)
		{
			GamePlay.Answer(true);
			GamePlay.Continue();
			Assert.True(GamePlay.Question.Question.Difficulty >= difficulty);
			difficulty = GamePlay.Question.Question.Difficulty;
		}
		// A strict check, so a ladder of equal difficulties would fail even though every step
		// above passed.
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
		Command("ABAssign extra_life_lifeline Control");
		GamePlay.StartFromLobby();
		// No tier before index 1 is safe, so nothing is banked and the Results show 0.
		GamePlay.LoseAt(1);

		Assert.Equal("Results", Play.Scene);
		Assert.Equal(TextFormatter.Cash(0), Text(Results, "cashText"));
		Assert.Equal(1, PlayerStats.GetUserInstance().GameCount);
	}

	[Fact]
	public void AWrongAnswerInTheClimbKeepsTheMilestoneWhereTheOpponentLost()
	{
		Play.ToLobby();
		GamePlay.StartFromLobby();
		// Questions at indexes 0 to 5 are answered right, passing the safe tier at index 4. The
		// wrong answer at index 6 then falls back to that tier's 1000 rather than the 2000 of
		// index 5.
		GamePlay.ClimbTo(6);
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
		Command("ABAssign extra_life_lifeline Control");
		GamePlay.StartFromLobby();
		// No answer is tapped; the test waits for the timer to end the question on its own.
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
		JButton walkAway = (JButton)Scenes.Get(GamePlay.QuestionScreen, "walkAwayButton");
		// The walk away button is hidden at the first question. After indexes 0 to 6 are answered
		// it shows, and walking away keeps index 6's 4000.
		Assert.False(walkAway.gameObject.activeInHierarchy);
		GamePlay.ClimbTo(7);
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
		GamePlay.UsePowerUp("powerup_fifty_fifty");

		// A new player holds two of these, which is also why the tests below consume two to leave
		// none.
		Assert.Equal(1, User.ItemCount("powerup_fifty_fifty"));
		Assert.Equal(2, GamePlay.Question.DisabledAnswers.Count);
		Assert.DoesNotContain(GamePlay.Question.CorrectAnswerIndex, GamePlay.Question.DisabledAnswers);
		int open = 0;
		foreach (string name in new[] { "answerA", "answerB", "answerC", "answerD" })
			if (((JButton)Scenes.Get(Scenes.Get(GamePlay.QuestionScreen, name), "button")).Interactable) open++;
		Assert.Equal(2, open);
		Assert.False(((JButton)Scenes.Get(GamePlay.PowerUpButton(GamePlay.QuestionScreen, "powerup_fifty_fifty"), "button")).Interactable);
	}

	[Fact]
	public void AskingTheAudienceShowsTheirVotes()
	{
		Play.ToLobby();
		GamePlay.StartFromLobby();
		GamePlay.UsePowerUp("powerup_audience");
		Play.Frames(30);

		Assert.Equal(1, User.ItemCount("powerup_audience"));
		AskAudienceModal modal = Object.FindObjectOfType<AskAudienceModal>();
		Assert.True(modal.gameObject.activeInHierarchy);
		float total = 0;
		foreach (UnityEngine.UI.Slider bar in (System.Collections.Generic.List<UnityEngine.UI.Slider>)Scenes.Get(modal, "barSliders")) total += bar.value;
		// Assert.Equal with a precision of 2 compares after rounding to two decimals, so shares
		// such as 0.333 + 0.333 + 0.334 pass.
		Assert.Equal(1f, total, 2);
	}

	[Fact]
	public void SwitchingTheQuestionServesAnotherOfTheSameTier()
	{
		Play.ToLobby();
		GamePlay.StartFromLobby();
		Model.Question before = GamePlay.Question.Question;
		GamePlay.UsePowerUp("powerup_question_swap");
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
		Command("ExpertGrantAll");
		GamePlay.StartFromLobby();
		GamePlay.UsePowerUp("powerup_expert");
		Play.Frames(30);
		// ExpertGrantAll is what lets the modal list experts at all. The first item is the one
		// used.
		View.UseExpertModalItem item = Object.FindObjectOfType<UseExpertModal>().GetComponentsInChildren<View.UseExpertModalItem>()[0];
		Model.PlayerExpert expert = (Model.PlayerExpert)Scenes.Get(item, "expert");
		GamePlay.Click(Scenes.Get(item, "button"));
		Play.Frames(30);

		Assert.True(Object.FindObjectOfType<ExpertAnswerModal>().gameObject.activeInHierarchy);
		// The correct index picks the view's field name; an index of 2, for example, reads
		// answerC.
		object rightAnswer = Scenes.Get(GamePlay.QuestionScreen, "answer" + "ABCD"[GamePlay.Question.CorrectAnswerIndex]);
		Assert.NotNull(((Utilities.PrefabInstantiator)Scenes.Get(rightAnswer, "expertInstantiator")).InstantiatedObject);
		Assert.False(expert.IsReady);
		Assert.Contains("powerup_expert", GamePlay.Question.UsedPowerUps);
	}

	[Fact]
	public void APowerUpWithoutItemsIsBoughtWithGemsAndCounted()
	{
		Play.ToLobby();
		Command("ItemConsume powerup_fifty_fifty 2");
		GamePlay.StartFromLobby();
		View.PowerUpButton button = GamePlay.PowerUpButton(GamePlay.QuestionScreen, "powerup_fifty_fifty");
		// Without items the button shows the gem price. Paying it takes a new player's 25 gems
		// down to 15.
		Assert.Equal("10", Text(button, "costText"));
		GamePlay.Click(Scenes.Get(button, "button"));

		Model.PowerUpTracker tracker = (Model.PowerUpTracker)Scenes.Get(GamePlay.Current, "powerUpTracker");
		Assert.Equal(1, tracker[PowerUpStore.Get("powerup_fifty_fifty")].ImpulsePurchaseCount);
		Assert.Equal(15, User.ItemCount("hard_currency"));
		Assert.Equal(2, GamePlay.Question.DisabledAnswers.Count);
	}

	[Fact]
	public void WithoutGemsOrItemsAPowerUpCannotBeUsed()
	{
		Play.ToLobby();
		Command("ItemConsume powerup_fifty_fifty 2");
		// With both items and gems at zero, the tap still reaches the button, since Click checks
		// only that it is on screen. The checks then show that nothing was used or bought.
		Command("ItemConsume hard_currency 25");
		GamePlay.StartFromLobby();
		GamePlay.UsePowerUp("powerup_fifty_fifty");

		Assert.Empty(GamePlay.Question.DisabledAnswers);
		Model.PowerUpTracker tracker = (Model.PowerUpTracker)Scenes.Get(GamePlay.Current, "powerUpTracker");
		Assert.Equal(0, tracker[PowerUpStore.Get("powerup_fifty_fifty")].ImpulsePurchaseCount);
	}

	[Fact]
	public void AnExtraLifeLetsThePlayerAnswerAgain()
	{
		Play.ToLobby();
		Command("ABAssign extra_life_lifeline");
		GamePlay.StartFromLobby();
		// With the A/B test on, the wrong answer opens the extra life modal instead of ending the
		// game. Buying an extra life leaves the tapped answer disabled and the question at index
		// 0.
		GamePlay.Answer(false);
		Play.Frames(30);
		ExtraLifeLifelineModal modal = Object.FindObjectOfType<ExtraLifeLifelineModal>();
		Assert.True(modal.gameObject.activeInHierarchy);
		GamePlay.Click(Scenes.Get(modal, "buyButton"));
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
		Command("ABAssign milestone_maker");
		Command("ItemGrant powerup_milestone_maker 1");
		GamePlay.StartFromLobby();
		// Indexes 0 to 6 are answered here and index 7 right below. The ladder then offers the
		// milestone maker for tier 7, and a wrong answer at index 8 keeps that tier's 8000.
		GamePlay.ClimbTo(7);
		GamePlay.Answer(true);
		Play.Until(() => ((MonoBehaviour)GamePlay.Ladder).gameObject.activeInHierarchy, 20, "the money ladder");
		Play.Frames(10);
		View.PowerUpButton button = GamePlay.PowerUpButton(GamePlay.Ladder, "powerup_milestone_maker");
		Assert.True(button.gameObject.activeInHierarchy);
		GamePlay.Click(Scenes.Get(button, "button"));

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
		Command("ABAssign extra_life_lifeline Control");
		// The XP a game lost at its first question earns (50, see the ad test) is enough to cross
		// into level 2 from here.
		Command("XPAlmostLevel");
		GamePlay.StartFromLobby();
		GamePlay.Answer(false);
		GamePlay.Continue();
		Play.Frames(120);

		Assert.Equal(2, User.Level);
		LevelUpModal levelUp = Object.FindObjectOfType<LevelUpModal>();
		Assert.True(levelUp.gameObject.activeInHierarchy);
		JButton lobby = (JButton)Scenes.Get(Results, "lobbyButton");
		// While the level up modal shows, the way back to the Lobby stays hidden.
		Assert.False(lobby.gameObject.activeInHierarchy);
		GamePlay.Click(((JButton[])Scenes.Get(levelUp, "continueButtons"))[0]);
		Play.Until(() => lobby.gameObject.activeInHierarchy, 20, "the lobby button");
		GamePlay.Click(lobby);
		Play.UntilLobby();
	}

	[Fact]
	public void PlayAgainOnTheResultsStartsTheSameStageAgain()
	{
		Play.ToLobby();
		Command("DebugSkipEarlyGame");
		Play.UntilLobby();
		// the play again offer follows the first collect of the free gift box
		GamePlay.Click(Scenes.Get(Object.FindObjectOfType<View.FreeCoins>(), "collectButton"));
		GamePlay.StartFromLobby();
		string stage = Millionaire.Instance.GameParameters.Mode.Stage.Reference;
		GamePlay.Answer(false);
		GamePlay.Continue();
		JButton again = (JButton)Scenes.Get(Results, "playAgainButton");
		Play.Until(() => again.gameObject.activeInHierarchy, 20, "the play again button");
		// Coins are read after the game is over, so the drop after play again is exactly the
		// stage's cost.
		long coins = User.ItemCount("soft_currency");
		GamePlay.Click(again);
		GamePlay.UntilQuestion();

		Assert.Equal(stage, Millionaire.Instance.GameParameters.Mode.Stage.Reference);
		Assert.Equal(coins - StageStore.Get(stage).SoftCost, User.ItemCount("soft_currency"));
		Assert.Equal(0, GamePlay.Question.Index);
	}

	[Fact]
	public void ATargetBlasterEventsStagePlaysToItsTargetForTheTiersReward()
	{
		Play.ToLobby();
		Command("EventStart target_blaster");
		Play.Frames(60);
		StageView stages = GamePlay.Stages();
		// The event's stage sits one step forward on the carousel, and only once the event has
		// started.
		GamePlay.Click(Scenes.Get(Scenes.Get(stages, "stageCarousel"), "nextPanelArrow"));
		Play.Frames(30);
		Assert.Equal(StageStore.Get("stage_target_blaster").Name, Text(stages, "stageNameText"));
		GamePlay.Click(Scenes.Get(stages, "playButton"));
		GamePlay.UntilQuestion();
		Assert.IsType<TargetBlasterMode>(Millionaire.Instance.GameParameters.Mode);
		Assert.Equal(3, GamePlay.GameLogic.TierInfos.Count);
		// Coins are read after the game has started, so the entry cost is already paid and the 500
		// below is the tier reward alone.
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
		Command("ABAssign extra_life_lifeline Control");
		GamePlay.StartFromLobby();
		GamePlay.Answer(false);
		GamePlay.Continue();
		Play.Frames(60);
		// 50 is the XP of a game lost at its first question. The ad doubles it, and the user's
		// total of 100 afterwards shows a new player starts with no XP.
		Assert.Equal("50", Text(Results, "xpText"));
		GamePlay.Click(Scenes.Get(Scenes.Get(Results, "xpAdButton"), "actionButton"));
		Play.Frames(90);

		Assert.Equal(100, User.ItemCount("xp"));
		Assert.Equal("100", Text(Results, "xpText"));
		Assert.False(((MonoBehaviour)Scenes.Get(Results, "xpAdButton")).gameObject.activeSelf);
	}

	[Fact]
	public void AGamesAnalogEventsHoldItsStageAnswersCostRewardAndEnd()
	{
		Play.ToLobby();
		Command("ABAssign extra_life_lifeline Control");
		GamePlay.StartFromLobby();
		string first = GamePlay.Question.Question.Reference;
		GamePlay.Answer(true);
		GamePlay.Continue();
		string second = GamePlay.Question.Question.Reference;
		GamePlay.Answer(false);
		GamePlay.Continue();

		// what the game's own analytics queued for this match
		var sent = new System.Collections.Generic.List<Velrilix.Library.Analog.Events.Base.BaseEvent>((System.Collections.Generic.Queue<Velrilix.Library.Analog.Events.Base.BaseEvent>)Scenes.Get(AnalogAnalytics.Instance, "queue"));
		var match = sent.FindAll(e => e.Data.TryGetValue("match_id", out object id) && (string)id == MillionaireLogger.Instance.MatchId);
		Assert.Equal("stage_01", match.Find(e => e.Name == "match_start").Data["stage"]);
		// The boxed values compare with Equals, so the type must match as well as the number: -100
		// as an int would not equal the long -100, nor would 2 equal the double 2.0 below.
		Assert.Equal(-100L, match.Find(e => e.Name == "match_start_spend").Data["delta"]);
		var answers = match.FindAll(e => e.Name == "answer_question");
		Assert.Equal(new object[] { first, true, second, false }, new[] { answers[0].Data["question"], answers[0].Data["correct"], answers[1].Data["question"], answers[1].Data["correct"] });
		// The match's XP delta equals the user's whole XP only because the player had none before
		// this game.
		Assert.Equal(User.ItemCount("xp"), match.Find(e => e.Name == "match_end_reward" && (string)e.Data["item"] == "xp").Data["delta"]);
		Assert.Equal(2.0, match.Find(e => e.Name == "match_end").Data["question_number"]);
	}
}
