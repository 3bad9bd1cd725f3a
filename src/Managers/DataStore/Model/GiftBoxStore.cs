/*
 * Holds GiftBox reference data keyed by Reference for lookup by key or by predicate. Load loads
 * ReferenceDataStore first, then AddFromList replaces the dictionary with RefData.GiftBox, and the
 * loaded flag makes later calls no-ops until Unload or force. The readers need a prior Load or
 * AddFromList.
 */
using System.Collections.Generic;
using Model;
using System;

public static class GiftBoxStore
{
    private static Dictionary<string, GiftBox> entries;
    private static bool loaded = false;

    public static void Unload()
    {
        loaded = false;
    }

    public static void Load(bool force = false)
    {
        // An unforced call after a load returns here without touching ReferenceDataStore.
        if (loaded && !force)
        {
            return;
        }

        ReferenceDataStore.Load(force);

        AddFromList(ReferenceDataStore.RefData.GiftBox.All());
        loaded = true;
    }

    public static GiftBox Get(string reference)
    {
        if (reference == null)
        {
            return null;
        }

        GiftBox entry;
        entries.TryGetValue(reference, out entry);
        return entry;
    }

    public static GiftBox Find(Predicate<GiftBox> predicate)
    {
        // Stops at the first match; a match that occurs earlier in enumeration order wins over
        // later ones.
        foreach (GiftBox entry in entries.Values)
        {
            if (predicate(entry))
            {
                return entry;
            }
        }
        return null;
    }

    public static List<GiftBox> All(Predicate<GiftBox> predicate = null)
    {
        if (predicate == null)
        {
            return new List<GiftBox>(entries.Values);
        }
        else
        {
            List<GiftBox> list = new List<GiftBox>();
            foreach (GiftBox entry in entries.Values)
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
        // Counts the keys, which equals the number of stored entries since each key maps to
        // exactly one entry.
        return entries.Keys.Count;
    }

    // Adds all entries in list to store.
    // Useful for deserialisation.
    public static void AddFromList(GiftBox[] list)
    {
        entries = new Dictionary<string, GiftBox>();
        foreach (GiftBox entry in list)
        {
            entries.Add(entry.Reference, entry);
        }
    }
}
