/*
 * Keeps the item reference data in a static dictionary keyed by each item's Reference, filled from
 * ReferenceDataStore and then read by key, by predicate or as a whole list. Load passes force on
 * to ReferenceDataStore.Load, copies its item array in through AddFromList, then sets the loaded
 * flag so later calls return early. Unload only clears that flag. Every query reads the shared
 * entries field, so Load or AddFromList must run first; until then entries is null and queries
 * throw NullReferenceException.
 */
using System.Collections.Generic;

public static class ItemStore 
{
    /// <summary>
    /// Replaced as a whole by AddFromList. Unload leaves it in place, so lookups keep answering
    /// from the old data until the next Load.
    /// </summary>
    private static Dictionary<string, Model.Item> entries;
    private static bool loaded = false;

    /// <summary>
    /// Reference strings that callers can pass to Get. Each one resolves only if the loaded data
    /// holds an item whose Reference matches it exactly.
    /// </summary>
    public const string IAP = "real_money";
    public const string SOFT_CURRENCY = "soft_currency";
    public const string HARD_CURRENCY = "hard_currency";
    public const string ENERGY = "energy";
    public const string XP = "xp";
    public const string POWERUP_FIFTY_FIFTY = "powerup_fifty_fifty";
    public const string POWERUP_AUDIENCE = "powerup_audience";
    public const string POWERUP_QUESTION_SWAP = "powerup_question_swap";
    public const string POWERUP_ASK_FRIEND = "powerup_ask_friend";
    public const string POWERUP_EXTRA_LIFE = "powerup_extra_life";
    public const string POWERUP_EXPERT = "powerup_expert";
    public const string POWERUP_EXPERT_ITEM = "powerup_expert_item";
    public const string POWERUP_FRIEND_EXPERT = "powerup_friend_expert";
    public const string POWERUP_MILESTONE_MAKER = "powerup_milestone_maker";
    public const string BRONZE_BOX = "bronze";
    public const string SILVER_BOX = "silver";
    public const string GOLD_BOX = "gold";
    public const string SHOP_BRONZE_BOX = "shop_bronze";
    public const string SHOP_SILVER_BOX = "shop_silver";
    public const string SHOP_GOLD_BOX = "shop_gold";
    public const string GRIND_BOX = "grind";
    public const string RANDOM_CARD_COMMON = "random_card_common";
    public const string RANDOM_CARD_UNCOMMON = "random_card_uncommon";
    public const string RANDOM_CARD_RARE = "random_card_rare";
    public const string RANDOM_CARD_EPIC = "random_card_epic";
    public const string RANDOM_CARD_LEGENDARY = "random_card_legendary";
    public const string VIP_PRODUCT = "vip_product";
    

    public static void Unload()
    {
        loaded = false;
    }

    public static void Load(bool force = false)
    {
        if (loaded && !force)
            return;

        ReferenceDataStore.Load(force);
        AddFromList(ReferenceDataStore.RefData.Item.All());
        loaded = true;
    }

    public static Model.Item Get(string reference)
    {
        if (reference == null)
            return null;

        Model.Item value;
        // TryGetValue leaves value null when the key is absent, so both an unknown reference and a
        // null reference give null.
        entries.TryGetValue(reference, out value);
        return value;
    }

    public static Model.Item Find(System.Predicate<Model.Item> predicate)
    {
        foreach (Model.Item value in entries.Values)
        {
            if(predicate(value))
                return value;
        }
        return null;
    }

    public static List<Model.Item> All(System.Predicate<Model.Item> predicate = null)
    {
        if(predicate == null)
            return new List<Model.Item>(entries.Values);

        List<Model.Item> result = new List<Model.Item>();
        foreach (Model.Item value in entries.Values)
        {
            if(predicate(value))
                result.Add(value);
        }
        return result;
    }

    public static IEnumerable<string> AllKeys()
    {
        return new List<string>(entries.Keys);
    }

    public static int Count()
    {
        return entries.Keys.Count;
    }

    public static void AddFromList(Model.Item[] list)
    {
        // A new dictionary throws away earlier entries. Dictionary.Add throws on a duplicate or
        // null Reference, which leaves entries partly filled and the loaded flag unset.
        entries = new Dictionary<string, Model.Item>();
        foreach(Model.Item item in list)
            entries.Add(item.Reference, item);
    }
}
