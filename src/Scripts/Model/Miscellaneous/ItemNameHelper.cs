using Model;

public static class ItemNameHelper {

	public static string GetItemTypeName(Model.Item.Types type) {

		switch (type) {
			case Model.Item.Types.PowerUp:
				return (string)TranslationStore.Get("item.lifeline");
			case Model.Item.Types.Expert:
				return (string)TranslationStore.Get("item.expert");
			case Model.Item.Types.GiftBox:
              return (string)TranslationStore.Get("item.gift_box");
			default:
				return string.Empty;
		}
	}
}
