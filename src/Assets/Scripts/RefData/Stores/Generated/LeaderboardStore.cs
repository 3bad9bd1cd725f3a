/*
 * Keeps leaderboard reference data in a static dictionary keyed by Reference, loaded once from
 * ReferenceDataStore and then read by key, by predicate or in bulk. The loaded flag turns repeat
 * Load calls into no-ops unless force is set. Queries read entries directly and throw
 * NullReferenceException until Load or AddFromList has filled it.
 */
using System.Collections.Generic;

public static class LeaderboardStore 
{
    private static Dictionary<string, Model.Leaderboard> entries;
    private static bool loaded = false;

    public static void Unload()
    {
        loaded = false;
    }

    public static void Load(bool force = false)
    {
        if (loaded && !force)
            return;

        ReferenceDataStore.Load(force);
        AddFromList(ReferenceDataStore.RefData.Leaderboard.All());
        loaded = true;
    }

    public static Model.Leaderboard Get(string reference)
    {
        // The null check is needed because Dictionary.TryGetValue throws ArgumentNullException on
        // a null key.
        if (reference == null)
            return null;

        Model.Leaderboard value;
        entries.TryGetValue(reference, out value);
        return value;
    }

    public static Model.Leaderboard Find(System.Predicate<Model.Leaderboard> predicate)
    {
        foreach (Model.Leaderboard value in entries.Values)
        {
            if(predicate(value))
                return value;
        }
        return null;
    }

    public static List<Model.Leaderboard> All(System.Predicate<Model.Leaderboard> predicate = null)
    {
        // Each call returns a new list, so callers may add or remove items without changing the
        // store, though the leaderboard objects themselves are shared.
        if(predicate == null)
            return new List<Model.Leaderboard>(entries.Values);

        List<Model.Leaderboard> result = new List<Model.Leaderboard>();
        foreach (Model.Leaderboard value in entries.Values)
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

    public static void AddFromList(Model.Leaderboard[] list)
    {
        entries = new Dictionary<string, Model.Leaderboard>();
        foreach(Model.Leaderboard item in list)
            entries.Add(item.Reference, item);
    }
}
