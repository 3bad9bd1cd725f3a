/*
 * Holds one claimed reward and converts it to and from a pipe-separated string; for example,
 * "box|gem|5" becomes gift box "box", item "gem" and amount 5.
 */
using System;

/// <summary>
/// Contains information about a Finigacha reward that a player has already claimed for a machine.
/// </summary>
public class PlayerFinigachaClaimedReward
{
    public string GiftBoxItemReference { get; private set; }
    public string ItemReference { get; private set; }
    public int AmountRewarded { get; private set; }

    public PlayerFinigachaClaimedReward(string giftBoxItemReference, string itemReference, int amountRewarded)
    {
        GiftBoxItemReference = giftBoxItemReference;
        ItemReference = itemReference;
        AmountRewarded = amountRewarded;
    }

    public static PlayerFinigachaClaimedReward DeserializeFrom(string str)
    {
        // Split runs outside the try, so a null str throws. Missing parts or a non-integer amount
        // return null instead, and extra parts are ignored.
        string[] args = str.Split('|');

        try
        {
            return new PlayerFinigachaClaimedReward(args[0], args[1], int.Parse(args[2]));
        }
        catch (Exception) { return null; }
    }

    public string Serialize()
    {
        // Round-trips with DeserializeFrom only when neither reference contains '|'.
        return GiftBoxItemReference + "|" + ItemReference + "|" + AmountRewarded.ToString();
    }
}
