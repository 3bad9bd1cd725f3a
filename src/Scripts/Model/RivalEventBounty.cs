/*
 * Prices one rival-event bounty and works out its reward in soft currency, scaled to the player.
 * GetScaledCost and GetReward both go through GetScaledSoftCurrencyFromMultiplier, which
 * multiplies either the stage cost for the player's level or the wallet size by a configured
 * multiplier, then passes the result through RemoveRemainder with 1000. A set override reward
 * skips all scaling.
 */
using System;
using System.Linq;
using VelrilixServices.LitJson;

namespace Model {
	/// <summary>A class representing bounties for rivals in rival events.</summary>
	public class RivalEventBounty {
		[JsonAlias("bounty_level")]
		public readonly int BountyLevel;
		[JsonAlias("soft_currency_cost")]
		public readonly float SoftCurrencyCost;
		[JsonAlias("soft_currency_reward_base_value")]
		public readonly float SoftCurrencyRewardBaseValue;
		[JsonAlias("cost_type")]
		public readonly CostTypes CostType;
		[JsonAlias("target_games")]
		public readonly int TargetGames;
		[JsonAlias("unscaled_override_reward")]
		public readonly ItemAmountWithData UnscaledOverrideReward;
		private const int MIN_BOUNTY_SOFT_COST = 1000;

		public RivalEventBounty() {
		}

		public RivalEventBounty(int bountyLevel, float softCurrencyCost, float softCurrencyRewardBaseValue, CostTypes costType,
			int targetGames, ItemAmountWithData unscaledOverrideReward) {
			BountyLevel = bountyLevel;
			SoftCurrencyCost = softCurrencyCost;
			SoftCurrencyRewardBaseValue = softCurrencyRewardBaseValue;
			CostType = costType;
			TargetGames = targetGames;
			UnscaledOverrideReward = unscaledOverrideReward;
		}

		/// <summary>
		/// Only the cost has the MIN_BOUNTY_SOFT_COST floor, so any scaled value below 1000 becomes
		/// 1000.
		/// </summary>
		public ItemAmount GetScaledCost(int playerLevel, long playerSoftCurrencyWalletSize) {
			return new ItemAmount(
				"soft_currency", Math.Max(MIN_BOUNTY_SOFT_COST,
					GetScaledSoftCurrencyFromMultiplier(SoftCurrencyCost, playerLevel, playerSoftCurrencyWalletSize))
			);
		}

		public ItemAmountWithData GetReward(int playerLevel, long playerSoftCurrencyWalletSize) {
			// An override reward is returned as it is, ignoring player level, wallet size and
			// CostType.
			if (UnscaledOverrideReward != null) {
				return UnscaledOverrideReward;
			}
			
			var baseCost = GetScaledCost(playerLevel, playerSoftCurrencyWalletSize).Amount;
			var baseReward = GetScaledSoftCurrencyFromMultiplier(SoftCurrencyRewardBaseValue, playerLevel, playerSoftCurrencyWalletSize);
			// The reward is twice the floored cost plus the separately scaled base reward, which
			// has no floor. For example, a cost of 3000 and a base reward of 5000 give 11000.
			var reward = (baseCost * 2) + baseReward;

			return new ItemAmountWithData("soft_currency", reward);
		}

		private int GetScaledSoftCurrencyFromMultiplier(float softCurrencyMultiplier, int playerLevel,
			long playerSoftCurrencyWalletSize) {
			var value = 0;
			// CostType None, or any value without a case, leaves value at 0.
			switch (CostType) {
				case CostTypes.MultipleOfHUSCost:
					var stage = StageStore.GetMaxUnlockedStage(playerLevel);
					// Takes the soft_currency part of the event-adjusted cost of the highest stage
					// unlocked at this level; the cast to int drops the fraction.
					value = (int)(stage.GetEventAdjustedCost(playerLevel).Amount("soft_currency") * softCurrencyMultiplier);
					break;
				case CostTypes.MultipleOfWalletSize:
					// The cast to int drops the fraction, so a wallet of 12345 at 0.5 gives 6172.
					value = (int)(playerSoftCurrencyWalletSize * softCurrencyMultiplier);
					break;
			}

			return value.RemoveRemainder(MIN_BOUNTY_SOFT_COST);
		}

		public enum CostTypes {
			None,
			MultipleOfHUSCost,
			MultipleOfWalletSize
		}
	}
}
