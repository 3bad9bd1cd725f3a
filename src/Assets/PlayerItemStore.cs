/*
 * Caches the player's item quantities in memory, keyed by item reference, and writes each change
 * through to stored player data. Load prepares the item catalog before Replace, because Replace
 * drops player items whose reference the catalog does not return.
 */
using System.Collections.Generic;
using Ninja.Data;

public static class PlayerItemStore 
{
    static Dictionary<string, Model.PlayerItem> items;
    
    public static bool Loaded { get; private set; }
    
    public static void Unload() 
    {
        Loaded = false;
    }

    public static void Load(bool force = false)
    {
        if (Loaded && !force) {return;}
        // Loaded is set before any loading, so a failure partway through still leaves the store
        // marked loaded.
        Loaded = true;

        ItemStore.Load(force);
        Database.Load();

        Replace( PlayerData.ReadAllFromDB<Model.PlayerItem>() );
    }
    
    public static void SetQuantity(string reference, long quantity) 
    {
        Model.PlayerItem item;

        if (items.ContainsKey(reference))
        {
            item = items[reference];
            item.Quantity = quantity;
        } 
        else 
        {
            item = new Model.PlayerItem(reference, quantity);
            items.Add(reference, item);
        }

        item.Write(true);
    }

    public static long GetQuantity(string reference) 
    {
        // Unknown references read as zero rather than throwing.
        return items.ContainsKey(reference) ? items[reference].Quantity : 0;
    }

    public static void Replace(List<Model.PlayerItem> itemsToAdd) 
    { 
        items = new Dictionary<string, Model.PlayerItem>();
        foreach(Model.PlayerItem aItem in itemsToAdd)
        {
            // Only store the player item if it actually references an existing item
            if (ItemStore.Get(aItem.Reference) != null)
            {
                // Add throws ArgumentException if two stored items share a reference.
                items.Add(aItem.Reference, aItem);
            }
        }
    }
}
