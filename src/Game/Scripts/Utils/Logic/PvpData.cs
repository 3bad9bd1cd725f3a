using VelrilixServices.LitJson;

namespace Model
{
	// The player's record in PvP games, kept in the player data: running averages of their win rate (a tie scores
	// pvp.tie_score) and of their correct answers per game, and their streak, which PvpAi reads to pick how far the
	// opponent gets. The first pvp.games_with_higher_multiplier games move the averages by pvp.higher_avg_modifier,
	// later ones by pvp.regular_avg_modifier.
	[SQLiteModelName("pvp_data")]
	public class PvpData : PlayerData
	{
		private const string REFERENCE = "pvp_data";

		private static PvpData instance;

		public PvpData() { }

		public PvpData(string reference) : base(reference) { }

		[JsonAlias("games")]
		public int Games { get; private set; }

		[JsonAlias("win_rate")]
		public float PvpPlayerWinRate { get; private set; }

		[JsonAlias("avg_correct_questions")]
		public float PvpAvgCorrectQuestions { get; private set; }

		// Consecutive wins (positive) or losses (negative) up to the last game; a tie ends a streak.
		[JsonAlias("win_lose_streak")]
		public int PvpWinLoseStreak { get; private set; }

		public static void Load(bool force = false)
		{
			if (!force && instance != null) { return; }
			instance = PlayerData.Read<PvpData>(REFERENCE);
			if (instance == null)
			{
				instance = new PvpData(REFERENCE);
				instance.PvpPlayerWinRate = SettingsStore.GetFloat("pvp.player_default_win_rate");
				instance.PvpAvgCorrectQuestions = SettingsStore.GetFloat("pvp.default_average_correct_answers");
			}
		}

		public static void Unload()
		{
			instance = null;
		}

		public static PvpData GetUserInstance()
		{
			Load();
			return instance;
		}

		public void UpdateAllPvpStats(ResultTypes result, string stageReference, ItemAmounts stageCosts, int userLevel, int softCurrencyWon,
		                              int powerupImpulseGemsUsed, int correctQuestions)
		{
			float modifier = Games < SettingsStore.GetInt("pvp.games_with_higher_multiplier")
				? SettingsStore.GetFloat("pvp.higher_avg_modifier")
				: SettingsStore.GetFloat("pvp.regular_avg_modifier");

			float score;
			switch (result)
			{
				case ResultTypes.Won:
					score = 1f;
					PvpWinLoseStreak = PvpWinLoseStreak > 0 ? PvpWinLoseStreak + 1 : 1;
					break;
				case ResultTypes.Lost:
					score = 0f;
					PvpWinLoseStreak = PvpWinLoseStreak < 0 ? PvpWinLoseStreak - 1 : -1;
					break;
				default:
					score = SettingsStore.GetFloat("pvp.tie_score");
					PvpWinLoseStreak = 0;
					break;
			}

			PvpPlayerWinRate += (score - PvpPlayerWinRate) * modifier;
			PvpAvgCorrectQuestions += (correctQuestions - PvpAvgCorrectQuestions) * modifier;
			Games++;
			Write();
		}
	}
}
