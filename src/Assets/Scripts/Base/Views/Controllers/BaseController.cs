/*
 * Base Unity controller for scene controllers: Awake sets up the core singletons and caches the
 * subclass's modal handler, and Start prepares the optional views and subscribes to event-bus keys
 * that route to modal, overlay, reward-animation, gift box and purchase flows. Store purchases
 * split into in-game currency purchases, which are granted at once, and in-app purchases, which
 * load the IAP manager, begin a purchase and finish in result handlers that only run after a
 * subclass calls RegisterIAPCallbacks. Reward displays chain their steps through ActionQueue, so
 * each view's close action resumes the next step. Shared state is the pending IAP context, a
 * confirmation modal deferred to the next Update, and the stage of the last collected gift box.
 */
using System.Collections.Generic;
using Model;
using UnityEngine;
using Utilities;
using View;
using UnityEngine.SceneManagement;
using GiftBoxCell = Model.GiftBoxCell;

public abstract class BaseController : EventListeningBehaviour
{
    /// <summary>
    /// Shown while an in-app purchase is in progress and hidden when the purchase flow completes;
    /// every use null-checks it, so a scene may leave it unassigned.
    /// </summary>
    [SerializeField] private GameObject fullScreenOverlay;
    [SerializeField] private QuitOverlay quitOverlay;
    [Header("Optional Views")]
    [SerializeField] private BoxOpenView boxOpenView;
    [SerializeField] private ExpertUpgradeView expertUpgradeView;

    /// <summary>
    /// Cached once in Awake from the subclass's BaseModalsHandler; HandleBackButtonPressed is the
    /// only member that null-checks it.
    /// </summary>
    private BaseModals baseModals;

    /// <summary>
    /// Set by the IAP result handlers and consumed by the next Update, which shows the modal and
    /// clears the field, so the modal opens from the frame loop rather than inside the IAP
    /// callback.
    /// </summary>
    private ConfirmationModal.Data? confirmationDataToShow;
    /// <summary>
    /// Non-null while an in-app purchase is in flight: StartIAPTransaction refuses to start
    /// another, OnPurchaseSuccess builds its transaction data from it, and OnPurchaseFlowComplete
    /// clears it.
    /// </summary>
    private StorePurchaseData? pendingIAPStorePurchaseContext;
    /// <summary>
    /// Written by OnGiftBoxCollect and read when the GiftBoxCollectRewards event arrives, so the
    /// box open view gets the stage of the box that was collected.
    /// </summary>
    private string lastCollectedGiftBoxStageReference;

    #region Static Fields

    /// <summary>
    /// Static, so it keeps its value across scene controllers for the whole session; TriggerLTO
    /// sets it whenever it shows an LTO modal, and nothing here resets it.
    /// </summary>
    public static bool LTOModalAutomaticallyShownThisSession { get; set; } = false;

    #endregion

    protected abstract string Name { get; }
    protected abstract BaseModals BaseModalsHandler { get; }
    protected BoxOpenView BoxOpenView => boxOpenView;

    /// <summary>
    /// Reads false when no overlay is assigned.
    /// </summary>
    protected bool FullScreenOverlayIsActive => fullScreenOverlay ? fullScreenOverlay.gameObject.activeSelf : false;

    /// <summary>
    /// Left null unless a subclass assigns it, in which case ShowObtainRewardsView only runs the
    /// caller's close callback.
    /// </summary>
    protected ObtainRewardsView ObtainRewardsView { get; set; }

    public void TransitionToScene(string scene, LevelManager.TransitionScene transitionScene = LevelManager.TransitionScene.Loader)
    {
        Millionaire.Instance.TransitionToScene(scene, transitionScene);
    }

    /// <summary>
    /// The base Awake runs first, then the singletons are initialized before the modal handler is
    /// read, so code reached from here can rely on Millionaire.Instance.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        InitializeSingletons();

        baseModals = BaseModalsHandler;
    }

    /// <summary>
    /// Listeners are registered only after the optional views are initialized, so events routed to
    /// those views find them ready.
    /// </summary>
    protected virtual void Start()
    {
        if (boxOpenView != null)
        {
            boxOpenView.Initialize();
        }

        if (expertUpgradeView != null)
        {
            expertUpgradeView.Initialize();
        }

        RegisterBaseListeners();
    }

    protected virtual void Update()
    {
        // Escape acts as the back key only while UI input is enabled; if no modal consumes it, the
        // quit overlay is offered instead.
        if (Input.GetKeyUp(KeyCode.Escape) && UIInput.IsEnabled)
        {
            if (!HandleBackButtonPressed())
            {
                QuitAction();
            }
        }

        // Shows a confirmation queued by a purchase callback at most once, because the field is
        // cleared straight after.
        if (confirmationDataToShow.HasValue)
        {
            ShowConfirmationModal(confirmationDataToShow.Value);
            confirmationDataToShow = null;
        }
    }

    /// <summary>
    /// Have the overriding class control the behavior of the back button
    /// </summary>
    protected virtual bool HandleBackButtonPressed()
    {
        // Returns false when there is no modal handler, which makes Update fall back to
        // QuitAction.
        return baseModals != null && baseModals.CloseModalViaBackButton();
    }

    protected virtual void QuitAction()
    {
        // Confirming the overlay quits the application; closing it runs HideQuitOverlay.
        ShowQuitOverlay("quit_modal.body", ApplicationHelper.Quit);
    }

    protected void ShowConfirmationModal(ConfirmationModal.Data data)
    {
        baseModals.ShowConfirmationModal(data);
    }

    protected void ShowPurchaseConfirmationModal(PurchaseConfirmationModalData data)
    {
        baseModals.ShowPurchaseConfirmationModal(data);
    }

    protected void ShowOutOfCurrencyModal(OutOfCurrencyModal.Data data)
    {
        baseModals.ShowOutOfCurrencyModal(data);
    }

    protected void ShowFullscreenOverlay()
    {
        if (fullScreenOverlay != null)
        {
            fullScreenOverlay.SetActive(true);
        }
    }

    protected void HideFullscreenOverlay()
    {
        if (fullScreenOverlay != null)
        {
            fullScreenOverlay.SetActive(false);
        }
    }

    protected void ShowFTUE(FTUE ftue)
    {
        baseModals.ShowFTUEModal(ftue);
    }

    protected void ShowLTOModal(LTOModal.Data data, UnityEngine.Events.UnityAction onClose = null)
    {
        baseModals.ShowLTOModal(data, onClose);
    }

    /// <summary>
    /// The callback is always honoured exactly once: it runs directly when the LTO is skipped or no
    /// offer exists, and otherwise becomes the LTO modal's close action.
    /// </summary>
    protected void TriggerLTO(User user, OfferGroup.Trigger trigger, bool showCurrentlyActiveIfNoneNew, UnityEngine.Events.UnityAction callback, string parameter = null)
    {
        // An LTO is skipped while an FTUE is active, any modal is on the stack, or the box open
        // view is active.
        if (FTUEManager.IsActive() || baseModals.NumberOfModalsOnStack > 0 || (this.BoxOpenView != null && this.BoxOpenView.IsActive))
        {
            // Do not risk interfering with other UI
            callback.SafeInvoke();
            return;
        }

        var newOffer = OfferManager.Trigger(trigger, user, parameter);
        // With the flag set and no new offer, the currently active offers are shown instead; the
        // LTOTrigger listener passes false, so that path only shows newly triggered offers.
        newOffer = showCurrentlyActiveIfNoneNew && newOffer.IsEmpty() ? OfferManager.CurrentlyActiveOffers : newOffer;
        if (!newOffer.IsEmpty())
        {
            LTOModalAutomaticallyShownThisSession = true;
            ShowLTOModal(new LTOModal.Data(newOffer, "triggered"), callback);
        }
        else
        {
            callback.SafeInvoke();
        }
    }

    protected virtual void ShowBoxOpenView(BoxOpenView.Data data)
    {
        // Captured before the first queued step overwrites data.OnClose with the queue's resume
        // action, so the caller's callback still runs once the whole flow ends.
        UnityEngine.Events.UnityAction onComplete = data.OnClose;
        if (boxOpenView == null)
        {
            onComplete.SafeInvoke();
            return;
        }

        // Goals and achievements are recorded only when a box open view exists, because the early
        // return above skips them.
        Utilities.PlayerGoalHelper.RecordGiftBoxOpening(data.GrantedRewards.GiftBoxRewards);
        PlayerAchievementHelper.RecordGiftBoxOpening(data.GrantedRewards.GiftBoxRewards);

        ActionQueue queue = new ActionQueue();

        queue.Enqueue(delegate (UnityEngine.Events.UnityAction resume)
        {
            // Closing the box view now resumes the queue, which moves on to the post-reward
            // animations.
            data.OnClose = resume;
            EventManager.Trigger(EventKeys.BoxOpenViewBegin, false);
            boxOpenView.ShowBoxOpening(data);
            // Registered under the key "box_open_flow"; the last queued step unregisters the same
            // key and list once the flow has finished.
            ModalHider.RegisterModalsToHide("box_open_flow", ModalHider.MODALS_TO_HIDE_DURING_BOX_OPEN_VIEW_FLOW);
        });

        queue.Enqueue(delegate (UnityEngine.Events.UnityAction resume)
        {
            ShowPostRewardAnimations(new ShowPostRewardAnimationsData(resume));
        });

        // Runs after the post-reward animations resume the queue: it broadcasts completion, fires
        // the gift box dismissal FTUE trigger with the current game count, and then calls the
        // caller's callback.
        queue.EnqueueImmediateConsuming(() =>
        {
            EventManager.Trigger(EventKeys.BoxOpenViewComplete, false);
            FTUEManager.Trigger(FTUE.Trigger.GiftBoxModalDismiss, PlayerStats.GetUserInstance().GameCount, false);
            onComplete.SafeInvoke();
        });

        queue.EnqueueImmediateConsuming(() =>
        {
            ModalHider.Unregister("box_open_flow", ModalHider.MODALS_TO_HIDE_DURING_BOX_OPEN_VIEW_FLOW);
        });

        queue.Start();
    }

    protected void ShowOfflineModal(OfflineModal.Data data)
    {
        baseModals.ShowOfflineModal(data);
    }

    protected void ContactSupport(SupportModal.Data data)
    {
        baseModals.ShowSupportModal(data);
    }

    protected void ShowSupportFAQ()
    {
        SupportPlatformHelper.OpenFAQ();
    }

    /// <summary>
    /// Virtual so subclasses can add level-up behaviour; reaching level 3 sends one attribution
    /// event, and reaching the calendar's unlock level sets the calendar's auto-shown flag to true.
    /// </summary>
    protected virtual void OnLevelUp(int level)
    {
        PlayerAchievementHelper.RecordLevelUp(level);

        if (level == 3)
        {
            InstallAttribution.TrackEvent("4z2ez5");
        }

        if (level == DailyCalendarHelper.UnlockLevel)
        {
            DailyCalendarHelper.CalendarModalAutomaticallyShownThisSession = true;
        }

        MillionaireLogger.Instance.LevelUp(level);
    }

    /// <summary>
    /// Failure, cancellation, validation failure and start failure all share OnPurchaseFailure,
    /// while disabled and deferred purchases get their own messages; the same identifier must later
    /// be passed to UnregisterIAPCallbacks.
    /// </summary>
    protected void RegisterIAPCallbacks(string identifier)
    {
        IAPManager.Instance.RegisterCallback(IAPCallbackType.OnPurchaseFailure, identifier, OnPurchaseFailure);
        IAPManager.Instance.RegisterCallback(IAPCallbackType.OnPurchaseCancelled, identifier, OnPurchaseFailure);
        IAPManager.Instance.RegisterCallback(IAPCallbackType.OnPurchasesDisabled, identifier, OnPurchasesDisabled);
        IAPManager.Instance.RegisterCallback(IAPCallbackType.OnPurchaseDeferred, identifier, OnPurchasesDeferred);
        IAPManager.Instance.RegisterCallback(IAPCallbackType.OnPurchaseSuccess, identifier, OnPurchaseSuccess);
        IAPManager.Instance.RegisterCallback(IAPCallbackType.OnPurchaseValidationFailure, identifier, OnPurchaseFailure);
        IAPManager.Instance.RegisterCallback(IAPCallbackType.OnPurchaseStartFailure, identifier, OnPurchaseFailure);
    }

    protected void UnregisterIAPCallbacks(string identifier)
    {
        IAPManager.Instance.UnregisterCallback(IAPCallbackType.OnPurchaseFailure, identifier);
        IAPManager.Instance.UnregisterCallback(IAPCallbackType.OnPurchaseCancelled, identifier);
        IAPManager.Instance.UnregisterCallback(IAPCallbackType.OnPurchasesDisabled, identifier);
        IAPManager.Instance.UnregisterCallback(IAPCallbackType.OnPurchaseDeferred, identifier);
        IAPManager.Instance.UnregisterCallback(IAPCallbackType.OnPurchaseSuccess, identifier);
        IAPManager.Instance.UnregisterCallback(IAPCallbackType.OnPurchaseValidationFailure, identifier);
        IAPManager.Instance.UnregisterCallback(IAPCallbackType.OnPurchaseStartFailure, identifier);
    }

    protected void OnGiftBoxCellPreview(GiftBoxCell giftBoxCell)
    {
        // Without server time the offline modal is shown instead, except during an FTUE, which may
        // proceed offline; the other gift box actions below use the same gate.
        if (!SystemTime.HasServerTime && !FTUEManager.IsActive())
        {
            ShowOfflineModal(new OfflineModal.Data("gift_box_button"));
            return;
        }

        // States not matched below keep the Start preview.
        BoxPreviewModal.GiftPreviewType giftPreviewType = BoxPreviewModal.GiftPreviewType.Start;
        GiftBoxCell.GiftBoxCellStates giftBoxCellState = giftBoxCell.GetBoxCellState();
        if (giftBoxCellState == GiftBoxCell.GiftBoxCellStates.Ready)
        {
            // A ready box skips the preview entirely and is collected through the GiftBoxCollect
            // event.
            EventManager.Trigger(EventKeys.GiftBoxCollect, giftBoxCell);
            return;
        }
        else if (giftBoxCellState == GiftBoxCell.GiftBoxCellStates.Active)
        {
            giftPreviewType = BoxPreviewModal.GiftPreviewType.Rush;
        }
        else if (giftBoxCellState == GiftBoxCell.GiftBoxCellStates.Locked)
        {
            // A locked box offers OpenNow when another cell is already active, and Start
            // otherwise.
            if (GiftBoxCellStore.HasActiveCell())
            {
                giftPreviewType = BoxPreviewModal.GiftPreviewType.OpenNow;
            }
            else
            {
                giftPreviewType = BoxPreviewModal.GiftPreviewType.Start;
            }
        }
        // The scene name selects the preview source: "Lobby" gives "lobby", "Results" gives
        // "results", and any other scene gives null.
        string activeSceneName = SceneManager.GetActiveScene().name;
        ShowBoxPreviewModal(new BoxPreviewModal.Data(GiftBoxStore.Get(giftBoxCell.GiftBoxReference), giftBoxCell,
            giftPreviewType, BoxPreviewModal.BoxSource.GiftBoxCell,
            activeSceneName == "Lobby" ? "lobby" :
            activeSceneName == "Results" ? "results" :
            null, giftBoxCell.GetGiftBoxLevel(Millionaire.Instance.User.Level)));
    }

    protected void OnGiftBoxUnlock(GiftBoxCell giftBoxCell)
    {
        if (!SystemTime.HasServerTime && !FTUEManager.IsActive())
        {
            ShowOfflineModal(new OfflineModal.Data("gift_box_button"));
            return;
        }
        giftBoxCell.StartOpen();
    }

    protected void OnGiftBoxQuickComplete(GiftBoxCell giftBoxCell)
    {
        if (!SystemTime.HasServerTime && !FTUEManager.IsActive())
        {
            ShowOfflineModal(new OfflineModal.Data("gift_box_button"));
            return;
        }

        // On success the box is collected at once and an attribution event is sent; otherwise an
        // out-of-currency event for hard currency in the box-complete context is raised, which the
        // registered listener turns into a modal.
        if (giftBoxCell.QuickComplete(Millionaire.Instance.User, Name))
        {
            OnGiftBoxCollect(giftBoxCell);
            InstallAttribution.TrackEvent("fs8rvf");
        }
        else
        {
            OutOfCurrencyModal.Data data = OutOfCurrencyModal.Data.Factory.GetDataForCurrencyCost(
                "hard_currency",
                OutOfCurrencyModal.Context.BoxComplete,
                giftBoxCell.GiftBoxReference,
                giftBoxCell.MatchId,
                null
            );
            EventManager.Trigger(EventKeys.ShowOutOfCurrencyModal, data);
        }
    }

    protected void OnGiftBoxCollect(GiftBoxCell giftBoxCell)
    {
        if (!SystemTime.HasServerTime && !FTUEManager.IsActive())
        {
            ShowOfflineModal(new OfflineModal.Data("gift_box_button"));
            return;
        }

        // Stored before CollectRewards so that, when the GiftBoxCollectRewards event follows,
        // OnGiftBoxCollectRewards pairs those rewards with this stage.
        lastCollectedGiftBoxStageReference = giftBoxCell.Stage;
        giftBoxCell.CollectRewards(Millionaire.Instance.User, Name);
    }

    protected void ShowBoxPreviewModal(BoxPreviewModal.Data data, UnityEngine.Events.UnityAction onClose = null)
    {
        baseModals.ShowBoxPreviewModal(data, onClose);
    }

    protected void ShowExpertUnlockView(ExpertUpgradeView.UnlockAnimationData data)
    {
        // Without the view the animation is skipped, but the close callback still runs so the
        // caller's flow continues.
        if (expertUpgradeView == null)
        {
            data.OnClose.SafeInvoke();
            return;
        }

        expertUpgradeView.gameObject.SetActive(true);
        expertUpgradeView.PlayUnlockAnimation(data);
    }

    protected void ShowExpertUpgradeView(ExpertUpgradeView.UpgradeAnimationData data)
    {
        expertUpgradeView.gameObject.SetActive(true);
        expertUpgradeView.PlayUpgradeAnimation(data);
    }

    protected void ShowLegendaryExpertUpgradeView(string legendaryExpertReference, UnityEngine.Events.UnityAction onClose = null)
    {
        // An unknown reference skips the animation and only runs onClose.
        PlayerExpert legendaryExpert = PlayerExpertStore.Get(legendaryExpertReference);
        if (legendaryExpert == null)
        {
            onClose.SafeInvoke();
            return;
        }

        // The variants are every non-legendary expert that unlocks at the same stage as the
        // legendary one, and they are passed to the legendary animation.
        List<Expert> nonLegendaryExpertVariants = ExpertStore.All(expert =>
        {
            return expert.UnlockStageReference == legendaryExpert.Expert.UnlockStageReference &&
                    !expert.Legendary;
        });

        expertUpgradeView.gameObject.SetActive(true);
        expertUpgradeView.PlayLegendaryExpertAnimation(new ExpertUpgradeView.LegendaryExpertAnimationData(legendaryExpert,
                                                                                                            nonLegendaryExpertVariants,
                                                                                                            onClose));
    }

    /// <summary>
    /// Copies the pending pop-up items; when the list is empty it returns the default data, and
    /// otherwise the equip action equips only the first item, so ["hat", "scarf"] equips "hat".
    /// </summary>
    protected virtual CosmeticItemReceivedModal.Data GetCosmeticItemRecievedModalData()
    {
        List<string> itemsToShow = new List<string>();

        itemsToShow.AddRange(EquippedItems.ItemsToShowPopUpFor);

        return (itemsToShow.Count == 0) ? default(CosmeticItemReceivedModal.Data) : new CosmeticItemReceivedModal.Data(itemsToShow, () => { EquippedItems.EquipItem(EquippableItemStore.Get(itemsToShow[0])); });
    }

    protected void ShowQuitOverlay(string contentTranslationKey, UnityEngine.Events.UnityAction confirmAction)
    {
        quitOverlay.gameObject.SetActive(true);
        // The overlay's dismiss action is HideQuitOverlay, which only deactivates the overlay's
        // object.
        quitOverlay.Initialize(HideQuitOverlay, contentTranslationKey, confirmAction);
    }

    protected void HideQuitOverlay()
    {
        quitOverlay.gameObject.SetActive(false);
    }

    /// <summary>
    /// Hook for subclasses; by default a qualified rating prompt is shown at once.
    /// </summary>
    protected virtual void RatingPromptQualifiedAction(RatingPrompt.RatingPromptTrigger trigger)
    {
        ShowRatingPromptModal(trigger);
    }

    protected void ShowRatingPromptModal(RatingPrompt.RatingPromptTrigger trigger, UnityEngine.Events.UnityAction onClose = null)
    {
        // The modal data depends on whether the "app_store_rating_filter" A/B test is active.
        baseModals.ShowRatingPromptModal(RatingPromptModal.Data.Get(trigger, ABTests.IsActive("app_store_rating_filter"), onClose));
    }

    /// <summary>
    /// Called once from Start, and each event key maps to a single handler here; LTOTrigger passes
    /// showCurrentlyActiveIfNoneNew as false and no callback.
    /// </summary>
    private void RegisterBaseListeners()
    {
        this.Listen(EventKeys.ShowConfirmationModal, (ConfirmationModal.Data data) => ShowConfirmationModal(data));
        this.Listen(EventKeys.ShowPurchaseConfirmationModal, (PurchaseConfirmationModalData data) => ShowPurchaseConfirmationModal(data));

        Listen(EventKeys.ShowFullscreenOverlay, () => ShowFullscreenOverlay());
        Listen(EventKeys.HideFullscreenOverlay, () => HideFullscreenOverlay());

        this.Listen(EventKeys.ContactSupport, (SupportModal.Data data) => ContactSupport(data));
        Listen(EventKeys.ShowSupportFAQ, ShowSupportFAQ);
        Listen(EventKeys.ShowTermsOfService, ShowTermsOfService);
        Listen(EventKeys.ShowPrivacyPolicy, ShowPrivacyPolicy);

        this.Listen(EventKeys.ShowFTUE, (FTUE ftue) => ShowFTUE(ftue));

        this.Listen(EventKeys.LevelUp, (int level) => OnLevelUp(level));

        this.Listen(EventKeys.StorePurchase, (StorePurchaseData purchaseData) => OnStorePurchase(purchaseData));

        this.Listen(EventKeys.ShowBoxOpenView, (BoxOpenView.Data data) => ShowBoxOpenView(data));

        this.Listen(EventKeys.ShowOfflineModal, (OfflineModal.Data data) => ShowOfflineModal(data));

        this.Listen(EventKeys.ShowExpertUnlockAnimation, (ExpertUpgradeView.UnlockAnimationData data) => ShowExpertUnlockView(data));

        this.Listen(EventKeys.GiftBoxCollectRewards, (GrantedRewards gr) => OnGiftBoxCollectRewards(gr));

        this.Listen(EventKeys.RatingPromptQualified, (RatingPrompt.RatingPromptTrigger trigger) => RatingPromptQualifiedAction(trigger));

        this.Listen(EventKeys.ShowOutOfCurrencyModal, (OutOfCurrencyModal.Data data) => ShowOutOfCurrencyModal(data));

        this.Listen(EventKeys.ShowObtainRewardsView, (ObtainRewardsView.Data data) => ShowObtainRewardsView(data));

        this.Listen(EventKeys.ShowPostRewardAnimations, (ShowPostRewardAnimationsData data) => ShowPostRewardAnimations(data));

        // These pass straight through to the modal handler, which hides or unhides the top modal
        // only when its type is in the given list.
        this.Listen(EventKeys.HideTopModalIfOfAMatchingType, (List<System.Type> typesToMatch) => baseModals.HideTopModalIfOfAMatchingType(typesToMatch));
        this.Listen(EventKeys.UnHideTopModalIfOfAMatchingType, (List<System.Type> typesToMatch) => baseModals.UnHideTopModalIfOfAMatchingType(typesToMatch));

        this.Listen(EventKeys.LTOTrigger, (OfferManager.TriggerData data) => TriggerLTO(Millionaire.Instance.User, data.Trigger, false, null, data.Parameter));

        this.Listen(EventKeys.ShowVipTargetedMessageModal, (VipTargetedMessageModal.Data data) => baseModals.ShowVipTargetedMessageModal(data));
        this.Listen(EventKeys.ShowVipTargetedMessageModalForBonusCoinsInShopIfApplicable, (Model.Purchase shopPurchase) => ShowVipTargetedMessageModalForBonusCoinsInShopIfApplicable(shopPurchase));

        this.Listen(EventKeys.ShowItemClaimModal, (ItemClaimModal.Data data) => baseModals.ShowItemClaimModal(data));
    }

    private void ShowObtainRewardsView(ObtainRewardsView.Data data)
    {
        // Captured before the first step replaces data.OnClose with resume, just as in
        // ShowBoxOpenView.
        UnityEngine.Events.UnityAction onComplete = data.OnClose;
        if (ObtainRewardsView == null)
        {
            onComplete.SafeInvoke();
            return;
        }

        ActionQueue queue = new ActionQueue();

        queue.Enqueue(delegate (UnityEngine.Events.UnityAction resume)
        {
            data.OnClose = resume;
            ObtainRewardsView.PlayRewardsEvent(data);
        });

        // With SuppressPostAnimations set, the queue goes from the rewards view straight to the
        // caller's callback; otherwise OnBeforePostAnimations is handed on as the post-animation
        // DoBefore.
        if(!data.SuppressPostAnimations)
        {
            queue.Enqueue(delegate (UnityEngine.Events.UnityAction resume)
            {
                ShowPostRewardAnimations(new ShowPostRewardAnimationsData(resume, data.OnBeforePostAnimations));
            });
        }

        queue.EnqueueImmediateConsuming(() => 
        {
            onComplete.SafeInvoke();
        });

        queue.Start();
    }

    private void ShowPostRewardAnimations(ShowPostRewardAnimationsData data)
    {
        // List order sets the show order: legendary expert unlocks first, then the cosmetic item
        // modal.
        List<IPostRewardsAnimation> animations = new List<IPostRewardsAnimation>()
        {
            new PostRewardsAnimation.ShowUnlockedLegendaryExperts((string referenceSku, UnityEngine.Events.UnityAction action) =>
            {
                ShowLegendaryExpertUpgradeView(referenceSku, action);
            }),
            new PostRewardsAnimation.ShowCosmeticItemReceivedModal(GetCosmeticItemRecievedModalData, (CosmeticItemReceivedModal.Data animationData, UnityEngine.Events.UnityAction action) =>
            {
                baseModals.ShowCosmeticItemReceivedModal(animationData, action);
            })
        };

        // Eligibility is checked for every animation before any of them runs, so an earlier
        // animation cannot change whether a later one shows.
        Dictionary<IPostRewardsAnimation, bool> animationsEligibilities = new Dictionary<IPostRewardsAnimation, bool>();
        foreach(var animation in animations)
        {
            animationsEligibilities[animation] = animation.EligibleToShow();
        }

        bool animationGroupShown = animationsEligibilities.Values.AsList().AnyTrue();

        // DoBefore learns whether at least one animation will show; with none eligible it gets
        // false and the queue goes straight to OnComplete.
        data.DoBefore.SafeInvoke(animationGroupShown);

        ActionQueue queue = new ActionQueue();
        foreach(var animation in animations)
        {
            if(animationsEligibilities[animation])
            {
                queue.Enqueue(delegate (UnityEngine.Events.UnityAction resume)
                {
                    animation.Show(resume);
                });
            }
        }

        queue.EnqueueImmediateConsuming(() => 
        {
            data.OnComplete.SafeInvoke();
        });
        queue.Start();
    }

    private void ShowVipTargetedMessageModalForBonusCoinsInShopIfApplicable(Model.Purchase shopPurchase)
    {
        // With a modal already on the stack the helper runs at once; otherwise it runs after a
        // 0.15 second delay.
        if (baseModals.NumberOfModalsOnStack > 0)
        {
            VIPTargetedMessagingHelper.ShowTargetedMessageModalForBonusCoinsInShopIfApplicable(shopPurchase);
        }
        else
        {
            this.Schedule(0.15f, () => VIPTargetedMessagingHelper.ShowTargetedMessageModalForBonusCoinsInShopIfApplicable(shopPurchase));
        }
    }

    private void InitializeSingletons()
    {
        Millionaire.Initialize();
        TimeoutHelper.Initialize();
    }

    private void OnStorePurchase(StorePurchaseData purchaseData)
    {
        User user = Millionaire.Instance.User;
        Model.Purchase purchase = purchaseData.Purchase;
        // Local function: calls inside this method reach it, not the IAP handler of the same name,
        // so only the failure event is raised and no overlay or deferred modal state changes.
        void OnPurchaseFailure()
        {
            EventManager.Trigger(EventKeys.StorePurchaseFailure, true);
        }

        if (purchase.InAppPurchase)
        {
            // An in-app purchase needs server time; the IAP manager is loaded first, and only a
            // successful load starts the transaction.
            if (SystemTime.HasServerTime)
            {
                CheckIAPManagerLoadStatus(() => StartIAPTransaction(purchaseData), OnPurchaseFailure);
            }
            else
            {
                // Dismissing the offline modal counts as a failure only if server time is still
                // missing at that moment.
                UnityEngine.Events.UnityAction abandonedAction = () =>
                {
                    if (!SystemTime.HasServerTime)
                    {
                        OnPurchaseFailure();
                    }
                };
                ShowOfflineModal(new OfflineModal.Data("IAP", abandonedAction));
            }
        }
        else if(user.CanAfford(purchase.InputItem, purchase.InputQuantity))
        {
            TransactionData transactionData = purchaseData.GetConvertToTransactionData();

            // The currency is consumed before anything is granted, and both steps share the same
            // transaction data.
            user.Consume(purchase.InputItem, transactionData, purchase.InputQuantity);

            GrantedRewards grantedRewards = user.Grant(purchase.GetOutputWithoutVipBonus(user).AsList(), transactionData);

            var bonusContentFromVipTransaction = purchase.GetOutputWithOnlyVipBonus(user).AsList();
            // The VIP bonus is granted as a second transaction with its own data only when a bonus
            // item has a positive amount; if every amount is 0 nothing extra is granted, and any
            // bonus is appended to the rewards sent with the success event.
            if (bonusContentFromVipTransaction.Contains(item => item.Amount > 0))
            {
                var bonusTransactionData = purchaseData.GetVipBonusRewardTransactionData();
                var bonusRewards = user.Grant(bonusContentFromVipTransaction, bonusTransactionData);
                grantedRewards.Append(bonusRewards);
            }

            // Output that contains soft currency counts as a coin purchase for VIP targeted
            // messaging.
            if (purchase.Output.AsList().Contains(item => item.ItemReference == "soft_currency"))
            {
                VIPTargetedMessagingHelper.RecordCoinPurchaseMade();
            }

            EventManager.Trigger(EventKeys.StorePurchaseSuccess, grantedRewards);
        }
        else
        {
            OnPurchaseFailure();
            // Unaffordable purchases raise the failure event and then offer hard currency in the
            // currency-purchase context.
            ShowOutOfCurrencyModal(OutOfCurrencyModal.Data.Factory.GetDataForCurrencyCost("hard_currency",
                OutOfCurrencyModal.Context.CurrencyPurchase,
                purchase.Reference,
                miniStoreOptionalMessage: purchaseData.OutOfCurrencyMiniStoreOptionalMessage));
        }
    }

    private void CheckIAPManagerLoadStatus(UnityEngine.Events.UnityAction onLoadSuccess, UnityEngine.Events.UnityAction onLoadFailure)
    {
        // Both handlers are subscribed before Load, so the load result reaches whichever one
        // applies.
        IAPManager.Instance.SingleTriggerOnLoadSuccess += onLoadSuccess;
        IAPManager.Instance.SingleTriggerOnLoadFailure += onLoadFailure;
        IAPManager.Instance.Load();
    }

    private void StartIAPTransaction(StorePurchaseData purchaseData)
    {
        // A second purchase request is ignored while one is pending, so the stored context and the
        // overlay stay tied to the first purchase.
        if(pendingIAPStorePurchaseContext != null)
        {
            return;
        }

        pendingIAPStorePurchaseContext = purchaseData;
        ShowFullscreenOverlay();
        IAPManager.Instance.BeginPurchase(purchaseData.Purchase, purchaseData.LoggingLocation);
    }

    private void OnPurchaseFailure(PurchaseDetails details)
    {
        // Each failure-type result ends the flow (data upload when ready, cleared context, hidden
        // overlay), broadcasts the failure, and queues a message that Update shows on the next
        // frame.
        OnPurchaseFlowComplete();
        EventManager.Trigger(EventKeys.StorePurchaseFailure, true);
        confirmationDataToShow = new ConfirmationModal.Data(TranslationStore.Get("sorry"), TranslationStore.Get("purchase_failed", "purchase_failed"));
    }

    private void OnPurchasesDisabled(PurchaseDetails details)
    {
        OnPurchaseFlowComplete();
        EventManager.Trigger(EventKeys.StorePurchaseFailure, true);
        confirmationDataToShow = new ConfirmationModal.Data(TranslationStore.Get("sorry"), TranslationStore.Get("purchase_disabled", "purchase_disabled"));
    }

    private void OnPurchasesDeferred(PurchaseDetails details)
    {
        OnPurchaseFlowComplete();
        EventManager.Trigger(EventKeys.StorePurchaseFailure, true);
        confirmationDataToShow = new ConfirmationModal.Data(TranslationStore.Get("sorry"), TranslationStore.Get("purchase_deferred", "purchase_deferred"));
    }

    private void OnPurchaseSuccess(PurchaseDetails details)
    {
        Model.Purchase purchase = PurchaseStore.Get(details.PurchaseReference);
        GrantedRewards grantedRewards;

        // All changes the purchase makes (purchase stats, grants, ad flags and the ending of a
        // matching offer) happen inside one transaction and are committed together.
        using (Transaction transaction = new Transaction())
        {
            // Total spent grows by the purchase's input quantity.
            PlayerStats.UpdatePurchaseStats(PlayerStats.GetUserInstance().TotalSpent + purchase.InputQuantity);

            TransactionData transactionData;
            if (pendingIAPStorePurchaseContext != null)
            {
                transactionData = pendingIAPStorePurchaseContext.Value.GetConvertToTransactionData();
            }
            else
            {
                // Without a pending context, such as a result arriving when this controller
                // started no purchase, generic transaction data is built from the purchase
                // reference.
                transactionData = new TransactionData("convert_to_", purchase.Reference);
            }

            if (purchase.IsLTO)
            {
                transactionData.Data.SetLocation("offer_lobby_enter");
            }

            User user = Millionaire.Instance.User;
            // Unlike the currency path, output and bonuses are granted together in a single call.
            grantedRewards = user.Grant(purchase.GetOutputWithBonuses(user).AsList(), transactionData);

            if (purchase.DisablesAds)
            {
                Ads.InterstitialAdsDisabled = true;
                EventManager.Trigger(EventKeys.LobbyStoreDisableAdsBanner, false);
            }

            PlayerOffer matchedOffer = PlayerOfferStore.GetForPurchase(purchase);
            if (matchedOffer != null)
            {
                OfferManager.EndOffer(matchedOffer);
            }

            transaction.Commit();
        }

        // The flow is closed and success broadcast only after the transaction block has ended.
        OnPurchaseFlowComplete();

        EventManager.Trigger(EventKeys.StorePurchaseSuccess, grantedRewards);
    }

    private void OnPurchaseFlowComplete()
    {
        // The upload happens only when the updater is ready, but the context is always cleared and
        // the overlay always hidden.
        if (RemoteDataUpdater.IsReadyForUpdate)
        {
            RemoteDataUpdater.UploadPlayerData();
        }

        pendingIAPStorePurchaseContext = null;
        HideFullscreenOverlay();
    }

    private void OnGiftBoxCollectRewards(GrantedRewards gr)
    {
        // Pairs the collected rewards with the stage that OnGiftBoxCollect stored.
        ShowBoxOpenView(new BoxOpenView.Data(gr, lastCollectedGiftBoxStageReference));
    }

    private void ShowPrivacyPolicy()
    {
        // Both legal pages open URLs read from settings.
        Application.OpenURL(SettingsStore.GetString("privacy_policy_url"));
    }

    private void ShowTermsOfService()
    {
        Application.OpenURL(SettingsStore.GetString("terms_of_service_url"));
    }
}
