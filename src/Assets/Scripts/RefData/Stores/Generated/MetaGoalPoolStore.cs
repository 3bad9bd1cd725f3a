/*
 * Caches meta goal pool reference data in a static dictionary keyed by Reference. Load pulls the
 * pool array from ReferenceDataStore once, and Get, Find, All, AllKeys and Count then read that
 * dictionary without going back to ReferenceDataStore. These reads assume Load or AddFromList has
 * run, since before that entries is null.
 */
using System.Collections.Generic;

public static class MetaGoalPoolStore 
{
    private static Dictionary<string, Model.MetaGoalPool> entries;
    private static bool loaded = false;

    public static void Unload()
    {
        loaded = false;
    }

    public static void Load(bool force = false)
    {
        // Returns early when already loaded, so repeated calls cost nothing. Force skips this
        // check and is passed on to ReferenceDataStore.Load.
        if (loaded && !force)
            return;

        ReferenceDataStore.Load(force);
        AddFromList(ReferenceDataStore.RefData.MetaGoalPool.All());
        loaded = true;
    }

    public static Model.MetaGoalPool Get(string reference)
    {
        if (reference == null)
            return null;

        Model.MetaGoalPool value;
        entries.TryGetValue(reference, out value);
        return value;
    }

    public static Model.MetaGoalPool Find(System.Predicate<Model.MetaGoalPool> predicate)
    {
        foreach (Model.MetaGoalPool value in entries.Values)
        {
            // Stops at the first match. Returns null when nothing matches or the store is empty.
            if(predicate(value))
                return value;
        }
        return null;
    }

    public static List<Model.MetaGoalPool> All(System.Predicate<Model.MetaGoalPool> predicate = null)
    {
        if(predicate == null)
            return new List<Model.MetaGoalPool>(entries.Values);

        List<Model.MetaGoalPool> result = new List<Model.MetaGoalPool>();
        foreach (Model.MetaGoalPool value in entries.Values)
        {
            if(predicate(value))
                result.Add(value);
        }
        return result;
    }

    public static IEnumerable<string> AllKeys()
    {
        return new List<string>(entries.Keys);
    }

    public static int Count()
    {
        return entries.Keys.Count;
    }

    public static void AddFromList(Model.MetaGoalPool[] list)
    {
        entries = new Dictionary<string, Model.MetaGoalPool>();
        foreach(Model.MetaGoalPool item in list)
            entries.Add(item.Reference, item);
    }
}
