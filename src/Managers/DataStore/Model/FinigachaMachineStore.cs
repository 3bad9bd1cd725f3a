using System.Collections.Generic;
using Model;
using System;

/// <summary>
/// Caches FinigachaMachine reference data in a dictionary keyed by Reference. Load triggers
/// ReferenceDataStore.Load with the same force flag, copies RefData.FinigachaMachine into the
/// dictionary through AddFromList and sets loaded, so later unforced calls do nothing. Get, Find,
/// All, AllKeys and Count read that dictionary and require a prior Load or AddFromList.
/// </summary>
public static class FinigachaMachineStore
{
    private static Dictionary<string, FinigachaMachine> entries;
    private static bool loaded = false;

    /// <summary>
    /// Marks the store stale without freeing entries; lookups keep working on the old data until
    /// Load runs again.
    /// </summary>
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

        AddFromList(ReferenceDataStore.RefData.FinigachaMachine.All());
        loaded = true;
    }

    public static FinigachaMachine Get(string reference)
    {
        // A null reference is rejected here because Dictionary lookups throw on a null key.
        if (reference == null)
        {
            return null;
        }

        FinigachaMachine entry;
        entries.TryGetValue(reference, out entry);
        return entry;
    }

    public static FinigachaMachine Find(Predicate<FinigachaMachine> predicate)
    {
        foreach (FinigachaMachine entry in entries.Values)
        {
            if (predicate(entry))
            {
                return entry;
            }
        }
        return null;
    }

    public static List<FinigachaMachine> All(Predicate<FinigachaMachine> predicate = null)
    {
        if (predicate == null)
        {
            // Without a predicate, every value is copied into a new list.
            return new List<FinigachaMachine>(entries.Values);
        }
        else
        {
            List<FinigachaMachine> list = new List<FinigachaMachine>();
            foreach (FinigachaMachine entry in entries.Values)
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
    public static void AddFromList(FinigachaMachine[] list)
    {
        entries = new Dictionary<string, FinigachaMachine>();
        foreach (FinigachaMachine entry in list)
        {
            // A repeated Reference makes Add throw an ArgumentException after the earlier items
            // were already added.
            entries.Add(entry.Reference, entry);
        }
    }
}
