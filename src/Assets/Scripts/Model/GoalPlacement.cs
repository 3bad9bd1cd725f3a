/*
 * Holds one goal placement's settings, read from JSON through the aliased readonly fields or set
 * by the full constructor, and answers questions about the player goals tied to it. Three helper
 * objects are created lazily and kept for the life of the instance, each holding a back-reference
 * to it. One reads the player goal store, one chooses segments and one filters and picks goals.
 * Picking runs in order: qualifying segments are grouped by priority, the first group that yields
 * any goal wins, then cooldown and optional category filters apply, and goals are drawn at random.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelrilixServices.LitJson;

namespace Model
{
    public class GoalPlacement
    {
        public const string DAILY = "daily";
        public const string WEEKLY = "weekly";
        public const string RETENTION = "retention";
        public const string AD_THEATRE = "ad_theatre";
        public const string AD_THEATRE_META = "ad_theatre_meta";

        [JsonAlias("reference")]
        public readonly string Reference;
        [JsonAlias("segments")]
        public readonly GoalSegment[] Segments;
        [JsonAlias("refresh_interval_hours")]
        public readonly int RefreshIntervalHours;
        [JsonAlias("max_goal_count")]
        public readonly int MaxGoalCount;
        [JsonAlias("max_goals_generated_per_refresh")]
        public readonly int MaxGoalsGeneratedPerRefresh;
        [JsonAlias("enabled")]
        public readonly bool Enabled;

        /// <summary>
        /// Lazily created on first use through the matching property, then reused, so each
        /// placement builds each helper at most once.
        /// </summary>
        private PlayerGoalAssociationLogic associatedPlayerGoalsModule;
        private SegmentLogic segmentLogicModule;
        private SelectionLogic selectionLogicModule;


        /// <summary>
        /// Leaves every readonly field at its default value.
        /// </summary>
        public GoalPlacement() { }

        public GoalPlacement(string reference, GoalSegment[] segments, int refreshIntervalHours, int maxGoalCount, int maxGoalsGeneratedPerRefresh, bool enabled)
        {
            Reference = reference;
            Segments = segments;
            RefreshIntervalHours = refreshIntervalHours;
            MaxGoalCount = maxGoalCount;
            MaxGoalsGeneratedPerRefresh = maxGoalsGeneratedPerRefresh;
            Enabled = enabled;
        }


        [JsonIgnore]
        public PlayerGoalPlacement CurrentPlayerData
        {
            // Looked up again on every read; the result is not cached on this instance.
            get { return PlayerGoalPlacement.GetPlayerDataFor(this); }
        }

        [JsonIgnore]
        public IPlayerGoalAssociation AssociatedPlayerGoals
        {
            get
            {
                if (associatedPlayerGoalsModule == null)
                {
                    associatedPlayerGoalsModule = new PlayerGoalAssociationLogic(this);
                }
                return associatedPlayerGoalsModule;
            }
        }

        [JsonIgnore]
        public bool HasActiveGoals
        {
            get { return AssociatedPlayerGoals.WhereActive.IsNotEmpty(); }
        }

        [JsonIgnore]
        public bool HasPlayerGoalWithUnseenProgress
        {
            get { return AssociatedPlayerGoals.WhereActiveUnseenProgress.IsNotEmpty(); }
        }

        [JsonIgnore]
        public TimeSpan TimeUntilAtLeastOnePlayerGoalExpires
        {
            get
            {
                // Read once into an array so the emptiness check and the Min work on the same
                // snapshot of the store.
                PlayerGoal[] goals = AssociatedPlayerGoals.WhereActive.ToArray();
                if (goals.IsEmpty())
                {
                    // Zero is returned when there are no active goals, the same value as a goal
                    // expiring at this very moment.
                    return TimeSpan.Zero;
                }

                // Earliest expiration minus now, in ticks. For example, active goals expiring in
                // 2h and 6h give a 2 hour span.
                long delta = goals.Min(goal => goal.ExpirationDate.Ticks) - SystemTime.Now.Ticks;
                return TimeSpan.FromTicks(delta);
            }
        }

        [JsonIgnore]
        public string LoggingReference
        {
            get
            {
                // GoalPlacement does not overload ==, so this compares references with the store's
                // placements; any other placement logs as "goal".
                if (this == GoalPlacementStore.AdTheatrePlacement)
                {
                    return "ad";
                }

                if (this == GoalPlacementStore.AdTheatreMetaPlacement)
                {
                    return "ad_meta";
                }

                return "goal";
            }
        }


        private SegmentLogic SegmentLogicModule
        {
            get
            {
                if (segmentLogicModule == null)
                {
                    segmentLogicModule = new SegmentLogic(this);
                }
                return segmentLogicModule;
            }
        }

        private SelectionLogic SelectionLogicModule
        {
            get
            {
                if (selectionLogicModule == null)
                {
                    selectionLogicModule = new SelectionLogic(this);
                }
                return selectionLogicModule;
            }
        }


        public bool IsAssociatedWithGoal(Goal goalModel)
        {
            // Checks every segment, including disabled ones and ones whose criteria the player
            // fails.
            return Segments.Any(seg => seg.AllAssociatedGoals.Any(goal => goal == goalModel));
        }

        public int NumberOfGoalsInTopQualifyingSegment(User user, PlayerStats playerGameStats)
        {
            // Copied into a List because FilterApplicableGoals removes items in place. The count
            // covers all segments sharing the winning priority, after the same filters used when
            // picking, but no random draw is made.
            List<Goal> goalsOfTopSegments = SegmentLogicModule.GetApplicableGoalsOfHighestPrioritySegments(user, playerGameStats).ToList();
            SelectionLogicModule.FilterApplicableGoals(goalsOfTopSegments);

            return goalsOfTopSegments.Count;
        }

        public IEnumerable<Goal> PickNextQualifyingGoalCandidates(int amount, User user, PlayerStats playerGameStats)
        {
            var pickedGoals = new List<Goal>();
            // An amount of zero or less returns an empty list without querying segments.
            if (amount > 0)
            {
                var applicableGoals = SegmentLogicModule.GetApplicableGoalsOfHighestPrioritySegments(user, playerGameStats);
                // May return fewer than amount goals when filters leave too few candidates.
                pickedGoals.AddRange(SelectionLogicModule.FilterApplicableGoalsAndPick(applicableGoals, amount));
            }

            return pickedGoals;
        }


        /// <summary>
        /// Views over the player goal store limited to the goals whose placement is this one.
        /// </summary>
        public interface IPlayerGoalAssociation
        {
            IEnumerable<PlayerGoal> All { get; }
            IEnumerable<PlayerGoal> WhereExpired { get; }
            IEnumerable<PlayerGoal> WhereActive { get; }
            IEnumerable<PlayerGoal> WhereActiveUnclaimed { get; }
            IEnumerable<PlayerGoal> WhereActiveClaimed { get; }
            IEnumerable<PlayerGoal> WhereActiveUnseenProgress { get; }
        }


        private class PlayerGoalAssociationLogic : IPlayerGoalAssociation
        {
            private readonly GoalPlacement originatingPlacement;


            public PlayerGoalAssociationLogic(GoalPlacement originatingPlacement)
            {
                this.originatingPlacement = originatingPlacement;
            }


            public IEnumerable<PlayerGoal> All
            {
                get
                {
                    // Each enumeration queries the store again, so results follow the store's
                    // current contents.
                    return PlayerGoalStore.All.Where(pg => pg.GoalPlacementModel == originatingPlacement);
                }
            }

            public IEnumerable<PlayerGoal> WhereExpired
            {
                get
                {
                    return PlayerGoalStore.AllExpired.Where(goal => goal.GoalPlacementModel == originatingPlacement);
                }
            }

            public IEnumerable<PlayerGoal> WhereActive
            {
                get
                {
                    return PlayerGoalStore.AllActive.Where(goal => goal.GoalPlacementModel == originatingPlacement);
                }
            }

            public IEnumerable<PlayerGoal> WhereActiveUnclaimed
            {
                // The unclaimed and claimed views split the active goals on RewardClaimed.
                get { return WhereActive.Where(pg => !pg.RewardClaimed); }
            }

            public IEnumerable<PlayerGoal> WhereActiveClaimed
            {
                get { return WhereActive.Where(pg => pg.RewardClaimed); }
            }

            public IEnumerable<PlayerGoal> WhereActiveUnseenProgress
            {
                get { return WhereActive.Where(goal => goal.HasUnseenProgress); }
            }
        }

        private class SegmentLogic
        {
            private readonly GoalPlacement originatingPlacement;


            public SegmentLogic(GoalPlacement originatingPlacement)
            {
                this.originatingPlacement = originatingPlacement;
            }


            /// <summary>
            /// Walks the priority groups from the lowest Priority value upward. Within a group it
            /// unions the applicable goals of all segments and stops after the first group that
            /// added any goal. For example, if group 1 yields nothing, group 2 holds segment A with
            /// {g1,g2} and segment B with {g2,g3}, the result is {g1,g2,g3} and group 3 is never
            /// read. The HashSet drops goals shared by segments; if no group yields a goal, the set
            /// is empty.
            /// </summary>
            public IEnumerable<Goal> GetApplicableGoalsOfHighestPrioritySegments(User user, PlayerStats playerGameStats)
            {
                var goalsToReturn = new HashSet<Goal>();

                Dictionary<GoalSegment, IEnumerable<Goal>> applicableGoalsCategorizedBySegments = GetApplicableGoalsCategorizedBySegments(user);
                IEnumerable<IEnumerable<GoalSegment>> segmentsPerPriority = GetQualifyingSegmentsOrderedByPriority(playerGameStats);
                foreach (IEnumerable<GoalSegment> goalSegmentsOfSamePriority in segmentsPerPriority)
                {
                    // Stays true while no segment in this group has yielded a goal, which lets the
                    // walk go on to the next priority.
                    bool goalSegmentsOfSamePriorityAreEmpty = true;
                    foreach (GoalSegment goalSegment in goalSegmentsOfSamePriority)
                    {
                        if (!applicableGoalsCategorizedBySegments.ContainsKey(goalSegment) || !applicableGoalsCategorizedBySegments[goalSegment].Any())
                        {
                            continue;
                        }

                        goalSegmentsOfSamePriorityAreEmpty = false;
                        foreach (Goal goalToAdd in applicableGoalsCategorizedBySegments[goalSegment])
                        {
                            goalsToReturn.Add(goalToAdd);
                        }
                    }

                    if (!goalSegmentsOfSamePriorityAreEmpty)
                    {
                        break;
                    }
                }

                return goalsToReturn;
            }


            private Dictionary<GoalSegment, IEnumerable<Goal>> GetApplicableGoalsCategorizedBySegments(User user)
            {
                var goalsCategorizedBySegments = new Dictionary<GoalSegment, IEnumerable<Goal>>();

                foreach (var segment in originatingPlacement.Segments)
                {
                    // ToArray evaluates each segment's filter once, so the later Any and foreach
                    // do not call IsApplicableToUserEventually again. This uses every segment,
                    // enabled or not; qualification is checked separately.
                    goalsCategorizedBySegments[segment] = segment.AllAssociatedGoals
                        .Where((goal) => goal.IsApplicableToUserEventually(user))
                        .ToArray();
                }

                return goalsCategorizedBySegments;
            }

            private IEnumerable<IEnumerable<GoalSegment>> GetQualifyingSegmentsOrderedByPriority(PlayerStats playerGameStats)
            {
                var orderedSegments = new List<GoalSegment>(GetQualifyingSegments(playerGameStats));
                // Ascending sort, so smaller Priority values come first. List.Sort is not stable,
                // but order within a group does not change the caller's result, which goes into a
                // set.
                orderedSegments.Sort((seg1, seg2) => seg1.Priority.CompareTo(seg2.Priority));

                var goalSegmentsPerPriority = new List<IEnumerable<GoalSegment>>();
                GoalSegment prevSegment = null;
                List<GoalSegment> goalSegmentsOfSamePriority = null;
                foreach (var currSegment in orderedSegments)
                {
                    // Sorting makes equal priorities adjacent, so a new group starts only when the
                    // priority changes. For example, priorities [2,1,2] sort to [1,2,2] and give
                    // groups [[1],[2,2]].
                    if (prevSegment == null || prevSegment.Priority != currSegment.Priority)
                    {
                        goalSegmentsOfSamePriority = new List<GoalSegment>();
                        goalSegmentsPerPriority.Add(goalSegmentsOfSamePriority);
                    }
                    goalSegmentsOfSamePriority.Add(currSegment);

                    prevSegment = currSegment;
                }

                return goalSegmentsPerPriority;
            }

            private IEnumerable<GoalSegment> GetQualifyingSegments(PlayerStats playerGameStats)
            {
                // A segment qualifies only when enabled and every criterion passes; a segment with
                // no criteria passes, because All on an empty sequence is true.
                return originatingPlacement.Segments.Where(gs => gs.Enabled && gs.SegmentCriteria.All(sc => sc.FulfillsCriteria(playerGameStats)));
            }
        }

        private class SelectionLogic
        {
            private readonly GoalPlacement originatingPlacement;


            public SelectionLogic(GoalPlacement originatingPlacement)
            {
                this.originatingPlacement = originatingPlacement;
            }


            public IEnumerable<Goal> FilterApplicableGoalsAndPick(IEnumerable<Goal> applicableGoals, int pickAmount)
            {
                var pickedGoals = new HashSet<Goal>();

                // Copied so the filtering and removal below never change the caller's sequence.
                var goalListToPickFrom = new List<Goal>(applicableGoals);
                FilterApplicableGoals(goalListToPickFrom);

                // Shuffling and then taking from the end draws goals at random without repeats.
                // The loop stops when the list runs out or pickAmount is reached.
                goalListToPickFrom.Shuffle();
                while (goalListToPickFrom.Count > 0 && pickedGoals.Count < pickAmount)
                {
                    Goal pickedGoal = goalListToPickFrom.RemoveLast();
                    pickedGoals.Add(pickedGoal);

                    if (GoalPlacementStore.DailyGoalIsRetentionGoals)
                    {
                        // Recomputed from all goals picked so far. The categories of picked goals
                        // are then removed from the remaining candidates, so under this flag each
                        // pick has a different category.
                        var newlyPickedCategories = pickedGoals.Map(goal => goal.Category);
                        FilterApplicableGoalsOnCategory(goalListToPickFrom, newlyPickedCategories);
                    }
                }

                return pickedGoals;
            }

            /// <summary>
            /// The cooldown filter always applies. Under the retention flag it also drops any
            /// category already held by one of this placement's active goals.
            /// </summary>
            public void FilterApplicableGoals(List<Goal> applicableGoals)
            {
                FilterApplicableGoalsOnCooldown(applicableGoals);

                if (GoalPlacementStore.DailyGoalIsRetentionGoals)
                {
                    List<Goal.GoalCategory> activeGoalCategories = originatingPlacement.AssociatedPlayerGoals.WhereActive.Map(pg => pg.GoalModel.Category);
                    FilterApplicableGoalsOnCategory(applicableGoals, activeGoalCategories);
                }
            }

            private void FilterApplicableGoalsOnCooldown(List<Goal> goals)
            {
                // A goal is dropped if any player goal with its reference in this placement has a
                // positive CooldownHours and fewer hours than that have passed since its
                // expiration. For example, with a 24h cooldown, a goal that expired 5h ago blocks
                // it, while one that expired 30h ago does not. A future expiration gives a
                // negative elapsed time and so also blocks the goal.
                goals.RemoveAll(goal => PlayerGoalStore.GetAllAssociatedWithGoal(goal.Reference)
                    .Where(pg => pg.GoalPlacementModel == originatingPlacement)
                    .Any(pg => pg.GoalModel.CooldownHours > 0 && (SystemTime.Now - pg.ExpirationDate).TotalHours < pg.GoalModel.CooldownHours));
            }

            private void FilterApplicableGoalsOnCategory(List<Goal> goals, IEnumerable<Goal.GoalCategory> additionalCategories)
            {
                // The HashSet makes each lookup inside RemoveAll constant time, whatever the count
                // of categories.
                var categoriesToExclude = new HashSet<Goal.GoalCategory>(additionalCategories);
                goals.RemoveAll(goal => categoriesToExclude.Contains(goal.Category));
            }
        }
    }
}
