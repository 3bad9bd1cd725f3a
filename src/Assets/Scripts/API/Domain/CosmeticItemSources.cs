/*
 * Records which source granted each cosmetic item and uses that record to pick a cosmetic reward
 * that belongs to a given source. Load must run first to create the persisted collection.
 */
namespace Model
{
    public static class CosmeticItemSources
	{
		public static bool Loaded { get; private set; }
		
		static PlayerDataRollingKVPCollection<string> sourcesByItem;

		public static void Load(bool force = false)
		{
			if (Loaded && !force)
			{
				return;
			}
			sourcesByItem = new PlayerDataRollingKVPCollection<string>("cosmetic_item_sources");
			Loaded = true;
		}

		public static void Unload()
		{
			sourcesByItem = null;
			Loaded = false;
		}

		public static void RememberSource(GrantedItems grantedItems, string source)
		{
			foreach (var cosmeticItem in grantedItems.GetCosmeticItems())
			{
				SetSource(cosmeticItem, source);
			}
		}

		public static void SetSource(string itemReference, string source)
		{
			sourcesByItem.Add(itemReference, source);
		}
		
		public static bool IsItemFromSource(string itemReference, string source)
		{
			// The item counts as coming from the source only if the value stored for it equals the
			// source string.
			return sourcesByItem.GetValue(itemReference) == source;
		}

		public static ItemAmount GrantedItemFromSource(ItemAmountWithData reward, string source)
		{
			var previousItemRef = reward.ItemReference;

			// Keeps swapping the reward for its alternate until the item is not cosmetic or is
			// recorded as coming from this source. Example: cosmetic A not from "shop" becomes B;
			// if B is from "shop" the loop ends with B. If the alternate keeps the same reference,
			// the break ends the loop and that reward is returned.
			while (reward.Item.Type == Item.Types.Cosmetic && !IsItemFromSource(reward.ItemReference, source))
			{
				reward = reward.ReplacedByAltIfNeeded();
				if(previousItemRef == reward.ItemReference){
					break;
				}
				previousItemRef = reward.ItemReference;
			}

			return reward.ItemAmount;
		}
	}
}
