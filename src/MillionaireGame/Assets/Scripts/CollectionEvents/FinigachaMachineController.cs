/*
 * Runs a capsule machine screen: it reads view data from the manager, shows it in the view, and
 * runs each pull as a sequence of pull, animate, refresh, completion-reward check and re-enabling
 * input. Initialize must run before OnShown, because the other methods use the manager, view and
 * button it stores. Input is switched off while a pull or reward animation plays. The info modal
 * reads the same snapshot that UpdateView last pushed to the view.
 */
using System.Collections.Generic;
using Model;
using Opencoding.CommandHandlerSystem;
using UnityEngine;
using UnityEngine.Events;
using Utilities;
using ViewModels;

public class FinigachaMachineController : MonoBehaviour
{
    private FinigachaMachineManager machineManager;
    private IFinigachaMachineView view;
    private JButton infoButton;
    private IEvent associatedEvent;

    /// <summary>
    /// Result of the latest GetViewData call. ShowInfoModal reads this rather than querying again,
    /// so the modal matches the last UpdateView.
    /// </summary>
    private FinigachaMachineViewData displayedViewData;

    /// <summary>
    /// The themed-asset lookup resolves each asset name as a GameObject through the manager passed
    /// in here.
    /// </summary>
    public void Initialize(FinigachaMachineManager machineManager, IFinigachaMachineView view, JButton infoButton,
        IEvent associatedEvent = null)
    {
        this.machineManager = machineManager;
        this.view = view;
        this.infoButton = infoButton;
        this.associatedEvent = associatedEvent;

        infoButton.SetAction(ShowInfoModal);
        view.SetUpThemedAssets((assetName) => machineManager.GetAsset<GameObject>(assetName));
        view.RegisterPullItemButtonAction(BeginPullItemFlow);
    }

    public void OnShown()
    {
        // Input is locked before the reward check, so nothing can be pulled while a completion
        // reward may animate. Both branches end in EnterInteractiveState(true). The granted branch
        // refreshes first, so the view shows the state after the claim.
        UpdateView(true);
        LeaveInteractiveState();
        GrantAndAnimateCompletionRewardIfEligible(() => {
            UpdateView(false);
            EnterInteractiveState(true);
        }, () => {
            EnterInteractiveState(true);
        });
    }

    private void UpdateView(bool firstUpdate)
    {
        displayedViewData = machineManager.GetViewData(StageStore.GetMaxUnlockedStageIndex(Millionaire.Instance.User.Level));
        view.UpdateView(firstUpdate,
            displayedViewData.Cost,
            displayedViewData.NumCapsulesRemaining,
            displayedViewData.NumCapsulesTotal,
            displayedViewData.CapsulesToVisualize,
            displayedViewData.AllRemainingItemsInMachine,
            displayedViewData.MachineCompleteReward);
    }

    private void BeginPullItemFlow()
    {
        // Without server time, only the offline modal is shown and the machine stays interactive.
        if(!SystemTime.HasServerTime)
        {
            EventManager.Trigger(EventKeys.ShowOfflineModal, new OfflineModal.Data("finigacha"));
            return;
        }

        // The steps run in queue order. Each asynchronous step calls flow.Consume from its
        // completion callback, so an animation finishes before the next step starts.
        var flow = new Queue<System.Action<FinigachaMachineManager.PullItemResult>>();
        // No failure callback is given, and nothing else refers to this flow. After a failed pull,
        // none of the later steps run, so input is never turned off.
        flow.Enqueue((_) => PullItem((pullResult) => flow.Consume(pullResult), null));
        flow.EnqueueImmediateConsuming(LeaveInteractiveState);
        // Uses the result the pull step passed to Consume. The UpdateView that follows shows the
        // new capsule counts only after this animation.
        flow.Enqueue((pullResult) => view.AnimatePullItem(pullResult, () => flow.Consume()));
        flow.EnqueueImmediateConsuming(() => UpdateView(false));
        // Checked after every pull, so the pull that empties the machine leads straight into the
        // completion reward. Either outcome continues the flow.
        flow.Enqueue((_) => GrantAndAnimateCompletionRewardIfEligible(() => {
            UpdateView(false);
            flow.Consume();
        }, () => flow.Consume()));
        flow.EnqueueImmediateConsuming(() => EnterInteractiveState(false));
        flow.Consume();
    }

    private void PullItem(UnityAction<FinigachaMachineManager.PullItemResult> onSuccess, UnityAction onFailure)
    {
        var user = Millionaire.Instance.User;
        // Checks run in this order: empty machine, then affordability, then the manager's own
        // pull. Only the affordability failure shows a modal. A null pull result also counts as
        // failure.
        if(!machineManager.AnyItemsLeftInMachine())
        {
            onFailure.SafeInvoke();
            return;
        }

        if (!machineManager.UserCanAffordToPullItem(user))
        {
            ShowOutOfCurrencyModal(machineManager.GetCost());
            onFailure.SafeInvoke();
            return;
        }

        var result = machineManager.PullItem(user, StageStore.GetMaxUnlockedStageIndex(user.Level), associatedEvent, () => TopBar.UpdateValues(true));
        if (result == null)
        {
            onFailure.SafeInvoke();
            return;
        }
        onSuccess(result.Value);
    }

    private void GrantAndAnimateCompletionRewardIfEligible(UnityAction onRewardGranted, UnityAction onNotEligible)
    {
        if(!machineManager.MachineCompleteRewardClaimable())
        {
            onNotEligible.SafeInvoke();
            return;
        }

        var grantedRewards = machineManager.ClaimMachineCompleteReward(Millionaire.Instance.User, associatedEvent);
        // A claimable reward for which the claim returns null takes the not-eligible path.
        // onRewardGranted runs only through the view's animation callback.
        if(grantedRewards == null)
        {
            onNotEligible.SafeInvoke();
            return;
        }

        view.AnimateEarnCompletionReward(grantedRewards, onRewardGranted);
    }

    private void ShowInfoModal()
    {
        var infoModalData = new FinigachaInfoModal.Data(
            associatedEvent.Name,
            displayedViewData.NumCapsulesRemaining,
            displayedViewData.NumCapsulesTotal,
            displayedViewData.MachineCompleteReward.HasValue,
            displayedViewData.MachineCompleteReward.HasValue ? displayedViewData.MachineCompleteReward.Value.Item : null,
            displayedViewData.SeeAllViewEnabled,
            displayedViewData.SeeAllViewData);

        EventManager.Trigger(EventKeys.ShowFinigachaInfoModal, infoModalData);
    }

    private void ShowOutOfCurrencyModal(Model.ItemAmount cost)
    {
        OutOfCurrencyModal.Data outOfCurrencyModalData = null;
        // The cost argument only picks the branch. Both branches read the cost again from the
        // manager, and non-currency costs get the generic description key.
        if (cost.IsCurrency)
        {
            outOfCurrencyModalData = OutOfCurrencyModal.Data.Factory.GetDataForCurrencyCost(machineManager.GetCost().ItemReference, OutOfCurrencyModal.Context.PlayFinigachaMachine, machineManager.GetMachineReference());
        }
        else
        {
            outOfCurrencyModalData = OutOfCurrencyModal.Data.Factory.GetDataForGenericItemCost(new ItemAmountWithData(machineManager.GetCost()), OutOfCurrencyModal.Context.PlayFinigachaMachine, "out_of_currency_modal.description.generic");
        }
        EventManager.Trigger(EventKeys.ShowOutOfCurrencyModal, outOfCurrencyModalData);
    }

    private void LeaveInteractiveState()
    {
        view.DisableInteractivity();
        infoButton.Interactable = false;
    }

    private void EnterInteractiveState(bool firstTime)
    {
        // The delay is 0.5 on the first show and 0 after a pull. Idle animations, view input and
        // the info button resume together inside the scheduled callback.
        this.Schedule(firstTime ? 0.5f : 0f, () =>
        {
            view.BeginIdleAnimations(firstTime);
            view.EnableInteractivity(firstTime);
            infoButton.Interactable = true;
        });
    }
}
