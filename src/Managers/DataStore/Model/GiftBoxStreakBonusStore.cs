/*
 * Caches GiftBoxStreakBonus reference data in a dictionary keyed by Reference. Load forwards force
 * to ReferenceDataStore.Load, fills the dictionary from RefData.GiftBoxStreakBonus through
 * AddFromList and sets loaded; later loads return early until Unload resets the flag or force is
 * set. Lookups by key, predicate, key list and count read that dictionary.
 */
using System.Collections.Generic;
using Model;
using System;

public static class GiftBoxStreakBonusStore
{
    private static Dictionary<string, GiftBoxStreakBonus> entries;
    private static bool loaded = false;

    public static void Unload()
    {
        // Unload frees nothing; the next Load rebuilds the dictionary from scratch.
        loaded = false;
    }

    public static void Load(bool force = false)
    {
        if (loaded && !force)
        {
            return;
        }

        ReferenceDataStore.Load(force);

        AddFromList(ReferenceDataStore.RefData.GiftBoxStreakBonus.All());
        loaded = true;
    }

    public static GiftBoxStreakBonus Get(string reference)
    {
        if (reference == null)
        {
            return null;
        }

        GiftBoxStreakBonus entry;
        // A miss leaves entry null, which is returned as is.
        entries.TryGetValue(reference, out entry);
        return entry;
    }

    public static GiftBoxStreakBonus Find(Predicate<GiftBoxStreakBonus> predicate)
    {
        foreach (GiftBoxStreakBonus entry in entries.Values)
        {
            if (predicate(entry))
            {
                return entry;
            }
        }
        return null;
    }

    public static List<GiftBoxStreakBonus> All(Predicate<GiftBoxStreakBonus> predicate = null)
    {
        // With no predicate, all values are copied into a new list; otherwise only those the
        // predicate accepts.
        if (predicate == null)
        {
            return new List<GiftBoxStreakBonus>(entries.Values);
        }
        else
        {
            List<GiftBoxStreakBonus> list = new List<GiftBoxStreakBonus>();
            foreach (GiftBoxStreakBonus entry in entries.Values)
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
    public static void AddFromList(GiftBoxStreakBonus[] list)
    {
        // A new dictionary replaces the old one before filling, so the store never mixes old and
        // new entries; a duplicate Reference throws partway through.
        entries = new Dictionary<string, GiftBoxStreakBonus>();
        foreach (GiftBoxStreakBonus entry in list)
        {
            entries.Add(entry.Reference, entry);
        }
    }
}
