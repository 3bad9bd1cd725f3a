/*
 * Holds loading tip reference data in a static dictionary keyed by each tip's Reference, copied in
 * from ReferenceDataStore on the first Load and then read by key, by predicate or as a whole list.
 * Because the loaded flag makes Load return early, newer ReferenceDataStore data is picked up only
 * after Unload or a forced Load.
 */
using System.Collections.Generic;

public static class LoadingTipStore 
{
    private static Dictionary<string, Model.LoadingTip> entries;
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
        AddFromList(ReferenceDataStore.RefData.LoadingTip.All());
        loaded = true;
    }

    public static Model.LoadingTip Get(string reference)
    {
        if (reference == null)
            return null;

        Model.LoadingTip value;
        entries.TryGetValue(reference, out value);
        return value;
    }

    public static Model.LoadingTip Find(System.Predicate<Model.LoadingTip> predicate)
    {
        foreach (Model.LoadingTip value in entries.Values)
        {
            if(predicate(value))
                return value;
        }
        return null;
    }

    public static List<Model.LoadingTip> All(System.Predicate<Model.LoadingTip> predicate = null)
    {
        if(predicate == null)
            return new List<Model.LoadingTip>(entries.Values);

        List<Model.LoadingTip> result = new List<Model.LoadingTip>();
        foreach (Model.LoadingTip value in entries.Values)
        {
            if(predicate(value))
                result.Add(value);
        }
        return result;
    }

    public static IEnumerable<string> AllKeys()
    {
        // The keys are copied into a new list, so callers get a snapshot they may change freely.
        return new List<string>(entries.Keys);
    }

    public static int Count()
    {
        return entries.Keys.Count;
    }

    public static void AddFromList(Model.LoadingTip[] list)
    {
        entries = new Dictionary<string, Model.LoadingTip>();
        // A null list throws once the loop starts, after entries has already been replaced by an
        // empty dictionary.
        foreach(Model.LoadingTip item in list)
            entries.Add(item.Reference, item);
    }
}
