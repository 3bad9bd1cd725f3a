/*
 * Holds meta goal reference data in a static dictionary keyed by each goal's Reference. Load fills
 * it once from ReferenceDataStore and then guards itself with the loaded flag. Lookups go straight
 * to the dictionary, filters walk all of its values, and every read needs entries to have been
 * filled by Load or AddFromList first.
 */
using System.Collections.Generic;

public static class MetaGoalStore 
{
    private static Dictionary<string, Model.MetaGoal> entries;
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
        AddFromList(ReferenceDataStore.RefData.MetaGoal.All());
        loaded = true;
    }

    public static Model.MetaGoal Get(string reference)
    {
        if (reference == null)
            return null;

        Model.MetaGoal value;
        entries.TryGetValue(reference, out value);
        // An absent reference comes back as null rather than throwing, since TryGetValue leaves
        // value at its default.
        return value;
    }

    public static Model.MetaGoal Find(System.Predicate<Model.MetaGoal> predicate)
    {
        foreach (Model.MetaGoal value in entries.Values)
        {
            if(predicate(value))
                return value;
        }
        return null;
    }

    public static List<Model.MetaGoal> All(System.Predicate<Model.MetaGoal> predicate = null)
    {
        if(predicate == null)
            return new List<Model.MetaGoal>(entries.Values);

        List<Model.MetaGoal> result = new List<Model.MetaGoal>();
        foreach (Model.MetaGoal value in entries.Values)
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
        // Counts whatever AddFromList last stored, whether or not the loaded flag is set.
        return entries.Keys.Count;
    }

    public static void AddFromList(Model.MetaGoal[] list)
    {
        entries = new Dictionary<string, Model.MetaGoal>();
        foreach(Model.MetaGoal item in list)
            entries.Add(item.Reference, item);
    }
}
