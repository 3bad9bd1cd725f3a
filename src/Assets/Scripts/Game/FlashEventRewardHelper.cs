/*
 * Computes flash-event bonus XP and soft currency for a stage and appends each bonus to the given
 * rewards' BonusItemAmounts. Each public Add method calls its private Get counterpart. That method
 * looks up the stage's affecting flash event of the matching type and returns null when there is
 * no such event or its bonus fraction is zero, and in that case nothing is added.
 */
using Model;
using System;
using UnityEngine;

namespace Game
{
    public static class FlashEventRewardHelper
    {

        public static void AddBonusSoftCurrencyFromFlashEvent(Rewards rewards, Stage stage, int baseSoftCur)
        {
            BonusItemAmount? allBonusSoftCurrencyFromFlashEvents = GetBonusSoftCurrencyFromFlashEvent(stage, baseSoftCur);
            if (allBonusSoftCurrencyFromFlashEvents !=  null)
            {
                rewards.Amounts.BonusItemAmounts.Add(allBonusSoftCurrencyFromFlashEvents.Value);
            }
        }

        public static void AddBonusXpFromFlashEvent(Rewards rewards, Stage stage, int baseXp)
        {
            BonusItemAmount? allBonusXpFromFlashEvents = GetBonusXpFromFlashEvent(stage, baseXp);
            if (allBonusXpFromFlashEvents != null)
            {
                rewards.Amounts.BonusItemAmounts.Add(allBonusXpFromFlashEvents.Value);
            }
        }
        
        private static BonusItemAmount? GetBonusXpFromFlashEvent(Stage stage, int baseXp)
        {
            FlashEvent eventToGiveBonus = stage.GetAffectingFlashEventOfType(FlashEvent.Types.BonusXP);
            if (eventToGiveBonus == null) return null;
            FlashEventDataBonusXP bonusData = eventToGiveBonus.FlashEventDataBonusXP;
            float fraction = bonusData.BonusFraction;
            if (fraction == 0) return null;
            // The bonus is the floored product, raised to at least 1: baseXp 10 at fraction 0.05
            // gives Floor(0.5) = 0, which becomes 1 XP.
            return new BonusItemAmount("xp", (int)Math.Max(1, Math.Floor(baseXp * fraction)), BonusItemReason.FlashEventBonusXp, eventToGiveBonus.GetLoggingReference());
        }

        private static BonusItemAmount? GetBonusSoftCurrencyFromFlashEvent(Stage stage, int baseSoftCur)
        {
            FlashEvent eventToGiveBonus = stage.GetAffectingFlashEventOfType(FlashEvent.Types.BonusSoftCurrency);
            if (eventToGiveBonus == null) return null;
            FlashEventDataBonusSoftCurrency bonusData = eventToGiveBonus.FlashEventDataBonusSoftCurrency;
            float fraction = bonusData.BonusFraction;
            if (fraction == 0) return null;
            // Here the floor is 0 rather than 1, so a small bonus is still added with amount 0:
            // baseSoftCur 10 at fraction 0.05 gives 0, while 200 at 0.05 gives 10.
            return new BonusItemAmount("soft_currency", (int)Math.Max(0, Math.Floor(baseSoftCur * fraction)), BonusItemReason.FlashEventBonusSoftCurrency, eventToGiveBonus.GetLoggingReference());
        }
    }
}
