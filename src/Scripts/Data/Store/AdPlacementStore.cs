/*
 * Keeps the AdPlacement records from the shared reference data in a static map keyed by Reference.
 * Load makes sure ReferenceDataStore is loaded, then fills the map; later calls do nothing unless
 * forced. Lookups need Load or AddFromList to have run first, since the map is null until then.
 */
using UnityEngine;
using System.Collections.Generic;

using Model;

public static class AdPlacementStore {
	private static Dictionary<string, AdPlacement> entries;
	private static bool loaded = false;

	public static void Unload(){
		loaded = false;
	}

	public static void Load(bool force = false){
		if(loaded && !force){
			return;
		}

		ReferenceDataStore.Load(force);

		AddFromList(ReferenceDataStore.RefData.AdPlacement.All());

		loaded = true;
	}

	/// <summary>
	/// A null or unknown reference both give null.
	/// </summary>
	public static AdPlacement Get(string reference){
		if(reference == null) {
			return null;
		}
		AdPlacement result;
		entries.TryGetValue(reference, out result);
		return result;
	}

	public static AdPlacement Find(System.Predicate<AdPlacement> predicate){
		foreach(AdPlacement value in entries.Values){
			if(predicate(value)){
				return value;
			}
		}
		return null;
	}

	public static List<AdPlacement> All(System.Predicate<AdPlacement> predicate = null) {
		if (predicate == null) {
			return new List<AdPlacement>(entries.Values);
		}

		var tmp = new List<AdPlacement>();

		foreach(var value in entries.Values) {
			if (predicate(value)) {
				tmp.Add(value);
			}
		}

		return tmp;
	}

	public static IEnumerable<string> AllKeys() {
		return new List<string>(entries.Keys);
	}

	public static int Count() {
		return entries.Keys.Count;
	}

	/// <summary>
	/// Replaces the whole map; two records with the same Reference make Dictionary.Add throw.
	/// </summary>
	public static void AddFromList(AdPlacement[] list) {
		entries = new Dictionary<string, AdPlacement>();

		foreach(var ent in list) {
			entries.Add(ent.Reference, ent);
		}
	}
}
