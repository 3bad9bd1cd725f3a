/*
 * Caches Expert reference data in a dictionary keyed by each entry's Reference and serves lookups
 * by key, by predicate or as copied lists. Load pulls every expert from ReferenceDataStore.RefData
 * through AddFromList, and the loaded flag turns later calls into no-ops until Unload clears it or
 * force is passed. Every reader uses the dictionary, so Load or AddFromList must run before any of
 * them.
 */
using System.Collections.Generic;
using Model;
using System;

public static class ExpertStore
{
    private static Dictionary<string, Expert> entries;
    /// <summary>
    /// Unload only resets this flag, so the old entries stay readable until the next Load replaces
    /// them.
    /// </summary>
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

        AddFromList(ReferenceDataStore.RefData.Expert.All());
        loaded = true;
    }

    public static Expert Get(string reference)
    {
        if (reference == null)
        {
            return null;
        }

        Expert entry;
        // A missing key leaves entry at null, so Get returns null instead of throwing.
        entries.TryGetValue(reference, out entry);
        return entry;
    }

    public static Expert Find(Predicate<Expert> predicate)
    {
        foreach (Expert entry in entries.Values)
        {
            if (predicate(entry))
            {
                return entry;
            }
        }
        return null;
    }

    public static List<Expert> All(Predicate<Expert> predicate = null)
    {
        if (predicate == null)
        {
            return new List<Expert>(entries.Values);
        }
        else
        {
            List<Expert> list = new List<Expert>();
            foreach (Expert entry in entries.Values)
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
    public static void AddFromList(Expert[] list)
    {
        // A new dictionary replaces the old one, so each call discards earlier entries; a repeated
        // Reference in list makes Add throw.
        entries = new Dictionary<string, Expert>();
        foreach (Expert entry in list)
        {
            entries.Add(entry.Reference, entry);
        }
    }
}
