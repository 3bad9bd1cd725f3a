using Model;
using Ninja.Data;
using System;
using System.Collections.Generic;

/// <summary>
/// Keeps one string map per player: tier index ("0" to "47") to quantity bought, plus the active
/// event and the seen-items count under named keys that cannot clash with the numeric ones. Load
/// must run first. After Unload the tracker is null, so every accessor throws.
/// </summary>
public static class PlayerShopEventStockStore
{
    // Token for storing the currently active event
    private const string ACTIVE_EVENT_KEY = "active_event_reference";

    // Token for storing the number of items the player has seen that they can afford
    private const string NUM_SEEN_UNIQUE_ITEMS_ABLE_TO_AFFORD = "num_seen_unique_items_able_to_afford";

    // Players can only record up to this many reward tiers 
    private const int MAX_ALLOWED_REWARDS = 48;

    // The current player's stock tracker
    private static PlayerDataDictionary<string, string> stockTracker;

    public static bool Loaded { get; private set; }

    /// <summary>
    /// Load the data in the tracker.  No-op if already loaded.
    /// </summary>
    /// <param name="force">If true, load fresh data instead of continuing to use the stale data we already have</param>
    public static void Load(bool force = false)
    {
        if (Loaded && !force) { return; }

        // When nothing is stored, a new empty dictionary under the same key is used.
        stockTracker = PlayerData.Read<PlayerDataDictionary<string, string>>("shop_event_stock_tracker", new PlayerDataDictionary<string, string>("shop_event_stock_tracker"));
        Loaded = true;
    }

    /// <summary>
    /// Unloads the tracker.
    /// </summary>
    public static void Unload()
    {
        stockTracker = null;
        Loaded = false;
    }

    /// <summary>
    /// Gets the currently active event.
    /// </summary>
    public static string GetActiveEvent()
    {
        if (!stockTracker.ContainsKey(ACTIVE_EVENT_KEY))
        {
            // No active event
            return string.Empty;
        }
        else
        {
            return stockTracker[ACTIVE_EVENT_KEY];
        }
    }

    /// <summary>
    /// Gets the stock for the provided reward tier.
    /// </summary>
    public static ShopEventHelper.ShopItemStock GetStock(ShopEventRewardTier rewardTier)
    {
        string indexStr = rewardTier.Index.ToString();

        // A tier with no entry, including any index outside 0 to 47, is reported as never bought.
        if (!stockTracker.ContainsKey(indexStr))
        {
            // We haven't bought anything from this tier chest before
            return new ShopEventHelper.ShopItemStock(false, 
                                                     rewardTier.QuantityAvailable, 
                                                     rewardTier.QuantityAvailable);
        }
        else
        {
            // int.Parse throws if the stored value is not an integer. Unlike the seen-items count,
            // there is no fallback here.
            int quantityBought = int.Parse(stockTracker[indexStr]);

            // A QuantityAvailable of zero or less means there is no cap, as RecordQuantityBought
            // shows.
            return new ShopEventHelper.ShopItemStock((rewardTier.QuantityAvailable <= 0),
                                                     quantityBought,
                                                     rewardTier.QuantityAvailable);
        }
    }

    public static int GetNumSeenUniqueItemsAbleToAfford()
    {
        if (!stockTracker.ContainsKey(NUM_SEEN_UNIQUE_ITEMS_ABLE_TO_AFFORD))
        {
            return 0;
        }

        int numSeenUniqueItemsAbleToAfford = 0;
        if (!int.TryParse(stockTracker[NUM_SEEN_UNIQUE_ITEMS_ABLE_TO_AFFORD], out numSeenUniqueItemsAbleToAfford))
        {
            return 0;
        }

        return numSeenUniqueItemsAbleToAfford;
    }

    /// <summary>
    /// Records a purchase.  
    /// </summary>
    /// <param name="rewardTier">The chest tier for which to log the purchased amount.</param>
    /// <param name="quantityBought">The amount that the player has purchased from that chest.</param>
    public static void RecordQuantityBought(ShopEventRewardTier rewardTier, int quantityBought)
    {
        string indexStr = rewardTier.Index.ToString();

        if (!stockTracker.ContainsKey(indexStr))
        {
            // No associated stock tracker => this event is over.  Do nothing.
            return;
        }

        int curAmountInStockTracker = int.Parse(stockTracker[indexStr]);
        // The amount is clamped only when a cap exists. With 5 available, 3 recorded and 4 bought,
        // 5 is stored. With 0 available, the sum 7 is stored.
        int newAmount;

        // Make sure we don't allow going over the allowed amount
        if ((rewardTier.QuantityAvailable > 0 && curAmountInStockTracker + quantityBought > rewardTier.QuantityAvailable))
        {
            newAmount = rewardTier.QuantityAvailable;
        }
        else
        {
            newAmount = curAmountInStockTracker + quantityBought;
        }

        stockTracker[indexStr] = newAmount.ToString();
        stockTracker.Write();
    }

    /// <summary>
    /// Records the number of seen unique items that the player can afford.
    /// </summary>
    /// <param name="num">The number of seen unique items that the player can afford.</param>
    public static void UpdateNumSeenUniqueItemsAbleToAfford(int num)
    {
        stockTracker[NUM_SEEN_UNIQUE_ITEMS_ABLE_TO_AFFORD] = num.ToString();
        stockTracker.Write();
    }

    /// <summary>
    /// Resets the stock tracker for the new event.
    /// </summary>
    /// <param name="eventReference">The reference of the new event.</param>
    public static void InitializeForNewEvent(string eventReference, List<ShopEventRewardTier> rewardTiers)
    {
        // Each of the three steps calls Write itself, but inside the transaction they commit
        // together.
        using (Transaction t = new Transaction())
        {
            SetActiveEvent(eventReference);
            InitializeRewardStockTracker(rewardTiers);
            UpdateNumSeenUniqueItemsAbleToAfford(0);
            t.Commit();
        }
    }

    /// <summary>
    /// Sets the active event in the stock tracker.  This tells us which event we're currently using the stock
    /// tracker for.
    /// </summary>
    /// <param name="eventReference">The reference of the currently active event.</param>
    private static void SetActiveEvent(string eventReference)
    {
        stockTracker[ACTIVE_EVENT_KEY] = eventReference;
        stockTracker.Write();
    }

    /// <summary>
    /// Initializes the reward tier stock tracker.
    /// </summary>
    /// <param name="rewardTiers">The list of reward tiers for the active event.</param>
    private static void InitializeRewardStockTracker(List<ShopEventRewardTier> rewardTiers)
    {
        foreach (ShopEventRewardTier rewardTier in rewardTiers)
        {
            // Indices outside 0 to 47 are never tracked, so later purchases against them are
            // ignored.
            if (rewardTier.Index >= MAX_ALLOWED_REWARDS)
            {
                // Too many chests; this is some kind of mis-configuration in the reward tier index.
                continue;
            }

            if (rewardTier.Index < 0)
            {
                // Something wrong here -- won't allow negative indices
                continue;
            }

            // Resets each listed tier to zero bought. Entries for tiers missing from the new list
            // are left as they were.
            stockTracker[rewardTier.Index.ToString()] = 0.ToString();
        }

        stockTracker.Write();
    }
}
