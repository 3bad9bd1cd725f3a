/*
 * Keeps the VIP benefit reference data in memory, keyed by Reference, and serves lookups, searches
 * and key lists from it. Load fills it once from ReferenceDataStore unless forced, and Unload only
 * clears the loaded flag.
 */
using System;
using System.Collections.Generic;
using Model;

public static class VIPBenefitStore
{
	private static Dictionary<string, VIPBenefit> entries;
	private static bool loaded;

	public static void Unload()
	{
		loaded = false;
	}

	public static void Load(bool force = false)
	{
		// A forced load is passed on to ReferenceDataStore, so that store reloads as well.
		if (loaded && !force) return;

		ReferenceDataStore.Load(force);
		AddFromList(ReferenceDataStore.RefData.VIPBenefit.All());
		loaded = true;
	}

	public static VIPBenefit Get(string reference)
	{
		// A null reference returns null, and so does a reference with no entry.
		if (reference == null) return null;

		VIPBenefit entry;
		entries.TryGetValue(reference, out entry);
		return entry;
	}

	public static VIPBenefit Find(Predicate<VIPBenefit> predicate)
	{
		foreach (var entry in entries.Values)
		{
			if (predicate(entry)) return entry;
		}
		return null;
	}

	public static List<VIPBenefit> All(Predicate<VIPBenefit> predicate = null)
	{
		// The list returned is a new copy, so changing it does not touch the store.
		if (predicate == null) return new List<VIPBenefit>(entries.Values);

		var returnList = new List<VIPBenefit>();
		foreach (var entry in entries.Values)
		{
			if (predicate(entry)) returnList.Add(entry);
		}
		return returnList;
	}

	public static IEnumerable<string> AllKeys()
	{
		return new List<string>(entries.Keys);
	}

	public static int Count()
	{
		return entries.Keys.Count;
	}

	public static void AddFromList(VIPBenefit[] list)
	{
		// The dictionary is replaced and not merged, and Dictionary.Add throws if two entries
		// share a Reference.
		entries = new Dictionary<string, VIPBenefit>();
		foreach (var entry in list) entries.Add(entry.Reference, entry);
	}
}
