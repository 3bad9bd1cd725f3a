/*
 * Checks the game clock and what depends on it: console commands shift, freeze and restore
 * SystemTime; the ClockAhead setting puts server replies ahead so the clock adopts their time;
 * pausing drops the server time and resuming brings it back; pausing logs a reminder unless the
 * settings switch it off; the question screen writes ladder amounts. Tests that move the clock or
 * ClockAhead reset them in finally so later tests start from real time.
 */
using System;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

// The game's clock and what hangs on it: the server's time, the ServerTime console commands, the reminders scheduled
// while the game is away; and the ladder's amounts as the question screen writes them.
public class TimeTests
{
	[Fact]
	public void ServerTimeCommandsTravelFreezeAndReturnTheGameClock()
	{
		PlatformUi.ToLobby();
		try
		{
			DateTime before = SystemTime.Now;
			// The upper bound of 2h31m leaves room for time spent running the command itself.
			PlatformUi.Command("ServerTimeAdjust 2 30");
			Assert.InRange(SystemTime.Now - before, new TimeSpan(2, 30, 0), new TimeSpan(2, 31, 0));

			PlatformUi.Command("ServerTimeFreeze");
			DateTime frozen = SystemTime.Now;
			// Real time passes during the sleep, so equality shows the frozen clock stood still.
			Thread.Sleep(20);
			Assert.Equal(frozen, SystemTime.Now);
			// A frozen clock moves by exactly the adjustment, so the ten seconds add with no
			// slack.
			PlatformUi.Command("ServerTimeAdjust 0 0 10");
			Assert.Equal(frozen.AddSeconds(10), SystemTime.Now);

			PlatformUi.Command("ServerTimeReturn");
			// Return drops both the freeze and the offsets, bringing the clock back within a
			// minute of the start.
			Assert.InRange(SystemTime.Now - before, TimeSpan.Zero, TimeSpan.FromMinutes(1));
			Assert.True(SystemTime.HasServerTime);
		}
		finally
		{
			SystemTime.Return();
		}
	}

	[Fact]
	public void TheGameClockTakesTheServersTimeFromItsReplies()
	{
		try
		{
			// Set before entering the lobby so the replies on the way in already carry the later
			// time.
			Velrilix.Library.Web.ServerStandIn.ClockAhead = TimeSpan.FromHours(3);
			PlatformUi.ToLobby();
			Assert.InRange(SystemTime.Now - DateTime.UtcNow, new TimeSpan(2, 59, 0), new TimeSpan(3, 1, 0));

			// Without server time the clock falls back to the device's UTC.
			PlatformUi.Command("ServerTimeForget");
			Assert.False(SystemTime.HasServerTime);
			Assert.InRange(SystemTime.Now - DateTime.UtcNow, TimeSpan.FromMinutes(-1), TimeSpan.FromMinutes(1));

			PlatformUi.Reconnect();
			Assert.True(SystemTime.HasServerTime);
			Assert.InRange(SystemTime.Now - DateTime.UtcNow, new TimeSpan(2, 59, 0), new TimeSpan(3, 1, 0));
		}
		finally
		{
			Velrilix.Library.Web.ServerStandIn.ClockAhead = TimeSpan.Zero;
		}
	}

	[Fact]
	public void BackFromTheBackgroundTheGameClockIsTheServersAgain()
	{
		try
		{
			Velrilix.Library.Web.ServerStandIn.ClockAhead = TimeSpan.FromHours(3);
			PlatformUi.ToLobby();
			// The ten frames after resuming give a reply time to restore the server time; the
			// hidden connection-issue button shows resuming raised no failure.
			Engine.ApplicationPause(true);
			Assert.False(SystemTime.HasServerTime);
			Engine.ApplicationPause(false);
			Play.Frames(10);

			Assert.True(SystemTime.HasServerTime);
			Assert.InRange(SystemTime.Now - DateTime.UtcNow, new TimeSpan(2, 59, 0), new TimeSpan(3, 1, 0));
			Assert.False(((JButton)Scenes.Get(Object.FindObjectOfType<HomeView>(), "connectionIssueButton")).gameObject.activeInHierarchy);
		}
		finally
		{
			Velrilix.Library.Web.ServerStandIn.ClockAhead = TimeSpan.Zero;
		}
	}

	[Fact]
	public void LeavingTheGameSchedulesRemindersUnlessTheyAreSwitchedOff()
	{
		PlatformUi.ToLobby();
		SettingsModal settings = PlatformUi.OpenSettings();
		// This click switches reminders off, so the pause logs none; the second click switches
		// them back on.
		PlatformUi.Click(settings, "toggleNotifications");
		Assert.DoesNotContain("Local notification", PlatformUi.Output(() => Engine.ApplicationPause(true)));
		Engine.ApplicationPause(false);
		PlatformUi.Click(settings, "toggleNotifications");
		GamePlay.Click(((JButton[])Scenes.Get(settings, "closeButtons"))[0]);
		Play.Frames(10);

		string paused = PlatformUi.Output(() => Engine.ApplicationPause(true));
		Assert.Contains("Local notification 600000 (player_inactive_1", paused);
		Assert.Contains("The studio lights are on. Come back and play!", paused);
		// Resuming cancels the reminder under the same 600000 the pause logged.
		Assert.Contains("Local notifications cancelled: 600000", PlatformUi.Output(() => Engine.ApplicationPause(false)));
	}

	[Fact]
	public void TheQuestionScreenShowsTheLadderAmountsAsCash()
	{
		PlatformUi.ToLobby();
		PlatformUi.Command("DebugLoadScene Game");
		GamePlay.UntilQuestion();
		Text cash = (Text)Scenes.Get(Object.FindObjectOfType<QuestionView>(), "cashText");
		Assert.Equal("100", cash.text);

		PlatformUi.Command("SkipQuestions 9");
		Play.Frames(30);
		// Nine skips reach the tenth rung; amounts below a million are written with separators,
		// and five more skips reach the million, written short.
		Assert.Equal("32,000", cash.text);

		PlatformUi.Command("SkipQuestions 5");
		Play.Frames(30);
		Assert.Equal("1M", cash.text);
	}
}
