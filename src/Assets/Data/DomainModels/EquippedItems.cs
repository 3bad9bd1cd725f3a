/*
 * Keeps the player's equipped item per slot and the set of newly received equippable items, both
 * persisted through PlayerData, plus an in-memory list of items awaiting a pop-up. Load must run
 * before any other member, because every method reads the static collections it creates. Equipping
 * or unequipping writes the slot map straight away and then fires EventKeys.ItemEquipped.
 * Recording a new item adds it to the persisted new set and the pop-up list and fires
 * EventKeys.NewEquippapleItemRecieved.
 */
using System;
using System.Collections.Generic;
using Model;

namespace Model
{
	public static class EquippedItems
	{
		public static bool Loaded { get; private set; }
		
		/// <summary>
		/// Keyed by EquippableItem.GetSlotReference(slot); the value is an item reference, or an
		/// empty string when the slot was unequipped.
		/// </summary>
		static PlayerDataDictionary<string, string> equippedItemsBySlot;
		static PlayerDataStringCollection newEquippableItems;

		/// <summary>
		/// Built fresh on each Load and only appended to in this class, so entries recorded before
		/// a reload are dropped.
		/// </summary>
		public static List<string> ItemsToShowPopUpFor { get; private set; }

		public static void Load(bool force = false)
		{
			if (Loaded && !force)
			{
				return;
			}
			// SettingsStore is loaded before the player data is read.
			SettingsStore.Load();
			equippedItemsBySlot = PlayerData.Read<PlayerDataDictionary<string, string>>("equipped_items", new PlayerDataDictionary<string, string>("equipped_items"));
			newEquippableItems = new PlayerDataStringCollection("new_equippable_items", -1);
			ItemsToShowPopUpFor = new List<string>();
			Loaded = true;
		}

		public static void Unload()
		{
			equippedItemsBySlot = null;
			newEquippableItems = null;
			Loaded = false;
		}

		static List<EquippableItem> NewEquippableItems
		{
			// Resolves each stored reference through EquippableItemStore.Get; the counts below
			// skip references that come back null.
			get { return newEquippableItems.AsList().Map(EquippableItemStore.Get); }
		}

		public static int GetNewItemCount()
		{
			return NewEquippableItems.CountWhere(item => item != null);
		}

		public static int GetNewItemCountForSlot(EquippableItem.Slots slot)
		{
			return NewEquippableItems.CountWhere(item => item != null && item.Slot == slot);
		}
		
		public static void RecordNewItem(string itemReference)
		{
			newEquippableItems.Add(itemReference);
			ItemsToShowPopUpFor.Add(itemReference);
			EventManager.Trigger<string>(EventKeys.NewEquippapleItemRecieved, itemReference);
		}

		public static void RecordNewItemSeen(string itemReference)
		{
			newEquippableItems.Remove(itemReference);
		}

		public static void RecordNewItemSeen(EquippableItem.Slots slot)
		{
			// FindAll returns a separate list, so removing entries from the new set inside the
			// loop does not change what is being iterated.
			foreach(var item in NewEquippableItems.FindAll(item => item != null && item.Slot == slot))
			{
				RecordNewItemSeen(item.Reference);
			}
		}

		public static bool IsItemNew(string itemReference)
		{
			return !string.IsNullOrEmpty(itemReference) && newEquippableItems.Contains(itemReference);
		}
		
		public static void EquipItem(EquippableItem item)
		{
			EquipItem(item.Slot, item.Reference);
			EventManager.Trigger<EquippableItem>(EventKeys.ItemEquipped, item);
		}

		public static void UnEquipSlot(EquippableItem.Slots slot)
		{
			EquipItem(slot, string.Empty);
			// Listeners receive a placeholder item with an empty reference and only the slot set,
			// so they can tell which slot was cleared.
			EventManager.Trigger<EquippableItem>(EventKeys.ItemEquipped, new EquippableItem(string.Empty, slot, 0, 0, 0.0f, 0, null, default(DateTime)));
		}

		public static string GetEquippedItemRef(EquippableItem.Slots slot)
		{
			string equippedItemKey;
			equippedItemsBySlot.TryGetValue(EquippableItem.GetSlotReference(slot), out equippedItemKey);
			// A slot that was never set yields an empty string, the same value an unequipped slot
			// holds.
			return equippedItemKey ?? string.Empty;
		}

		static void EquipItem(EquippableItem.Slots slot, string itemReference)
		{
			equippedItemsBySlot[EquippableItem.GetSlotReference(slot)] = itemReference;
			// Every equip or unequip writes the whole map immediately.
			equippedItemsBySlot.Write();
		}
	}
}
