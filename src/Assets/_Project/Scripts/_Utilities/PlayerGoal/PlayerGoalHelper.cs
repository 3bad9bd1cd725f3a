/*
 * Turns game events into progress on the player's active goals and handles replacing and logging
 * goals. The Record methods pick goal fulfillment types for gift box wins and openings, stage
 * plays and expert use, then add progress to every active goal of that type in PlayerGoalStore.
 * ApplyPendingProgress applies a goal's pending progress, detects when the goal becomes complete,
 * and calls a callback (LogAppliedProgress on the Add and Set paths) only when the applied amount
 * is positive. It then raises the GoalComplete event. The discard and create helpers pick
 * replacement goals from a placement, retire the old goal, and place the new goals in empty store
 * slots.
 */
using Model;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

namespace Utilities
{
	public static class PlayerGoalHelper
	{
		/// <summary>
		/// Describes one application of pending progress: the amount applied, whether this step
		/// crossed into completion, and the goal it applied to.
		/// </summary>
		public struct ApplyProgressResult
		{
			public readonly int ProgressApplied;
			public readonly bool JustCompletedGoal;
			public readonly PlayerGoal Goal;

			public ApplyProgressResult(int progressApplied, bool justCompletedGoal, PlayerGoal goal)
			{
				ProgressApplied = progressApplied; JustCompletedGoal = justCompletedGoal; Goal = goal;
			}
		}

		public static void RecordWinGiftBox(string giftbox)
		{
			var fulfillment = Goal.FulfillmentType.None;
			switch (giftbox)
			{
				case "bronze":
					fulfillment = Goal.FulfillmentType.WinBronzeBox;
					break;
				case "silver":
					fulfillment = Goal.FulfillmentType.WinSilverBox;
					break;
				case "gold":
					fulfillment = Goal.FulfillmentType.WinGoldBox;
					break;
				default:
					break;
			}
			// An unrecognised box name passes None here. The general WinGiftboxes goals below gain
			// progress in every case.
			AddProgressForAllApplicablePlayerGoals(fulfillment);
			AddProgressForAllApplicablePlayerGoals(Goal.FulfillmentType.WinGiftboxes);
		}

		public static void RecordPlayedOnStage(string stageReference)
		{
			foreach (var goal in PlayerGoalStore.AllActiveOfFulfillmentType(Goal.FulfillmentType.PlayGamesOnStage))
			{
				if (goal.StageReference == stageReference)
				{
					// This only adds pending progress, without applying or logging it. The
					// progress stays pending until ApplyPendingProgress runs for that goal, for
					// example through a later Add call.
					goal.AddPendingProgress(1);
				}
			}
		}

		public static void RecordGiftBoxOpening(GiftBoxRewards giftBoxRewards)
		{
			// Shop boxes count toward their colour. For example, 2 "bronze" plus 1 "shop_bronze"
			// gives 3 progress for OpenBronzeBox.
			int bronzeAmount = giftBoxRewards.GetTotalAmount("bronze")
				+ giftBoxRewards.GetTotalAmount("shop_bronze");
			int silverAmount = giftBoxRewards.GetTotalAmount("silver")
				+ giftBoxRewards.GetTotalAmount("shop_silver");
			int goldAmount = giftBoxRewards.GetTotalAmount("gold")
				+ giftBoxRewards.GetTotalAmount("shop_gold");
			if (bronzeAmount > 0)
			{
				AddProgressForAllApplicablePlayerGoals(Goal.FulfillmentType.OpenBronzeBox, bronzeAmount);
			}
			if (silverAmount > 0)
			{
				AddProgressForAllApplicablePlayerGoals(Goal.FulfillmentType.OpenSilverBox, silverAmount);
			}
			if (goldAmount > 0)
			{
				AddProgressForAllApplicablePlayerGoals(Goal.FulfillmentType.OpenGoldBox, goldAmount);
			}
			// The total is passed even when it is 0. In that case no progress is logged unless the
			// goal already had pending progress, because the callback fires only for positive
			// amounts.
			AddProgressForAllApplicablePlayerGoals(Goal.FulfillmentType.OpenGiftboxes, bronzeAmount + silverAmount + goldAmount);
		}

		public static void RecordUseExpert(PlayerExpert expert)
		{
			var fulfillment = Goal.FulfillmentType.None;
			// Rarities other than these five leave the type as None. The general UseExpert goals
			// still gain progress.
			switch (ItemStore.Get(expert.Reference).Rarity)
			{
				case Item.Rarities.Common:
					fulfillment = Goal.FulfillmentType.UseCommonExpert;
					break;
				case Item.Rarities.Uncommon:
					fulfillment = Goal.FulfillmentType.UseUncommonExpert;
					break;
				case Item.Rarities.Rare:
					fulfillment = Goal.FulfillmentType.UseRareExpert;
					break;
				case Item.Rarities.Epic:
					fulfillment = Goal.FulfillmentType.UseEpicExpert;
					break;
				case Item.Rarities.Legendary:
					fulfillment = Goal.FulfillmentType.UseLegendaryExpert;
					break;
			}
			AddProgressForAllApplicablePlayerGoals(fulfillment);
			AddProgressForAllApplicablePlayerGoals(Goal.FulfillmentType.UseExpert);
		}

		// Log refresh as discard and create a new active goal

		public static void DiscardRefreshGoalAndLog(PlayerGoal playerGoal, User user, DateTime startDate, DateTime expirationDate, PlayerStats playerGameStats)
		{
			MillionaireLogger.Instance.Goals.Discard(
				playerGoal.GoalReference,
				Gilbert.StringFromDate(playerGoal.StartDate),
				playerGoal.ProgressRequirement,
				playerGoal.Progress,
				playerGoal.StageReference,
				playerGoal.GoalPlacementModel.LoggingReference,
				playerGoal.GoalModel.Difficulty);

			GoalPlacement originatingPlacement = playerGoal.GoalPlacementModel;
			// Note: the pickNextGoal method is called BEFORE we retire and log the existing active goals, 
			// and that pick method will fact check for uniqueness relative to whatever active goals are present at that time
			// Thus re-ordering this line to be after the retire management step could be undesirable
			IEnumerable<Goal> goalsToCreate = originatingPlacement.PickNextQualifyingGoalCandidates(1, user, playerGameStats);

			// Retirement happens after the candidates are picked (see the note above). The new
			// goal then goes into the same placement.
			playerGoal.RetireAndLogIfNecessary();

			CreateNewGoals(originatingPlacement, goalsToCreate, user, startDate, expirationDate, playerGameStats);
		}

		public static void IncrementGoalsAttemptCount()
		{
			foreach (PlayerGoal pg in PlayerGoalStore.AllActive)
			{
				pg.IncrementGamesPlayedCount();
			}
		}

		public static void AddProgressForAllApplicablePlayerGoals(Goal.FulfillmentType goalType, int progress = 1)
		{
			foreach (PlayerGoal pg in PlayerGoalStore.AllActiveOfFulfillmentType(goalType))
			{
				AddApplyAndLogProgress(pg, progress);
			}
		}

		public static void SetProgressForAllApplicablePlayerGoals(Goal.FulfillmentType goalType, int progress = 1)
		{
			foreach (PlayerGoal pg in PlayerGoalStore.AllActiveOfFulfillmentType(goalType))
			{
				SetApplyAndLogProgress(pg, progress);
			}
		}

		public static void SetApplyAndLogProgress(PlayerGoal playerGoal, int progress)
		{
			// The target is absolute, so the pending amount is the difference. For example,
			// progress 3 with a target of 7 gives 4 pending. If the target is below the current
			// progress, the pending amount is negative and nothing is logged.
			playerGoal.SetPendingProgress(progress - playerGoal.Progress);
			PlayerGoalHelper.ApplyPendingProgress(playerGoal, LogAppliedProgress);
		}

		public static void AddApplyAndLogProgress(PlayerGoal playerGoal, int progress)
		{
			playerGoal.AddPendingProgress(progress);
			PlayerGoalHelper.ApplyPendingProgress(playerGoal, LogAppliedProgress);
		}

		public static void ApplyPendingProgress(PlayerGoal goal, UnityAction<ApplyProgressResult> onProgress = null)
		{
			if (goal == null)
			{
				return;
			}

			// Completion is captured before applying, so a completion is reported only on the step
			// that crosses the requirement.
			var completedBefore = goal.ProgressCompleted;
			// Read before the apply call, so the result reports the amount applied in this step.
			// That can include pending progress left by earlier calls such as RecordPlayedOnStage.
			var progressApplied = goal.CurrentPendingProgress;

			goal.ApplyPendingProgress();

			var goalComplete = !completedBefore && goal.ProgressCompleted;

			ApplyProgressResult result = new ApplyProgressResult(progressApplied, goalComplete, goal);

			if (progressApplied > 0)
			{
				onProgress.SafeInvoke(result);
			}

			if (goalComplete)
			{
				// Raised once, on the transition to complete, with the same result the callback
				// received.
				EventManager.Trigger(EventKeys.GoalComplete, result, true);
			}
		}

		// We expect the goal to be the same as the one in the store, not a copy.

		public static void LogAppliedProgress(ApplyProgressResult progressResult)
		{
			MillionaireLogger.Instance.Goals.Progress(
				progressResult.Goal.GoalModel.Reference,
				Gilbert.StringFromDate(progressResult.Goal.StartDate),
				progressResult.Goal.ProgressRequirement,
				progressResult.Goal.Progress - progressResult.ProgressApplied,
				progressResult.ProgressApplied,
				progressResult.Goal.StageReference,
				progressResult.Goal.GoalPlacementModel.LoggingReference,
				progressResult.Goal.GoalModel.Difficulty
			);

			if (progressResult.JustCompletedGoal)
			{
				var unclaimedGoalCount = progressResult.Goal.GoalPlacementModel.AssociatedPlayerGoals.WhereActiveUnclaimed.Count();
				MillionaireLogger.Instance.Goals.Complete(
					progressResult.Goal.GoalModel.Reference,
					Gilbert.StringFromDate(progressResult.Goal.StartDate),
					progressResult.Goal.ProgressRequirement,
					progressResult.Goal.GamesPlayed,
					progressResult.Goal.StageReference,
					progressResult.Goal.GoalPlacementModel.LoggingReference,
					progressResult.Goal.GoalModel.Difficulty,
					unclaimedGoalCount);
			}
		}

		public static void LogGoalEnded(PlayerGoal goal)
		{
			MillionaireLogger.Instance.Goals.End(
				goal.GoalModel.Reference,
				Gilbert.StringFromDate(goal.StartDate),
				goal.ProgressRequirement,
				goal.Progress,
				goal.StageReference,
				goal.GoalPlacementModel.LoggingReference,
				goal.GoalModel.Difficulty);
		}

		public static void LogGoalReceived(PlayerGoal goal)
		{
			// Subtracting 1 leaves out the goal just set, which is already counted among the
			// placement's active unclaimed goals.
			var unclaimedGoalCountBeforeNewlySetGoal = goal.GoalPlacementModel.AssociatedPlayerGoals.WhereActiveUnclaimed.Count() - 1;
			MillionaireLogger.Instance.Goals.Receive(
				goal.GoalModel.Reference,
				Gilbert.StringFromDate(goal.StartDate),
				goal.ProgressRequirement,
				goal.StageReference,
				goal.GoalPlacementModel.LoggingReference,
				goal.GoalModel.Difficulty,
				unclaimedGoalCountBeforeNewlySetGoal);
		}

		public static void RetireGoalsAndLog(IEnumerable<PlayerGoal> goals)
		{
			foreach (PlayerGoal pg in goals)
			{
				pg.RetireAndLogIfNecessary();
			}
		}

		public static void CreateNewGoals(GoalPlacement originatingPlacement, IEnumerable<Goal> goals, User user, DateTime startDate, DateTime expirationDate, PlayerStats playerGameStats)
		{
			bool newGoalsPlaced = false;

			foreach (Goal g in goals)
			{
				// Each candidate goal takes its own empty slot from the store.
				PlayerGoal playerGoal = PlayerGoalStore.GetEmptyPlayerGoal();
				playerGoal.SetNewGoalAndLog(originatingPlacement, g, user, startDate, expirationDate, playerGameStats);
				newGoalsPlaced = true;
			}

			// The placement's refresh date moves only if at least one goal was placed. An empty
			// candidate list leaves it unchanged.
			if (newGoalsPlaced)
			{
				originatingPlacement.CurrentPlayerData.SetLastRefreshDate(SystemTime.Now);
			}
		}
	}
}
