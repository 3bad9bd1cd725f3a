/*
 * A single static instance holds the tracker: Load reads it from the player data or starts a new
 * one, each Record method changes it and writes it back at once, and the getters read it. Load
 * must run before any other member, since none of them checks for a missing instance. Unload drops
 * the instance and Load(true) reads it again.
 */
using System;
using System.Collections.Generic;
using VelrilixServices.LitJson;

namespace Model
{
	// When the VIP upsell or a VIP benefit's targeted message was last shown, and how often the player has done a
	// benefit's action since its message was last shown; kept in the player data.
	[SQLiteModelName("player_vip_targeted_messaging_tracker")]
	public class PlayerVIPTargetedMessagingTracker : PlayerData
	{
		private const string REFERENCE = "player_vip_targeted_messaging_tracker";

		private static PlayerVIPTargetedMessagingTracker instance;

		public PlayerVIPTargetedMessagingTracker() { }

		public PlayerVIPTargetedMessagingTracker(string reference) : base(reference) { }

		[JsonAlias("last_upsell_or_message_shown_time")]
		private DateTime lastUpsellOrMessageShownTime;

		[JsonAlias("message_last_shown_times")]
		private Dictionary<string, DateTime> messageLastShownTimes = new Dictionary<string, DateTime>();

		[JsonAlias("actions_since_message_shown")]
		private Dictionary<string, int> actionsSinceMessageShown = new Dictionary<string, int>();

		public static DateTime LastUpsellOrTargetedMessagingShownTime
		{
			get { return instance.lastUpsellOrMessageShownTime; }
		}

		public static void Load(bool force = false)
		{
			if (!force && instance != null) { return; }
			instance = PlayerData.Read<PlayerVIPTargetedMessagingTracker>(REFERENCE, new PlayerVIPTargetedMessagingTracker(REFERENCE));
		}

		public static void Unload()
		{
			instance = null;
		}

		public static void RecordVIPUpsellModalShown(DateTime shownTime)
		{
			instance.lastUpsellOrMessageShownTime = shownTime;
			instance.Write();
		}

		public static void RecordTargetedMessageShownForBenefit(string benefitReference, DateTime shownTime)
		{
			// Showing a benefit's message also counts as showing the upsell, sets that benefit's
			// shown time and starts its action count over at zero.
			instance.lastUpsellOrMessageShownTime = shownTime;
			instance.messageLastShownTimes[benefitReference] = shownTime;
			instance.actionsSinceMessageShown[benefitReference] = 0;
			instance.Write();
		}

		public static void RecordActionCompleteForBenefit(string benefitReference)
		{
			// Actions are counted for any benefit, whether or not its message was ever shown.
			instance.actionsSinceMessageShown.CreateOrAddToCount(benefitReference, 1);
			instance.Write();
		}

		public static DateTime GetMessageLastShownTimeForBenefit(string benefitReference)
		{
			DateTime shownTime;
			// A benefit whose message was never shown reads as DateTime.MinValue.
			return instance.messageLastShownTimes.TryGetValue(benefitReference, out shownTime) ? shownTime : DateTime.MinValue;
		}

		public static int GetNumActionsCompletedForBenefitSinceMessageLastShown(string benefitReference)
		{
			int actions;
			return instance.actionsSinceMessageShown.TryGetValue(benefitReference, out actions) ? actions : 0;
		}

		public static void Reset()
		{
			// Everything goes back to its never-shown state and the empty tracker is written.
			instance.lastUpsellOrMessageShownTime = default(DateTime);
			instance.messageLastShownTimes.Clear();
			instance.actionsSinceMessageShown.Clear();
			instance.Write();
		}

		public static List<string> DebugGetListOfAllMessageTrackingData()
		{
			var lines = new List<string> { "last upsell or message shown: " + instance.lastUpsellOrMessageShownTime.ToString("o") };
			// Only benefits whose message was shown are listed, so actions counted for other
			// benefits do not appear; times use the round-trip "o" format.
			foreach (var entry in instance.messageLastShownTimes)
			{
				lines.Add(entry.Key + ": shown " + entry.Value.ToString("o") + ", actions since " + GetNumActionsCompletedForBenefitSinceMessageLastShown(entry.Key));
			}
			return lines;
		}
	}
}
