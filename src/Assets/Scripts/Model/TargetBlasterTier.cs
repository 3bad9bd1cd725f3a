/*
 * Holds one target-blaster tier read from JSON: the target to reach, the reward for reaching it,
 * and a save cost, none of which can change after construction.
 */
using VelrilixServices.LitJson;

namespace Model
{
	public class TargetBlasterTier
	{
		[JsonAlias("target")]
		public readonly int Target;

		[JsonAlias("reward")]
		public readonly ItemAmountWithData Reward;

		[JsonAlias("save_cost")]
		public readonly int SaveCost;

		public TargetBlasterTier()
		{
		}

		public TargetBlasterTier(int target, ItemAmountWithData reward, int saveCost)
		{
			Target = target;
			Reward = reward;
			SaveCost = saveCost;
		}
	}
}
