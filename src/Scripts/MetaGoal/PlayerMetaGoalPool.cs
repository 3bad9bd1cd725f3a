/*
 * Holds the player's state for a meta goal pool as a PlayerData record: whether it is active, when
 * it expires and its leftover points. The pool definition is looked up by the same reference.
 */
using System;

using UkenServices.LitJson;

namespace Model
{
    [SQLiteModelNameAttribute("player_meta_goal_pool")]
    public class PlayerMetaGoalPool : PlayerData
    {
        [JsonAlias("expiration_time", false)]
        public DateTime ExpirationTime { get; set; }
        [JsonAlias("active", false)]
        public bool Active { get; set; }
        [JsonAlias("excess_points", false)]
        public int ExcessPoints { get; set; }
        
        [JsonIgnore]
        public MetaGoalPool MetaGoalPool { get { return MetaGoalPoolStore.Get(Reference); } }
        [JsonIgnore]
        public TimeSpan TimeRemaining
        {
            get
            {
                var t = ExpirationTime - SystemTime.Now;
                
                // Clamped at zero, so a pool that expired an hour ago reports TimeSpan.Zero rather
                // than minus one hour.
                t = t < TimeSpan.Zero ? TimeSpan.Zero : t;
                return t;
            }
        }

        // Constructors
        public PlayerMetaGoalPool() { }
        public PlayerMetaGoalPool(string reference) : base(reference) { }

        // methods
        public void ToggleActivation(bool activate)
        {
            // Only a switch from inactive to active takes a new expiry from the scheduler;
            // activating a pool that is already active keeps its expiry.
            if (!Active && activate)
            {
                var scheduler = GoalPlacementSchedulerStore.PlayerMetaGoalPlacementScheduler;
                ExpirationTime = scheduler.NextRefreshTime(SystemTime.Now);
            }

            Active = activate;
            Write();
        }

        public void SetExcessPoints(int excess)
        {
            ExcessPoints = excess;
            Write();
        }
    }
}
