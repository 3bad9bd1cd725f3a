/*
 * Holds GiftBoxTypeConstraints reference data in memory, keyed by Reference. Load makes
 * ReferenceDataStore load with the same force flag, passes RefData.GiftBoxTypeConstraints to
 * AddFromList, which builds a new dictionary, and then sets loaded so unforced calls skip the
 * work. Get, Find, All, AllKeys and Count read that dictionary and need it filled first.
 */
using System.Collections.Generic;
using Model;
using System;

public static class GiftBoxTypeConstraintsStore
{
    private static Dictionary<string, GiftBoxTypeConstraints> entries;
    private static bool loaded = false;

    public static void Unload()
    {
        loaded = false;
    }

    public static void Load(bool force = false)
    {
        // Loaded and unforced means the cached entries are kept; force always rebuilds them.
        if (loaded && !force)
        {
            return;
        }

        ReferenceDataStore.Load(force);

        AddFromList(ReferenceDataStore.RefData.GiftBoxTypeConstraints.All());
        loaded = true;
    }

    public static GiftBoxTypeConstraints Get(string reference)
    {
        // A null key would make the dictionary throw, so it is answered with null here.
        if (reference == null)
        {
            return null;
        }

        GiftBoxTypeConstraints entry;
        entries.TryGetValue(reference, out entry);
        return entry;
    }

    public static GiftBoxTypeConstraints Find(Predicate<GiftBoxTypeConstraints> predicate)
    {
        foreach (GiftBoxTypeConstraints entry in entries.Values)
        {
            // The first entry the predicate accepts is returned; null means no entry matched.
            if (predicate(entry))
            {
                return entry;
            }
        }
        return null;
    }

    public static List<GiftBoxTypeConstraints> All(Predicate<GiftBoxTypeConstraints> predicate = null)
    {
        if (predicate == null)
        {
            return new List<GiftBoxTypeConstraints>(entries.Values);
        }
        else
        {
            List<GiftBoxTypeConstraints> list = new List<GiftBoxTypeConstraints>();
            foreach (GiftBoxTypeConstraints entry in entries.Values)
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
        // The keys are copied into a list, so later loads do not change what the caller holds.
        return new List<string>(entries.Keys);
    }

    // Returns the number of entries currently in the store.
    public static int Count()
    {
        return entries.Keys.Count;
    }

    // Adds all entries in list to store.
    // Useful for deserialisation.
    public static void AddFromList(GiftBoxTypeConstraints[] list)
    {
        entries = new Dictionary<string, GiftBoxTypeConstraints>();
        foreach (GiftBoxTypeConstraints entry in list)
        {
            entries.Add(entry.Reference, entry);
        }
    }
}
