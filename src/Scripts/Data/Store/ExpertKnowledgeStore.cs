/*
 * Caches the ExpertKnowledge records from the reference data in a static map keyed by Reference,
 * filled once by Load after ReferenceDataStore is loaded and skipped on later calls unless forced.
 * Lookups need the map filled first.
 */
using UnityEngine;
using System.Collections.Generic;

using Model;

public static class ExpertKnowledgeStore {
	private static Dictionary<string, ExpertKnowledge> entries;
	private static bool loaded = false;

	/// <summary>
	/// Only clears the flag; the old map stays until Load rebuilds it.
	/// </summary>
	public static void Unload(){
		loaded = false;
	}

	public static void Load(bool force = false){
		if(loaded && !force){
			return;
		}

		ReferenceDataStore.Load(force);

		AddFromList(ReferenceDataStore.RefData.ExpertKnowledge.All());

		loaded = true;
	}

	/// <summary>
	/// A null or unknown reference both give null.
	/// </summary>
	public static ExpertKnowledge Get(string reference){
		if(reference == null) {
			return null;
		}
		ExpertKnowledge result;
		entries.TryGetValue(reference, out result);
		return result;
	}

	public static ExpertKnowledge Find(System.Predicate<ExpertKnowledge> predicate){
		foreach(ExpertKnowledge value in entries.Values){
			if(predicate(value)){
				return value;
			}
		}
		return null;
	}

	public static List<ExpertKnowledge> All(System.Predicate<ExpertKnowledge> predicate = null) {
		if (predicate == null) {
			return new List<ExpertKnowledge>(entries.Values);
		}

		var tmp = new List<ExpertKnowledge>();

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
	/// Replaces the map; two records with the same Reference make Dictionary.Add throw.
	/// </summary>
	public static void AddFromList(ExpertKnowledge[] list) {
		entries = new Dictionary<string, ExpertKnowledge>();

		foreach(var ent in list) {
			entries.Add(ent.Reference, ent);
		}
	}
}
