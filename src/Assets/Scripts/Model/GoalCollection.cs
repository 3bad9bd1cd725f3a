/*
 * Holds goal references from JSON and resolves them through GoalStore on each read of Goals,
 * building a new array in the listed order.
 */
using System.Linq;
using VelrilixServices.LitJson;

namespace Model
{
    public class GoalCollection
    {
        [JsonAlias("goals")]
        public readonly string[] GoalsReference;

        public GoalCollection() { }

        public GoalCollection(string[] goalsReference)
        {
            GoalsReference = goalsReference;
        }

        [JsonIgnore]
        public Goal[] Goals
        {
            get { return GoalsReference.AsList().Map<string, Goal>(GoalStore.Get).ToArray(); }
        }
    }
}
