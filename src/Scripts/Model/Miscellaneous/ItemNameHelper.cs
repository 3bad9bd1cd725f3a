/*
 * Maps an item type to its translated display name for the three types it knows; any other type
 * yields an empty string.
 */
using Model;

public static class ItemNameHelper {

	public static string GetItemTypeName(Model.Item.Types type) {

		switch (type) {
			case Model.Item.Types.PowerUp:
				return TranslationStore.Get("item.lifeline");
			case Model.Item.Types.Expert:
				return TranslationStore.Get("item.expert");
			case Model.Item.Types.GiftBox:
              return TranslationStore.Get("item.gift_box");
			default:
				return string.Empty;
		}
	}
}
