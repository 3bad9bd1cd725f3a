/*
 * Persists the free gift box claim streak as a single PlayerData record, reached through the
 * static Instance that Load creates. Each bonus in GiftBoxStreakBonusStore needs a number of
 * claims (Streak) and a number of completions (Runs). IncrementProgress counts claims and returns
 * the bonus when the count is reached. After that bonus has been completed Runs times, it moves on
 * to the next bonus in the store, wrapping to the first.
 */
using VelrilixServices.LitJson;
using SQLite;

namespace Model
{
	[SQLiteModelName("free_giftbox_streak")]
	public class FreeGiftboxStreak : PlayerData
	{
		[JsonInclude]
		private int streak;

		public FreeGiftboxStreak(){}

		public FreeGiftboxStreak(string reference) : base(reference){}

		[JsonIgnore]
		public static FreeGiftboxStreak Instance { get; private set; }

		[JsonAlias("current_bonus_reference")]
		public string CurrentBonusReference { get; private set; }

		[JsonAlias("runs")]
		public int Runs { get; private set; }

		[JsonIgnore]
		public int Streak {
			get
			{
				// Capped one below the bonus threshold. Example: a bonus with Streak 5 reports at
				// most 4, so a counter already at 5 still reads 4.
				var max = CurrentStreakBonus.Streak - 1;
				return System.Math.Min(streak, max);
			}
		}

		public static void Load(bool force = false)
		{
			if (!force && FreeGiftboxStreak.Instance != null) { return; }
			FreeGiftboxStreak.Instance = PlayerData.Read<FreeGiftboxStreak>("free_giftbox_streak", new FreeGiftboxStreak("free_giftbox_streak"));
		}

		public static void Unload()
		{
			Instance = null;
		}

		[JsonIgnore]
		public GiftBoxStreakBonus CurrentStreakBonus {
			get
			{
				var currentBonus = GiftBoxStreakBonusStore.Get(CurrentBonusReference);
				// An empty or unknown reference, as left by Reset, falls back to the first bonus
				// in the store, so the store must not be empty.
				return currentBonus == null ? GiftBoxStreakBonusStore.All()[0] : currentBonus;
			}
		}

		[JsonIgnore]
		public bool BonusOnNextClaim {
			get
			{
				// True when the next claim will complete the streak. Example: threshold 5 and
				// streak 4 gives true.
				return Streak >= CurrentStreakBonus.Streak - 1;
			}
		}

		[JsonIgnore]
		public string CurrentBoxReference {
			get
			{
				return BonusOnNextClaim && !string.IsNullOrEmpty(CurrentStreakBonus.FreeBoxReference) ? CurrentStreakBonus.FreeBoxReference : MoneyPot.GIFTBOX_REFERENCE;
			}
		}

		public GiftBoxStreakBonus IncrementProgress()
		{
			GiftBoxStreakBonus granted = null;
			var currentStreakBonus = CurrentStreakBonus;

			using (var transaction = new Transaction())
			{
				streak++;

				// Example: threshold 5, Runs 2: the fifth claim returns the bonus, sets streak to
				// 0 and Runs to 1; the next full streak sets Runs to 2, so Runs goes back to 0 and
				// the next bonus becomes current.
				if (streak >= currentStreakBonus.Streak)
				{
					granted = currentStreakBonus;
					streak = 0;
					Runs++;
					if (Runs >= currentStreakBonus.Runs)
					{
						Runs = 0;
						CurrentBonusReference = GetNextGiftboxStreakBonus(currentStreakBonus).Reference;
					}
				}
				// Write runs inside the transaction so the saved record and the commit go
				// together.
				Write();
				transaction.Commit();
			}
			return granted;
		}

		public GiftBoxStreakBonus GetNextGiftboxStreakBonus(GiftBoxStreakBonus currentStreakBonus)
		{
			var streakBonuses = GiftBoxStreakBonusStore.All();
			// A bonus not found in the list gives IndexOf -1, so the next index is 0 and the first
			// bonus is used, the same as wrapping past the end.
			var nextIndex = streakBonuses.IndexOf(currentStreakBonus) + 1;
			return nextIndex >= streakBonuses.Count ? streakBonuses[0] : streakBonuses[nextIndex];
		}
		
		public void Reset()
		{
			streak = 0;
			Runs = 0;
			CurrentBonusReference = string.Empty;
			Write();
		}
	}
}
