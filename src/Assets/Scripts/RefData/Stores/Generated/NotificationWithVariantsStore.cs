/*
 * Keeps notification reference data, as NotificationWithVariants objects, in a static dictionary
 * keyed by Reference. Load copies the array from ReferenceDataStore through AddFromList, and later
 * calls skip the work until Unload or force. Get answers one reference, while Find and All test
 * every stored value against a predicate. All reads depend on entries having been filled first.
 */
using System.Collections.Generic;

public static class NotificationWithVariantsStore 
{
    private static Dictionary<string, Model.NotificationWithVariants> entries;
    private static bool loaded = false;

    public static void Unload()
    {
        // Clears only the flag, so Get still answers from the old entries until the next Load
        // replaces them.
        loaded = false;
    }

    public static void Load(bool force = false)
    {
        if (loaded && !force)
            return;

        ReferenceDataStore.Load(force);
        AddFromList(ReferenceDataStore.RefData.NotificationWithVariants.All());
        loaded = true;
    }

    public static Model.NotificationWithVariants Get(string reference)
    {
        if (reference == null)
            return null;

        Model.NotificationWithVariants value;
        entries.TryGetValue(reference, out value);
        return value;
    }

    public static Model.NotificationWithVariants Find(System.Predicate<Model.NotificationWithVariants> predicate)
    {
        foreach (Model.NotificationWithVariants value in entries.Values)
        {
            if(predicate(value))
                return value;
        }
        return null;
    }

    public static List<Model.NotificationWithVariants> All(System.Predicate<Model.NotificationWithVariants> predicate = null)
    {
        if(predicate == null)
            return new List<Model.NotificationWithVariants>(entries.Values);

        List<Model.NotificationWithVariants> result = new List<Model.NotificationWithVariants>();
        foreach (Model.NotificationWithVariants value in entries.Values)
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

    public static void AddFromList(Model.NotificationWithVariants[] list)
    {
        // Each call starts a fresh dictionary instead of merging, so the store holds exactly the
        // latest list. A repeated Reference makes Dictionary.Add throw ArgumentException.
        entries = new Dictionary<string, Model.NotificationWithVariants>();
        foreach(Model.NotificationWithVariants item in list)
            entries.Add(item.Reference, item);
    }
}
