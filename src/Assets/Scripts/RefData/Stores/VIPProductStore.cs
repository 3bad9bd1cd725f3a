/*
 * Keeps the VIP product reference data in memory, keyed by Reference, and serves lookups, searches
 * and key lists from it. Load fills it once from ReferenceDataStore unless forced, and Unload only
 * clears the loaded flag.
 */
using System;
using System.Collections.Generic;
using Model;

public static class VIPProductStore
{
	private static Dictionary<string, VIPProduct> entries;
	private static bool loaded;

	public static void Unload()
	{
		// Entries stay in memory, and the next Load rebuilds them.
		loaded = false;
	}

	public static void Load(bool force = false)
	{
		if (loaded && !force) return;

		ReferenceDataStore.Load(force);
		AddFromList(ReferenceDataStore.RefData.VIPProduct.All());
		loaded = true;
	}

	public static VIPProduct Get(string reference)
	{
		// A null reference returns null, and so does a reference with no entry.
		if (reference == null) return null;

		VIPProduct entry;
		entries.TryGetValue(reference, out entry);
		return entry;
	}

	/// <summary>
	/// Returns the first match in dictionary order, or null if nothing matches.
	/// </summary>
	public static VIPProduct Find(Predicate<VIPProduct> predicate)
	{
		foreach (var entry in entries.Values)
		{
			if (predicate(entry)) return entry;
		}
		return null;
	}

	public static List<VIPProduct> All(Predicate<VIPProduct> predicate = null)
	{
		if (predicate == null) return new List<VIPProduct>(entries.Values);

		var returnList = new List<VIPProduct>();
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

	public static void AddFromList(VIPProduct[] list)
	{
		// The dictionary is replaced and not merged, and Dictionary.Add throws if two entries
		// share a Reference.
		entries = new Dictionary<string, VIPProduct>();
		foreach (var entry in list) entries.Add(entry.Reference, entry);
	}
}
