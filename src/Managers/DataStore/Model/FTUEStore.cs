using System.Collections.Generic;
using Model;
using System;

/// <summary>
/// Keeps FTUE reference data in memory, keyed by Reference, for lookup by key or by predicate. Load
/// first calls ReferenceDataStore.Load with the same force flag, then rebuilds the dictionary from
/// RefData.FTUE through AddFromList and sets loaded, so repeat calls return at once. The query
/// methods read entries directly and need a prior Load or AddFromList.
/// </summary>
public static class FTUEStore
{
    private static Dictionary<string, FTUE> entries;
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

        AddFromList(ReferenceDataStore.RefData.FTUE.All());
        loaded = true;
    }

    public static FTUE Get(string reference)
    {
        if (reference == null)
        {
            return null;
        }

        FTUE entry;
        entries.TryGetValue(reference, out entry);
        return entry;
    }

    /// <summary>
    /// Returns the first match in dictionary enumeration order, which is not defined as insertion
    /// order, so a predicate that matches several entries can give any of them.
    /// </summary>
    public static FTUE Find(Predicate<FTUE> predicate)
    {
        foreach (FTUE entry in entries.Values)
        {
            if (predicate(entry))
            {
                return entry;
            }
        }
        return null;
    }

    public static List<FTUE> All(Predicate<FTUE> predicate = null)
    {
        if (predicate == null)
        {
            // The values are copied, so callers may change the list without touching the store,
            // though the entries in it are the store's own objects.
            return new List<FTUE>(entries.Values);
        }
        else
        {
            List<FTUE> list = new List<FTUE>();
            foreach (FTUE entry in entries.Values)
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
    public static void AddFromList(FTUE[] list)
    {
        entries = new Dictionary<string, FTUE>();
        foreach (FTUE entry in list)
        {
            entries.Add(entry.Reference, entry);
        }
    }
}
