using System.Collections.Generic;
using Model;
using System;

/// <summary>
/// Stores Feature reference data by Reference string and answers lookups by key, by predicate or as
/// filtered copies. Load asks ReferenceDataStore to load, forwarding force, fills the dictionary
/// from RefData.Feature via AddFromList, then marks the store loaded; until Unload or a forced
/// call, later Loads return early. The query methods assume the dictionary was filled first.
/// </summary>
public static class FeatureStore
{
    private static Dictionary<string, Feature> entries;
    private static bool loaded = false;

    public static void Unload()
    {
        loaded = false;
    }

    public static void Load(bool force = false)
    {
        // With force set, the load runs even when the store is already loaded, and every entry is
        // rebuilt.
        if (loaded && !force)
        {
            return;
        }

        ReferenceDataStore.Load(force);

        AddFromList(ReferenceDataStore.RefData.Feature.All());
        loaded = true;
    }

    public static Feature Get(string reference)
    {
        if (reference == null)
        {
            return null;
        }

        Feature entry;
        entries.TryGetValue(reference, out entry);
        return entry;
    }

    public static Feature Find(Predicate<Feature> predicate)
    {
        foreach (Feature entry in entries.Values)
        {
            if (predicate(entry))
            {
                return entry;
            }
        }
        return null;
    }

    public static List<Feature> All(Predicate<Feature> predicate = null)
    {
        if (predicate == null)
        {
            return new List<Feature>(entries.Values);
        }
        else
        {
            List<Feature> list = new List<Feature>();
            foreach (Feature entry in entries.Values)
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
        // A copy of the keys is returned, so it stays unchanged even if a later load replaces the
        // dictionary.
        return new List<string>(entries.Keys);
    }

    // Returns the number of entries currently in the store.
    public static int Count()
    {
        return entries.Keys.Count;
    }

    // Adds all entries in list to store.
    // Useful for deserialisation.
    public static void AddFromList(Feature[] list)
    {
        entries = new Dictionary<string, Feature>();
        foreach (Feature entry in list)
        {
            // Reference becomes the key; a duplicate throws and leaves the new dictionary holding
            // only the entries added before it.
            entries.Add(entry.Reference, entry);
        }
    }
}
