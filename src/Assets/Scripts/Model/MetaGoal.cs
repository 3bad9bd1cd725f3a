/*
 * A goal entry within a goal pool, read from JSON. It holds its reference, the pool it belongs to
 * and the reward it grants. It also holds the amount needed to complete it, how many times it can
 * be activated and its position in the pool's order.
 */
using System.Runtime.Remoting.Messaging;
using VelrilixServices.LitJson;

namespace Model
{
    public class MetaGoal
    {
        /// <summary>
        /// MaxActivations and Order are not assigned here and stay 0.
        /// </summary>
        public MetaGoal()
        {
            Reference = null;
            GoalPoolReference = null;
            Reward = null;
            GoalRequirement = 0;
        }

        public MetaGoal(
            string reference,
            string goalPoolReference,
            ItemAmountWithData reward,
            int goalRequirement,
            int maxActivations,
            int order
        )
        {
            Reference = reference;
            GoalPoolReference = goalPoolReference;
            Reward = reward;
            GoalRequirement = goalRequirement;
            MaxActivations = maxActivations;
            Order = order;
        }

        [JsonAlias("reference", false)]
        public readonly string Reference;

        [JsonAlias("goal_pool_reference", false)]
        public readonly string GoalPoolReference;

        [JsonAlias("reward", false)]
        public readonly ItemAmountWithData Reward;

        [JsonAlias("goal_requirement", false)]
        public readonly int GoalRequirement;

        [JsonAlias("max_activations", false)]
        public readonly int MaxActivations;

        [JsonAlias("order", false)]
        public readonly int Order;
    }
}
