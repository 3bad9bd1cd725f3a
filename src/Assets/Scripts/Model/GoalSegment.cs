/*
 * Groups goal collections with segment criteria, a priority and an enabled flag read from JSON
 * keys; AllAssociatedGoals flattens every collection into one list.
 */
using System.Collections.Generic;
using VelrilixServices.LitJson;

namespace Model
{
    public class GoalSegment
    {
        [JsonAlias("segment_criteria")]
        public readonly SegmentCriteria[] SegmentCriteria;
        [JsonAlias("goals")]
        public readonly GoalCollection[] Goals;
        [JsonAlias("priority")]
        public readonly int Priority;
        [JsonAlias("enabled")]
        public readonly bool Enabled;

        public GoalSegment() { }

        public GoalSegment(SegmentCriteria[] segmentCriteria, GoalCollection[] goals, int priority, bool enabled)
        {
            SegmentCriteria = segmentCriteria;
            Goals = goals;
            Priority = priority;
            Enabled = enabled;
        }

        /// <summary>
        /// Builds a new list on each read and appends each collection's resolved goals in order,
        /// keeping duplicates; a null Goals array yields an empty list.
        /// </summary>
        [JsonIgnore]
        public IEnumerable<Goal> AllAssociatedGoals
        {
            get
            {
                var goals = new List<Goal>();

                if (Goals != null)
                {
                    foreach (var collection in Goals)
                    {
                        goals.AddRange(collection.Goals);
                    }
                }

                return goals;
            }
        }
    }
}
