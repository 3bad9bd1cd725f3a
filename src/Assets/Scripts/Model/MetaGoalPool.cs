/*
 * Goal pool settings read from JSON: the pool reference, whether its goals run in order and
 * whether the pool can reset.
 */
using System.Runtime.Serialization.Formatters;
using VelrilixServices.LitJson;

namespace Model
{
    public class MetaGoalPool
    {
        public MetaGoalPool()
        {
            Reference = null;
            IsOrdered = false;
            CanReset = false;
        }

        public MetaGoalPool(
            string reference,
            bool isOrdered,
            bool canReset
        )
        {
            Reference = reference;
            IsOrdered = isOrdered;
            CanReset = canReset;
        }

        [JsonAlias("reference", false)]
        public readonly string Reference;

        [JsonAlias("is_ordered", false)]
        public readonly bool IsOrdered;

        [JsonAlias("can_reset", false)]
        public readonly bool CanReset;

        /// <summary>
        /// Takes nothing from the pool itself, so it is the same for every pool. It is true when
        /// either roll-over setting in SettingsStore is 0 or more; only negative values in both
        /// turn the limit off.
        /// </summary>
        public bool HasTimeLimit
        {
            get
            {
                return SettingsStore.GetInt("goals.roll_over_day") >= 0 ||
                       SettingsStore.GetInt("goals.roll_over_hour") >= 0;
            }
        }
    }
}
