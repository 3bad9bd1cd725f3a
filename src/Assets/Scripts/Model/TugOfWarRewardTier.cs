using VelrilixServices.LitJson;

namespace Model {
    ///<summary>
    ///A grouping of rewards for a several contiguous tiers on the tower of power.
    ///</summary>
    public class TugOfWarRewardTier {
        ///<summary>
        ///The maximum rank that this reward applies need to.
        ///</summary>
        [JsonAlias("max_rank")]
        public readonly int MaxRank;
        ///<summary>
        ///The reward that the team with the rank of A receives.
        ///</summary>
        [JsonAlias("team_a_reward")]
        public readonly ItemAmountWithData TeamAReward;
        ///<summary>
        ///The reward that every player receives upon winning a match.
        ///</summary>
        [JsonAlias("reward")]
        public readonly ItemAmountWithData Reward;
        ///<summary>
        ///The reward that the team with the rank of B receives.
        ///</summary>
        [JsonAlias("team_b_reward")]
        public readonly ItemAmountWithData TeamBReward;
        ///<summary>
        ///The type of asset to render for this reward.
        ///</summary>
        [JsonAlias("icon_type")]
        public readonly string IconType;

        /// <summary>
        /// Leaves every field at its default: MaxRank is 0, and the three rewards and IconType are
        /// null.
        /// </summary>
        public TugOfWarRewardTier() {}

        /// <summary>
        /// Parameter order is team A reward, shared reward, team B reward. All three have the same
        /// type, so swapped arguments still compile and silently swap the rewards.
        /// </summary>
        public TugOfWarRewardTier(
            int maxRank,
            ItemAmountWithData teamAReward,
            ItemAmountWithData reward,
            ItemAmountWithData teamBReward,
            string iconType
        ) {
            this.MaxRank 	   = maxRank;
            this.TeamAReward = teamAReward;
            this.Reward 	   = reward;
            this.TeamBReward = teamBReward;
            this.IconType    = iconType;
        }
    }
}
