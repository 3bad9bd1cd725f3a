/*
 * Answers whether the player holds each VIP benefit right now, and reads the numbers attached to
 * those benefits. Every query goes through VIPHelper.GetActiveBenefits, so each property or getter
 * re-runs the VIP active check, with its expiry tracking, on each call. When the benefit is
 * absent, the getters fall back to a setting or to zero.
 */
using Model;

public static class VIPBenefitsHelper
{
    public static bool EligibleForRemoveAds => EligibleForBenefitType(VIPBenefit.Types.RemoveAds);
    public static bool EligibleForMilestoneAtSilverBox => EligibleForBenefitType(VIPBenefit.Types.MilestoneAtSilverBox);
    public static bool EligibleForFasterFreeBox => EligibleForBenefitType(VIPBenefit.Types.FasterFreeBox);
    public static bool EligibleForBonusCoinsFromShop => EligibleForBenefitType(VIPBenefit.Types.BonusCoinsFromShop);
    public static bool EligibleForBonusCardsInShopBoxes => EligibleForBenefitType(VIPBenefit.Types.BonusCardsInShopBoxes);

    public static int GetFreeBoxInterval()
    {
        // Without the faster free box benefit, the interval comes from the
        // money_pot_interval_minutes setting; with it, from the benefit's own minute value.
        return !EligibleForFasterFreeBox ? SettingsStore.GetInt("money_pot_interval_minutes") : GetActiveBenefit(VIPBenefit.Types.FasterFreeBox).FasterFreeBoxIntervalMins;
    }

    public static int GetNumberOfBonusCardsInShopBoxes()
    {
        return !EligibleForBonusCardsInShopBoxes ? 0 : GetActiveBenefit(VIPBenefit.Types.BonusCardsInShopBoxes).BonusCardsInShopBoxesAmount;
    }

    public static float GetBonusCoinsFromShopMultiplier()
    {
        // When the benefit is absent the result is 0, not 1.
        return !EligibleForBonusCoinsFromShop ? 0 : GetActiveBenefit(VIPBenefit.Types.BonusCoinsFromShop).BonusCoinsFromShopMultiplier;
    }

    //
    // Helpers
    //
    
    private static bool EligibleForBenefitType(VIPBenefit.Types type)
    {
        return VIPHelper.GetActiveBenefits().Contains(benefit => benefit.Type == type);
    }

    private static VIPBenefit GetActiveBenefit(VIPBenefit.Types type)
    {
        // Find returns the first benefit of that type if the tier holds several.
        return VIPHelper.GetActiveBenefits().Find(benefit => benefit.Type == type);
    }
}
