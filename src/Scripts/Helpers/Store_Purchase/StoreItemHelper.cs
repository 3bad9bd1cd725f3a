/*
 * Computes bonus and savings percentages by comparing a purchase's cost per output item with a
 * reference purchase. The reference is either the single-output purchase of the same item with the
 * smallest output amount, excluding IsLTO ones, or the segment entry with the lowest
 * InputQuantity. Both percentages come from one value ratio, computed on output amounts that
 * include the current user's bonuses.
 */
using UnityEngine;
using System.Collections.Generic;
using Model;

public class StoreItemHelper
{
    /// <summary>
    /// Returns 0 when no base purchase exists; only the first output item of the purchase is
    /// compared.
    /// </summary>
    public static int CalculateBonusForPurchase(Purchase purchase)
    {
        Purchase basePurchase = GetBasePurchase(purchase.Output[0].ItemReference);

        if (basePurchase == null)
        {
            return 0;
        }

        return CalculateBonus(purchase, basePurchase);
    }

    public static int CalculateSavingsForPurchase(Purchase purchase)
    {
        Purchase basePurchase = GetBasePurchase(purchase.Output[0].ItemReference);

        if (basePurchase == null)
        {
            return 0;
        }

        return CalculateSavings(purchase, basePurchase);
    }

    public static int CalculateBonusForSegmentPurchases(Purchase purchase, List<IAPSegmentPurchase> segmentPurchases)
    {
        // The entry with the smallest InputQuantity serves as the reference instead of a store
        // lookup.
        Purchase minPurchase = segmentPurchases.MinItem(sp => sp.Purchase.InputQuantity).Purchase;
        return CalculateBonus(purchase, minPurchase);
    }

    public static int CalculateSavingsForSegmentPurchases(Purchase purchase, List<IAPSegmentPurchase> segmentPurchases)
    {
        Purchase minPurchase = segmentPurchases.MinItem(sp => sp.Purchase.InputQuantity).Purchase;
        return CalculateSavings(purchase, minPurchase);
    }

    private static int CalculateBonus(Purchase purchase, Purchase basePurchase)
    {
        User user = Millionaire.Instance.User;

        float valueRatio = CalculateValueRatio(basePurchase.GetOutputWithBonuses(user)[0].Amount,
                                                basePurchase.InputQuantity,
                                                purchase.GetOutputWithBonuses(user)[0].Amount,
                                                purchase.InputQuantity);

        // E.g. base gives 100 items for 10 and this purchase 250 for 20: ratio = (10/100)/(20/250)
        // = 0.1/0.08 = 1.25, so the bonus is 25.
        int bonus = Mathf.RoundToInt((valueRatio - 1) * 100);
        return bonus;
    }

    private static int CalculateSavings(Purchase purchase, Purchase basePurchase)
    {
        User user = Millionaire.Instance.User;

        float valueRatio = CalculateValueRatio(basePurchase.GetOutputWithBonuses(user)[0].Amount,
                                                basePurchase.InputQuantity,
                                                purchase.GetOutputWithBonuses(user)[0].Amount,
                                                purchase.InputQuantity);

        // Same example: 1 - 1/1.25 = 0.2, so savings are 20, measured against this purchase's cost
        // rather than its output.
        int savings = Mathf.RoundToInt((1 - 1 / valueRatio) * 100);
        return savings;
    }

    private static float CalculateValueRatio(float baseCurrencyItemAmount, float baseCurrencyCost, float thisPurchaseItemAmount, float thisPurchaseCost)
    {
        // Base cost per item divided by this purchase's cost per item; a value above 1 means this
        // purchase gives more per unit cost.
        return (baseCurrencyCost / baseCurrencyItemAmount) / (thisPurchaseCost / thisPurchaseItemAmount);
    }

    private static Purchase GetBasePurchase(string outputItemRef)
    {
        Purchase basePurchase = null;

        List<Purchase> purchases = PurchaseStore.All(purchase =>
        {
            return purchase.Output.Length == 1 && purchase.Output[0].ItemReference == outputItemRef && !purchase.IsLTO;
        });

        // Returning null here makes both public callers return 0.
        if (purchases == null || purchases.Count == 0)
        {
            return basePurchase;
        }

        basePurchase = purchases[0];
        // Strict less-than keeps the earliest purchase when several share the smallest
        // Output[0].Amount.
        foreach (Purchase purchase in purchases)
        {
            if (purchase.Output[0].Amount < basePurchase.Output[0].Amount)
            {
                basePurchase = purchase;
            }
        }

        return basePurchase;
    }
}
