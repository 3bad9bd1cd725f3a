using System.Collections.Generic;
using Model;
using System;

/// <summary>
/// Holds FlashEvent reference data keyed by Reference and offers lookup by key, first match,
/// filtered list, key list and count. Load runs only once unless forced or preceded by Unload; it
/// loads ReferenceDataStore and then hands RefData.FlashEvent to AddFromList, which rebuilds the
/// dictionary.
/// </summary>
public static class FlashEventStore
{
    private static Dictionary<string, FlashEvent> entries;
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

        // The entries are read from ReferenceDataStore only after its Load call above has run.
        AddFromList(ReferenceDataStore.RefData.FlashEvent.All());
        loaded = true;
    }

    public static FlashEvent Get(string reference)
    {
        if (reference == null)
        {
            return null;
        }

        FlashEvent entry;
        entries.TryGetValue(reference, out entry);
        return entry;
    }

    public static FlashEvent Find(Predicate<FlashEvent> predicate)
    {
        // Scans the values and stops at the first match; the result is null when nothing matches
        // or the store is empty.
        foreach (FlashEvent entry in entries.Values)
        {
            if (predicate(entry))
            {
                return entry;
            }
        }
        return null;
    }

    public static List<FlashEvent> All(Predicate<FlashEvent> predicate = null)
    {
        if (predicate == null)
        {
            return new List<FlashEvent>(entries.Values);
        }
        else
        {
            // Only entries for which the predicate returns true are copied; for example, a
            // predicate true for 2 of 5 entries yields a 2-item list.
            List<FlashEvent> list = new List<FlashEvent>();
            foreach (FlashEvent entry in entries.Values)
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
    public static void AddFromList(FlashEvent[] list)
    {
        entries = new Dictionary<string, FlashEvent>();
        foreach (FlashEvent entry in list)
        {
            entries.Add(entry.Reference, entry);
        }
    }
}
