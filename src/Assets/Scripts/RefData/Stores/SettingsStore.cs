/*
 * Holds the Settings records in a static dictionary keyed by Reference, filled from
 * ReferenceDataStore on Load and read through lookups and typed accessors. Load must run before
 * any lookup, since entries stays null until AddFromList first runs. Values are strings: the
 * helpers convert them, and booleans are stored as "1" or "0".
 */
using System;
using System.Collections.Generic;
using Model;

public static class SettingsStore
{
	private static Dictionary<string, Settings> entries;
	/// <summary>
	/// Unload only clears this flag, so the next Load rebuilds entries; the old dictionary stays
	/// readable until then.
	/// </summary>
	private static bool loaded;

	public static void Unload()
	{
		loaded = false;
	}

	public static void Load(bool force = false)
	{
		if (loaded && !force) return;

		ReferenceDataStore.Load(force);
		AddFromList(ReferenceDataStore.RefData.Settings.All());
		loaded = true;
	}

	public static Settings Get(string reference)
	{
		if (reference == null) return null;

		Settings entry;
		entries.TryGetValue(reference, out entry);
		return entry;
	}

	public static Settings Find(Predicate<Settings> predicate)
	{
		foreach (var entry in entries.Values)
		{
			if (predicate(entry)) return entry;
		}
		return null;
	}

	public static List<Settings> All(Predicate<Settings> predicate = null)
	{
		if (predicate == null) return new List<Settings>(entries.Values);

		var returnList = new List<Settings>();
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

	public static void AddFromList(Settings[] list)
	{
		entries = new Dictionary<string, Settings>();
		// Dictionary.Add throws on a duplicate or null Reference, so each record needs its own
		// key.
		foreach (var entry in list) entries.Add(entry.Reference, entry);
	}
	/// <summary>
	/// Only the exact string "1" reads as true. Every accessor here throws for a reference with no
	/// entry, because Get then returns null.
	/// </summary>
	public static bool GetBool(string reference) { return SettingsStore.Get(reference).Value == "1"; }
	public static int GetInt(string reference) { return Convert.ToInt32(SettingsStore.Get(reference).Value); }
	public static float GetFloat(string reference) { return Convert.ToSingle(SettingsStore.Get(reference).Value, System.Globalization.CultureInfo.InvariantCulture); }
	public static string GetString(string reference) { return SettingsStore.Get(reference).Value; }
	/// <summary>
	/// Changes the shared Settings object in memory, so later reads of this reference see the new
	/// value.
	/// </summary>
	public static void SetValue(string reference, string value) { SettingsStore.Get(reference).Value = value; }
	public static void SetBool(string reference, bool value) { SettingsStore.SetValue(reference, value ? "1" : "0"); }
}
