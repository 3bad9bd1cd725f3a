/*
 * Runs an event points shop for a collection event. It turns the event's reward tiers, in Index
 * order, into ShopItem values that carry the player's stock and a cost that may rise with each
 * purchase. A purchase is refused when the player lacks points or the stock is used up. Otherwise
 * it logs, then records the purchase, spends the points and grants the reward inside one
 * Transaction. One helper is cached per event reference, and asking for a different event rebuilds
 * it. The shop notification shows when more items are affordable than the count stored the last
 * time the shop panel was opened.
 */
using System.Collections.Generic;
using System.Linq;
using Structs;

public class ShopEventHelper
{
    /// <summary>
    /// Used as the item reference for every point-spend log line made by MakePurchase, whatever the
    /// event.
    /// </summary>
    public const string POINT_ITEM_REFERENCE = "shop_event_item"; //hack to log in case these event-specific items change every event

    /// <summary>
    /// Snapshot of one shop row: its reward, its cost at the time it was built, and the player's
    /// stock for its tier.
    /// </summary>
    public struct ShopItem
    {
        public readonly Model.CollectionEvent AssociatedEvent;
        public readonly string RewardTierReference;
        public readonly Model.ItemAmountWithData Reward;
        public readonly ShopItemStock Stock;
        /// <summary>
        /// Already scaled by GetScaledCost for the amount bought when the item was built, so it can
        /// differ from the tier's base Cost.
        /// </summary>
        public readonly int Cost;

        public ShopItem(Model.CollectionEvent associatedEvent,
                         string rewardTierReference,
                         Model.ItemAmountWithData reward,
                         ShopItemStock stock,
                         int cost)
        {
            AssociatedEvent = associatedEvent;
            RewardTierReference = rewardTierReference;
            Reward = reward;
            Stock = stock;
            Cost = cost;
        }

        /// <summary>
        /// Looks the tier up again in the event by reference. RecordQuantityBought needs the tier
        /// object itself.
        /// </summary>
        public Model.ShopEventRewardTier RewardTier
        {
            get
            {
                // Copied to a local because a lambda inside a struct cannot capture instance
                // fields through this.
                var reference = RewardTierReference;
                return AssociatedEvent.ShopEventRewardTiers.Find(tier => tier.Reference == reference);
            }
        }
    }

    /// <summary>
    /// Per-player stock for one reward tier. With original 5 and bought 2, RemainingStock is 3;
    /// with bought 5 or more it is 0 or less, and SoldOut is true.
    /// </summary>
    public struct ShopItemStock
    {
        public readonly bool IsInfinite;
        public readonly int AmountBought;
        public readonly int OriginalStock;

        public ShopItemStock(bool isInfinite, int amountBought, int originalStock)
        {
            IsInfinite = isInfinite;
            AmountBought = amountBought;
            OriginalStock = originalStock;
        }

        /// <summary>
        /// For infinite stock the purchases are not subtracted, so the value is just OriginalStock.
        /// </summary>
        public int RemainingStock => IsInfinite ? OriginalStock : OriginalStock - AmountBought;
        public bool SoldOut => !IsInfinite && RemainingStock <= 0;
    }

    /// <summary>
    /// Cached helper shared by all callers. It is replaced whenever GetInstance is given an event
    /// with a different Reference.
    /// </summary>
    static ShopEventHelper instance;
    /// <summary>
    /// Set by DebugResetState. It makes the next GetInstance call build a helper from the passed
    /// event, which re-initializes the stock store for it.
    /// </summary>
    static bool forceReInitOnNextGetInstance;

    string eventReference;
    Model.CollectionEvent evnt;

    /// <summary>
    /// Used only for the first instance. It loads whichever event the stock store reports as
    /// active, which may not be the event the caller asked for.
    /// </summary>
    ShopEventHelper()
    {
        eventReference = PlayerShopEventStockStore.GetActiveEvent();
        evnt = CollectionEventStore.Get(eventReference);
    }

    /// <summary>
    /// Besides binding to the event, it calls the stock store's InitializeForNewEvent with the
    /// event's tiers.
    /// </summary>
    ShopEventHelper(Model.CollectionEvent shopEvent)
    {
        eventReference = shopEvent.Reference;
        evnt = shopEvent;

        PlayerShopEventStockStore.InitializeForNewEvent(eventReference, evnt.ShopEventRewardTiers.AsList());
    }
    
    public static ShopEventHelper GetInstance(Model.CollectionEvent shopEvent)
    {
        // Events without shop reward tiers are not shop events here, so callers get null and must
        // check for it.
        if (shopEvent.ShopEventRewardTiers == null)
        {  
            return null;
        }

        if (forceReInitOnNextGetInstance)
        {
            forceReInitOnNextGetInstance = false;
            return new ShopEventHelper(shopEvent);
        }
        
        if (instance == null) 
        {
            instance = new ShopEventHelper();
        }
        
        // Handles both a new active event and a first instance built for another event. For
        // example, if the store's active event is "a" and the caller passes "b", the helper is
        // rebuilt for "b".
        if (instance.eventReference != shopEvent.Reference) 
        {
            instance = new ShopEventHelper(shopEvent);
        }
        
        return instance;
    }

    public static void DebugResetState()
    {
        forceReInitOnNextGetInstance = true;
    }

    public int GetAvailablePoints()
    {
        // Points are the event's progress value. Spending them lowers that progress.
        return evnt.Progress.Progress;
    }

    public bool CanAfford(ShopItem shopItem)
    {
        return (GetAvailablePoints() >= shopItem.Cost);
    }

    /// <summary>
    /// Returns null when the item is unaffordable or its stock snapshot has none left. Otherwise it
    /// returns what user.Grant gave.
    /// </summary>
    public GrantedRewards MakePurchase(Model.User user, ShopItem shopItem, bool logging)
    {
        if (!CanAfford(shopItem))
        {
            return null;
        }

        if (!shopItem.Stock.IsInfinite)
        {
            if (shopItem.Stock.RemainingStock <= 0)
            {
                return null;
            }
        }

        GrantedRewards grantedRewards = null;
        // Read before ConsumeEventPoints, so both log records carry the balance from before the
        // spend.
        var amountBeforeEvent = GetInstance(evnt).GetAvailablePoints();

        var associatedEvent = new TransactionData("event_shop_reward_claim", eventReference);
        associatedEvent.Data
                .SetStock(shopItem.RewardTierReference)
                .SetRank(shopItem.Stock.IsInfinite ? 0 : shopItem.Stock.RemainingStock)
                .SetPointsEarned(shopItem.Cost)
                .SetAmountBeforeEvent(amountBeforeEvent)
                .SetEventClass("shop_event");

        if (logging)
        {
            var transactionData = new TransactionData("collection_point_spend", eventReference);
            transactionData.Data
                .SetStock(shopItem.RewardTierReference)
                .SetRank(shopItem.Stock.IsInfinite ? 0 : shopItem.Stock.RemainingStock)
                .SetAmountBeforeEvent(amountBeforeEvent);
            // Logged as a negative amount of the point item, equal to the item's cost.
            VelrilixServices.SingletonMonoBehaviour<MillionaireLogger>.Instance.Transaction(POINT_ITEM_REFERENCE, -shopItem.Cost, amountBeforeEvent, transactionData);
        }

        // The stock record, the point spend and the grant are committed together. The transaction
        // is only committed if Grant returns without throwing.
        using (var transaction = new Transaction())
        {
            PlayerShopEventStockStore.RecordQuantityBought(shopItem.RewardTier, 1);
            ConsumeEventPoints(shopItem.Cost);
            grantedRewards = user.Grant(shopItem.Reward, associatedEvent);            
            transaction.Commit();
        }

        return grantedRewards;
    }

    public List<ShopItem> GetShopItems()
    {
        var shopItems = new List<ShopItem>();
        
        var rewardTiers = evnt.ShopEventRewardTiers.AsList().OrderedBy(tier => tier.Index);

        foreach (var rewardTier in rewardTiers)
        {
            var playerStock = PlayerShopEventStockStore.GetStock(rewardTier);
            // The cost depends on how many the player has already bought from this tier.
            var shopItem = new ShopItem(evnt, rewardTier.Reference, rewardTier.Reward, playerStock, GetScaledCost(rewardTier, playerStock.AmountBought));
            shopItems.Add(shopItem);
        }

        return shopItems;
    }

    public bool ShouldShowNotification()
    {
        // True only when the affordable count has grown past the count recorded when the shop was
        // last opened. A drop in points never turns it on.
        return GetNumUniqueItemsAbleToAfford() > PlayerShopEventStockStore.GetNumSeenUniqueItemsAbleToAfford(); 
    }

    public void UpdateStateUponShopPanelOpened()
    {
        UpdateNumSeenUniqueItemsAbleToAffordUponViewingShop();
    }

    void UpdateNumSeenUniqueItemsAbleToAffordUponViewingShop()
    {
        PlayerShopEventStockStore.UpdateNumSeenUniqueItemsAbleToAfford(GetNumUniqueItemsAbleToAfford());
    }

    int GetNumUniqueItemsAbleToAfford()
    {
        // Rebuilds every item, so each call reads the current stock and points. Sold-out items
        // still count if their cost is within the points.
        var availableShopItems = GetShopItems();
        return availableShopItems.CountWhere(item => CanAfford(item));
    }

    /// <summary>
    /// Example: Cost 100, ScaleCost 20 and 3 already bought give 100 + 3 × 20 = 160. When the
    /// setting is off or ScaleCost is 0 or less, the base Cost is used.
    /// </summary>
    int GetScaledCost(Model.ShopEventRewardTier rewardTier, int numPurchased)
    {
        if (!SettingsStore.GetBool("shop_event.enable_cost_scaler") || rewardTier.ScaleCost <= 0)
        {
            return rewardTier.Cost;
        }

        return rewardTier.Cost + numPurchased * rewardTier.ScaleCost;
    }

    void ConsumeEventPoints(int amount)
    {
        evnt.Progress.AddProgress(-amount);
    }
}
