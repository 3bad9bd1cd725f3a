/*
 * Declares what a capsule machine's controller asks of its view. The view sets up themed objects
 * through a string-keyed lookup and hooks the pull action to a button. It turns input off and on
 * and redraws cost, capsule counts and contents, plus an optional completion reward. It plays
 * idle, pull and reward animations that take an onComplete callback.
 */
using System;
using System.Collections.Generic;
using Model;
using UnityEngine;
using UnityEngine.Events;

// What FinigachaMachineController drives on the machine's view (FinigachaMachineView).
public interface IFinigachaMachineView
{
	void SetUpThemedAssets (Func<string, GameObject> getThemedAsset);
	void RegisterPullItemButtonAction (UnityAction pullItem);
	void DisableInteractivity ();
	void EnableInteractivity (bool firstTime);
	void UpdateView (
		bool firstUpdate,
		ItemAmount cost,
		int numCapsulesRemaining,
		int numCapsulesTotal,
		IEnumerable<FinigachaCapsuleViewData> capsulesToVisualize,
		IEnumerable<ItemAmountWithData> allRemainingItemsInMachine,
		FinigachaCapsuleViewData? completionReward);
	void BeginIdleAnimations (bool firstTime);
	void AnimatePullItem (FinigachaMachineManager.PullItemResult pullItemResult, UnityAction onComplete);
	void AnimateEarnCompletionReward (GrantedRewards grantedRewards, UnityAction onComplete);
}
