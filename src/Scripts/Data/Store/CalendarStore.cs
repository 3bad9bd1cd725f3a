/*
 * Caches Calendar records from the reference data by Reference, loaded once after
 * ReferenceDataStore, and picks the calendar for a given time. GetCalendarForTime looks for the
 * calendar dated at the month start of the given time and falls back to a default calendar whose
 * Date is left at default(DateTime).
 */
using System;
using UnityEngine;
using System.Collections.Generic;

using Model;

public static class CalendarStore {
	private static Dictionary<string, Calendar> entries;
	private static bool loaded = false;

	public static void Unload(){
		loaded = false;
	}

	/// <summary>
	/// A forced load rebuilds this map even after Clear has emptied it.
	/// </summary>
	public static void Load(bool force = false){
		if(loaded && !force){
			return;
		}

		ReferenceDataStore.Load(force);

		AddFromList(ReferenceDataStore.RefData.Calendar.All());

		loaded = true;
	}

	public static Calendar Get(string reference){
		if(reference == null) {
			return null;
		}
		Calendar result;
		entries.TryGetValue(reference, out result);
		return result;
	}

	public static Calendar Find(System.Predicate<Calendar> predicate){
		foreach(Calendar value in entries.Values){
			if(predicate(value)){
				return value;
			}
		}
		return null;
	}

	public static List<Calendar> All(System.Predicate<Calendar> predicate = null) {
		if (predicate == null) {
			return new List<Calendar>(entries.Values);
		}

		var tmp = new List<Calendar>();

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

	public static void AddFromList(Calendar[] list) {
		entries = new Dictionary<string, Calendar>();

		foreach(var ent in list) {
			entries.Add(ent.Reference, ent);
		}
	}
	/// <summary>
	/// Empties the map without resetting the loaded flag, so only Load(true) refills it.
	/// </summary>
	public static void Clear() {
		entries = new Dictionary<string, Calendar>();
	}

	public static Calendar GetCalendarForTime(DateTime date) {
		// Compares Date for exact equality with date.StartOfMonth(); if neither that calendar nor
		// the default one exists, the result is null.
		Calendar cal = CalendarStore.Find(cal1 => cal1.Date == date.StartOfMonth());
		if (cal == null) {
			// If no calendar for this month exists, we use default calendar.
			return CalendarStore.GetDefaultCalendar();
		} else {
			return cal;
		}
	}

	private static Calendar GetDefaultCalendar() {
		return CalendarStore.Find(cal => cal.Date == default(DateTime));
	}
}
