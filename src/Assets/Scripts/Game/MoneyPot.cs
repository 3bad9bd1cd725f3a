/*
 * Runs the timed free gift box. The time it becomes ready is kept in UserDataStore, and the reward
 * amount and interval come from SettingsStore, or from VIP benefits when the player is eligible.
 * Claim works only once ReadyTime has passed; inside one Transaction it moves ReadyTime forward by
 * the interval, marks the lobby achievement, tags the transaction data and grants the box to the
 * user.
 */
using System;
using Model;

namespace Model
{
public static class MoneyPot
	{
		public const string GIFTBOX_REFERENCE = "basic";
		public const string INTERVAL_KEY = "money_pot_interval_minutes";

		private const string DEPRECATED_LAST_CLAIM_KEY = "money_pot_last_claim";
		private const string READY_TIME_KEY = "money_pot_ready_time";
		private const string AMOUNT_KEY = "money_pot_amount";
		
		public static DateTime DeprecatedLastClaimTime
		{
			get { return UserDataStore.GetDateTime(DEPRECATED_LAST_CLAIM_KEY, DateTime.MinValue); }
			set { UserDataStore.Set(DEPRECATED_LAST_CLAIM_KEY, value); }
		}

		public static DateTime ReadyTime
		{
			// An unset value reads as DateTime.MinValue, so the pot counts as ready until it is
			// first claimed.
			get { return UserDataStore.GetDateTime(READY_TIME_KEY, DateTime.MinValue); }
			set { UserDataStore.Set(READY_TIME_KEY, value); }
		}

		public static TimeSpan TimeRemaining
		{
			get { return Gilbert.TimeUntil(ReadyTime); }
		}

		public static bool IsVisible
		{
			// Shown for the video FTUE version or once the player has played at least 3 games.
			get { return FTUEManager.Version == FTUEManager.Versions.VideoFTUE || PlayerStats.GetUserInstance().GameCount >= 3; }
		}

		public static bool IsReady
		{
			get { return ReadyTime < SystemTime.Now; }
		}

		public static int RewardAmount
		{
			get { return SettingsStore.GetInt(AMOUNT_KEY); }
		}

		public static int IntervalInMinutes
		{
			get { return VIPBenefitsHelper.EligibleForFasterFreeBox ? VIPBenefitsHelper.GetFreeBoxInterval() : SettingsStore.GetInt(INTERVAL_KEY); }
		}

		public static TimeSpan Interval
		{
			// Minutes over 59 roll into hours; for example 90 gives 1 hour 30 minutes.
			get { return new TimeSpan(0, IntervalInMinutes, 0); }
		}

		public static GrantedRewards Claim(User user, string boxReferenceOverride = null, string location = null)
		{
			GrantedRewards grantedRewards = null;
			if (!IsReady)
			{
				return null;
			}

			using (var transaction = new Transaction())
			{
				// The next ready time is set before granting, so a second Claim made in the same
				// interval returns null.
				ReadyTime = SystemTime.Now.Add(Interval);
				PlayerAchievementStore.MarkComplete("ftue_lobby_collect_bank");
				var transactionData = new TransactionData("free_giftbox_collect", "free_giftbox");
				if(location != null) { transactionData.Data.SetLocation(location); }
				// The tier is one more than the current streak, the number of the claim being
				// made.
				if (ABTests.IsActive("free_box_streak")) { transactionData.Data.SetTier(FreeGiftboxStreak.Instance.Streak + 1); }
				// The override box, such as a streak bonus box, replaces the basic box when one is
				// given.
				grantedRewards = user.UnsafeGrant(boxReferenceOverride ?? GIFTBOX_REFERENCE, transactionData);
				transaction.Commit();
			}
			return grantedRewards;
		}
	}
}
