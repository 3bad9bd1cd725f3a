/*
 * Describes one reward tier of a shop event, filled from JSON through the JsonAlias keys: a
 * reference, its index, the reward item, a cost and a scale cost, and the quantity available. Only
 * Reward has a setter; the other fields are readonly.
 */
using VelrilixServices.LitJson;
using UnityEngine.Assertions;

namespace Model {
	public class ShopEventRewardTier {
		[JsonAlias("reference", false)]
		public readonly string Reference;

		[JsonAlias("index", false)]
		public readonly int Index;

		[JsonAlias("reward", false)]
		public ItemAmountWithData Reward { get; set; }

		[JsonAlias("cost", false)]
		public readonly int Cost;

		[JsonAlias("scale_cost", false)]
		public readonly int ScaleCost;

		[JsonAlias("quantity_available", false)]
		public readonly int QuantityAvailable;

		public ShopEventRewardTier() {
		}

		public ShopEventRewardTier(string reference, int index, ItemAmountWithData reward, int cost, int scaleCost, int quantityAvailable) {
			this.Reference = reference;
			this.Index = index;
			this.Reward = reward;
			this.Cost = cost;
			this.ScaleCost = scaleCost;
			this.QuantityAvailable = quantityAvailable;
		}
	}
}
