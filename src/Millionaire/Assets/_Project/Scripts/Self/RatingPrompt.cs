namespace Utilities
{
	public static class RatingPrompt
	{
		// What qualified the player for the rating prompt (EventKeys.RatingPromptQualified); the logger names the kind.
		public abstract class RatingPromptTrigger { }

		public class ThresholdTierTrigger : RatingPromptTrigger { }

		public class StageUnlockTrigger : RatingPromptTrigger { }

		public class HighestTierTrigger : RatingPromptTrigger { }

		public class GoalCompleteTrigger : RatingPromptTrigger { }

		public class LevelMilestoneTrigger : RatingPromptTrigger { }

		public class GiftBoxRewardRarityTrigger : RatingPromptTrigger { }

		// The RatingPromptShow console command's.
		public class DebugTrigger : RatingPromptTrigger { }

		// The rules for showing the prompt, loaded and unloaded with the player data. No code of the game
		// evaluates them: only the RatingPromptShow console command qualifies the player (with a DebugTrigger),
		// so there is nothing to load.
		public static class RatingPromptRuleSet
		{
			public static void Load() { }

			public static void Unload() { }
		}
	}
}
