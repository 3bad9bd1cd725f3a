/*
 * Scales a themed stage's costs and rewards by a bet multiplier, which is picked from three
 * settings by index. Coin values are also multiplied by 2 to the power of hUS's stage index.
 */
using Model;
using System.Collections.Generic;
using UnityEngine;

namespace Game
{
	public class ThemedStageBet
	{
		public const int MaxIndex = 2;

		Stage hUS;
		int index;

		public float Multiplier { get; private set; }
		public int Index
		{
			get { return index; }
			set
			{
				// Out-of-range values are clamped to 0 to 2, and setting Index replaces any
				// multiplier set through SetBetMultiplier.
				index = Mathf.Clamp(value, 0, MaxIndex);
				Multiplier = MultiplierForIndex(index);
			}
		}

		public ThemedStageBet(int betIndex, Stage hUS)
		{
			Index = betIndex;
			this.hUS = hUS;
		}

		public ItemAmounts GetCost(Stage stage, int userLevel)
		{
			var modifiedCost = stage.GetEventAdjustedCost(userLevel);
			var costValue = modifiedCost.Amount("soft_currency");
			modifiedCost["soft_currency"] = ModifiedCoinTierValue(costValue);
			return modifiedCost;
		}

		public void SetBetMultiplier(float multiplier)
		{
			Multiplier = multiplier;
		}

		public void ScaleTierInfos(List<QuestionTierInfo> tierInfos)
		{
			// The running totals give each tier its own scaled amount and the cumulative amount up
			// to it.
			int cumulativeSoftCurrency = 0;
			int cumulativePoints = 0;
			foreach( var questionTierInfo in tierInfos )
			{
				var modifiedSoftCurrency = ModifiedCoinTierValue(questionTierInfo.SoftCurrencyAmount);
				cumulativeSoftCurrency += modifiedSoftCurrency;
				questionTierInfo.SetSoftCurrency(modifiedSoftCurrency, cumulativeSoftCurrency);

				var modifiedCollectionEventPoints = ModifiedPointsValue(questionTierInfo.CollectionEventPoints);
				cumulativePoints += modifiedCollectionEventPoints;
				questionTierInfo.SetCollectionEventPoints(modifiedCollectionEventPoints, cumulativePoints);
			}
		}

		public int ModifiedValue(int originalValue)
		{
			return (int)(originalValue * Multiplier);
		}

		public int ModifiedCoinTierValue(int originalValue)
		{
			// Example: 100 coins, hUS at stage index 2 and a multiplier of 1.5 give 100 * 4 * 1.5
			// = 600; the cast drops any fraction.
			return (int)(originalValue * (1 << StageStore.GetIndex(hUS.Reference))  * Multiplier);
		}

		public int ModifiedPointsValue(int originalValue)
		{
			float exponentBase = SettingsStore.GetFloat("themed_point_exp_base");
			// Points shrink as the bet grows: with base 2, a multiplier of 1 keeps them unchanged
			// and a multiplier of 2 halves them, rounded up.
			float pointsExponent = Mathf.Pow(exponentBase, -(Multiplier - 1));

			return Mathf.CeilToInt(originalValue * pointsExponent);
		}

		float MultiplierForIndex(int index)
		{
			switch( index )
			{
				case 1: return SettingsStore.GetFloat("themed_stage_middle_bet");
				case 2: return SettingsStore.GetFloat("themed_stage_high_bet");
				default: return SettingsStore.GetFloat("themed_stage_low_bet");
			}
		}
	}
}
