/*
 * Caches the EquippableItem records from the reference data by Reference and lists the items to
 * show for an equipment slot. Load fills the map once after ReferenceDataStore is loaded;
 * AllForSlot combines these records with the player's quantities from PlayerItemStore and the
 * current SystemTime.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

using Model;

public static class EquippableItemStore {
	private static Dictionary<string, EquippableItem> entries;
	private static bool loaded = false;

	public static void Unload(){
		loaded = false;
	}

	public static void Load(bool force = false){
		if(loaded && !force){
			return;
		}

		ReferenceDataStore.Load(force);

		AddFromList(ReferenceDataStore.RefData.EquippableItem.All());

		loaded = true;
	}

	public static EquippableItem Get(string reference){
		if(reference == null) {
			return null;
		}
		EquippableItem result;
		entries.TryGetValue(reference, out result);
		return result;
	}

	public static EquippableItem Find(System.Predicate<EquippableItem> predicate){
		foreach(EquippableItem value in entries.Values){
			if(predicate(value)){
				return value;
			}
		}
		return null;
	}

	public static List<EquippableItem> All(System.Predicate<EquippableItem> predicate = null) {
		if (predicate == null) {
			return new List<EquippableItem>(entries.Values);
		}

		var tmp = new List<EquippableItem>();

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

	public static void AddFromList(EquippableItem[] list) {
		entries = new Dictionary<string, EquippableItem>();

		foreach(var ent in list) {
			entries.Add(ent.Reference, ent);
		}
	}

	/// <summary>
	/// Keeps the slot's items that are past MinDisplayDate or already owned. OrderBy puts owned
	/// items first because false sorts before true, then ThenBy puts purchasable before
	/// unpurchasable. An owned item, an unowned purchasable one and an unowned unpurchasable one
	/// come out in that order.
	/// </summary>
	public static List<EquippableItem> AllForSlot(EquippableItem.Slots slot) {
		return entries.Values
			.Where(item => item.Slot == slot && (item.MinDisplayDate < SystemTime.Now || PlayerItemStore.GetQuantity(item.Reference) > 0))
			.OrderBy(item => PlayerItemStore.GetQuantity(item.Reference) < 1)
			.ThenBy(item => !item.IsPurchasable())
			.ToList();
	}
}
