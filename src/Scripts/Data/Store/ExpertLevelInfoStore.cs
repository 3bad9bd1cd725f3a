/*
 * Caches the ExpertLevelInfo records from the reference data in a static map keyed by Reference,
 * filled once by Load after ReferenceDataStore is loaded and skipped on later calls unless forced.
 * Lookups need the map filled first.
 */
using UnityEngine;
using System.Collections.Generic;

using Model;

public static class ExpertLevelInfoStore {
	private static Dictionary<string, ExpertLevelInfo> entries;
	private static bool loaded = false;

	public static void Unload(){
		loaded = false;
	}

	public static void Load(bool force = false){
		if(loaded && !force){
			return;
		}

		ReferenceDataStore.Load(force);

		AddFromList(ReferenceDataStore.RefData.ExpertLevelInfo.All());

		loaded = true;
	}

	/// <summary>
	/// A null or unknown reference both give null.
	/// </summary>
	public static ExpertLevelInfo Get(string reference){
		if(reference == null) {
			return null;
		}
		ExpertLevelInfo result;
		entries.TryGetValue(reference, out result);
		return result;
	}

	public static ExpertLevelInfo Find(System.Predicate<ExpertLevelInfo> predicate){
		foreach(ExpertLevelInfo value in entries.Values){
			if(predicate(value)){
				return value;
			}
		}
		return null;
	}

	/// <summary>
	/// Without a predicate this copies every value; with one, it keeps the matches in enumeration
	/// order.
	/// </summary>
	public static List<ExpertLevelInfo> All(System.Predicate<ExpertLevelInfo> predicate = null) {
		if (predicate == null) {
			return new List<ExpertLevelInfo>(entries.Values);
		}

		var tmp = new List<ExpertLevelInfo>();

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
	/// Replaces the map; duplicate references make Dictionary.Add throw.
	/// </summary>
	public static void AddFromList(ExpertLevelInfo[] list) {
		entries = new Dictionary<string, ExpertLevelInfo>();

		foreach(var ent in list) {
			entries.Add(ent.Reference, ent);
		}
	}
}
