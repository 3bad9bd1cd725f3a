/*
 * Holds the AlternateReward records from the reference data in a static map keyed by Reference and
 * answers lookups by key, by predicate or as a full list. Load fills the map once after loading
 * ReferenceDataStore; the queries need the map filled first.
 */
using UnityEngine;
using System.Collections.Generic;

using Model;

public static class AlternateRewardStore {
	private static Dictionary<string, AlternateReward> entries;
	private static bool loaded = false;

	public static void Unload(){
		loaded = false;
	}

	/// <summary>
	/// Passing force also reloads ReferenceDataStore before the map is rebuilt.
	/// </summary>
	public static void Load(bool force = false){
		if(loaded && !force){
			return;
		}

		ReferenceDataStore.Load(force);

		AddFromList(ReferenceDataStore.RefData.AlternateReward.All());

		loaded = true;
	}

	public static AlternateReward Get(string reference){
		if(reference == null) {
			return null;
		}
		AlternateReward result;
		entries.TryGetValue(reference, out result);
		return result;
	}

	/// <summary>
	/// Returns the first match in dictionary enumeration order, which is not a defined order, or
	/// null.
	/// </summary>
	public static AlternateReward Find(System.Predicate<AlternateReward> predicate){
		foreach(AlternateReward value in entries.Values){
			if(predicate(value)){
				return value;
			}
		}
		return null;
	}

	public static List<AlternateReward> All(System.Predicate<AlternateReward> predicate = null) {
		if (predicate == null) {
			return new List<AlternateReward>(entries.Values);
		}

		var tmp = new List<AlternateReward>();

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
	/// Duplicate references make Dictionary.Add throw partway through.
	/// </summary>
	public static void AddFromList(AlternateReward[] list) {
		entries = new Dictionary<string, AlternateReward>();

		foreach(var ent in list) {
			entries.Add(ent.Reference, ent);
		}
	}
}
