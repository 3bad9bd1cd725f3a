using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Model;
using System;

public class CollectionEventPanel : EventListeningBehaviour, IEventPanel
{
    // Serialized Fields
    [SerializeField] private Utilities.SplinePointGrid[] grids;
    [SerializeField] private GenericCarousel carousel;
    [SerializeField] private TweenAnimator tweenAnimator;
    [SerializeField] private Utilities.MultiPrefabInstantiator iconInstantiator;
    [SerializeField] private GameObject wallet;
    [SerializeField] private Text walletPointText;
    [SerializeField] private RectTransform progressIndicator;
    [SerializeField] private Text progressText;
    [SerializeField] private Image avatarImage;
    [SerializeField] private RectTransform nodeContentContainer;

    // Properties
    public CollectionEvent Event { get { return evnt; } }

    // Members
    private CollectionEvent evnt;
    private List<CollectionPathNode> pathNodes;
    private CollectionPathNode progressIndicatorNode;
    private EventView view;
    private int currentBucket;
    private bool infoAutoShowing;
    private CollectionEvent.ApplyPointsResultData? currentApplyPointsResultData;
    private UnityAction onIntroComplete;

    // IEventPanel
    public void Initialize(IEvent evnt, EventView view, JButton infoButton, bool openedForFirstTime, UnityAction onIntroComplete)
    {
        this.view = view;
        this.evnt = evnt as CollectionEvent;
        this.onIntroComplete = onIntroComplete;

        avatarImage.sprite = UserAvatar.Avatar;
        progressText.text = TextFormatter.Commas(this.evnt.Progress.AppliedProgress);

        if (pathNodes == null) { CreatePath(); }
        SetupInfo(infoButton, openedForFirstTime);
    }

    public void OnShown()
    {
        ToggleInput(false);

        carousel.Initialize();
        UpdatePath();

        // Needed for UI layout stability, don't want to take any chances that awakes or starts will trigger after coroutine if no centering is needed
        progressIndicator.gameObject.SetActive(false);

        this.OnFrameEnd(delegate
        {
            int activeTierIdx = evnt.ActiveRewardTierIndex;
            foreach (CollectionPathNode node in pathNodes)
            {
                if (activeTierIdx == node.TierIndex)
                {
                    progressIndicator.gameObject.SetActive(true);
                    SetProgressIndicatorNode(node);
                }

                // Order the nodes content such that lockeds only render behind actives--the same sorting order not working in this case due
                // to the heavier nodes reliance on extra render behaviors
                node.Content.transform.SetParent(nodeContentContainer);
            }

            if (!infoAutoShowing) { UpdateWallet(); }
        }, 1);
    }

    public Sprite GetRewardIcon(string name)
    {
        return view.GetRewardIcon(name);
    }
    
    public Sprite GetEventIcon()
    {
        return evnt.Icon;
    }

    /// <summary>
    /// Sets the info button to be on, and determines if the event info modal should open on entering the room, or if it should wait to auto show according when a player starts applying points
    /// </summary>
    private void SetupInfo(JButton infoButton, bool openedForFirstTime)
    {
        infoButton.gameObject.SetActive(true);
        infoButton.SetAction(EventManager.Action(EventKeys.ShowCollectionEventInfoModal, new CollectionEventInfoModal.Data(evnt), true));

        if (openedForFirstTime && SettingsStore.GetBool("trigger_collection_event_info_on_first_enter"))
        {
            infoAutoShowing = true;
            EventManager.Trigger(EventKeys.ShowCollectionEventInfoModal, new CollectionEventInfoModal.Data(evnt, delegate
            {
                infoAutoShowing = false;
                UpdateWallet();
            }), toQueue: true);
        }
    }

    private void ToggleInput(bool enabled)
    {
        TopBar.ToggleInput(enabled);
        carousel.ToggleInputListener(enabled);

        if (view) { view.ToggleInput(enabled); }
    }

    private void UpdateWallet()
    {
        CollectionEvent.ApplyPointsResultData thisApplyPointsResultData = evnt.ApplyPointsForCycle(Millionaire.Instance.User);

        // Record the apply points result of this sequence. This log needs to be combined for all sequences containing apply points.
        // For example: on Known tier, apply 150 points, close, come back, then apply 100 points and complete the tier. These two
        // sequences should be combined into a single "added collection point log."
        if (!currentApplyPointsResultData.HasValue)
        {
            currentApplyPointsResultData = thisApplyPointsResultData;
        }
        else
        {
            currentApplyPointsResultData = currentApplyPointsResultData.Value.UpdateWithNewerResult(thisApplyPointsResultData);
        }

        int initialUnappliedProgress = thisApplyPointsResultData.InitialUnappliedProgress;
        wallet.SetActive(initialUnappliedProgress > 0);

        if (initialUnappliedProgress > 0)
        {
            walletPointText.text = TextFormatter.Commas(initialUnappliedProgress);

            tweenAnimator.PlayAnimationByName("show_wallet", onComplete: () =>
            {
                AnimateWallet(thisApplyPointsResultData);
            });
        }
        else
        {
            AnimationsComplete();
        }
    }

    /// <summary>
    /// Trigger the main sequence of animating points from the wallet to the node tier, generating reward when appropriate
    /// </summary>
    private void AnimateWallet(CollectionEvent.ApplyPointsResultData resultData)
    {
        LeanTweenHelper.TweenCashWithComma(walletPointText, resultData.InitialUnappliedProgress, resultData.InitialUnappliedProgress - resultData.PtsAdded, 1f);
        LeanTweenHelper.TweenCashWithComma(progressText, resultData.InitialPts, resultData.FinalPts, 1f);

        // The visuals for the points pulled from the wallet
        GameObject flyingObj = view.GetEventSpecificPrefab("flying_object");
        for (int i = 0; i < 10; ++i)
        {
            FlyingObject obj = iconInstantiator.InstantiateOneOfMany<FlyingObject>(flyingObj);
            obj.SetSprite(evnt.Icon);
            obj.PlayEffectOnTarget(progressIndicator.gameObject);
        }

        tweenAnimator.PlayAnimationByName("add_points", onComplete: () =>
        {
            PostAddPoints(resultData);
        });
    }

    /// <summary>
    /// Animations generally known to make the wallet disappear until pts are applied
    /// </summary>
    private void PostAddPoints(CollectionEvent.ApplyPointsResultData resultData)
    {
        iconInstantiator.DestroyAllObjects();

        tweenAnimator.PlayAnimationByName("hide_wallet", onComplete: () =>
        {
            wallet.SetActive(false);
        });

        AnimateProgress(pathNodes[resultData.StartActiveRewardTierIdx], resultData.StartCycle, resultData);
    }
    
    /// <summary>
    /// Recursive animation loop of all the singular tier node animations.
    /// </summary>
    private void AnimateProgress(CollectionPathNode node, int curCycle, CollectionEvent.ApplyPointsResultData resultData)
    {
        // Case where we have reached the end OR if this is the last tier, but we completed the tier, but there are somehow still points left over (due to points expiring on event expiration)
        if (node == null || resultData.FinalActiveRewardTierIdx < node.TierIndex || (resultData.ReachedLastTier && node.TierIndex == resultData.FinalActiveRewardTierIdx))
        {
            // Gift boxes earned through collection events need a special open view at the root level
            GrantedRewards rewards = resultData.GrantedRewards;
            if (rewards.GiftBoxRewards != null && rewards.GiftBoxRewards.Count > 0)
            {
                EventManager.Trigger(EventKeys.ShowBoxOpenView, new BoxOpenView.Data(rewards, null, () =>
                {
                    PostRewardFlow(curCycle, resultData);
                }), toQueue: true);
            }
            // General flow through the reward tiers->achievements->chips
            else
            {
                RewardAnimationSequenceHelper.PlayPostAnimations(() =>
                {
                    PostRewardFlow(curCycle, resultData);
                });
            }

            return;
        }

        int nodeBucket = node.Bucket;
        if (currentBucket < nodeBucket) { carousel.SelectCarouselItem(nodeBucket, true); currentBucket = nodeBucket; }
        pathNodes.ForEach(n => n.UpdateBucketVisibility(nodeBucket, node.TierIndex));

        // Update pointer and highlight animation
        SetProgressIndicatorNode(node);

        // Only animate to the correct spot on the main node. Sub nodes should stop at the beginning of the node and animate a tween at the end.
        // This will complete the animation as though it is continuous
        // If this is the last node, still animate across the whole node, because the the last tier is only completable to the end of the node.
        float toPosition = node.TierIndex == resultData.FinalActiveRewardTierIdx && resultData.UnappliedProgressLeft == 0
            ? evnt.PercentageTowardsNextRewardTier 
            : 1f;
        
        node.AnimateProgress(toPosition, resultData.GrantedRewards, nextNode => AnimateProgress(nextNode, node.Cycle, resultData));
    }
    
    /// <summary>
    /// Any flow that will occur at the end of the full animation sequence for a given apply point operation
    /// </summary>
    private void PostRewardFlow(int curCycle, CollectionEvent.ApplyPointsResultData resultData)
    {
        bool stillVisible = gameObject.activeInHierarchy;
        if (stillVisible && resultData.ReachedLastTier)
        {
            bool cycled = curCycle < evnt.Progress.CurrentTierLoop;
            
            // Animation goop at the end of the completing a node tier sequence. Handles the special tap to send modal and transitions to the next node when the player hits accept.
            EventManager.Trigger(EventKeys.ShowCollectionEventCompletedModal, new CollectionEventCompletedModal.Data(evnt, curCycle, () =>
            {
                if (cycled) { UpdateForNewCycleAndContinueAnimations(curCycle + 1); } else { AnimationsComplete(); }
            }), toQueue: true);
        }
        else if (stillVisible && evnt.Progress.UnAppliedProgress > 0)
        {
            UpdateWallet();
        }
        else
        {
            AnimationsComplete();
        }
    }

    private void AnimationsComplete()
    {
        if (currentApplyPointsResultData.HasValue)
        {
            SendEnteredEventRoomLog(currentApplyPointsResultData.Value);
            SendAddedCollectionPtsLogIfApplicable(currentApplyPointsResultData.Value);
        }

        ToggleInput(true);
        onIntroComplete.SafeInvoke();
    }
    
    /// <summary>
    /// Sets up some useful references and and layout of all of the collection event nodes. This should be called after everything is in the view's hiearchy so that it all renders in the right order, gets carousel references, etc.
    /// </summary>
    private void CreatePath()
    {
        pathNodes = new List<CollectionPathNode>();
        currentBucket = evnt.CurrentRewardBucket;

        CollectionPathNode lastNode = null;
        for (int i = 0; i < grids.Length; ++i)
        {
            // Make a path ids for this bucket
            List<int> path = new List<int>();
            CollectionRewardTier[] bucketTiers = evnt.RewardTiersForBucket(i);
            bucketTiers.ForEach(t => path.Add(t.Node));
            grids[i].SetPath(path);

            // Generate the path nodes along the spline
            List<CatMullRom> nodes = grids[i].GetSplinePoints(view.GetEventSpecificPrefab("collection_path_node"));
            
            // Link this and last path
            if (lastNode)
            {
                lastNode.SetNext(nodes[0]);
            }

            // Cache the node
            foreach (CollectionPathNode node in nodes)
            {
                pathNodes.Add(node);
            }
            
            lastNode = pathNodes.Last();
        }
    }

    private void SetProgressIndicatorNode(CollectionPathNode node)
    {
        if (progressIndicatorNode) { progressIndicatorNode.SetHandle(null); }
        progressIndicatorNode = node;
        node.SetHandle(progressIndicator);
    }

    /// <summary>
    /// Goes through the path and determines the type of indicator TO SHOW on each node. Also updates the carousel selected item to acknowledge the node the player is currently at.
    /// </summary>
    private void UpdatePath()
    {
        int activeTierIdx = evnt.ActiveRewardTierIndex;
        for (int i = 0; i < pathNodes.Count; ++i)
        {
            int tierIdx = i;
            CollectionPathNode node = pathNodes[i];
            float percentage = 0f;

            if (activeTierIdx == tierIdx)
            {
                percentage = evnt.PercentageTowardsNextRewardTier;
            }
            else if (activeTierIdx > tierIdx)
            {
                percentage = 1f;
            }

            node.Initialize(this, evnt.RewardTiers[i], percentage, tierIdx, evnt.Progress.CurrentTierLoop);
            node.UpdateBucketVisibility(currentBucket, activeTierIdx);
        }
        
        carousel.SelectCarouselItem(currentBucket, false);
    }

    /// <summary>
    /// Should the collection event track back to the beginning of the collection event on completing the last tier in a cycle, this method restores all of the nodes to be as if it were a freshly entered collection event.
    /// </summary>
    private void UpdateForNewCycleAndContinueAnimations(int nextCycle)
    {
        CollectionPathNode startingNode = pathNodes[0];
        currentBucket = startingNode.Bucket;
        
        for (int i = 0; i < pathNodes.Count; ++i)
        {
            int tierIdx = i;
            CollectionPathNode node = pathNodes[i];
            node.Initialize(this, evnt.RewardTiers[i], 0f, tierIdx, nextCycle);
            node.UpdateBucketVisibility(currentBucket, 0);
        }
        
        progressText.text = TextFormatter.Commas(0L);
        SetProgressIndicatorNode(startingNode);
        carousel.SelectCarouselItem(currentBucket, false);
        
        // If on reaching the completed node, the player caused points to rollover onto the next cycle, play the rest of the sequence
        if (evnt.Progress.UnAppliedProgress > 0)
        {
            UpdateWallet();
        }
        else
        {
            AnimationsComplete();
        }
    }
    
    private void SendEnteredEventRoomLog(CollectionEvent.ApplyPointsResultData applyPointsResultData)
    {
        EventData data = new EventData()
            .SetEventClass(evnt.GetLoggingClass())
            .SetTier(applyPointsResultData.Bucket)
            .SetRewardTier(applyPointsResultData.RewardTier)
            .SetEventReference(evnt.GetLoggingReference())
            .SetPointsEarned(applyPointsResultData.FinalPts)
            .SetQuantity(applyPointsResultData.PtsToNextTier)
            .SetLocation(view.LocationOpenedFrom)
            .SetTime(applyPointsResultData.FinalCycle + 1); // Tiers start at 0, but for legacy reasons it starts at 1 on the server.
        
        VelrilixServices.SingletonMonoBehaviour<MillionaireLogger>.Instance.UIEvent("collection_event_enter", data);
    }
    
    private void SendAddedCollectionPtsLogIfApplicable(CollectionEvent.ApplyPointsResultData applyPointsResultData)
    {
        if (applyPointsResultData.PtsAdded <= 0) { return; }
        
        TransactionData trData = new TransactionData("event_add_pts", evnt.GetLoggingReference());
        trData.Data
            .SetEventClass(evnt.GetLoggingClass())
            .SetTier(applyPointsResultData.Bucket)
            .SetRewardTier(applyPointsResultData.RewardTier)
            .SetTime(applyPointsResultData.FinalCycle + 1); // Collection events start at cycle 0 but the logging requires a start at 1
        VelrilixServices.SingletonMonoBehaviour<MillionaireLogger>.Instance.Transaction(evnt.CollectionPointReference, -applyPointsResultData.PtsAdded, applyPointsResultData.PtsAdded, trData);
    }

    private void OnDisable()
    {
        ToggleInput(true);
    }
}
