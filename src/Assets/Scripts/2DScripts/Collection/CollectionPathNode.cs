/*
 * Shows one reward tier as a node on a collection event path and runs its progress animation.
 * Initialize gets the tier's reward for the given cycle through the event panel. It then fills in
 * the icons, the scaled point requirement and the reward amount, and marks interesting special
 * rewards with a distinct bubble and particles. AnimateProgress animates this node's fill. If the
 * fill reaches 1 and a following node exists, that node plays its reward animation before the
 * caller's callback receives it; otherwise the callback receives the following node cast to this
 * type, which is null when there is none. UpdateBucketVisibility shows tier details only for tiers
 * after the active index.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class CollectionPathNode : CatMullRom
{
    // Core display elements
    [SerializeField] private Sprite normalBubbleSprite;
    [SerializeField] private Sprite specialBubbleSprite;
    [SerializeField] private Image eventIcon;
    [SerializeField] private Image nodeIcon;
    [SerializeField] private Image rewardIcon;
    [SerializeField] private Image backgroundBubbleIcon;
    [SerializeField] private Text rewardAmount;
    [SerializeField] private Text pointAmount;
    [SerializeField] private RectTransform content;

    // Views
    [SerializeField] private GameObject rewardContainer;
    [SerializeField] private GameObject nodeInfoSection;

    // Special effects
    [SerializeField] private GameObject specialParticles;

    /// <summary>
    /// Set in Initialize and read by Bucket and UpdateBucketVisibility, so neither may run before
    /// Initialize.
    /// </summary>
    private Model.CollectionRewardTier rewardTier;
    private CollectionEventPanel eventPanel;

    // Reward display
    private Model.ItemAmountWithData displayedReward;
    /// <summary>
    /// Kept so a later Initialize can destroy the previous icon before creating a new one, instead
    /// of stacking icons in the container.
    /// </summary>
    private GameObject rewardIconInstance;


    public int TierIndex { get; private set; }
    public int Cycle { get; private set; }

    public int Bucket
    {
        get
        {
            return rewardTier.Bucket;
        }
    }

    public RectTransform Content
    {
        get
        {
            return content;
        }
    }

    public void Initialize(CollectionEventPanel eventPanel, Model.CollectionRewardTier rewardTier, float fill, int tierIndex, int cycle)
    {
        // Particles and the normal bubble are reset on every call, so a reused node that showed a
        // special reward before does not keep that look.
        specialParticles.SetActive(false);

        // The reward may be null. The reward icon is then hidden, and the amounts, reward icon
        // instance and special styling below are all skipped.
        var reward = rewardTier.GetReward(eventPanel.Event, cycle);
        eventIcon.sprite = eventPanel.GetEventIcon();

        var icon = reward == null ? null : eventPanel.GetRewardIcon(reward.ItemReference);

        if (icon != null)
        {
            rewardIcon.gameObject.SetActive(true);
            rewardIcon.sprite = icon;
        }
        else
        {
            rewardIcon.gameObject.SetActive(false);
        }
        backgroundBubbleIcon.sprite = normalBubbleSprite;

        this.eventPanel = eventPanel;
        this.rewardTier = rewardTier;
        this.Fill = fill;
        this.TierIndex = tierIndex;
        this.Cycle = cycle;

        // Initializing view.
        if (reward != null)
        {
            displayedReward = reward;
            pointAmount.text = TextFormatter.Cash(rewardTier.GetScaledRequirements(cycle));
            rewardAmount.text = TextFormatter.Cash(displayedReward.Amount);

            if (rewardIconInstance != null)
            {
                GameObject.Destroy(rewardIconInstance);
            }

            var iconDescriptor = ItemIconHelper.GetEventRewardIconDescriptor(displayedReward);
            rewardIconInstance = ItemIconHelper.Instance.SetIcon(new ItemIconHelper.ContainerDescriptor(rewardContainer), iconDescriptor);

            // Special styling needs both a non-null reward and the tier's own check for this event
            // and cycle.
            if (rewardTier.IsInterestingSpecialReward(eventPanel.Event, cycle))
            {
                backgroundBubbleIcon.sprite = specialBubbleSprite;
                specialParticles.SetActive(true);
            }
        }
    }

    public void AnimateProgress(float fill, GrantedRewards allGrantedRewards, UnityEngine.Events.UnityAction<CollectionPathNode> onComplete)
    {
        // When the fill animation ends, OnFillAnimationComplete decides whether the next node
        // plays its reward before the callback runs.
        AnimateFill(fill, 2, () => OnFillAnimationComplete(allGrantedRewards, onComplete));
    }

    public void UpdateBucketVisibility(int currentBucket, int activeIndex)
    {
        // Details show only when the tier has a reward and lies after the active index. For
        // example, with activeIndex 3, tiers 4 and up show details and a white icon, while tiers 0
        // to 3 hide them and take FillColor.
        nodeInfoSection.SetActive(rewardTier.Reward != null 
                                  && activeIndex < TierIndex);

        nodeIcon.color = activeIndex < TierIndex ? Color.white : FillColor;
    }

    private void AnimateRewards(GrantedRewards allGrantedRewards, UnityEngine.Events.UnityAction<CollectionPathNode> onComplete)
    {
        // With no displayed reward, the callback gets this node at once without any reward
        // animation.
        nodeIcon.color = FillColor;

        if (displayedReward == null)
        {
            onComplete(this);
            return;
        }

        RewardAnimationSequenceHelper.AnimateReward(displayedReward.ItemAmount, allGrantedRewards, rewardContainer.transform as RectTransform
            , () =>
            {
                onComplete(this);
            }
        );
    }

    private void OnFillAnimationComplete(GrantedRewards allGrantedRewards, UnityEngine.Events.UnityAction<CollectionPathNode> onComplete)
    {
        // A full fill means the next tier is reached, so the next node animates its reward and
        // then passes itself to the callback. Otherwise the callback gets Next as a path node, or
        // null if none follows.
        if (Fill >= 1 && Next != null)
        {
            ((CollectionPathNode)Next).AnimateRewards(allGrantedRewards, onComplete);
        }
        else
        {
            onComplete(Next as CollectionPathNode);
        }
    }

    private void OnRewardAnimationComplete(UnityEngine.Events.UnityAction<CollectionPathNode> onComplete)
    {
        onComplete(Next as CollectionPathNode);
    }
}
