/*
 * Caches question tier value reference data in a static dictionary keyed by Reference. Load reads
 * the array from ReferenceDataStore, stores it through AddFromList and sets the loaded flag so
 * later calls return early. Get resolves one reference, Find returns the first predicate match,
 * and All returns every match. All of them rely on entries having been filled.
 */
using System.Collections.Generic;

public static class QuestionTierValuesStore 
{
    private static Dictionary<string, Model.QuestionTierValues> entries;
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
        AddFromList(ReferenceDataStore.RefData.QuestionTierValues.All());
        loaded = true;
    }

    public static Model.QuestionTierValues Get(string reference)
    {
        if (reference == null)
            return null;

        Model.QuestionTierValues value;
        entries.TryGetValue(reference, out value);
        return value;
    }

    public static Model.QuestionTierValues Find(System.Predicate<Model.QuestionTierValues> predicate)
    {
        foreach (Model.QuestionTierValues value in entries.Values)
        {
            // Returns on the first value the predicate accepts. Since dictionary enumeration order
            // is not defined, with several matches the choice is not fixed.
            if(predicate(value))
                return value;
        }
        return null;
    }

    public static List<Model.QuestionTierValues> All(System.Predicate<Model.QuestionTierValues> predicate = null)
    {
        // No predicate means every value, copied into a new list.
        if(predicate == null)
            return new List<Model.QuestionTierValues>(entries.Values);

        List<Model.QuestionTierValues> result = new List<Model.QuestionTierValues>();
        foreach (Model.QuestionTierValues value in entries.Values)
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

    public static void AddFromList(Model.QuestionTierValues[] list)
    {
        // Earlier entries are dropped here. A duplicate or null Reference makes Dictionary.Add
        // throw partway, leaving only the entries added before it.
        entries = new Dictionary<string, Model.QuestionTierValues>();
        foreach(Model.QuestionTierValues item in list)
            entries.Add(item.Reference, item);
    }
}
