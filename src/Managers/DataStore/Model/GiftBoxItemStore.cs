/*
 * Keeps GiftBoxItem reference data in a dictionary keyed by Reference. Load calls
 * ReferenceDataStore.Load with the force flag, then rebuilds the dictionary from
 * RefData.GiftBoxItem via AddFromList and sets loaded, so unforced repeat calls return early. The
 * query methods need the dictionary to be filled first.
 */
using System.Collections.Generic;
using Model;
using System;

public static class GiftBoxItemStore
{
    private static Dictionary<string, GiftBoxItem> entries;
    private static bool loaded = false;

    public static void Unload()
    {
        loaded = false;
    }

    public static void Load(bool force = false)
    {
        if (loaded && !force)
        {
            return;
        }

        ReferenceDataStore.Load(force);

        AddFromList(ReferenceDataStore.RefData.GiftBoxItem.All());
        loaded = true;
    }

    /// <summary>
    /// Returns null for a null key or an unknown one rather than throwing.
    /// </summary>
    public static GiftBoxItem Get(string reference)
    {
        if (reference == null)
        {
            return null;
        }

        GiftBoxItem entry;
        entries.TryGetValue(reference, out entry);
        return entry;
    }

    public static GiftBoxItem Find(Predicate<GiftBoxItem> predicate)
    {
        foreach (GiftBoxItem entry in entries.Values)
        {
            if (predicate(entry))
            {
                return entry;
            }
        }
        return null;
    }

    public static List<GiftBoxItem> All(Predicate<GiftBoxItem> predicate = null)
    {
        if (predicate == null)
        {
            return new List<GiftBoxItem>(entries.Values);
        }
        else
        {
            // Entries are copied in dictionary order when the predicate returns true; with no
            // matches the list is empty, not null.
            List<GiftBoxItem> list = new List<GiftBoxItem>();
            foreach (GiftBoxItem entry in entries.Values)
            {
                if (predicate(entry))
                {
                    list.Add(entry);
                }
            }
            return list;
        }
    }

    public static IEnumerable<string> AllKeys()
    {
        return new List<string>(entries.Keys);
    }

    // Returns the number of entries currently in the store.
    public static int Count()
    {
        return entries.Keys.Count;
    }

    // Adds all entries in list to store.
    // Useful for deserialisation.
    public static void AddFromList(GiftBoxItem[] list)
    {
        entries = new Dictionary<string, GiftBoxItem>();
        foreach (GiftBoxItem entry in list)
        {
            // Reference is the key, so two items with the same Reference make Add throw.
            entries.Add(entry.Reference, entry);
        }
    }
}
