using System.Collections.Generic;
using Model;
using System;

/// <summary>
/// Holds IAPSegment reference data keyed by Reference and answers lookups by key, by predicate, as
/// lists or as a count. Load loads ReferenceDataStore with the force flag, rebuilds the dictionary
/// from RefData.IAPSegment via AddFromList, and then marks the store loaded so unforced repeats
/// skip the work.
/// </summary>
public static class IAPSegmentStore
{
    private static Dictionary<string, IAPSegment> entries;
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

        // This runs only after ReferenceDataStore.Load above, so RefData is read after that call.
        AddFromList(ReferenceDataStore.RefData.IAPSegment.All());
        loaded = true;
    }

    public static IAPSegment Get(string reference)
    {
        if (reference == null)
        {
            return null;
        }

        IAPSegment entry;
        entries.TryGetValue(reference, out entry);
        return entry;
    }

    public static IAPSegment Find(Predicate<IAPSegment> predicate)
    {
        // Returns the first segment the predicate accepts, in dictionary enumeration order, or
        // null if none does.
        foreach (IAPSegment entry in entries.Values)
        {
            if (predicate(entry))
            {
                return entry;
            }
        }
        return null;
    }

    public static List<IAPSegment> All(Predicate<IAPSegment> predicate = null)
    {
        if (predicate == null)
        {
            return new List<IAPSegment>(entries.Values);
        }
        else
        {
            // A new list is filled with matching segments; it is empty, not null, when none match.
            List<IAPSegment> list = new List<IAPSegment>();
            foreach (IAPSegment entry in entries.Values)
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
    public static void AddFromList(IAPSegment[] list)
    {
        entries = new Dictionary<string, IAPSegment>();
        foreach (IAPSegment entry in list)
        {
            entries.Add(entry.Reference, entry);
        }
    }
}
