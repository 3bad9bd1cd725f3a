/*
 * Manages the active meta goal pool and the single active meta goal inside it. Initialize must run
 * first: it loads settings, finds the configured pool, and reads the player's saved pool state,
 * with a fresh state as the default. The other methods read ActiveMetaGoalPool. StartNewMetaGoal
 * picks a goal whose activation count is still below its maximum. If none remain and the pool
 * allows it, the pool's goals are reset first. The current goal is then deactivated, the new one
 * activated, and any excess points carried over. Progress, completion and claims update
 * PlayerMetaGoal records, save them with Write, and log under the "meta" tag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Model;
using UnityEngine;
using Utilities;

public static class PlayerMetaGoalHelper
{
	private const string META_TAG = "meta";
	private static PlayerMetaGoalPool playerMetaGoalPool;
	public static PlayerMetaGoalPool ActiveMetaGoalPool
	{
		get
		{
			return playerMetaGoalPool;
		}
	}

	public static void Initialize()
	{
		SettingsStore.Load(true);
		var metaGoalPool = MetaGoalPoolStore.Get(SettingsStore.GetString("meta_goal_pool"));
		var reference = metaGoalPool.Reference;
		playerMetaGoalPool = PlayerData.Read(reference, new PlayerMetaGoalPool(reference));
	}

	public static PlayerMetaGoal StartNewMetaGoal()
	{
		PlayerMetaGoalPool pool = ActiveMetaGoalPool;
		PlayerMetaGoal pickedGoal = GetNewMetaGoalFromPool(pool);
		InitializeNewMetaGoal(pickedGoal, pool);

		return pickedGoal;
	}

	public static PlayerMetaGoal GetActiveMetaGoal()
	{
		// A goal counts as active only if it is flagged active and belongs to the active pool. If
		// Initialize has not run, no goal matches.
		List<PlayerMetaGoal> goals = PlayerMetaGoalStore.All(goal => {
			bool goalIsActive = goal.IsActive == true;
			bool poolDefined = false;
			if (ActiveMetaGoalPool != null)
			{
				poolDefined = ActiveMetaGoalPool.Reference == goal.MetaGoal.GoalPoolReference;
			}

			return (poolDefined && goalIsActive);
		});

		if (goals.Count == 0)
		{
			return null;
		}

		// If more than one goal matches, the first one the store returns is used.
		return goals.First();
	}

	public static void MarkComplete(string reference)
	{
		PlayerMetaGoal metaGoal = PlayerMetaGoalStore.Get(reference);
		// Returning early on completed goals prevents a second completion log.
		if (metaGoal.Complete)
		{
			return;
		}

		MillionaireLogger.Instance.Goals.Complete(metaGoal.Reference, StartDateString(ActiveMetaGoalPool),
			metaGoal.MetaGoal.GoalRequirement, 0, metaGoal.StageReference, META_TAG, 0, GoalPlacementStore.DailyGoalPlacement.AssociatedPlayerGoals.WhereActive.Count());
		metaGoal.Complete = true;
		metaGoal.Write();
	}

	public static void MarkClaimed(string reference)
	{
		PlayerMetaGoal metaGoal = PlayerMetaGoalStore.Get(reference);
		if (metaGoal.Claimed)
		{
			return;
		}

		metaGoal.Claimed = true;
		// Each claim counts as an activation. That count is checked against MaxActivations when
		// choosing available goals.
		metaGoal.NumActivations++;
		metaGoal.Write();
	}

	public static void ResetAllGoalsInPool(bool resetNumActivations, bool resetPool, PlayerMetaGoalPool pool = null)
	{
		PlayerMetaGoalPool metaGoalPool = pool == null ? ActiveMetaGoalPool : pool;

		if (resetPool)
		{
			// resetPool always acts on the active pool field, not the pool argument. The End log
			// below is written only when a pool argument was passed.
			playerMetaGoalPool.ToggleActivation(false);
			playerMetaGoalPool.SetExcessPoints(0);
			PlayerMetaGoal goal = GetActiveMetaGoal();
			if (goal != null && pool != null)
			{
				MillionaireLogger.Instance.Goals.End(metaGoalPool.Reference, StartDateString(pool), goal.MetaGoal.GoalRequirement,
					goal.Progress, goal.StageReference, META_TAG, 0);
			}
		}

		// Every goal of the chosen pool is reset, whether or not it is active.
		List<PlayerMetaGoal> goals = PlayerMetaGoalStore.All(
			(PlayerMetaGoal goal) => goal.MetaGoal.GoalPoolReference == metaGoalPool.Reference);

		foreach (PlayerMetaGoal goal in goals)
		{
			goal.Reset(resetNumActivations);
		}
	}

	public static void AddProgress(string reference, int amount)
	{
		PlayerMetaGoal metaGoal = PlayerMetaGoalStore.Get(reference);
		if (metaGoal.Complete)
		{
			return;
		}

		PlayerMetaGoalPool pool = ActiveMetaGoalPool;
		// This is logged before the addition, with the amount and the previous progress.
		MillionaireLogger.Instance.Goals.Progress(metaGoal.Reference, StartDateString(pool), metaGoal.MetaGoal.GoalRequirement, amount, metaGoal.Progress, metaGoal.StageReference, META_TAG, 0);
		metaGoal.Progress += amount;

		// Points beyond the requirement are stored on the pool. For example, a requirement of 10
		// with progress 8 plus 5 gives 13 and stores 3 excess points, which InitializeNewMetaGoal
		// adds to the next goal. Reaching exactly 10 stores nothing.
		if (metaGoal.Progress > metaGoal.MetaGoal.GoalRequirement)
		{
			int excessPoints = metaGoal.Progress - metaGoal.MetaGoal.GoalRequirement;
			pool.SetExcessPoints(excessPoints);
		}

		metaGoal.Write();
	}

	private static void SetMetaGoalActive(string reference, bool active, bool write = true)
	{
		PlayerMetaGoal metaGoal = PlayerMetaGoalStore.Get(reference);
		metaGoal.IsActive = active;
		if (write)
		{
			// The goal's progress is reset only when it is deactivated with write set.
			if (!active)
			{
				metaGoal.Reset(false);
			}
			metaGoal.Write();
		}
	}

	private static PlayerMetaGoal GetNewMetaGoalFromPool(PlayerMetaGoalPool pool)
	{
		List<MetaGoal> availableGoals = GetAvailableMetaGoalsInPool(pool);
		if (availableGoals.Count == 0)
		{
			// When the pool is exhausted and may reset, activation counts are cleared and the list
			// is rebuilt. Otherwise null is returned, and InitializeNewMetaGoal then only
			// deactivates the current goal.
			if (pool.MetaGoalPool.CanReset)
			{
				ResetAllGoalsInPool(true, false, pool);
				availableGoals = GetAvailableMetaGoalsInPool(pool);
			}
			else
			{
				return null;
			}
		}

		MetaGoal goalToStart;
		if (!pool.MetaGoalPool.IsOrdered)
		{
			goalToStart = availableGoals.PickOne();
		}
		else
		{
			// Sort behind the scenes purely for safety in case the availableGoals somehow ends up not in an order for pool
            availableGoals.Sort(delegate(MetaGoal a, MetaGoal b) {
                return a.Order.CompareTo(b.Order);
            });

			// Ordered pools always start the available goal with the lowest Order.
			goalToStart = availableGoals.First();
		}
		PlayerMetaGoal pickedGoal = PlayerMetaGoalStore.Get(goalToStart.Reference);
		return pickedGoal;
	}

	private static List<MetaGoal> GetAvailableMetaGoalsInPool(PlayerMetaGoalPool pool)
	{
		List<MetaGoal> goalsInActivePool = MetaGoalStore.All(delegate (MetaGoal goal) {
			// A goal is available while its player activation count is below its MaxActivations.
			return goal.GoalPoolReference == pool.Reference && PlayerMetaGoalStore.Get(goal.Reference).NumActivations < goal.MaxActivations;
		});
		return goalsInActivePool;
	}

	private static void InitializeNewMetaGoal(PlayerMetaGoal pickedGoal, PlayerMetaGoalPool pool)
	{
		PlayerMetaGoal currentMeta = GetActiveMetaGoal();
		if (currentMeta != null)
		{
			SetMetaGoalActive(currentMeta.Reference, false, true);
		}

		if (pickedGoal != null)
		{
			// Write is false here so the goal is not reset. It is saved below, after the excess
			// points are added.
			SetMetaGoalActive(pickedGoal.Reference, true, false);
			pickedGoal.Progress += pool.ExcessPoints;
			pool.SetExcessPoints(0);
			pickedGoal.Write();

			pool.ToggleActivation(true);
			MillionaireLogger.Instance.Goals.Receive(pickedGoal.Reference, StartDateString(pool),
				pickedGoal.MetaGoal.GoalRequirement, pickedGoal.StageReference, META_TAG, 0, GoalPlacementStore.DailyGoalPlacement.AssociatedPlayerGoals.WhereActive.Count());
		}
	}

	private static string StartDateString(PlayerMetaGoalPool pool)
	{
		MetaGoalPlacementScheduler scheduler = GoalPlacementSchedulerStore.PlayerMetaGoalPlacementScheduler;
		// The logged start date comes from the meta goal placement scheduler's start time for the
		// pool.
		return Gilbert.StringFromDate(scheduler.CalculateStartTime(pool));
	}
}
