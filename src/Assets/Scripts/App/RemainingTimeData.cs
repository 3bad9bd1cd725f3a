/*
 * Holds a remaining duration along with the time discounts applied to it, working out the
 * discounted duration once at construction and exposing both as read-only fields.
 */
using UnityEngine;
using System.Collections.Generic;
using TMPro;
using System;

public class RemainingTimeData
{
    public readonly TimeSpan AfterDiscount;
    public readonly TimeSpan BeforeDiscount;
    public readonly List<TimeDiscount> Discounts;
    public readonly bool IsDiscounted;

    public RemainingTimeData(
        TimeSpan beforeDiscount,
        TimeDiscount discount
    ) : this(beforeDiscount, new List<TimeDiscount>(){discount}) { }

    public RemainingTimeData(
        TimeSpan beforeDiscount,
        List<TimeDiscount> discounts = null
    )
    {
        discounts = discounts ?? new List<TimeDiscount>();
        // Discounts are summed in ticks starting from zero, so an empty list gives a sum of 0.
        var sumDiscounts = discounts.Map((discount) => discount.Amount.Ticks).Reduce((sum, amt) => sum + amt, TimeSpan.Zero.Ticks);
        // A negative total is treated as zero, so discounts can never lengthen the time.
        sumDiscounts = Math.Max(0, sumDiscounts);
        BeforeDiscount = new TimeSpan(Math.Max(TimeSpan.Zero.Ticks, beforeDiscount.Ticks));
        // Clamped at zero: 10 minutes with discounts of 4 and 8 minutes (12 in total) leaves zero
        // remaining, not minus 2.
        AfterDiscount = new TimeSpan(Math.Max(TimeSpan.Zero.Ticks, BeforeDiscount.Ticks - sumDiscounts));
        Discounts = discounts;
        IsDiscounted = BeforeDiscount.Ticks != AfterDiscount.Ticks;
    }

    public bool AffectedByDiscountReason(TimeDiscount.DiscountReason discountReason) {
        return Discounts.Contains((discount) => discount.Reason == discountReason);
    }
}
