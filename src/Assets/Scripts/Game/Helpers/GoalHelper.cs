/*
 * Holds goal switches: whether goal timers run per slot, read from a setting, and whether the core
 * goals panel should show on entering the lobby. That decision refreshes the core goal schedulers
 * first, then looks for placements not yet introduced or for unseen progress.
 */
using System.Linq;
using Model;

namespace Utilities
{
    public static class GoalHelper
    {
        public static bool IndependentTimers
        {
            get { return SettingsStore.GetBool("goals.bound_to_each_slot"); }
        }
    }

    public static class GoalPlacementHelper
    {
        public static bool UpdateAndDetermineIfShouldShowCoreGoalsOnLobbyEnter(User user, PlayerStats playerGameStats)
        {
            if (!FeatureManager.Introduced("goals") || !FeatureManager.IsAvailable("goals"))
            {
                return false;
            }

            // All returns true on an empty sequence, so having no active goals also hides the
            // panel.
            if (PlayerGoalStore.AllActive.All(goal => goal.RewardClaimed))
            {
                // All goals have been completed and claimed
                return false;
            }

            if (IsSuppressedBecauseOfRollover())
            {
                return false;
            }

            // Schedulers are updated before the check below, so it reads current placement data.
            foreach (var scheduler in GoalPlacementSchedulerStore.CoreSchedulers)
            {
                scheduler.UpdateIfNecessary(user, playerGameStats);
            }

            // Shows if any active core placement hasn't been introduced yet or any of its goals
            // has progress the player hasn't seen.
            return GoalPlacementStore.AllActiveCore.Any(gp => !gp.CurrentPlayerData.IntroducedToUser || 
                                                               gp.AssociatedPlayerGoals.WhereActiveUnseenProgress.IsNotEmpty());
        }
        
        /// <summary>
        /// While valid season rollover data exists, goals stay hidden on lobby entry.
        /// </summary>
        private static bool IsSuppressedBecauseOfRollover()
        {
            var seasonRolloverData = LeaguesHelper.SeasonRolloverData();
            return seasonRolloverData != null && seasonRolloverData.IsValid;
        }
    }
}
