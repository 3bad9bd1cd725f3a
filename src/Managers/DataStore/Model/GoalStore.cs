using System.Collections.Generic;
using Model;
using System;

/// <summary>
/// Keeps Goal reference data in a dictionary keyed by Reference. Load calls ReferenceDataStore.Load
/// with force, copies RefData.Goal into a fresh dictionary through AddFromList and sets loaded, so
/// later unforced calls return at once. Get, Find, All, AllKeys and Count all depend on that
/// dictionary being filled first.
/// </summary>
public static class GoalStore
{
    private static Dictionary<string, Goal> entries;
    private static bool loaded = false;

    public static void Unload()
    {
        // Only the flag is reset; existing goals remain available until a new Load replaces them.
        loaded = false;
    }

    public static void Load(bool force = false)
    {
        if (loaded && !force)
        {
            return;
        }

        ReferenceDataStore.Load(force);

        AddFromList(ReferenceDataStore.RefData.Goal.All());
        loaded = true;
    }

    public static Goal Get(string reference)
    {
        if (reference == null)
        {
            return null;
        }

        Goal entry;
        // On a miss entry stays null, so an unknown reference yields null rather than an
        // exception.
        entries.TryGetValue(reference, out entry);
        return entry;
    }

    public static Goal Find(Predicate<Goal> predicate)
    {
        foreach (Goal entry in entries.Values)
        {
            if (predicate(entry))
            {
                return entry;
            }
        }
        return null;
    }

    public static List<Goal> All(Predicate<Goal> predicate = null)
    {
        if (predicate == null)
        {
            return new List<Goal>(entries.Values);
        }
        else
        {
            List<Goal> list = new List<Goal>();
            foreach (Goal entry in entries.Values)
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
    public static void AddFromList(Goal[] list)
    {
        // Each call starts a new dictionary, so list fully replaces previous goals; a repeated
        // Reference throws.
        entries = new Dictionary<string, Goal>();
        foreach (Goal entry in list)
        {
            entries.Add(entry.Reference, entry);
        }
    }
}
