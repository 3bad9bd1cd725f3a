/*
 * Tracks the player's progress, activity, completion and claim state for one meta goal as a
 * persisted PlayerData record, and looks up the MetaGoal definition by the record's own reference.
 * Reset clears that state and writes it, optionally keeping the activation count. ClaimReward
 * grants the goal's reward inside a transaction.
 */
using System;
using System.Collections.Generic;

using UkenServices.LitJson;

namespace Model
{
    [SQLiteModelNameAttribute("player_meta_goal")]
    public class PlayerMetaGoal : PlayerData
    {
        [JsonIgnore]
        private List<ItemAmountWithData> rewards;

        // Constructors
        public PlayerMetaGoal() { }
        public PlayerMetaGoal(string reference, int progress = 0) : base(reference)
        {
            this.Progress = progress;
            this.Complete = false;
            this.IsActive = false;
        }

        // Model Fields
        [JsonAlias("quantity", false)]
        public int Progress { get; set; }
        [JsonAlias("claimed", false)]
        public bool Claimed { get; set; }
        [JsonAlias("completed", false)]
        public bool Complete { get; set; }
        [JsonAlias("active", false)]
        public bool IsActive { get; set; }
        [JsonAlias("num_activations", false)]
        public int NumActivations { get; set; }

        [JsonIgnore]
        public MetaGoal MetaGoal { get { return MetaGoalStore.Get(Reference); } }
        [JsonIgnore]
        public string StageReference { get { return StageStore.GetMaxUnlockedStage(Millionaire.Instance.User.Level).Reference; } }
        
        // methods
        public GrantedRewards ClaimReward(User user)
        {
            GrantedRewards g = null;
            // Returns null without granting anything when the reward is already claimed or the
            // goal is not yet complete.
            if (Claimed || !Complete)
            {
                return g;
            }
            // The grant and the write happen in one transaction, which is committed only after
            // both.
            using (var transaction = new Transaction())
            {
                TransactionData reward = new TransactionData("meta_goal_reward_receive", Reference, null);

                g = user.Grant(MetaGoal.Reward, reward);

                Write();
                transaction.Commit();
            }

            return g;
        }

        public void Reset(bool resetNumActivations)
        {
            Progress = 0;
            IsActive = false;
            Complete = false;
            Claimed = false;
            // With false, NumActivations survives the reset, so the count carries across cycles.
            if (resetNumActivations)
            {
                NumActivations = 0;
            }
            Write();
        }
    }
}
