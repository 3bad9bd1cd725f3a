using System;
using Newtonsoft.Json.Linq;
using Opencoding.CommandHandlerSystem;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

// The themed room event (Space Room), started from the debug console: its stage plays questions of its own pack (not a global
// one: the server holds it, the event fetches it), at a bet the player picks, for stars that fill the event's tiers.
public class ThemedTests : IDisposable
{
	// As a new process would, the next start reads the shipped reference data again (the console changes events in memory).
	public void Dispose()
	{
		ReferenceDataStore.Unload();
	}

	[Fact]
	public void ThemedRoomPlaysItsPacksQuestionsAtTheBetPickedAndItsStarsFillItsTiers()
	{
		Play.ToLobby();
		CommandHandlers.ExecuteCommand("EventStart space_room");
		Play.Until(() => EventHelper.GetActiveEvents().Exists(evnt => evnt.Reference == "space_room"), 10, "the pack and the event");
		Player.ToLobby();
		Player.CloseModals();
		long coins = Millionaire.Instance.User.ItemCount("soft_currency");

		// the event's page, its play button: the room's stage, its event shown over it; the middle bet doubles its 100 coins
		EventTests.OpenEventPage("Space Room");
		Assert.NotNull(Object.FindObjectOfType<ThemedEventPanel>());
		GamePlay.Click((JButton)Scenes.Get(Object.FindObjectOfType<EventViewInfoSection>(), "actionButton"));
		Play.Frames(30);
		StageView stages = Object.FindObjectOfType<StageView>();
		Assert.Equal("Space Room", ((Text)Scenes.Get(stages, "stageNameText")).text);
		Assert.True(((Component)Scenes.Get(stages, "themedStageInfo")).gameObject.activeSelf);
		GamePlay.Click((JButton)Scenes.Get(Scenes.Get(Scenes.Get(stages, "betButtons"), "increaseBetButton"), "button"));
		Play.Frames(5);
		Assert.Equal("200", ((Text)Scenes.Get(stages, "costCurrencyText")).text);
		GamePlay.Click((JButton)Scenes.Get(stages, "playButton"));
		GamePlay.UntilQuestion();

		Assert.IsType<Game.ThemedPvPMode>(Millionaire.Instance.GameParameters.Mode);
		Assert.Equal(coins - 200, Millionaire.Instance.User.ItemCount("soft_currency"));
		int themed = GamePlay.GameLogic.TierInfos.FindAll(tier => tier.Question.IsThemed).Count;
		Assert.InRange(themed, 3, 5);

		// ten right answers, then a wrong one
		GamePlay.LoseAt(10);
		ResultsData results = Millionaire.Instance.ResultsData;
		Assert.Equal(results.CollectionEventPoints, PlayerEventProgressStore.Get("space_room").Progress);
		Assert.InRange(results.CollectionEventPoints, 20, 79);

		// the page applies the stars: the tier at 20 pays 300 coins (the one at 80 waits)
		Player.ToLobby();
		Player.CloseModals();
		coins = Millionaire.Instance.User.ItemCount("soft_currency");
		EventTests.OpenEventPage("Space Room");
		Assert.Equal(results.CollectionEventPoints, PlayerEventProgressStore.Get("space_room").AppliedProgress);
		Assert.Equal(coins + 300, Millionaire.Instance.User.ItemCount("soft_currency"));
	}

	[Fact]
	public void ThemedRoomStaysOffWhileItsPackIsNotOnTheServer()
	{
		Play.ToLobby();
		DataTests.OnServer(server => server["Packs"] = new JArray());
		CommandHandlers.ExecuteCommand("EventStart space_room");
		Play.Frames(120);

		Assert.False(QuestionStore.IsPackReady("theme_space"));
		Assert.DoesNotContain(EventHelper.GetActiveEvents(), evnt => evnt.Reference == "space_room");
		Assert.DoesNotContain(StageStore.GetActiveStages(Millionaire.Instance.User.Level), stage => stage.Reference == "stage_space");
	}
}
