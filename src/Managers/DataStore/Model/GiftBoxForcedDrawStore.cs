/*
 * Caches GiftBoxForcedDraw reference data, keyed by Reference, after loading ReferenceDataStore
 * and copying RefData.GiftBoxForcedDraw into it through AddFromList. The loaded flag skips repeat
 * loads until Unload or force. Get, Find, All, AllKeys and Count all read the same dictionary,
 * which stays null until the first Load or AddFromList.
 */
using System.Collections.Generic;
using Model;
using System;

public static class GiftBoxForcedDrawStore
{
    private static Dictionary<string, GiftBoxForcedDraw> entries;
    private static bool loaded = false;

    public static void Unload()
    {
        // Only the flag is cleared; the dictionary keeps its entries until the next Load builds a
        // new one.
        loaded = false;
    }

    public static void Load(bool force = false)
    {
        if (loaded && !force)
        {
            return;
        }

        ReferenceDataStore.Load(force);

        AddFromList(ReferenceDataStore.RefData.GiftBoxForcedDraw.All());
        loaded = true;
    }

    public static GiftBoxForcedDraw Get(string reference)
    {
        if (reference == null)
        {
            return null;
        }

        GiftBoxForcedDraw entry;
        // TryGetValue leaves entry null on a miss, so callers must check the result.
        entries.TryGetValue(reference, out entry);
        return entry;
    }

    public static GiftBoxForcedDraw Find(Predicate<GiftBoxForcedDraw> predicate)
    {
        foreach (GiftBoxForcedDraw entry in entries.Values)
        {
            if (predicate(entry))
            {
                return entry;
            }
        }
        return null;
    }

    public static List<GiftBoxForcedDraw> All(Predicate<GiftBoxForcedDraw> predicate = null)
    {
        if (predicate == null)
        {
            // Each call returns a new list, so callers can sort or change it without touching the
            // store.
            return new List<GiftBoxForcedDraw>(entries.Values);
        }
        else
        {
            List<GiftBoxForcedDraw> list = new List<GiftBoxForcedDraw>();
            foreach (GiftBoxForcedDraw entry in entries.Values)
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
    public static void AddFromList(GiftBoxForcedDraw[] list)
    {
        entries = new Dictionary<string, GiftBoxForcedDraw>();
        foreach (GiftBoxForcedDraw entry in list)
        {
            entries.Add(entry.Reference, entry);
        }
    }
}
