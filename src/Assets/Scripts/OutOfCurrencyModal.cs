/*
 * Builds and shows a modal that tells the player they lack an item or currency. The nested
 * Data.Factory fills a Data object with the item, a translated description, section visibility
 * flags and an optional store action. Initialize must run before the modal is shown: it fills the
 * title, icon, timer, free gift box panel and buttons from that Data, then applies the flags.
 * BeforeShow then starts the replenish clock only if the timer section left it active. The soft
 * currency reference "soft_currency" drives the timer value, the icon variant, rewarded ads and
 * which sections the factory turns on.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Utilities;
using View;

public class OutOfCurrencyModal : GenericModal
{
    private const string SOFT_CURRENCY_COUNTDOWN_KEY = "out_of_currency_modal.free_mystery_box_in";
    private const string SOFT_CURRENCY_READY_KEY = "out_of_currency_modal.bank_ready";

    [Header("Content References")]
    [SerializeField]
    private Text title;

    [Header("Middle Section")]
    [SerializeField]
    private GameObject timerContainer;

    [SerializeField]
    private Text replenishText;

    [SerializeField]
    private SimpleClock replenishItemTimer;

    [SerializeField]
    private GameObject iconContainer;

    [SerializeField]
    private PrefabInstantiator iconInstantiator;

    [SerializeField]
    private GameObject filmStripImage;

    [SerializeField]
    private GameObject freeGiftBoxContainer;

    [SerializeField]
    private PrefabInstantiator freeGiftBoxPanelInstantiator;

    [SerializeField]
    private Text description;

    [Header("Button Section")]
    [SerializeField]
    private JButton storeButton;

	[SerializeField]
    private RewardedAdButton rewardedAdButton;

    [SerializeField]
    private JButton dismissButton;

    /// <summary>
    /// Fills each section first and applies the visibility toggles last, so sections that are
    /// hidden are still set up. For example, the free gift box panel is always instantiated and
    /// listening even when ToggleFreeBox is false.
    /// </summary>
    public void Initialize(Data data)
    {
        InitializeTitleAndDescription(data);
        InitializeCurrencyIcon(data);
        InitializeTimerSection(data.Item.ItemReference);
        InitializeFreeGiftBoxPanel();
        InitializeButtons(data);
        ToggleTimer(data.ToggleTimerSection);
        ToggleIcon(data.ToggleIcon);
        ToggleFreeGiftBoxPanel(data.ToggleFreeBox);
        ToggleRewardedAds(data.ToggleRewardedAds);
        ToggleStoreButton(data.ShowGoToStoreButton);
    }

    /// <summary>
    /// Starts the clock only when its object is active itself. InitializeTimerSection activates it,
    /// but a hidden timerContainer parent still leaves activeSelf true.
    /// </summary>
    protected override void BeforeShow()
    {
        Transform transform = replenishItemTimer.transform;
        if (transform.gameObject.activeSelf)
        {
            replenishItemTimer.StartTicking();
        }
    }

    private void InitializeTitleAndDescription(Data data)
    {
        string reference = data.Item.Name;
        description.text = data.Description;
        title.text = TranslationStore.Format("out_of_currency_modal.title", reference);
    }

    /// <summary>
    /// Soft currency asks the icon helper for the "heap" variant; every other item passes null.
    /// </summary>
    private void InitializeCurrencyIcon(Data data)
    {
        ItemIconHelper.Instance.SetIcon(new ItemIconHelper.ContainerDescriptor(iconInstantiator),
            new ItemIconHelper.IconDescriptor(data.Item, true, data.Item.ItemReference == "soft_currency" ? "heap" : null));
    }

    // Please pass in an item reference
    private void InitializeTimerSection(string itemReference)
    {
        // Sets the label once right away, so the text is correct before the clock's first refresh.
        UpdateItemTimeRemaining(itemReference);
        replenishItemTimer.transform.gameObject.SetActive(true);
        // The clock calls this on each refresh, so every tick rereads the money pot time and
        // updates the label.
        Func<TimeSpan> getRefreshAction = delegate
        {
            return UpdateItemTimeRemaining(itemReference);
        };

        // Cancels ticking once the clock is disabled or inactive in the hierarchy, for example
        // after the modal closes or the timer section is hidden.
        Func<bool> cancelCheck = delegate
        {
            return !replenishItemTimer.isActiveAndEnabled;
        };

        replenishItemTimer.Initialize(getRefreshAction, cancelCheck, true);
    }

    private void InitializeFreeGiftBoxPanel()
    {
        FreeCoins item = freeGiftBoxPanelInstantiator.Instantiate<FreeCoins>();
        item.Initialize("out_of_coins");
        // Any box-open event raised while the modal is listening closes it, for example after the
        // player opens the free box from this panel.
        Listen<BoxOpenView.Data>(EventKeys.ShowBoxOpenView, delegate(BoxOpenView.Data boxOpenData)
        {
            Dismiss();
        });
    }

    private TimeSpan UpdateItemTimeRemaining(string itemReference)
    {
        // Only soft currency has a countdown, read from Model.MoneyPot. Any other reference yields
        // TimeSpan.Zero.
        TimeSpan timeSpan = ((!(itemReference == "soft_currency")) ? TimeSpan.Zero : Model.MoneyPot.TimeRemaining);
        SetTimerText(timeSpan);
        return timeSpan;
    }

    private void SetTimerText(TimeSpan timeRemaining)
    {
        // Zero or a positive value picks the countdown text, and a negative value picks the ready
        // text. For example, -5 seconds gives "bank_ready", while the Zero returned for other
        // items gives the countdown text.
        string key = ((timeRemaining >= TimeSpan.Zero) ? "out_of_currency_modal.free_mystery_box_in" : "out_of_currency_modal.bank_ready");
        replenishText.text = TranslationStore.Get(key);
    }

    private void InitializeButtons(Data data)
    {
        // If there's an ad button and it's soft currency context, we should show the rewarded ad button
        if (data.Item.ItemReference == "soft_currency")
        {
            // The rewarded ad button is set up only for soft currency; ToggleRewardedAds later
            // decides whether it is shown. A viewed ad calls OnRewardedAdViewed.
            rewardedAdButton.Initialize(
                "lobby",
                "pop-up",
                OnRewardedAdViewed,
                null,
                null);
        }

        // When GoToStore is null, as it is for data from GetDataForGenericItemCost,
        // ToggleStoreButton hides this button, so the action cannot be reached.
        storeButton.SetAction(delegate
        {
            Dismiss(data.GoToStore);
        });
        SetCloseAndBackButtonAction(Dismiss);
    }

    private void ToggleTimer(bool active)
    {
        timerContainer.SetActive(active);
    }

    private void ToggleIcon(bool active)
    {
        iconContainer.SetActive(active);
    }
    
    private void ToggleFreeGiftBoxPanel(bool active)
    {
        freeGiftBoxContainer.SetActive(active);
    }

    private void ToggleRewardedAds(bool active)
    {
        filmStripImage.gameObject.SetActive(active); // Hide green filmstrip
        rewardedAdButton.ForceHidden = !active;      // Hide actual button
    }
    
    /// <summary>
    /// Exactly one of the store and dismiss buttons is visible, chosen by whether the data has a
    /// store action.
    /// </summary>
    private void ToggleStoreButton(bool showGoToStore)
    {
        storeButton.gameObject.SetActive(showGoToStore);
        dismissButton.gameObject.SetActive(!showGoToStore);
    }

    /// <summary>
    /// Closes this modal first, then grants the soft currency ad reward and raises the event that
    /// shows the claim modal with the granted rewards.
    /// </summary>
    private void OnRewardedAdViewed()
    {
        Dismiss();
        String ItemClaimTitleText = TranslationStore.Get("item_claim_modal.title.rewarded_ad");
        GrantedRewards AdReward = Ads.GrantRewardedAdSoftCurrency("pop-up");
        ItemClaimModal.Data ItemClaimData = new ItemClaimModal.Data(ItemClaimTitleText,
										    AdReward, 
										    null,
										    null,
										    null,
										    null);
        EventManager.Trigger(EventKeys.ShowItemClaimModal, ItemClaimData, true);
    }

    /// <summary>
    /// Only Factory can create Data because the constructor is private. Its setters are private, so
    /// the section flags can be set only by the factory helpers.
    /// </summary>
    public class Data
    {
        public static class Factory
        {
            /// <summary>
            /// Takes the item and the description key from the caller, with the context text passed
            /// as the second format argument. It never sets GoToStore, so these modals show only
            /// the dismiss button.
            /// </summary>
            public static Data GetDataForGenericItemCost(Model.ItemAmountWithData item, Context context, string descriptionTextKey)
            {
                Data data = new Data();
                data.Item = item;
                data.Context = context;

                string contextText = TranslationStore.Get(GetContextKey(data.Context));
                string description = TranslationStore.Format(descriptionTextKey, item.Name, contextText);
                data.Description = description;
                ToggleSectionsForNonSoftCurrency(data);
                return data;
            }

            /// <summary>
            /// Always describes an amount of 1 of the referenced item. The store action raises the
            /// store event with mini store and lobby store data, then logs the context key, context
            /// reference and optional box id.
            /// </summary>
            public static Data GetDataForCurrencyCost(string itemReference, Context context, string contextReference, string boxId = null, string miniStoreOptionalMessage = null)
            {
                Data data = new Data();
                int itemAmount = 1;
                data.Item = new Model.ItemAmountWithData(itemReference, itemAmount);
                data.Context = context;

                string contextKey = GetContextKey(context);

                data.GoToStore = delegate
                {
                    GoToStoreData goToStoreData = new GoToStoreData(new MiniStoreData(itemReference, contextReference, miniStoreOptionalMessage), new LobbyStoreData(itemReference));
                    EventManager.Trigger(EventKeys.GoToStore, goToStoreData, true);
                    MillionaireLogger.Instance.OutOfCurrencyStoreButton(itemReference, contextKey, contextReference, boxId);
                };

                string itemName = ItemStore.Get(itemReference).Name;
                string contextText = TranslationStore.Get(contextKey);
                
                // The free box path needs both the A/B test and a ready money pot. It changes the
                // description key here and, for soft currency, swaps the icon for the free box
                // panel.
                bool showFreeBox = ABTests.IsActive("out_of_coins_w_free_box") && Model.MoneyPot.IsReady;
                string descriptionKey = showFreeBox ?
                                        "out_of_currency_modal.description.generic" :
                                        "out_of_currency_modal.description.able_to_get_more";
                data.Description = TranslationStore.Format(descriptionKey, itemName, contextText);

                // Only soft currency gets the timer and possibly rewarded ads; every other
                // reference gets the icon-only layout.
                if (itemReference == "soft_currency")
                {
                    ToggleSectionsForSoftCurrency(data, showFreeBox);
                }
                else
                {
                    ToggleSectionsForNonSoftCurrency(data);
                }
                
                return data;
            }

            private static void ToggleSectionsForNonSoftCurrency(Data data)
            {
                data.ToggleTimerSection = false;
                data.ToggleIcon = true;
                data.ToggleFreeBox = false;
                data.ToggleRewardedAds = false;
            }

            /// <summary>
            /// The icon and the free box panel are mutually exclusive, so exactly one of them is
            /// on. Rewarded ads depend on a settings flag, not on showFreeBox.
            /// </summary>
            private static void ToggleSectionsForSoftCurrency(Data data, bool showFreeBox)
            {
                data.ToggleTimerSection = true;
                data.ToggleIcon = !showFreeBox;
                data.ToggleFreeBox = showFreeBox;
                data.ToggleRewardedAds = SettingsStore.GetBool("rewarded_ad_modal_enabled_soft_currency");
            }

            /// <summary>
            /// Maps each context to the translation key for its reason text. ShopEventPurchase and
            /// CosmeticItemPurchase share one key, and CurrencyPurchase, like any value not listed,
            /// falls to the default.
            /// </summary>
            private static string GetContextKey(Context context)
            {
                switch (context)
                {
                    case Context.Rivalry:
                        return "not_enough_currency.rivalry";
                    case Context.BoxComplete:
                        return "not_enough_currency.giftbox_quick_complete";
                    case Context.ExpertCooldown:
                        return "not_enough_currency.expert_cooldown";
                    case Context.ShopEventPurchase:
                        return "not_enough_currency.item_purchase";
                    case Context.StageCost:
                        return "not_enough_currency.stage";
                    case Context.ExpertUpgrade:
                        return "not_enough_currency.expert_upgrade";
                    case Context.BoxPurchase:
                        return "not_enough_currency.giftbox_purchase";
                    case Context.CosmeticItemPurchase:
                        return "not_enough_currency.item_purchase";
                    case Context.PlayFinigachaMachine:
                        return "not_enough_currency.play_finigacha_machine";
                    default:
                        return "not_enough_currency.currency_purchase";
                }
            }
        }

        private Data() { }

        public Model.ItemAmountWithData Item { get; private set; }

        public string Description { get; private set; }
        
        public bool ToggleTimerSection { get; private set; }

        public bool ToggleIcon { get; private set; }

        public bool ToggleFreeBox { get; private set; }

        public bool ToggleRewardedAds { get; private set; }

        public UnityAction GoToStore { get; private set; }

        public Context Context { get; private set; }

        /// <summary>
        /// Derived rather than stored, so it stays in step with whether the factory set a store
        /// action.
        /// </summary>
        public bool ShowGoToStoreButton
        {
            get { return GoToStore != null; }
        }
        
    }

    public enum Context
    {
        CosmeticItemPurchase,
        ExpertCooldown,
        ExpertUpgrade,
        BoxComplete,
        BoxPurchase,
        Rivalry,
        CurrencyPurchase,
        ShopEventPurchase,
        StageCost,
        PlayFinigachaMachine,
    }
}
