/*
 * Builds and animates one tier row of a progress ladder. Initialize stores the tier info,
 * milestone index and stage reference, then calls RedrawTier to fill the cash text, background,
 * glow and any gift-box reward, and PopulateRewardTexts to fill the soft-currency and optional
 * event-points labels. Later, UpdateTier sets particles and alpha from the tier's position
 * relative to the player. PlayMilestoneAnimation runs a queued scale-and-fade sequence that
 * redraws the tier midway. RedrawTier, UpdateTier and the animation all read the stored fields, so
 * Initialize must run before them.
 */
using Model;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Utilities;

// Represents the floating checkpoint tier container class used in WDTOM Progress View. 
public class PvPProgressViewTier : MonoBehaviour
{
    [SerializeField] private PrefabInstantiator tierParticleInstantiator;
    [SerializeField] private Sprite tierBackgroundSprite;
    [SerializeField] private Sprite tierCheckpointBackgroundSprite;
    [SerializeField] private GameObject glow;
    [SerializeField] private GameObject eventPointsRewardContainer;
    [SerializeField] private Image tierBackgroundImage;
    [SerializeField] private Image tierAnimationBackgroundImage;
    [SerializeField] private Image eventPointsRewardIcon;
    [SerializeField] private Text cashAmount;
    [SerializeField] private Text softCurrencyRewardText;
    [SerializeField] private Text eventPointsRewardText;
    [SerializeField] private ImageOrCanvasGroup canvasGroup;
    [SerializeField] private GameObject content;
    
    [Header("GiftBox")]
    [SerializeField] private PrefabInstantiator giftBoxInstantiator;
    [SerializeField] private MultiPrefabInstantiator giftBoxGrindProgressIconInstantiator;
    [SerializeField] private GameObject giftBoxGodRays;

    /// <summary>
    /// Alpha used for claimed tiers; UpdateTier and PlayMilestoneAnimation tween canvasGroup
    /// between this value and 1.
    /// </summary>
    private const float TIER_COMPLETE_ALPHA = 0.35f;
    private QuestionTierInfo tierInfo;
    private int milestoneIndex;
    private string stageReference;
    
    // Prepare the dynamic tier view object based on the provided tier info.
    public void Initialize(QuestionTierInfo tierInfo, CollectionEvent activeCollectionEvent, string stageReference, bool topTier, int milestoneIndex)
    {
        this.tierInfo = tierInfo;
        this.milestoneIndex = milestoneIndex;
        this.stageReference = stageReference;

        // RedrawTier reads the fields assigned just above, so those assignments have to come
        // first.
        RedrawTier(topTier);

        PopulateRewardTexts(tierInfo, activeCollectionEvent);
        
        if (giftBoxGodRays != null)
        {
            // God rays appear only on the top tier, and only when that tier carries a gift-box
            // reward.
            giftBoxGodRays.SetActive(topTier && tierInfo.RewardTier != null);
        }
    }

    /// <summary>
    /// When ignoreBackgroundUpdate is true, cash, sprite and glow are skipped but the gift box and
    /// its icons are still rebuilt. A top tier never has its cash text or background sprite touched
    /// here.
    /// </summary>
    public void RedrawTier(bool topTier, bool ignoreBackgroundUpdate = false)
    {
        if (!ignoreBackgroundUpdate)
        {
            if (!topTier)
            {
                cashAmount.text = $"{TranslationStore.Get("currency_symbol")} {TextFormatter.Commas(tierInfo.CashAmount)}";
                // Safe tiers use the checkpoint sprite and also turn on the glow below.
                tierBackgroundImage.sprite = tierInfo.IsSafe ? tierCheckpointBackgroundSprite : tierBackgroundSprite;
            }
            
            glow.SetActive(tierInfo.IsSafe);
        }

        if (tierInfo.RewardTier != null)
        {
            Box box = giftBoxInstantiator.Instantiate<Box>();
            // The box is set up from the reward's gift-box reference and the stage reference
            // stored by Initialize.
            box.Initialize(tierInfo.RewardTier.GiftBoxReference, stageReference);
            
            // Only milestone indices 0 and 1 set this object's tag; any other index leaves the tag
            // unchanged.
            if (milestoneIndex == 0)
            {
                tag = "ftue_money_ladder_milestone";
            }
            else if (milestoneIndex == 1)
            {
                tag = "ftue_money_ladder_second_milestone";
            }
            
            var stage = StageStore.Get(stageReference);
            // grindProgress is a count derived from the user's level, the box and the stage, and
            // that many icons are created; for example, 3 gives three icons.
            var grindProgress = GiftBoxGrind.ProgressEarnedIfBoxEarned(Millionaire.Instance.User.Level, 
                tierInfo.RewardTier.GiftBoxReference, stage);
            
            // Clearing first keeps repeated redraws from stacking icons, and moving the
            // instantiator to the last sibling draws the icons above the other children.
            giftBoxGrindProgressIconInstantiator.DestroyAllObjects();
            giftBoxGrindProgressIconInstantiator.InstantiateMany<GameObject>(grindProgress);
            giftBoxGrindProgressIconInstantiator.transform.SetAsLastSibling();
        }
    }
    
    public void ToggleGodRays(bool enable)
    {
        if (giftBoxGodRays != null)
        {
            giftBoxGodRays.SetActive(enable);
        }
    }

    /// <summary>
    /// For the current tier, tiersLeft picks the particle: 0 gives "top", 1 or 2 gives "medium",
    /// and above 2 gives "small". A negative value spawns nothing.
    /// </summary>
    public void UpdateTier(bool isCurrent, bool claimed, bool justClaimed, int tiersLeft)
    {
        // Do not show animation and particles for released, claimed tiers.
        if (isCurrent)
        {
            if (tiersLeft == 0)
            {
                // Show current tier animation on max tier case.
                var particle = tierParticleInstantiator.InstantiateByDictionary<Transform>("top");
            }
            else if (tiersLeft == 1 || tiersLeft == 2)
            {
                var particle = tierParticleInstantiator.InstantiateByDictionary<Transform>("medium");
            }
            else if (tiersLeft > 2)
            {
                var particle2 = tierParticleInstantiator.InstantiateByDictionary<Transform>("small");
            }
        }

        // When tiersLeft is 0 or less, the background animation and alpha are left as they were.
        if (tiersLeft > 0)
        {
            // Show tier animation if necessary.
            // Hide for released + claimed tiers.
            tierAnimationBackgroundImage.gameObject.SetActive(isCurrent);

            // justClaimed tweens alpha over 0.7s after a 0.3s delay, while claimed sets 0.35 at
            // once; justClaimed takes priority over claimed.
            if (justClaimed)
            {
                // Animate grey color on claimed tiers.
                LeanTweenHelper.Alpha(canvasGroup, TIER_COMPLETE_ALPHA, 1f, 0.7f).setEase(LeanTweenType.easeInOutSine)
                    .setDelay(0.3f);
            }
            else if (claimed)
            {
                // Grey color on claimed tiers.
                canvasGroup.Alpha = TIER_COMPLETE_ALPHA;
            }
            else
            {
                canvasGroup.Alpha = 1f;
            }
        }
    }

    public GameObject GetGiftBox()
    {
        // Returns the instantiator's own GameObject rather than the box, and null while no box has
        // been instantiated.
        return giftBoxInstantiator.InstantiatedObject == null ? null : giftBoxInstantiator.gameObject;
    }

    public void DisableCurrentTierBlinking()
    {
        // Hides the blinking background and removes the particle; a later UpdateTier call with
        // isCurrent true shows them again.
        tierAnimationBackgroundImage.gameObject.SetActive(false);
        tierParticleInstantiator.DestroyObject();
    }
    
    // Plays the milestone animation for the dynamic tier object.
    public void PlayMilestoneAnimation(bool controlAlpha, UnityAction onComplete = null)
    {
        // Each step calls resume when its tween finishes, so the queue runs the steps strictly in
        // order.
        var queue = new ActionQueue();

        if (controlAlpha)
        {
            queue.Enqueue(resume =>
            {
                // With controlAlpha, the animation is bracketed by two 0.2s alpha tweens between 1
                // and 0.35.
                LeanTweenHelper.Alpha(canvasGroup, 1f, TIER_COMPLETE_ALPHA, 0.2f).setOnComplete(resume.Invoke);
            });
        }

        queue.Enqueue(resume =>
        {
            LeanTween.scale(content, new Vector2(1.1f, 1.1f), 0.4f).setEase(LeanTweenType.easeInExpo).setOnComplete(resume.Invoke);
        });

        queue.Enqueue(resume =>
        {
            // Scaling y to 0 flattens the content, so the redraw in the next step happens while it
            // is not visible.
            LeanTween.scale(content, new Vector2(1.1f, 0), 0.5f).setEase(LeanTweenType.easeInExpo).setOnComplete(resume.Invoke);
        });

        queue.EnqueueImmediateConsuming(() =>
        {
            // Redraws as a non-top tier, which refreshes the cash text, background and glow.
            RedrawTier(false, false);
        });

        queue.Enqueue(resume =>
        {
            LeanTween.scale(content, new Vector2(1.1f, 1.1f), 0.5f).setEase(LeanTweenType.easeOutExpo).setOnComplete(resume.Invoke);
        });

        queue.Enqueue(resume =>
        {
            LeanTween.scale(content, new Vector2(1f, 1f), 0.5f).setEase(LeanTweenType.easeInExpo).setOnComplete(resume.Invoke);
        });

        if (controlAlpha)
        {
            queue.Enqueue(resume =>
            {
                LeanTweenHelper.Alpha(canvasGroup, TIER_COMPLETE_ALPHA, 1f, 0.2f).setEase(LeanTweenType.easeInExpo).setOnComplete(resume.Invoke);
            });
        }

        queue.EnqueueImmediateConsuming(() =>
        {
            // Runs last, after every tween step has resumed the queue.
            onComplete.SafeInvoke();
        });

        queue.Start();
    }

    // Populate the reward texts used in the milestone tier.
    private void PopulateRewardTexts(QuestionTierInfo tierInfo, CollectionEvent activeCollectionEvent)
    {
        softCurrencyRewardText.text = TextFormatter.Cash(tierInfo.CumulativeSoftCurrencyAmount);
        
        // Event points show only when the setting is on and an event is active. Otherwise the
        // container is hidden and the early return skips the lines that read
        // activeCollectionEvent.
        var showEventPointsInProgressView = SettingsStore.GetBool("show_event_points_in_progress_view") && activeCollectionEvent != null;

        if (!showEventPointsInProgressView)
        {
            eventPointsRewardContainer.SetActive(false);
            return;
        }
        
        eventPointsRewardContainer.SetActive(true);
        eventPointsRewardIcon.sprite = activeCollectionEvent.Icon;
        eventPointsRewardText.text = TextFormatter.Cash(tierInfo.CumulativeCollectionEventPoints);
    }
}
