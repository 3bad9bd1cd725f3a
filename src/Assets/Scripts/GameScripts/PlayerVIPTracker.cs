/*
 * Load reads Instance once from the player data, or makes a fresh tracker when nothing is stored;
 * Unload drops it and Load(true) reads it again. The properties have private setters, so only the
 * Set, Update and Reset methods and the two flag properties change the state. Each of them writes
 * the tracker back straight away.
 */
using System;
using VelrilixServices.LitJson;

namespace Model
{
	// The player's VIP state, kept in the player data: the tier they hold and until when, whether they used the
	// free trial or ever bought VIP, and when (and how often since their last purchase) the upsell was shown.
	[SQLiteModelName("player_vip_tracker")]
	public class PlayerVIPTracker : PlayerData
	{
		private const string REFERENCE = "player_vip_tracker";

		public PlayerVIPTracker() { }

		public PlayerVIPTracker(string reference) : base(reference) { }

		[JsonIgnore]
		public static PlayerVIPTracker Instance { get; private set; }

		[JsonAlias("current_tier_ref")]
		public string CurrentTierRef { get; private set; }

		[JsonAlias("vip_end_time")]
		public DateTime VipEndTime { get; private set; }

		[JsonAlias("free_trial_used")]
		public bool FreeTrialUsed { get; private set; }

		[JsonAlias("purchased_vip_in_lifetime")]
		public bool PlayerHasPurchasedVipInLifetime { get; private set; }

		[JsonAlias("last_upsell_shown_time")]
		public DateTime LastUpsellShownTime { get; private set; }

		/// <summary>
		/// Counts upsells shown since the last VIP purchase: UpdateUpsellShownTracking adds one and
		/// SetPlayerPurchasedVip sets it back to zero.
		/// </summary>
		[JsonAlias("upsell_triggered_without_purchase")]
		public int NumTimesUpsellTriggeredWithoutUserPurchase { get; private set; }

		[JsonIgnore]
		public bool UpsellShownAtLeastOnce { get { return LastUpsellShownTime != default(DateTime); } }

		[JsonAlias("vip_was_active_upon_last_check")]
		private bool vipWasActiveUponLastCheck;

		[JsonAlias("vip_expired_renew_modal_not_shown")]
		private bool vipTimeHasExpiredAndRenewModalNotShown;

		[JsonIgnore]
		public bool VipWasActiveUponLastCheck
		{
			get { return vipWasActiveUponLastCheck; }
			// Setting either flag writes the whole tracker at once.
			set { vipWasActiveUponLastCheck = value; Write(); }
		}

		[JsonIgnore]
		public bool VipTimeHasExpiredAndRenewModalNotShown
		{
			get { return vipTimeHasExpiredAndRenewModalNotShown; }
			set { vipTimeHasExpiredAndRenewModalNotShown = value; Write(); }
		}

		public static void Load(bool force = false)
		{
			if (!force && Instance != null) { return; }
			Instance = PlayerData.Read<PlayerVIPTracker>(REFERENCE, new PlayerVIPTracker(REFERENCE));
		}

		public static void Unload()
		{
			Instance = null;
		}

		public void SetCurrentVipTier(string tierReference, DateTime endTime)
		{
			CurrentTierRef = tierReference;
			VipEndTime = endTime;
			Write();
		}

		public void SetFreeTrialUsed()
		{
			FreeTrialUsed = true;
			Write();
		}

		public void SetPlayerPurchasedVip()
		{
			PlayerHasPurchasedVipInLifetime = true;
			NumTimesUpsellTriggeredWithoutUserPurchase = 0;
			Write();
		}

		public void UpdateUpsellShownTracking(DateTime shownTime)
		{
			LastUpsellShownTime = shownTime;
			// After two upsells with no purchase the count is 2; a purchase then returns it to 0,
			// while LastUpsellShownTime keeps its value.
			NumTimesUpsellTriggeredWithoutUserPurchase++;
			Write();
		}

		public void Reset()
		{
			CurrentTierRef = null;
			VipEndTime = default(DateTime);
			FreeTrialUsed = false;
			PlayerHasPurchasedVipInLifetime = false;
			LastUpsellShownTime = default(DateTime);
			NumTimesUpsellTriggeredWithoutUserPurchase = 0;
			// Reset sets the backing fields rather than the flag properties, so the tracker is
			// written only once, at the end.
			vipWasActiveUponLastCheck = false;
			vipTimeHasExpiredAndRenewModalNotShown = false;
			Write();
		}
	}
}
