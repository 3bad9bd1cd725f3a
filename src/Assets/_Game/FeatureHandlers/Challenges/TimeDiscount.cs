using System;

/// <summary>
/// Represents an applicable discount on a user's remaining time to complete
/// a stage.
/// </summary>
public class TimeDiscount
{
    public enum DiscountReason
    {
        None,
        Ad,
        FlashEvent
    }

    public readonly TimeSpan Amount;
    public readonly DiscountReason Reason;

    /// <summary>
    /// A default instance is a zero-length discount with reason None.
    /// </summary>
    public TimeDiscount()
    {
        this.Amount = TimeSpan.Zero;
        this.Reason = DiscountReason.None;
    }

    public TimeDiscount( TimeSpan amount, DiscountReason reason = DiscountReason.None )
    {
        this.Amount = amount;
        this.Reason = reason;
    }
}
