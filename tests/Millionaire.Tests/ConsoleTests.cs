/*
 * Drives the debug console the way a player would and checks what each command changes. Most tests
 * first bring the game to the Lobby with PlatformUi.ToLobby, then type a line with
 * PlatformUi.Command, which returns whether the line ran. PlatformUi.Output captures what a step
 * writes, so messages can be checked. Play.Frames and Play.Until step engine frames, because scene
 * loads, modals and card views take effect over later frames. The two host tests start the built
 * assembly as its own dotnet process, or call Program.Run in-process, to check standard-input
 * lines, `quit`, `tap` and `back`.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using Opencoding.CommandHandlerSystem;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// The debug console: typed lines run the game's commands (ConsoleCommands and the controllers' own), and the host
// that reads them from standard input.
public class ConsoleTests
{
	[Fact]
	public void ABAssignAndABClearChangeWhatABTestsAnswer()
	{
		PlatformUi.ToLobby();

		// The variant Alt_2 both makes the test active and maps to state C; Control leaves a test
		// inactive.
		Assert.True(PlatformUi.Command("ABAssign my_test Alt_2"));
		Assert.True(ABTests.IsActive("my_test"));
		Assert.True(ABTestsNonBoolean.IsState("my_test", ABTests.ABTestState.C));
		Assert.True(PlatformUi.Command("ABAssign reduced_launch_new_users Control"));
		Assert.False(ABTests.IsActive("reduced_launch_new_users"));

		// ABClear with a name drops only that test's assignment, so the Control assignment on
		// reduced_launch_new_users still holds. With no name it drops every assignment, and that
		// test goes back to being active.
		Assert.True(PlatformUi.Command("ABClear my_test"));
		Assert.False(ABTests.IsActive("my_test"));
		Assert.False(ABTests.IsActive("reduced_launch_new_users"));
		Assert.True(PlatformUi.Command("ABClear"));
		Assert.True(ABTests.IsActive("reduced_launch_new_users"));
	}

	[Fact]
	public void UnknownCommandOrBadArgumentGetsAMessageAndRunsNothing()
	{
		PlatformUi.ToLobby();
		// The level is kept so the last check can show that none of the three failed lines ran
		// anything.
		int level = Millionaire.Instance.User.Level;

		// Three ways to fail: a misspelled name, an argument that is not an int, and one argument
		// too many. Each returns false and writes its own message.
		string unknown = PlatformUi.Output(() => Assert.False(PlatformUi.Command("XPLevl 2")));
		string badArgument = PlatformUi.Output(() => Assert.False(PlatformUi.Command("XPLevel two")));
		string tooMany = PlatformUi.Output(() => Assert.False(PlatformUi.Command("XPLevel 1 2")));

		Assert.Contains("Unknown command: XPLevl", unknown);
		Assert.Contains("must be int", badArgument);
		Assert.Contains("Usage: XPLevel", tooMany);
		Assert.Equal(level, Millionaire.Instance.User.Level);
	}

	[Fact]
	public void ExpertGrantLegendaryForStageShowsTheStagesExpertsThenItsLegendary()
	{
		PlatformUi.ToLobby();

		Assert.True(PlatformUi.Command("ExpertGrantLegendaryForStage stage_01"));

		// Scenes.Get reads the controller's obtainRewardsView member by name.
		View.ObtainRewardsView rewards = (View.ObtainRewardsView)Scenes.Get(Object.FindObjectOfType<LobbyController>(), "obtainRewardsView");
		Assert.True(rewards.gameObject.activeSelf);
		// The first card shown belongs to expert_historian.
		Assert.Equal(ExpertStore.Get("expert_historian").Name, ((UnityEngine.UI.Text)Scenes.Get(rewards.GetComponentInChildren<RewardCardInfo>(), "cardNameText")).text);
		// a card a few seconds each, then the view closes
		Play.Until(() => !rewards.gameObject.activeSelf, 30, "the cards to end");
		// Once the cards end, every non-legendary expert unlocked by stage_01 must be owned.
		foreach (Model.Expert expert in ExpertStore.All(expert => expert.UnlockStageReference == "stage_01" && !expert.Legendary))
			Assert.True(PlayerExpertStore.IsExpertOwned(expert.Reference), expert.Reference);
		// with all of them the stage's legendary expert comes, shown on its own
		ExpertUpgradeView legendary = (ExpertUpgradeView)Scenes.Get(Object.FindObjectOfType<LobbyController>(), "expertUpgradeView");
		Assert.True(legendary.gameObject.activeSelf);
		Assert.Equal("expert_legend_host", ((Model.PlayerExpert)Scenes.Get(legendary, "expert")).Reference);
		Assert.True(PlayerExpertStore.IsExpertOwned("expert_legend_host"));
	}

	[Fact]
	public void VIPClaimFreeTrialIfEligibleGivesANewPlayerTheTrialOnce()
	{
		PlatformUi.ToLobby();
		// This assigns the vip test with no variant before the claim is made.
		PlatformUi.Command("ABAssign vip");

		Assert.True(PlatformUi.Command("VIPClaimFreeTrialIfEligible"));
		Assert.True(VIPHelper.CheckIfVipIsActiveAndUpdateExpiryTracking());
		System.DateTime end = Model.PlayerVIPTracker.Instance.VipEndTime;
		// The trial ends three days after the claim. The check runs slightly later, so the
		// difference falls just under 3, which is why the lower bound is 2.9.
		Assert.InRange((end - SystemTime.Now).TotalDays, 2.9, 3);

		// the trial is used: a second claim changes nothing
		Assert.True(PlatformUi.Command("VIPClaimFreeTrialIfEligible"));
		Assert.Equal(end, Model.PlayerVIPTracker.Instance.VipEndTime);
	}

	[Fact]
	public void EveryCommandIsRegisteredWhileItsOwnerRuns()
	{
		PlatformUi.ToLobby();
		// In the Lobby, every attributed method of ConsoleCommands and LobbyController must be
		// registered.
		AssertRegistered(typeof(ConsoleCommands), typeof(LobbyController));

		PlatformUi.Command("DebugLoadScene Game");
		// The scene name changes before the game's controllers exist, so the wait also needs a
		// QuestionController. The ten extra frames give the controllers time to register their
		// commands.
		Play.Until(() => Play.Scene == "Game" && Object.FindObjectOfType<QuestionController>() != null, 30, "the game");
		Play.Frames(10);

		AssertRegistered(typeof(ConsoleCommands), typeof(GameController), typeof(QuestionController));
		// PvPStartGame is not among the names registered for this game.
		Assert.DoesNotContain("PvPStartGame", CommandHandlers.CommandNames);
	}

	static void AssertRegistered(params Type[] owners)
	{
		// The check compares method names with registered names, so it assumes each command is
		// registered under its method's name. DeclaredOnly keeps inherited methods out, and the
		// four flags cover static and instance, public and non-public methods.
		List<string> registered = CommandHandlers.CommandNames;
		foreach (Type owner in owners)
			foreach (MethodInfo method in owner.GetMethods(BindingFlags.Static | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				if (method.GetCustomAttribute<CommandHandlerAttribute>() != null)
					Assert.True(registered.Contains(method.Name), owner.Name + "." + method.Name + " is not registered");
	}

	[Fact]
	public void LogEnableAndLogDisableSwitchALogCategory()
	{
		PlatformUi.ToLobby();

		PlatformUi.Command("LogEnable OfferCriteria");
		Assert.True(Utilities.Debug.IsEnabled("OfferCriteria"));
		// An enabled category writes its messages with the category name in brackets.
		Assert.Contains("[OfferCriteria] none met", PlatformUi.Output(() => Log.Exception("OfferCriteria", "none met")));

		// The lower-case name still turns off OfferCriteria, so category names are matched without
		// regard to case.
		PlatformUi.Command("LogDisable offercriteria");
		Assert.False(Utilities.Debug.IsEnabled("OfferCriteria"));
		// While the category is off, nothing at all is written.
		Assert.Equal("", PlatformUi.Output(() => Log.Exception("OfferCriteria", "none met")));
	}

	[Fact]
	public void ForceCloseModalsClosesTheOpenModals()
	{
		PlatformUi.ToLobby();
		// Two modals are open at once, settings and the rating prompt, so the command must close
		// more than the top one.
		PlatformUi.OpenSettings();
		PlatformUi.Command("RatingPromptShow");

		PlatformUi.Command("ForceCloseModals");
		// Thirty frames give the closing modals time to finish before the check.
		Play.Frames(30);

		Assert.DoesNotContain(Object.FindObjectsOfType<GenericModal>(), modal => modal.gameObject.activeInHierarchy);
	}

	[Fact]
	public void RatingPromptShowAsksForARatingAndRatingIsRemembered()
	{
		PlatformUi.ToLobby();

		PlatformUi.Command("RatingPromptShow");
		// The prompt appears on a later frame, so the test waits for its appearance count to reach
		// 1 before looking for it.
		Play.Until(() => RatingPromptTracker.RatingPromptAppearanceCount == 1, 10, "the prompt's appearance");
		RatingPromptModal prompt = PlatformUi.Shown<RatingPromptModal>();
		// The primary button gives the rating, which is then stored as the
		// rating_prompt.already_rated achievement.
		PlatformUi.Click(prompt, "primaryButton");
		Play.Frames(30);

		Assert.True(PlayerAchievementStore.IsComplete("rating_prompt.already_rated"));
		Assert.False(prompt.gameObject.activeInHierarchy);
	}

	[Fact]
	public void DeleteLocalDataStartsOverAsANewPlayer()
	{
		PlatformUi.ToLobby();
		PlatformUi.Command("XPLevel 4");
		// The argument 4 gives a User.Level of 5, as asserted.
		Assert.Equal(5, Millionaire.Instance.User.Level);

		PlatformUi.Command("DeleteLocalData");
		// The wipe passes through the Splash scene and then signs in again as a new player at
		// level 1.
		Play.Until(() => Play.Scene == "Splash", 30, "the splash");
		Play.UntilLobby();

		Assert.Equal(1, Millionaire.Instance.User.Level);
		Assert.Equal(AuthenticationStore.AuthenticationStatus.Authenticated, AuthenticationStore.AuthStatus);
	}

	// The program as it is started: lines on standard input are commands, `quit` ends it (leaving reminders behind);
	// a second start on the same data folder with no network finds the player's data and plays on.
	[Fact]
	public void TheHostRunsTypedCommandsAndStopsOnQuit()
	{
		// The host gets its own data folder under the test data path. The finally block deletes it
		// with everything in it.
		string data = Path.Combine(Play.DataPath, "host");
		Directory.CreateDirectory(data);
		try
		{
			(int exit, string output) online = Host(data, null, "XPLevl", "quit");
			Assert.Equal(0, online.exit);
			Assert.Contains("Scene: Splash", online.output);
			Assert.Contains("Scene: Lobby", online.output);
			Assert.Contains("Unknown command: XPLevl", online.output);
			Assert.Contains("Local notification 600000 (player_inactive_1", online.output);

			(int exit, string output) offline = Host(data, "1", "quit");
			Assert.Equal(0, offline.exit);
			Assert.Contains("Scene: Lobby", offline.output);
		}
		finally
		{
			Directory.Delete(data, true);
		}
	}

	// The phone's lines of the host: a tap reaches the button on screen whose path ends with the name, `back` closes the modal on top.
	[Fact]
	public void TheHostsTapAndBackLinesOpenAndCloseAModal()
	{
		PlatformUi.ToLobby();

		// Program.Run feeds one host line in-process. Ten frames let the settings modal open
		// before it is looked up.
		Program.Run("tap TopBar/settingsButton");
		Play.Frames(10);
		SettingsModal settings = PlatformUi.Shown<SettingsModal>();
		Program.Run("back");
		Play.Frames(30);

		Assert.False(settings.gameObject.activeInHierarchy);
	}

	// Runs the host on a data folder; the lines go to its standard input once it shows the Lobby.
	static (int, string) Host(string data, string offline, params string[] lines)
	{
		// Runs the assembly that holds Scenes, passing the data folder as its argument. Both paths
		// are quoted so that spaces in them survive.
		var start = new ProcessStartInfo("dotnet", "\"" + typeof(Scenes).Assembly.Location + "\" \"" + data + "\"")
		{
			RedirectStandardInput = true,
			RedirectStandardOutput = true,
			UseShellExecute = false,
		};
		// Without the Remove, a MILLIONAIRE_OFFLINE value inherited from the test process would
		// make an online run offline.
		if (offline != null) start.Environment["MILLIONAIRE_OFFLINE"] = offline;
		else start.Environment.Remove("MILLIONAIRE_OFFLINE");
		// The timer kills the host after 60 seconds. Without it, a host that never reached the
		// Lobby or never quit would block ReadLine forever.
		using (Process host = Process.Start(start))
		using (new System.Threading.Timer(_ => host.Kill(), null, 60000, System.Threading.Timeout.Infinite))
		{
			var output = new System.Text.StringBuilder();
			string line;
			// Reading goes on until the host closes its output, which happens when it exits.
			while ((line = host.StandardOutput.ReadLine()) != null)
			{
				output.AppendLine(line);
				// The lines are written every time a "Scene: Lobby" line appears, not only the
				// first time.
				if (line == "Scene: Lobby")
				{
					foreach (string typed in lines) host.StandardInput.WriteLine(typed);
					// Flushing makes the typed lines reach the host right away instead of staying
					// in the buffer.
					host.StandardInput.Flush();
				}
			}
			// After the output closes, the host gets 30 seconds to exit before the test fails.
			Assert.True(host.WaitForExit(30000), "the host did not stop");
			return (host.ExitCode, output.ToString());
		}
	}
}
