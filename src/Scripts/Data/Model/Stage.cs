/*
 * Describes a playable stage read from JSON and derives game numbers from it: the coin payout for
 * a question tier, the soft-currency cost after event adjustments, and mastery progress for a cash
 * total. Reference strings are resolved through their stores on each read, and the event helpers
 * ask EventHelper for the live events, so results follow the current event state rather than this
 * object. The mastery helpers treat StageMasteryInfo as ordered by rising Requirement.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

using VelrilixServices.LitJson;
using Utilities;

namespace Model {
	public class Stage {
		[JsonAlias("reference", false)]
		public readonly string Reference;

		[JsonAlias("name", false)]
		public readonly string NameReference;

		[JsonAlias("unlock_level", false)]
		public readonly int UnlockLevel;

		[JsonAlias("xp_reward", false)]
		public readonly int XpReward;

		[JsonAlias("energy_cost", false)]
		public readonly int EnergyCost;

		[JsonAlias("soft_cost", false)]
		public readonly int SoftCost;

		[JsonAlias("question_tier_values", false)]
		public readonly string QuestionTierValuesReference;

		[JsonAlias("reward_tiers", false)]
		public readonly RewardTier[] RewardTiers;

		[JsonAlias("info_text", false)]
		public readonly string InfoTextReference;

		[JsonAlias("leaderboard", false)]
		public readonly string LeaderboardReference;

		[JsonAlias("is_campaign_stage", false)]
		public readonly bool IsCampaignStage;

		[JsonAlias("themed_question_info", false)]
		public readonly ThemedQuestionInfo ThemedQuestionInfo;

		[JsonAlias("stage_mastery_info", false)]
		public readonly StageMasteryInfo[] StageMasteryInfo;

		[JsonAlias("win_rate", false)]
		public readonly float WinRate;

		[JsonAlias("win_rate_scaled_by_hus", false)]
		public readonly bool WinRateScaledByHus;

		[JsonAlias("unlock_reward", false)]
		public readonly ItemAmountWithData UnlockReward;

		/// <summary>
		/// Discounted costs are rounded up to a multiple of this value.
		/// </summary>
		private const int STAGE_COST_ROUNDING_RESOLUTION = 100;

		public Stage() {
		}

		public Stage(string reference, string nameReference, int unlockLevel, int xpReward, int energyCost, int softCost, string questionTierValuesReference, RewardTier[] rewardTiers, string infoTextReference, string leaderboardReference, bool isCampaignStage, ThemedQuestionInfo themedQuestionInfo, StageMasteryInfo[] stageMasteryInfo, float winRate, bool winRateScaledByHus, ItemAmountWithData unlockReward) {
			this.Reference = reference;
			this.NameReference = nameReference;
			this.UnlockLevel = unlockLevel;
			this.XpReward = xpReward;
			this.EnergyCost = energyCost;
			this.SoftCost = softCost;
			this.QuestionTierValuesReference = questionTierValuesReference;
			this.RewardTiers = rewardTiers;
			this.InfoTextReference = infoTextReference;
			this.LeaderboardReference = leaderboardReference;
			this.IsCampaignStage = isCampaignStage;
			this.ThemedQuestionInfo = themedQuestionInfo;
			this.StageMasteryInfo = stageMasteryInfo;
			this.WinRate = winRate;
			this.WinRateScaledByHus = winRateScaledByHus;
			this.UnlockReward = unlockReward;
		}

		#region model connectors
		/// <summary>
		/// Each connector looks its target up in a store on every read and caches nothing.
		/// </summary>
		[JsonIgnore]
		public Translation Name {
			get { return TranslationStore.Get(this.NameReference); }
		}

		[JsonIgnore]
		public QuestionTierValues QuestionTierValues {
			get { return QuestionTierValuesStore.Get(this.QuestionTierValuesReference); }
		}

		[JsonIgnore]
		public Translation InfoText {
			get { return TranslationStore.Get(this.InfoTextReference); }
		}

		[JsonIgnore]
		public Leaderboard Leaderboard {
			get { return LeaderboardStore.Get(this.LeaderboardReference); }
		}
		#endregion model connectors

		#region helpers

		/// <summary>
		/// Null for campaign stages, and for event stages whose related event is not a
		/// CollectionEvent.
		/// </summary>
		[JsonIgnore]
		public CollectionEvent ThemedEvent {
			get { return RelatedStageEvent as CollectionEvent; }
		}

		/// <summary>
		/// This property is the event relevant to this stage. Campaign stages have none;
		/// for event stages it is looked up from the event helper.
		/// </summary>
		[JsonIgnore]
		public IEvent RelatedStageEvent {
			get {
				return IsEventStage ? EventHelper.GetStageRelatedEvent(this) : null;
			}
		}

		[JsonIgnore]
		public bool IsEventStage {
			get { return !IsCampaignStage; }
		}

		/// <summary>
		/// Gets the soft cost of this stage. If a stage event (flash or collection) is in progress,
		/// this method checks to see if we affect stage costs.
		/// </summary>
		/// <returns></returns>
		public ItemAmounts GetEventAdjustedCost(int userLevel) {
			// Starts from the configured price; a target blaster event can replace it, and a
			// discount days event can then lower the result.
			int cost = SoftCost;

			// The price is taken from the highest unlocked stage for this level through that
			// stage's own GetEventAdjustedCost, so its adjustments are already in it before the
			// discount step below runs on it again.
			if(RelatedStageEvent != null && RelatedStageEvent.IsTargetBlasterEvent()) {
				cost = StageStore.GetMaxUnlockedStage(userLevel).GetEventAdjustedCost(userLevel).Amount("soft_currency");
			}

			FlashEvent discountDaysEvent;
			FlashEventDataDiscountDaysStageCost discountDaysEventData;
			GetRelatedDiscountDaysEvent(userLevel, out discountDaysEvent, out discountDaysEventData);

			// Example: a cost of 1250 with 20% off and 50 fixed gives 1250 × 0.8 − 50 = 950,
			// rounded up to 1000; a cost of 100 with 500 fixed gives −400, which the clamp turns
			// into 0.
			if(discountDaysEventData != null) {
				float discountedCost = cost * (1 - discountDaysEventData.PercentageDiscountAmount) - discountDaysEventData.FixedDiscountAmount;
				cost = Mathf.CeilToInt(discountedCost / STAGE_COST_ROUNDING_RESOLUTION) * STAGE_COST_ROUNDING_RESOLUTION;
				cost = Mathf.Max(cost, 0);
			}

			// The result has a single soft_currency entry, the key the target blaster branch above
			// reads back.
			ItemAmounts adjustedCost = new ItemAmounts {
					{
					"soft_currency", // this shouldn't be hardcoded, but there's no mention of soft currency in the server's model.
					(int)cost
				}
			};

			return adjustedCost;
		}

		// Mind the narrowing here! The whole game is built around the idea that we use integers,
		// should fractional coins ever be added (maybe for boost payouts or somesuch), we need to rethink this.
		public int CoinPayoutForTier(int tier) {			
			// Adds the SoftCurrency of each tier whose end (QuestionTierIndex + 1) is at or below
			// tier, plus a linear share of the next one, truncated. With ends 5 and 10 paying 100
			// and 500: tier 7 gives 100 + 500 × 2/5 = 300, tier 5 gives 100, and any tier past 10
			// gives 600. The array is read as ordered by rising QuestionTierIndex.
			int total = 0;
			int previousIndex = 0;

			foreach(RewardTier rt in RewardTiers) {

				int tierIndex = rt.QuestionTierIndex + 1;
				if(tierIndex > tier) {
					total += (int)(rt.SoftCurrency * ((tier - previousIndex) / (float)(tierIndex - previousIndex)));
					break;
				}

				total += rt.SoftCurrency;
				previousIndex = tierIndex;
			}

			return total;
		}

		/// <summary>
		/// Largest payout of any single tier, unlike GetMaxCurrencyReward, which adds all tiers.
		/// </summary>
		public int MaxCoinPayout() {
			return RewardTiers.AsList().Max(tier => tier.SoftCurrency);
		}

		public List<IEvent> GetAffectingEvents() {
			return EventHelper.GetActiveEvents().FindAll(evnt => evnt.AppliesToStage(this));
		}

		public List<FlashEvent> GetAffectingFlashEvents() {
			return GetAffectingEvents().FindAll(evnt => evnt is FlashEvent).Map(evnt => evnt as FlashEvent);
		}

		public CollectionEvent GetAffectingCollectionEvent() {
			// Campaign stages share the active campaign collection event; event stages use their
			// own themed event, which may be null.
			return IsCampaignStage ? EventHelper.GetActiveCampaignCollectionEvent() : this.ThemedEvent;
		}

		public FlashEvent GetAffectingFlashEventOfType(FlashEvent.Types type) {
			// When several flash events of the type apply, the first in active-event order is
			// used; none gives null.
			List<FlashEvent> maybes = GetAffectingFlashEvents().FindAll(evnt => evnt.Type == type);
			if(maybes.IsEmpty()) {
				return null;
			}

			return maybes.First();
		}

		/// <summary>
		/// Adds the SoftCurrency of every tier, then lets the bet, if there is one, transform that
		/// total.
		/// </summary>
		public int GetMaxCurrencyReward(Game.ThemedStageBet bet) {
			int maxPayout = 0;
			foreach(RewardTier rt in RewardTiers) {
				maxPayout += rt.SoftCurrency;
			}

			if(bet != null) {
				maxPayout = bet.ModifiedCoinTierValue(maxPayout);
			}

			return maxPayout;
		}

		public Pair<int,int> GetStageMasteryProgress(long cashTotal) {
			// With no mastery levels this returns null; otherwise it gives the cash earned within
			// the current level and the cash span to the next level.
			if(this.StageMasteryInfo.Length == 0) {
				return null;
			}
			List<StageMasteryInfo> masteryList = this.StageMasteryInfo.AsList();
			// With requirements 0, 1000 and 5000 and a cash total of 2500, this index is 1 and the
			// next index is 2, so the pair is 1500 of 4000.
			int indexForCashTotalAboveMastery = masteryList.FindLastIndex(stageLevel => cashTotal >= stageLevel.Requirement);
			int indexForNextLevel = Math.Min(indexForCashTotalAboveMastery + 1, masteryList.Count - 1);

			int cashProgress = (int)cashTotal - masteryList[indexForCashTotalAboveMastery].Requirement;
			int nextLevelReq = masteryList[indexForNextLevel].Requirement - masteryList[indexForCashTotalAboveMastery].Requirement;

			// A zero span occurs at the top level, where both indices match; the pair then becomes
			// the raw total over that requirement, e.g. a total of 6000 gives 6000 and 5000.
			if(nextLevelReq == 0) {
				cashProgress = (int)cashTotal;
				nextLevelReq = masteryList[indexForNextLevel].Requirement;
			}

			return Pair.Create<int, int>(cashProgress, nextLevelReq);
		}

		public int GetMasteryStarsForStage(long cashTotal) {
			if(this.StageMasteryInfo.Length == 0) {
				return 0;
			}
			return this.StageMasteryInfo.AsList().FindLast(stageLevel => cashTotal >= stageLevel.Requirement).Level;
		}

		public int GetMaxMasteryLevelForStage() {
			if(this.StageMasteryInfo.Length == 0) { 
				return 0;
			}
			// Entry count minus one, so three configured entries give 2.
			return this.StageMasteryInfo.Length - 1;
		}

		/// <summary>
		/// Finds the active discount days flash event and its cost entry that lists this stage; the
		/// two outputs are either both set or both null.
		/// </summary>
		public void GetRelatedDiscountDaysEvent(int userLevel, out FlashEvent discountDaysEvent, out FlashEventDataDiscountDaysStageCost discountDaysEventData) {
			// It is possible this is a "null object" stage being given so this just won't do anything.
			discountDaysEvent = EventHelper.GetActiveFlashEventOfType(FlashEvent.Types.DiscountDays);
			discountDaysEventData = null;
			if(discountDaysEvent != null && discountDaysEvent.AppliesToStage(this)) {
				// Matches by reference identity with the Stage each StageReference resolves to, so
				// this must be the same instance the store hands out.
				discountDaysEventData = discountDaysEvent.FlashEventDataDiscountDaysStageCost.Find(discount => discount.StageReference.Exists(stgRef => stgRef.Stage == this));
			}

			if(discountDaysEventData == null) {
				discountDaysEvent = null;
			}
		}
		#endregion helpers
	}
}
