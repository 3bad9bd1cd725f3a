/*
 * Caches the CollectionEvent records from the reference data in a static map keyed by Reference.
 * Load fills it once after loading ReferenceDataStore, and repeated calls are skipped unless
 * forced. Get, Find and All need the map filled first.
 */
using UnityEngine;
using System.Collections.Generic;

using Model;

public static class CollectionEventStore {
	private static Dictionary<string, CollectionEvent> entries;
	private static bool loaded = false;

	public static void Unload(){
		loaded = false;
	}

	public static void Load(bool force = false){
		if(loaded && !force){
			return;
		}

		ReferenceDataStore.Load(force);

		AddFromList(ReferenceDataStore.RefData.CollectionEvent.All());

		loaded = true;
	}

	public static CollectionEvent Get(string reference){
		if(reference == null) {
			return null;
		}
		CollectionEvent result;
		entries.TryGetValue(reference, out result);
		return result;
	}

	public static CollectionEvent Find(System.Predicate<CollectionEvent> predicate){
		foreach(CollectionEvent value in entries.Values){
			if(predicate(value)){
				return value;
			}
		}
		return null;
	}

	/// <summary>
	/// Each call builds a new list, so callers can change it without touching the store.
	/// </summary>
	public static List<CollectionEvent> All(System.Predicate<CollectionEvent> predicate = null) {
		if (predicate == null) {
			return new List<CollectionEvent>(entries.Values);
		}

		var tmp = new List<CollectionEvent>();

		foreach(var value in entries.Values) {
			if (predicate(value)) {
				tmp.Add(value);
			}
		}

		return tmp;
	}

	/// <summary>
	/// Returns a copy of the keys, not a live view.
	/// </summary>
	public static IEnumerable<string> AllKeys() {
		return new List<string>(entries.Keys);
	}

	public static int Count() {
		return entries.Keys.Count;
	}

	/// <summary>
	/// Replaces the map; a repeated Reference makes Dictionary.Add throw.
	/// </summary>
	public static void AddFromList(CollectionEvent[] list) {
		entries = new Dictionary<string, CollectionEvent>();

		foreach(var ent in list) {
			entries.Add(ent.Reference, ent);
		}
	}
}
