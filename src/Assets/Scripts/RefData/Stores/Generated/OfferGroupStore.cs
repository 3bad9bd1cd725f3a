/*
 * Holds offer group reference data in a static dictionary keyed by each group's Reference, filled
 * from ReferenceDataStore by Load and then queried by key, by predicate or in bulk. Load returns
 * early once the loaded flag is set unless force is passed. Every query needs entries to be filled
 * first.
 */
using System.Collections.Generic;

public static class OfferGroupStore 
{
    private static Dictionary<string, Model.OfferGroup> entries;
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
        AddFromList(ReferenceDataStore.RefData.OfferGroup.All());
        loaded = true;
    }

    public static Model.OfferGroup Get(string reference)
    {
        if (reference == null)
            return null;

        Model.OfferGroup value;
        entries.TryGetValue(reference, out value);
        return value;
    }

    public static Model.OfferGroup Find(System.Predicate<Model.OfferGroup> predicate)
    {
        foreach (Model.OfferGroup value in entries.Values)
        {
            if(predicate(value))
                return value;
        }
        // Null means no group matched, which is also the result for an empty store.
        return null;
    }

    public static List<Model.OfferGroup> All(System.Predicate<Model.OfferGroup> predicate = null)
    {
        if(predicate == null)
            return new List<Model.OfferGroup>(entries.Values);

        List<Model.OfferGroup> result = new List<Model.OfferGroup>();
        foreach (Model.OfferGroup value in entries.Values)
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

    public static void AddFromList(Model.OfferGroup[] list)
    {
        // AddFromList can fill the store directly but leaves the loaded flag false, so the next
        // Load replaces that content with ReferenceDataStore's offers.
        entries = new Dictionary<string, Model.OfferGroup>();
        foreach(Model.OfferGroup item in list)
            entries.Add(item.Reference, item);
    }
}
