/*
 * Keeps per-player state for a goal placement: whether the user was introduced to it and when it
 * was last refreshed. The state is persisted as PlayerData under the placement's reference plus
 * "_pool". GetPlayerDataFor reads each placement's record once and caches it in a static registry,
 * so later calls share one instance until ClearCache empties the registry. Each applicator sets
 * its value and writes at once.
 */
using System;
using System.Collections.Generic;

using UkenServices.LitJson;

namespace Model
{
    [SQLiteModelNameAttribute("player_goal_pool")]
    public sealed class PlayerGoalPlacement : PlayerData
    {
        /// <summary>
        /// Keyed by the bare placement reference, while the stored record uses the suffixed key.
        /// </summary>
        private static Dictionary<string, PlayerGoalPlacement> poolRegistry = new Dictionary<string, PlayerGoalPlacement>();

        private const string GOALPOOL_DATABASE_SUFFIX = "_pool";

        [JsonAlias("introduced", false)]
        public bool IntroducedToUser { get; private set; }
        [JsonAlias("last_refresh_date", false)]
        public DateTime LastRefreshDate { get; private set; }

        // Constructors
        public PlayerGoalPlacement() { }
        private PlayerGoalPlacement(GoalPlacement poolModel) : base(GetPlayerDataReferenceFor(poolModel)) { }

        // Methods
        public static PlayerGoalPlacement GetPlayerDataFor(GoalPlacement placementModel)
        {
            var reference = placementModel.Reference;
            if (!poolRegistry.ContainsKey(reference))
            {
                // Read is given the suffixed key and a fresh instance built with that same key.
                poolRegistry[reference] = PlayerData.Read(GetPlayerDataReferenceFor(placementModel), new PlayerGoalPlacement(placementModel));
            }
            return poolRegistry[reference];
        }

        public static void ClearCache()
        {
            poolRegistry.Clear();
        }

        // Applicators
        public void RecordGoalIntroducedToUser() { IntroducedToUser = true; Write(); }
        public void SetLastRefreshDate(DateTime time) { LastRefreshDate = time; Write(); }

        // Convenience
        private static string GetPlayerDataReferenceFor(GoalPlacement poolModel)
        {
            return poolModel.Reference + GOALPOOL_DATABASE_SUFFIX;
        }
    }
}
