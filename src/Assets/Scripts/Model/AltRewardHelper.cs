namespace Model
{
	// A reward the player cannot take (a cosmetic item they already own) gives way to its alternate reward.
	public static class AltRewardHelper
	{
		public static bool RewardIsAcceptable(ItemAmountWithData reward)
		{
			return reward.Item.Type != Item.Types.Cosmetic || PlayerItemStore.GetQuantity(reward.ItemReference) <= 0;
		}

		public static ItemAmountWithData ReplacedWithAltIfNeeded(ItemAmountWithData reward)
		{
			if (RewardIsAcceptable(reward))
			{
				return reward;
			}
			AlternateReward alternate = reward.AlternateReward;
			return alternate == null ? reward : alternate.Alternate;
		}
	}
}
