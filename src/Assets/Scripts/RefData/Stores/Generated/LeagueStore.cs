/*
 * Keeps league reference data in a static dictionary keyed by Reference, filled from
 * ReferenceDataStore by Load and readable by key, by predicate or in bulk. Leagues can also be
 * looked up by FriendlyReference. That is not a dictionary key, so those lookups scan every entry
 * through Find and All. Like the other queries, they need Load or AddFromList to have run first.
 */
using System.Collections.Generic;

public static class LeagueStore 
{
    private static Dictionary<string, Model.League> entries;
    private static bool loaded = false;

    public static void Unload()
    {
        // Only the flag is cleared. Entries stay, and the next Load rereads the data even without
        // force.
        loaded = false;
    }

    public static void Load(bool force = false)
    {
        if (loaded && !force)
            return;

        ReferenceDataStore.Load(force);
        AddFromList(ReferenceDataStore.RefData.League.All());
        loaded = true;
    }

    public static Model.League Get(string reference)
    {
        if (reference == null)
            return null;

        Model.League value;
        entries.TryGetValue(reference, out value);
        return value;
    }

    public static Model.League Find(System.Predicate<Model.League> predicate)
    {
        foreach (Model.League value in entries.Values)
        {
            if(predicate(value))
                return value;
        }
        return null;
    }

    public static List<Model.League> All(System.Predicate<Model.League> predicate = null)
    {
        if(predicate == null)
            return new List<Model.League>(entries.Values);

        List<Model.League> result = new List<Model.League>();
        foreach (Model.League value in entries.Values)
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

    public static void AddFromList(Model.League[] list)
    {
        entries = new Dictionary<string, Model.League>();
        foreach(Model.League item in list)
            entries.Add(item.Reference, item);
    }

    public static Model.League GetByFriendlyReference(string friendlyReference)
    {
        if (friendlyReference == null)
            return null;

        // A linear scan that returns the first league whose FriendlyReference equals the argument.
        // If several leagues share one, which one is returned depends on dictionary enumeration
        // order.
        return Find(league => league.FriendlyReference == friendlyReference);
    }

    public static IEnumerable<string> AllFriendlyReferences()
    {
        return new List<string>(All().Map(league => league.FriendlyReference));
    }
}
