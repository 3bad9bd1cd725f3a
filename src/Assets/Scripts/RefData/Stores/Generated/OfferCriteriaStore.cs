/*
 * Caches offer criteria reference data in a static dictionary keyed by Reference. Load asks
 * ReferenceDataStore to load, hands its OfferCriteria array to AddFromList and sets the loaded
 * flag so later calls return at once. The query methods then read entries, which stays null, and
 * makes them throw, until Load or AddFromList has run.
 */
using System.Collections.Generic;

public static class OfferCriteriaStore 
{
    private static Dictionary<string, Model.OfferCriteria> entries;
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
        AddFromList(ReferenceDataStore.RefData.OfferCriteria.All());
        loaded = true;
    }

    public static Model.OfferCriteria Get(string reference)
    {
        // Without this guard, TryGetValue would throw ArgumentNullException for a null reference.
        // With it, null simply yields null.
        if (reference == null)
            return null;

        Model.OfferCriteria value;
        entries.TryGetValue(reference, out value);
        return value;
    }

    public static Model.OfferCriteria Find(System.Predicate<Model.OfferCriteria> predicate)
    {
        foreach (Model.OfferCriteria value in entries.Values)
        {
            if(predicate(value))
                return value;
        }
        return null;
    }

    public static List<Model.OfferCriteria> All(System.Predicate<Model.OfferCriteria> predicate = null)
    {
        // With no predicate, this copies every value into a new list. With a predicate, it keeps
        // only the values the predicate accepts.
        if(predicate == null)
            return new List<Model.OfferCriteria>(entries.Values);

        List<Model.OfferCriteria> result = new List<Model.OfferCriteria>();
        foreach (Model.OfferCriteria value in entries.Values)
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

    public static void AddFromList(Model.OfferCriteria[] list)
    {
        entries = new Dictionary<string, Model.OfferCriteria>();
        foreach(Model.OfferCriteria item in list)
            entries.Add(item.Reference, item);
    }
}
