/*
 * Caches the CalendarDay records from the reference data in a static map keyed by Reference,
 * loaded once through Load after ReferenceDataStore is loaded, and served by key, by predicate or
 * as a list. Until Load or AddFromList runs, the map is null.
 */
using UnityEngine;
using System.Collections.Generic;

using Model;

public static class CalendarDayStore {
	private static Dictionary<string, CalendarDay> entries;
	private static bool loaded = false;

	/// <summary>
	/// Only clears the flag; the map stays readable until the next Load replaces it.
	/// </summary>
	public static void Unload(){
		loaded = false;
	}

	public static void Load(bool force = false){
		if(loaded && !force){
			return;
		}

		ReferenceDataStore.Load(force);

		AddFromList(ReferenceDataStore.RefData.CalendarDay.All());

		loaded = true;
	}

	public static CalendarDay Get(string reference){
		if(reference == null) {
			return null;
		}
		CalendarDay result;
		entries.TryGetValue(reference, out result);
		return result;
	}

	public static CalendarDay Find(System.Predicate<CalendarDay> predicate){
		foreach(CalendarDay value in entries.Values){
			if(predicate(value)){
				return value;
			}
		}
		return null;
	}

	public static List<CalendarDay> All(System.Predicate<CalendarDay> predicate = null) {
		if (predicate == null) {
			return new List<CalendarDay>(entries.Values);
		}

		var tmp = new List<CalendarDay>();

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

	public static void AddFromList(CalendarDay[] list) {
		entries = new Dictionary<string, CalendarDay>();

		foreach(var ent in list) {
			entries.Add(ent.Reference, ent);
		}
	}
	/// <summary>
	/// Empties the map but leaves the loaded flag set, so a plain Load will not refill it;
	/// Load(true) will.
	/// </summary>
	public static void Clear() {
		entries = new Dictionary<string, CalendarDay>();
	}
}
