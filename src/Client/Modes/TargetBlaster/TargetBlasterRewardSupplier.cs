/*
 * Grants only XP at game end. The base amount comes from the highest unlocked stage rather than
 * the event stage. The event stage and that amount are then passed on to add any flash event bonus
 * XP.
 */
using Model;

namespace Game
{
	public class TargetBlasterRewardSupplier : IRewardSupplier
	{
		Stage targetBlasterStage;
		Stage highestUnlockedStage;

		public TargetBlasterRewardSupplier(Stage targetBlasterStage, Stage highestUnlockedStage)
		{
			this.targetBlasterStage = targetBlasterStage;
			this.highestUnlockedStage = highestUnlockedStage;
		}

		public RewardSupplierOutput GetGameEndRewards(Logic logic)
		{
			var rewards = new Rewards();

			AddXpRewards(rewards);

			return new RewardSupplierOutput(rewards, null);
		}

		void AddXpRewards(Rewards rewards)
		{
			int xpReward = highestUnlockedStage.XpReward;
			rewards.Amounts.BaseItemAmounts.Add(new ItemAmountWithData("xp", xpReward));
			FlashEventRewardHelper.AddBonusXpFromFlashEvent(rewards, targetBlasterStage, xpReward);
		}
	}
}
