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

		// The rules for showing the prompt, loaded and unloaded with the player data. While loaded, a listener kept
		// across scenes hears the events that may qualify the player (a payout tier at the game's end, a stage
		// unlock, a new highest tier, a goal complete, a level milestone, a gift box reward of a rarity). When the
		// A/B test is on, the player is at the minimum level, the prompt has appeared fewer times than its limit and
		// not within the minimum period, and the event meets its setting, it triggers RatingPromptQualified.
		public static class RatingPromptRuleSet
		{
			private static EventListeningBehaviour listener;

			public static void Load()
			{
				if (!listener)
				{
					listener = new UnityEngine.GameObject("RatingPromptRuleSet").AddComponent<EventListeningBehaviour>();
				}
				listener.Listen(EventKeys.OnGameOver, (ResultsData results) => QualifyIf(results.NumberOfQuestionsAnsweredCorrectly >= SettingsStore.GetInt(Model.Settings.RATING_PROMPT_TIER_THRESHOLD), new ThresholdTierTrigger()));
				listener.Listen(EventKeys.NewStageUnlocked, (Model.Stage stage) => QualifyIf(true, new StageUnlockTrigger()));
				listener.Listen(EventKeys.HighestTierUpdate, (int tierIndex) => QualifyIf(true, new HighestTierTrigger()));
				listener.Listen(EventKeys.GoalComplete, (PlayerGoalHelper.ApplyProgressResult result) => QualifyIf(true, new GoalCompleteTrigger()));
				listener.Listen(EventKeys.LevelUp, (int level) => QualifyIf(level % SettingsStore.GetInt(Model.Settings.RATING_PROMPT_LEVEL_MILESTONE) == 0, new LevelMilestoneTrigger()));
				listener.Listen(EventKeys.GiftBoxCollectRewards, (GrantedRewards rewards) => QualifyIf(rewards.AllItemsGranted.AsItemAmountsList().Exists(amount => (int)amount.Item.Rarity >= SettingsStore.GetInt(Model.Settings.RATING_PROMPT_GIFTBOX_REWARD_RARITY_THRESHOLD)), new GiftBoxRewardRarityTrigger()));
				listener.DontDestroyOnLoad();
			}

			public static void Unload()
			{
				if (listener)
				{
					listener.IgnoreAllEvents();
				}
			}

			private static void QualifyIf(bool eventMeetsItsSetting, RatingPromptTrigger trigger)
			{
				if (eventMeetsItsSetting && ABTests.IsActive("rating_prompt")
					&& Millionaire.Instance.User.Level >= SettingsStore.GetInt(Model.Settings.RATING_PROMPT_MIN_LEVEL)
					&& RatingPromptTracker.RatingPromptAppearanceCount < SettingsStore.GetInt(Model.Settings.RATING_PROMPT_APPEARANCE_LIMIT)
					&& (SystemTime.Now - RatingPromptTracker.LastAppearanceTime).TotalHours >= SettingsStore.GetFloat(Model.Settings.RATING_PROMPT_MIN_APPEAR_PERIOD_HOURS))
				{
					EventManager.Trigger(EventKeys.RatingPromptQualified, trigger);
				}
			}
		}
	}
}
