/*
 * Builds and drives the stage-selection carousel, with one StageViewStage per stage, plus the info
 * panel that shows the focused stage's details. Initialize must run first: it creates the stage
 * list, the carousel and the reward box that later updates use. Show picks a stage to focus and
 * either jumps to it or plays the step-by-step unlock sequence. Every carousel focus change calls
 * OnStageShown, which rebuilds the panel: play button, bets, locked section or cost and reward
 * info, experts, event ribbons and mastery stars. Changes to active events are held until the next
 * OnShown, when all stage views are rebuilt.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Utilities;
using Model;
using TMPro;
using Game;
using View;
using static Model.FTUE;
using Opencoding.CommandHandlerSystem;

public class StageView : HomeSubView {

    [SerializeField] private StageViewStage stagePrefab;

    // Prefabs
    [SerializeField] private PrefabInstantiator boxInstantiator;

    // Stage display data
    [SerializeField] private Text stageNameText;
    /// <summary>
    /// Reward and cost labels are rewritten on every focus change by UpdateCostAndRewardInfo.
    /// </summary>
    [SerializeField] private Text currencyRewardText;
    [SerializeField] private Text eventPointRewardText;
    [SerializeField] private Text costCurrencyText;
    [SerializeField] private Image eventPointsIcon;

    /// <summary>
    /// Hidden when the focused stage has no collection event, so stale point text under it is never
    /// visible.
    /// </summary>
    [SerializeField] private GameObject eventPointsRewardSection;
    [SerializeField] private GameObject expertSection;
    [SerializeField] private GameObject title;

    // Containers
    [SerializeField] private GameObject stageInfoSection;

    // Carousel
    [SerializeField] private GenericCarousel stageCarousel;
    /// <summary>
    /// Parent for the instantiated stage views. Their order here matches stageList and the carousel
    /// indices.
    /// </summary>
    [SerializeField] private RectTransform carouselTransform;

    // Buttons
    [SerializeField] private JButton backButton;
    [SerializeField] private JButton playButton;

    // Expert section
    [SerializeField] private PrefabInstantiator legendaryExpertInstantiator;
    [SerializeField] private CollectExpertsView collectExpertsView;
    [SerializeField] private Text unlockedExpertCount;

    // Popup overlay
    [SerializeField] private List<GameObject> popups;
    /// <summary>
    /// Covers the screen behind popups and closes all of them when pressed. It is kept active only
    /// while at least one popup in the list is active.
    /// </summary>
    [SerializeField] private JButton popupOverlay;

    [SerializeField] View.StageMasteryView stageMasteryView;
    [SerializeField] TweenAnimator animator;

    // Locked section
    [Header("Locked Section")]
    [SerializeField] GameObject lockedSectionsContainer;
    /// <summary>
    /// Exactly one of these two is active while a stage is locked, chosen by whether the unlock
    /// reward is shown.
    /// </summary>
    [SerializeField] GameObject lockedSectionNoReward;
    [SerializeField] GameObject lockedSectionWithReward;
    [SerializeField] Text lockedLevelTextNoReward;
    [SerializeField] Text lockedLevelTextWithReward;
    [SerializeField] ItemAmountDisplay lockedSectionStageRewardDisplay; 

    // Special stage components
    [Header("Special Stage Components")]
    [SerializeField] StageViewBetButtons betButtons;
    [SerializeField] ThemedStageInfo themedStageInfo;
    [SerializeField] PrefabInstantiator uniqueStageInfoInstantiator;
    [SerializeField] PrefabDictionary eventSpecificPrefabs;
    [SerializeField] LabelBadge collectionEventRibbon;
    [SerializeField] LabelBadge flashEventRibbon;
    [SerializeField] BonusSticker discountDaysSavings;

    [Header("Ribbon Colors")]
    [SerializeField] Color ribbonHUSColor;
    [SerializeField] Color ribbonDefaultColor;

    // Internal state
    // ==============
    List<StageViewStage> stageList;
    /// <summary>
    /// Created once in Initialize and reused for every stage.
    /// </summary>
    private Box rewardBox;
    /// <summary>
    /// Fallback focus index for Show when no reference is given or the reference is not found.
    /// </summary>
    int startStageIdx;
    /// <summary>
    /// Pending stage list from OnActiveEventsChanged. Null means nothing is waiting to be rebuilt.
    /// </summary>
    List<Stage> newActiveStages;

    public override void OnShown() {
        // Rebuilds here rather than when events change, so the carousel is not rebuilt while
        // hidden. Old views are destroyed and the list is cleared before the new ones are added,
        // so indices start again at zero.
        if (newActiveStages != null) {
            foreach (StageViewStage stage in stageList) {
                Destroy(stage.gameObject);
            }
            stageList.Clear();
            InitializeStageViewsAndCarousel(newActiveStages);
            newActiveStages = null;
        }
    }

    public void Initialize(List<Stage> stageData, int startStageIdx, UnityAction onBackButton) {
        // Must come before InitializeStageViewsAndCarousel, which adds to this list.
        stageList = new List<StageViewStage>();

        backButton.SetAction(onBackButton);
        this.startStageIdx = startStageIdx;

        InitializeStageViewsAndCarousel(stageData);

        collectExpertsView.Initialize(true);
        popupOverlay.SetAction(DisableAllPopups);

        // Must exist before any focus change, because UpdateCostAndRewardInfo updates this box.
        rewardBox = boxInstantiator.Instantiate<Box>();

        betButtons.Initialize();

        // The mastery view gets UpdatePopupOverlay so it can update the overlay when it opens or
        // closes its own popup.
        stageMasteryView.Initialize(ABTests.IsActive("stage_mastery"), UpdatePopupOverlay);
    }

    /// <summary>
    /// Show the window with the given stage focused. If reference is null, then default to focus on
    /// HUS.
    /// </summary>
    public void Show(string stageReference = null) {
        
        // Example: with stages [A, B, C], a reference to C gives 2, and an unknown reference falls
        // back to startStageIdx.
        int stageIdx;
        if (stageReference != null) {
            stageIdx = stageList.FindIndex((StageViewStage stage) => { return stage.StageModel.Reference == stageReference; });
            if (stageIdx < 0) {
                stageIdx = startStageIdx;
            }
        } else {
            stageIdx = startStageIdx;
        }

        int userLevel = Millionaire.Instance.User.Level;

        // The unlock animation is skipped when the target is the first stage, since there is no
        // earlier stage to animate from.
        if (StageUnlockHelper.ShouldPerformStageUnlockAnim(userLevel) && stageIdx > 0) {
            StartStageUnlockAnimation(stageIdx, userLevel);
        } else {
            ImmediatelyFocusOnStage(stageIdx);
        }

        // When this FTUE trigger fires, carousel input is switched off and the offer trigger is
        // not sent on this show.
        if(FTUEManager.Trigger(Trigger.StageCarouselViewed)) {
            //Prevent accidental stage unlocking during FTUE
            stageCarousel.ToggleInputListener(false);
        }else {
            EventManager.Trigger<OfferManager.TriggerData>(EventKeys.LTOTrigger, new OfferManager.TriggerData(Model.OfferGroup.Trigger.EnterStageCarousel));    
        }

        int gamesPlayed = PlayerStats.GetUserInstance().GameCount;
        // Only after 1 to 3 games. The pulse is first turned off, then turned back on after a
        // configured delay.
        if (gamesPlayed > 0 && gamesPlayed < 4) {
            playButton.Pulse = false;
            this.Schedule(SettingsStore.GetFloat("play_ftue_pulse_delay"), () => {
                playButton.Pulse = true;
            });
        }
    }

    public void OnActiveEventsChanged(List<Model.Stage> newActiveStages) {
        this.newActiveStages = newActiveStages;
    }

    private void InitializeStageViewsAndCarousel(List<Stage> stageData) {
        // Each view is built with the current user level, which fixes its flash-event ribbon data
        // until it is rebuilt.
        foreach (Stage sData in stageData) {
            StageViewStage stage = Instantiate(stagePrefab, carouselTransform, false);
            stage.Initialize(sData, Millionaire.Instance.User.Level);
            stageList.Add(stage);
        }

        // The carousel receives the views' GameObjects in list order and calls OnStageShown with
        // the index of each newly focused item.
        stageCarousel.Initialize(new List<GameObject>(stageList.Map((s) => { return s.gameObject; })), OnStageShown);
    }

    /// <summary>
    /// Updates the panel first, then tells exactly one view it has focus and every other view that
    /// it has lost focus.
    /// </summary>
    private void OnStageShown(int stageIndex) {
        UpdateStageInfo(stageIndex);

        for (int i = 0; i < stageList.Count; ++i) {
            if (i == stageIndex) {
                stageList[i].OnGainFocus();
            } else {
                stageList[i].OnLoseFocus();
            }
        }
    }

    private void UpdateStageInfo(int stageIndex) {
        int userLevel = Millionaire.Instance.User.Level;
        var stage = stageList[stageIndex];

        var lastUnlockedStage = StageUnlockHelper.GetLastUnlockedStage();

        // Compares against the last stage the unlock helper recorded, not the user level. A stage
        // the user's level already reaches still counts as locked until its unlock animation has
        // recorded it.
        bool unlocked = lastUnlockedStage.UnlockLevel >= stage.StageModel.UnlockLevel;

        CollectionEvent collectionEvent = stage.StageModel.GetAffectingCollectionEvent();

        playButton.gameObject.SetActive(unlocked);
        stageNameText.text = stage.StageModel.Name;

        // The callback re-runs the cost and reward update whenever the player changes the bet for
        // this stage.
        betButtons.UpdateForStage(stage, userLevel, () => {
            UpdateCostAndRewardInfo(stage, userLevel, collectionEvent);
        });

        // Update the stage info section
        bool shouldRestoreRecurringTournamentData = themedStageInfo.UpdateForStage(stage, userLevel);
        // The title is hidden when the themed info reports that it restores recurring tournament
        // data.
        title.gameObject.SetActive(!shouldRestoreRecurringTournamentData);

        // Closing popups and resetting both ribbons here keeps one stage's state from carrying
        // over to the next focused stage.
        DisableAllPopups();
        UpdatePopupOverlay();

        flashEventRibbon.gameObject.SetActive(false);
        collectionEventRibbon.gameObject.SetActive(false);

        // Update locked info section and check if locked section is displayed
        bool lockedSectionDisplayed = UpdateLockedInfoSection(unlocked, stage.StageModel, stageIndex, userLevel);

        UpdateStageInfoSection(stage, userLevel, lockedSectionDisplayed, collectionEvent);

        UpdateFlashEvent(stage);

        stageMasteryView.UpdateStageMasteryStars(unlocked, stage.StageModel);

        // The play action is replaced only for unlocked stages. Locked stages hide the button
        // instead, so its old action cannot be triggered.
        if (unlocked) {
            playButton.SetAction(() => {
                var stageEvent = stage.StageModel.RelatedStageEvent;

                // Event stages whose event is missing or expired show the "event ended" modal
                // instead of starting play.
                if (stage.IsEventStage && (stageEvent == null || stageEvent.IsExpired())) {
                    EventManager.Trigger(EventKeys.ShowConfirmationModal, new ConfirmationModal.Data(
                        TranslationStore.Get("event_ended.title"),
                        TranslationStore.Get("event_ended.description")
                    ));
                } else {
                    EventManager.Trigger(EventKeys.PlayStage, new Game.PlayStageParameters(stage.StageModel, stage.Bet));
                }
            });
        }
    }

    /// <summary>
    /// Returns true when the locked section is shown, which tells UpdateStageInfoSection to hide
    /// the normal info.
    /// </summary>
    private bool UpdateLockedInfoSection(bool unlocked, Stage stage, int stageIdx, int userLevel) {

        lockedSectionsContainer.SetActive(!unlocked);
        if (unlocked) {
            return false;
        }

        // How many stages past the highest unlocked index this one is. For example, max unlocked
        // index 3 and stage index 5 give 2.
        int stageUnlocksAway = stageIdx - StageStore.GetMaxUnlockedStageIndex(userLevel);

        // The reward is shown only when the A/B test is on, the stage has an unlock reward, and
        // the stage is no more than the configured number of unlocks away. For example, with a
        // setting of 2, a distance of 2 shows the reward and a distance of 3 does not.
        bool showRewardSection = ABTests.IsActive("stage_unlock_rewards") && stage.UnlockReward != null
            && !(SettingsStore.GetInt("num_stage_welcome_rewards_to_display") < stageUnlocksAway);

        lockedSectionNoReward.SetActive(!showRewardSection);
        lockedSectionWithReward.SetActive(showRewardSection);

        // Writes the unlock level into whichever locked layout is active.
        var levelText = showRewardSection ? lockedLevelTextWithReward : lockedLevelTextNoReward;
        levelText.text = TranslationStore.Format("stage_info.locked_section.level_display", stage.UnlockLevel);

        if (showRewardSection) {
            var itemAmount = stage.UnlockReward;
            lockedSectionStageRewardDisplay.Initialize(itemAmount,
                StageUnlockHelper.FormatStageUnlockRewardAmountText(itemAmount.ItemAmount),
                stageReference: stage.Reference);
        }

        return true;
    }

    private void UpdateStageInfoSection(StageViewStage stage, int userLevel, bool lockedSectionDisplayed, CollectionEvent collectionEvent) {

        // The locked and info sections exclude each other. The unique-info instance is hidden too,
        // so a previous event stage's panel does not stay visible.
        if (lockedSectionDisplayed) {
            // Hide the info section because we are showing the locked section instead.
            stageInfoSection.SetActive(false);
            uniqueStageInfoInstantiator.gameObject.SetActive(false);
            return;
        }

        // Runs before the unique-info check, so cost and reward labels are up to date on both
        // paths.
        UpdateCostAndRewardInfo(stage, userLevel, collectionEvent);

        // See if this stage has unique info
        // If it does, we'll use that, otherwise, we'll use the default stageinfo section
        bool hasUniqueStageInfo = InitializeUniqueStageInfoSection(stage.StageModel);
        if (hasUniqueStageInfo) {
            return;
        }

        // Reached only when no event prefab was used, so the default info section is shown.
        uniqueStageInfoInstantiator.gameObject.SetActive(false);
        stageInfoSection.SetActive(true);

        // Update the collection event
        UpdateCollectionEvent(stage, userLevel, collectionEvent);

        // Update the experts
        UpdateExperts(stage.StageModel);
    }

    /// <summary>
    /// Returns true only when the stage's event names a prefab and the dictionary has it. In every
    /// other case the caller falls back to the default section.
    /// </summary>
    private bool InitializeUniqueStageInfoSection(Stage stage) {

        IEvent relatedEvent = stage.RelatedStageEvent;
        if (relatedEvent == null) {
            return false;
        }

        if (relatedEvent.StageViewInfoPrefabReference == null) {
            return false;
        }

        GameObject prefab = eventSpecificPrefabs.Get(relatedEvent.StageViewInfoPrefabReference);
        if (prefab) {
            // Destroys the previous event prefab instance first, so at most one unique info panel
            // exists at a time.
            uniqueStageInfoInstantiator.DestroyObject();
            StageViewInfoPrefab infoPrefabInstance = uniqueStageInfoInstantiator.Instantiate<StageViewInfoPrefab>(prefab);
            stageInfoSection.SetActive(false);
            uniqueStageInfoInstantiator.gameObject.SetActive(true);
            infoPrefabInstance.Initialize(stage);
            return true;
        }

        return false;
    }

    private void UpdateCostAndRewardInfo(StageViewStage stage, int userLevel, CollectionEvent collectionEvent) {

        int softCost = 0;
        // A chosen bet sets the cost. Without one, the stage's event-adjusted cost for this level
        // is used. Only the "soft_currency" amount is displayed.
        if (stage.Bet != null) {
            softCost = stage.Bet.GetCost(stage.StageModel, userLevel).Amount("soft_currency");
        } else {
            softCost = stage.StageModel.GetEventAdjustedCost(userLevel).Amount("soft_currency");
        }

        costCurrencyText.text = TextFormatter.Cash(softCost, 1, true);
        currencyRewardText.text = TextFormatter.Cash(stage.StageModel.GetMaxCurrencyReward(stage.Bet), 2, false);
        rewardBox.UpdateBox("gold", stage.StageModel.Reference);

        // Point text is left unchanged when there is no event. UpdateCollectionEvent hides its
        // section in that case.
        if (collectionEvent != null) {
            eventPointRewardText.text = collectionEvent.MaxPointsPossible(stage.StageModel, userLevel, stage.Bet).ToString();
        }
    }

    private void UpdateExperts(Stage stageModel) {

        // Finds the legendary expert unlocked by this stage, if any. The previous instance is
        // always destroyed first.
        Expert legendaryExpert = ExpertStore.Find(expert => stageModel.Reference == expert.UnlockStageReference && expert.Legendary);

        legendaryExpertInstantiator.DestroyObject();
        expertSection.SetActive(legendaryExpert != null);
        if (legendaryExpert == null) {
            return;
        }

        ExpertMenuItem expertMenuItem = legendaryExpertInstantiator.Instantiate<ExpertMenuItem>();
        // Clicking the expert item opens or closes the collect-experts panel instead of selecting
        // the expert.
        expertMenuItem.Initialize(0, legendaryExpert, 0, (expert) => { ToggleExpertInfoPanel(); }, new ExpertMenuItem.ExpertOptionsData(false, false, false));

        collectExpertsView.SetExpertList(stageModel);

        // Counts owned non-legendary experts tied to this stage. The count is capped at 6 and
        // shown as a fraction of 6, so 8 owned shows as 6 of 6.
        int purchasedExpertCount = PlayerExpertStore.All().CountWhere(expert => expert.Expert.UnlockStageReference == stageModel.Reference && expert.Expert.Legendary == false);
        unlockedExpertCount.text = TextFormatter.Fraction(Mathf.Min(6, purchasedExpertCount), 6);
    }

    private void UpdateCollectionEvent(StageViewStage stage, int userLevel, CollectionEvent collectionEvent) {
        if (collectionEvent != null) {
            // Must run before the ribbon update, which copies this icon sprite.
            eventPointsIcon.sprite = collectionEvent.Icon;
        }
        UpdateCollectionEventRibbon(collectionEvent, stage, userLevel);

        eventPointsRewardSection.SetActive(collectionEvent != null);
    }

    private void UpdateCollectionEventRibbon(CollectionEvent collectionEvent, StageViewStage stage, int userLevel) {

        // The ribbon is shown only for reachable campaign stages with an active collection event.
        if (stage.StageModel.UnlockLevel > userLevel || collectionEvent == null || stage.StageModel.IsCampaignStage == false) {
            collectionEventRibbon.SetActive(false);
            return;
        }

        collectionEventRibbon.SetActive(true);

        // The highest unlocked affected stage gets the "most points" text and the special color.
        // Any other affected stage gets the "get points" text.
        bool isHighestPointStage = stage.StageModel.Reference == collectionEvent.HighestUnlockedAffectedStage(userLevel).Reference;
        collectionEventRibbon.UpdateText(TranslationStore.Get(isHighestPointStage ? "collection_event_stage_ribbon.most_points" : "collection_event_stage_ribbon.get_points"));
        collectionEventRibbon.LabelBackground.color = isHighestPointStage ? ribbonHUSColor : ribbonDefaultColor;

        collectionEventRibbon.UpdateIcon(eventPointsIcon.sprite);
    }

    private void UpdateFlashEvent(StageViewStage stage) {

        // Uses the ribbon data each stage view computed at initialization. No event means both the
        // ribbon and the discount sticker are hidden.
        if (!stage.EventData.EventActive) {
            flashEventRibbon.SetActive(false);
            discountDaysSavings.gameObject.SetActive(false);
            return;
        }

        if (stage.EventData.ShowLabel) {
            flashEventRibbon.SetActive(true);
            flashEventRibbon.UpdateText(stage.EventData.LabelText);
            flashEventRibbon.UpdateIcon(stage.EventData.EventIconSprite);

            flashEventRibbon.LabelBackground.color = stage.EventData.UseSpecialColor ? ribbonHUSColor : ribbonDefaultColor;
        } else {
            flashEventRibbon.SetActive(false);
        }

        // The sticker needs both a discount percent and the view's flag that real savings exist.
        if (stage.EventData.DiscountPercent.HasValue &&
            stage.EventData.ShowDiscountSticker) {
            discountDaysSavings.gameObject.SetActive(true);
            discountDaysSavings.Initialize(stage.EventData.DiscountPercent.Value, true);
        } else {
            discountDaysSavings.gameObject.SetActive(false);
        }
    }

    private void ToggleExpertInfoPanel() {
        // Flips the panel, then refreshes the overlay so it matches the new popup state.
        collectExpertsView.gameObject.SetActive(!collectExpertsView.gameObject.activeSelf);
        UpdatePopupOverlay();
    }

    private void UpdatePopupOverlay() {
        bool anyPopupsActive = false;
        foreach (GameObject popup in popups) {
            if (popup.activeSelf) {
                anyPopupsActive = true;
                break;
            }
        }
        popupOverlay.gameObject.SetActive(anyPopupsActive);
    }

    private void DisableAllPopups() {
        foreach (GameObject popup in popups) {
            popup.SetActive(false);
        }
        popupOverlay.gameObject.SetActive(false);
    }

    private void ImmediatelyFocusOnStage(int stageIdx) {
        // Jumps without animating, then plays the view's enter animation.
        stageCarousel.SelectCarouselItem(stageIdx, false, null);
        animator.PlayEnterAnimation();
    }

    /// <summary>
    /// Plays one unlock step and, if needed, queues another. The step starts at srcStageIdx, the
    /// stage before the next unlock, and moves to the following stage. For example, max unlocked
    /// index 5 and distance 2 give source 3 and target 4. Because 4 &lt; 5, another pass is queued.
    /// That pass recomputes its indices from StageUnlockHelper after the last unlocked stage has
    /// been recorded as 4.
    /// </summary>
    private void StartStageUnlockAnimation(int finalDestIdx, int userLevel) {

        int distanceToHus = StageUnlockHelper.CalculateDistanceToHus(userLevel);
        int maxUnlockedStageIndex = StageStore.GetMaxUnlockedStageIndex(userLevel);
        int srcStageIdx = maxUnlockedStageIndex - distanceToHus;

        int targetStageIdx = srcStageIdx + 1;
        Stage targetStageModel = stageList[targetStageIdx].StageModel;

        // Play stays disabled from the start of the sequence until the last queued step re-enables
        // it.
        playButton.Interactable = false;

        ActionQueue q = new ActionQueue();
        q.EnqueueImmediateConsuming(() => {
            stageCarousel.ToggleAllInput(false);
        });
        // Each Enqueue step waits until its resume callback is called, so carousel moves,
        // animations and the unlock modal run one after another.
        q.Enqueue((UnityAction resume) => {
            stageCarousel.SelectCarouselItem(srcStageIdx, false, onComplete: resume);
        });
        q.Enqueue((UnityAction resume) => {
            animator.PlayEnterAnimation(resume);
        });
        q.EnqueueDelay(this, 0.4f);
        q.Enqueue((UnityAction resume) => {
            stageCarousel.SelectCarouselItem(targetStageIdx, true, onComplete: resume);
        });
        q.EnqueueDelay(this, 0.7f);
        q.Enqueue((UnityAction resume) => {
            EventManager.Trigger(EventKeys.ShowStageUnlock, new StageUnlock.Data(targetStageModel, resume));
        });
        q.EnqueueImmediateConsuming(() => {
            stageCarousel.ToggleAllInput(true);
        });
        q.EnqueueImmediateConsuming(() => {
            // Recording the unlocked stage after the modal closes makes UpdateStageInfo treat the
            // target as unlocked when it is next refreshed.
            StageUnlockHelper.UpdateLastUnlockedStageToStage(targetStageModel.Reference);
        });

        // More stages remain below the max unlocked index, so the next pass is queued instead of
        // finishing here.
        if (targetStageIdx < maxUnlockedStageIndex) {
            q.EnqueueImmediateConsuming(() => {
                StartStageUnlockAnimation(finalDestIdx, userLevel);
            });
        } else {
            q.EnqueueImmediateConsuming(() => {
                // On the last pass, the record is moved up to the highest unlocked stage for this
                // level.
                StageUnlockHelper.UpdateLastUnlockedStageToHUS(userLevel);
            });

            // If the last unlocked stage is the requested one, the sequence focuses it
            // immediately. Otherwise the carousel animates on to the requested stage.
            if (targetStageIdx == finalDestIdx) {
                q.EnqueueImmediateConsuming(() => {
                    ImmediatelyFocusOnStage(finalDestIdx);
                });
            } else {
                q.Enqueue((UnityAction resume) => {
                    stageCarousel.SelectCarouselItem(finalDestIdx, true, onComplete: resume);
                });
            }
        }

        q.EnqueueImmediateConsuming(() => {
            playButton.Interactable = true;
        });

        q.Start();
    }


}
