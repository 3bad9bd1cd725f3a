/*
 * Holds the Translation records for the current language in a static dictionary keyed by Reference
 * and formats strings from them. Load picks the depot by LocaleManager.LangKey, so a language
 * change takes effect only after Unload or a forced Load.
 */
using System;
using System.Collections.Generic;
using Model;

public static class TranslationStore

{
	private static Dictionary<string, Translation> entries;
	private static bool loaded;

	public static void Unload()
	{
		loaded = false;
	}

	public static void Load(bool force = false)
	{
		if (loaded && !force) return;

		ReferenceDataStore.Load(force);
		AddFromList(ReferenceDataStore.GetDepotByJsonAlias<Translation>(LocaleManager.LangKey + '-' + "translation22.0.0").All());
		loaded = true;
	}

	public static Translation Get(string reference)
	{
		if (reference == null) return null;

		Translation entry;
		entries.TryGetValue(reference, out entry);
		return entry;
	}

	public static Translation Find(Predicate<Translation> predicate)
	{
		foreach (var entry in entries.Values)
		{
			if (predicate(entry)) return entry;
		}
		return null;
	}

	public static List<Translation> All(Predicate<Translation> predicate = null)
	{
		if (predicate == null) return new List<Translation>(entries.Values);

		var returnList = new List<Translation>();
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

	public static void AddFromList(Translation[] list)
	{
		entries = new Dictionary<string, Translation>();
		foreach (var entry in list) entries.Add(entry.Reference, entry);
	}

    public static string Format(string reference, params object[] parameters)
	{
		// A missing reference falls back to a Translation built from the reference text itself.
		// string.Format throws a FormatException when the pattern names more parameters than are
		// passed.
		return string.Format(TranslationStore.Get(reference, reference), parameters);
	}

    public static Translation Get(string reference, string defaultString)
	{
		Translation expression = TranslationStore.Get(reference);
		// The fallback is built on each call and never added to entries, so Get(reference) still
		// returns null for it.
		return expression ?? new Translation(reference, defaultString);
	}
}
