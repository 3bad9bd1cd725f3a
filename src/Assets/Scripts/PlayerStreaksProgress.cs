using System;
using VelrilixServices.LitJson;

namespace Model
{
	// The player's streaks, kept in the player data: days in a row they logged in, days in a row they played a
	// game (the CheckIn goals) and million dollar wins in a row. A day is a calendar day of SystemTime.Now.
	[SQLiteModelName("player_streaks_progress")]
	public class PlayerStreaksProgress : PlayerData
	{
		private const string REFERENCE = "player_streaks_progress";

		public PlayerStreaksProgress() { }

		public PlayerStreaksProgress(string reference) : base(reference) { }

		[JsonIgnore]
		public static PlayerStreaksProgress Instance { get; private set; }

		[JsonAlias("last_login_time")]
		public DateTime LastLoginTime { get; private set; }

		[JsonAlias("current_login_streak")]
		public int CurrentLoginStreak { get; private set; }

		[JsonAlias("last_game_played_time")]
		public DateTime LastGamePlayedTime { get; private set; }

		[JsonAlias("current_daily_game_played_streak")]
		public int CurrentDailyGamePlayedStreak { get; private set; }

		[JsonAlias("current_million_dollar_win_streak")]
		public int CurrentMillionDollarWinStreak { get; private set; }

		public static void Load(bool force = false)
		{
			if (!force && Instance != null) { return; }
			Instance = PlayerData.Read<PlayerStreaksProgress>(REFERENCE, new PlayerStreaksProgress(REFERENCE));
		}

		public static void Unload()
		{
			Instance = null;
		}

		// A login on the day after the last one lengthens the streak, a later one starts it again.
		public void UpdateLoginStreak(DateTime? loginTime = null)
		{
			DateTime time = loginTime ?? SystemTime.Now;
			CurrentLoginStreak = NextStreak(LastLoginTime, time, CurrentLoginStreak);
			LastLoginTime = time;
			Write();
			PlayerStats.RecordLogin(time);
		}

		public void UpdateLastGamePlayedTimeAndStreakAfterPlayingGame()
		{
			DateTime now = SystemTime.Now;
			CurrentDailyGamePlayedStreak = NextStreak(LastGamePlayedTime, now, CurrentDailyGamePlayedStreak);
			LastGamePlayedTime = now;
			Write();
		}

		// A day went by without a game: the streak is broken.
		public void UpdateLastGamePlayedTimeAndStreakUponLoggingIn()
		{
			if ((SystemTime.Now.Date - LastGamePlayedTime.Date).Days > 1 && CurrentDailyGamePlayedStreak != 0)
			{
				CurrentDailyGamePlayedStreak = 0;
				Write();
			}
		}

		public void UpdateMillionDollarWinStreak(bool wonTheGame)
		{
			CurrentMillionDollarWinStreak = wonTheGame ? CurrentMillionDollarWinStreak + 1 : 0;
			Write();
		}

		public void ApplyMigrationFromPlayerStatsV15(int millionDollarWinStreak, DateTime lastLoginTime, int loginStreak)
		{
			CurrentMillionDollarWinStreak = millionDollarWinStreak;
			LastLoginTime = lastLoginTime;
			CurrentLoginStreak = loginStreak;
			Write();
		}

		public void DebugSetCurrentLoginStreak(int loginStreak)
		{
			CurrentLoginStreak = loginStreak;
			Write();
		}

		private static int NextStreak(DateTime last, DateTime now, int streak)
		{
			switch ((now.Date - last.Date).Days)
			{
				case 0:
					return Math.Max(1, streak);
				case 1:
					return streak + 1;
				default:
					return 1;
			}
		}
	}
}
