/*
 * Shows a confirmation dialog for one purchase and runs a purchase action when its button is
 * pressed. Callers build a PurchaseConfirmationModalData through its nested Builder, starting from
 * either the generic or the store factory, and pass the result to
 * PurchaseConfirmationModal.Initialize. Initialize wires the dismiss event, any custom
 * subscriptions and the button, then fills the output, input, stock, VIP and sticker sections from
 * the data. In the store flow the button only raises StorePurchase, and the StorePurchaseSuccess
 * or StorePurchaseFailure events later drive the rewards view and the dismissal. In the generic
 * flow the button dismisses the modal at once and then shows either the rewards view or the
 * out-of-currency modal.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Utilities;
using View;

public class PurchaseConfirmationModal : GenericModal
{
    [Header("Content References")]
    [SerializeField]
    private Text purchaseTitle;

    [SerializeField]
    private Text remainingStockText;

    [Header("Output Section")]
    [SerializeField]
    private PrefabInstantiator avatarContainer;
    
    [SerializeField]
    private PrefabInstantiator outputItemInstantiator;

    [SerializeField]
    private GameObject quantitySection;

    [SerializeField]
    private GameObject vipSection;

    [SerializeField]
    private Image outputItemCustomIcon;

    [SerializeField]
    private StoreBadges badgeDisplay;

    [SerializeField]
    private PrefabInstantiator outputCurrencyIconInstantiator;

    [SerializeField]
    private Text outputItemQuantity;

    [SerializeField]
    private Text vipBonusAmountText;

    [Header("Input Section")]
    [SerializeField]
    private JButton purchaseButton;

    [SerializeField]
    private PrefabInstantiator inputItemInstantiator;

    [SerializeField]
    private Text inputItemQuantity;

    [SerializeField]
    private BonusSticker bonusStickerNextToButton;

    [SerializeField]
    private BonusSticker savingsStickerNextToButton;

    /// <summary>
    /// Created lazily by InitializeAvatar; avatarInitialized guards it so that the avatar prefab is
    /// instantiated at most once per modal, even across repeated Initialize calls.
    /// </summary>
    private UserAvatarDisplay avatar;
    private bool avatarInitialized;

    public RectTransform OutputItemIconRt {get; private set;}

    public void Initialize(PurchaseConfirmationModalData data)
    {
        // The button handler below turns interactability off on the first press, so it must be
        // turned back on each time the modal is reused for a new purchase.
        purchaseButton.Interactable = true;
        IgnoreAllEvents();
        // IgnoreAllEvents runs before every Listen call here, so it cannot undo the subscriptions
        // this method makes, including the custom ones on the next line.
        Listen(EventKeys.DismissPurchaseConfirmationModal, Dismiss);
        // Only the store-context builder sets SubscribeToCustomEvents; with the generic builder it
        // stays null.
        data.SubscribeToCustomEvents.SafeInvoke(this);
        SetCloseAndBackButtonAction(Dismiss);
        purchaseButton.SetAction(() => {
            purchaseButton.Interactable = false;
            // The modal is passed in so the action can read OutputItemIconRt. InitializeDisplay
            // below sets that property before any click can happen.
            data.PurchaseButtonAction.Invoke(this);
        });
        InitializeDisplay(data);
        InitializeBonusStickers(data.BonusDisplayAmount, data.ShowBonusSticker);
        InitializeSavingStickers(data.SavingsDisplayAmount, data.ShowSavingsSticker);
    }

    private void InitializeAvatar()
    {
        if(avatarInitialized)
        {
            return;
        }
        avatar = avatarContainer.Instantiate<UserAvatarDisplay>();
        avatar.InitializeForLocalUser(false);
        avatar.ToggleUserLevel(false);
        avatar.ToggleLeagueTier(false);
        avatarInitialized = true;
        //to ignore Click events
        avatar.IgnoreAllEvents();
    }

    /// <summary>
    /// The output section must be set up first because it assigns OutputItemIconRt, which the
    /// purchase actions pass on to the rewards view.
    /// </summary>
    private void InitializeDisplay(PurchaseConfirmationModalData purchaseDescriptor)
    {
        InitializeOutputItemDisplay(purchaseDescriptor);
        InitializeInputItemDisplay(purchaseDescriptor);
        InitializeRemainingStockLabel(purchaseDescriptor);
        InitializeVipBonusDisplay(purchaseDescriptor);
        purchaseTitle.text = purchaseDescriptor.Name;
    }
    
    private void InitializeOutputItemDisplay(PurchaseConfirmationModalData purchaseDescriptor)
    {
        bool isUsingCustomOutputItemIcon = purchaseDescriptor.SpecificOutputItemSprite != null;
        
        bool isCurrency = purchaseDescriptor.OutputItem.IsCurrency;
        bool isCosmeticItem = purchaseDescriptor.OutputItem.Item.Type 
                                  == Model.Item.Types.Cosmetic;
        bool isCosmetic = false;

        // Any cosmetic hides the quantity section, but only a cosmetic in the Frame slot shows the
        // avatar, wearing that frame; other cosmetics show neither.
        if(isCosmeticItem)
        {
            var eItem = EquippableItemStore.Get(purchaseDescriptor.OutputItem.Item.Reference);
            if(eItem.Slot == Model.EquippableItem.Slots.Frame)
            {
                InitializeAvatar();
                avatar.UpdateEquippedItems(String.Empty, eItem.Reference);
                avatarContainer.gameObject.SetActive(true);
                isCosmetic = true;
            }
        }

        // This also hides an avatar left visible by an earlier frame purchase when the modal is
        // reused.
        avatarContainer.gameObject.SetActive(isCosmetic);

        quantitySection.SetActive(!isCosmeticItem);
        outputItemInstantiator.gameObject.SetActive(!isUsingCustomOutputItemIcon);
        outputItemCustomIcon.gameObject.SetActive(isUsingCustomOutputItemIcon);
        outputCurrencyIconInstantiator.gameObject.SetActive(isCurrency);

        int quantity = purchaseDescriptor.OutputItem.Amount;
        // Currency amounts use the cash format and all other items use the count format.
        outputItemQuantity.text = isCurrency ? TextFormatter.Cash(quantity) : TextFormatter.Count(quantity);

        // OutputItemIconRt is only set for currency; it is reset to null otherwise, so a value
        // from an earlier currency purchase is not handed to the rewards view.
        if(isCurrency)
        {
            var outputItemIcon = ItemIconHelper.Instance.SetIcon(new ItemIconHelper.ContainerDescriptor(outputCurrencyIconInstantiator),
                new ItemIconHelper.IconDescriptor(purchaseDescriptor.OutputItem, true, "single"));
            OutputItemIconRt = outputItemIcon.GetComponent<RectTransform>();
        }
        else
        {
            OutputItemIconRt = null;
        }

        // A sprite supplied through SetCustomOutputItemSprite replaces the instantiated item icon;
        // only one of the two objects is active.
        if(isUsingCustomOutputItemIcon)
        {
            outputItemCustomIcon.sprite = purchaseDescriptor.SpecificOutputItemSprite;
        }
        else
        {
            ItemIconHelper.Instance.SetIcon(new ItemIconHelper.ContainerDescriptor(outputItemInstantiator),
                                            new ItemIconHelper.IconDescriptor(purchaseDescriptor.OutputItem, true, "multiple"));
        }
        
        badgeDisplay.Init(purchaseDescriptor.BadgeType);
    }

    private void InitializeInputItemDisplay(PurchaseConfirmationModalData purchaseDescriptor)
    {
        // A supplied price string, which the store factory always sets from
        // purchase.PriceString(), overrides the formatted amount.
        bool usingSpecificPriceString = purchaseDescriptor.SpecificPriceString != null;
        // An input with the reference "real_money" has no item icon, so its instantiator is hidden
        // and no icon is created.
        bool isRealMoney = purchaseDescriptor.InputItem.ItemReference == "real_money";

        if(usingSpecificPriceString)
        {
            inputItemQuantity.text = purchaseDescriptor.SpecificPriceString;
        }
        else
        {
            inputItemQuantity.text = purchaseDescriptor.InputItem.IsCurrency
                ? TextFormatter.Cash(purchaseDescriptor.InputItem.Amount)
                : TextFormatter.Commas(purchaseDescriptor.InputItem.Amount);
        }

        inputItemInstantiator.gameObject.SetActive(!isRealMoney);

        if(!isRealMoney)
        {
            ItemIconHelper.Instance.SetIcon(new ItemIconHelper.ContainerDescriptor(inputItemInstantiator),
                                            new ItemIconHelper.IconDescriptor(purchaseDescriptor.InputItem, true, "single"));
        }
    }

    private void InitializeVipBonusDisplay(PurchaseConfirmationModalData purchaseDescriptor)
    {
        // The VIP section is shown only when the data carries a bonus. The store factory sets one
        // only when the bonus is positive, and the generic factory never sets one.
        bool hasVipBonusQuantity = purchaseDescriptor.VipBonusQuantity.HasValue;
        vipSection.SetActive(hasVipBonusQuantity);
        vipBonusAmountText.gameObject.SetActive(hasVipBonusQuantity);
        if (!hasVipBonusQuantity)
        {
            return;
        }

        vipBonusAmountText.text = TextFormatter.Cash(purchaseDescriptor.VipBonusQuantity.Value);
    }
    
    private void InitializeRemainingStockLabel(PurchaseConfirmationModalData purchaseDescriptor)
    {
        // The stock label appears only for a positive count: null, 0 or a negative value hides it;
        // 3 shows the translated limited-quantity text formatted with 3.
        bool initializeRemainingStockLabel = purchaseDescriptor.RemainingQuantity.HasValue && purchaseDescriptor.RemainingQuantity.Value > 0;

        remainingStockText.gameObject.SetActive(initializeRemainingStockLabel);

        if(initializeRemainingStockLabel)
        {
            remainingStockText.text = TranslationStore.Format("purchase_confirmation.limited_quantity", purchaseDescriptor.RemainingQuantity.Value);
        }
    }

    private void InitializeBonusStickers(int bonus, bool show)
    {
        bonusStickerNextToButton.Initialize(bonus, show);
    }

    private void InitializeSavingStickers(int savings, bool show)
    {
        savingsStickerNextToButton.Initialize(savings, show);
    }
}

public class PurchaseConfirmationModalData
{
    public class Builder
    {
        /// <summary>
        /// Generic factory: there is no price string, so the input amount is formatted from the
        /// item itself, and the title comes from the output item's name.
        /// </summary>
        public static Builder BuilderForGenericContext(
            Model.ItemAmountWithData inputItem,
            Model.ItemAmountWithData outputItem)
        {
            return new Builder
            {
                data =
                    {
                        InputItem = inputItem,
                        OutputItem = outputItem,
                        Name = outputItem.Name
                    }
            };
        }

        public static Builder BuilderForStoreContext(Model.Purchase purchase)
        {
            var builder = new Builder();
            // Both output lookups below take the user, and only the first entry of each returned
            // list is used.
            var user = Millionaire.Instance.User;
            //object based inputs
            builder.data.InputItem = new Model.ItemAmountWithData(purchase.InputItem, purchase.InputQuantity);
            var outputItemWithoutVipBonus = purchase.GetOutputWithoutVipBonus(user)[0];
            builder.data.OutputItem = outputItemWithoutVipBonus;
			//product display content
            builder.data.SpecificPriceString = purchase.PriceString();
            builder.data.Name = (string)purchase.ProductName;
            
            var outputItemAmountWithBonuses = purchase.GetOutputWithBonuses(user)[0];
            // Any difference between the output with bonuses and without the VIP bonus is treated
            // as the VIP bonus. For example, 1200 with bonuses and 1000 without gives 200, shown
            // in the VIP section; a difference of 0 or less leaves VipBonusQuantity null.
            var vipBonusCoin = outputItemAmountWithBonuses.Amount - outputItemWithoutVipBonus.Amount;
	    	if(vipBonusCoin > 0)
	    	{
				builder.data.VipBonusQuantity = vipBonusCoin;			
	    	}

            // Captures the purchase so that the success handler can later pass it to the VIP
            // message event.
            builder.data.SubscribeToCustomEvents = (modal) => { SubscribeToStoreContextEvents(modal, purchase); };
            return builder;
        }

        /// <summary>
        /// Builders are created only through the two static factories.
        /// </summary>
        private Builder() { }

        public PurchaseConfirmationModalData.Builder SetCustomOutputItemSprite(Sprite outputItemIcon)
        {
            data.SpecificOutputItemSprite = outputItemIcon;
            return this;
        }

        public PurchaseConfirmationModalData.Builder SetRemainingQuantity(int? remainingQuantity)
        {
            data.RemainingQuantity = remainingQuantity;
            return this;
        }

        public PurchaseConfirmationModalData.Builder ShowBonusSticker(int bonusDisplayAmount)
        {
            data.ShowBonusSticker = true;
            data.BonusDisplayAmount = bonusDisplayAmount;
            return this;
        }

        public PurchaseConfirmationModalData.Builder HideBonusSticker()
        {
            data.ShowBonusSticker = false;
            return this;
        }

        public PurchaseConfirmationModalData.Builder ShowSavingsSticker(int savingsDisplayAmount)
        {
            data.ShowSavingsSticker = true;
            data.SavingsDisplayAmount = savingsDisplayAmount;
            return this;
        }

        public PurchaseConfirmationModalData.Builder HideSavingsSticker()
        {
            data.ShowSavingsSticker = false;
            return this;
        }

        public PurchaseConfirmationModalData.Builder SetPurchaseButtonActionForGenericContext(bool canAfford,
                                                                                               OutOfCurrencyModal.Data outOfCurrencyModalData,
                                                                                               Func<GrantedRewards> consumeInputAndGrantOutput,
                                                                                               UnityAction onPurchaseSuccess)
        {
            // The modal is dismissed before either outcome is shown.
            data.PurchaseButtonAction = (modal) => {
                EventManager.Trigger(EventKeys.DismissPurchaseConfirmationModal, true);
                // canAfford is captured when this method is called, not checked again at click
                // time.
                if(canAfford)
                {
                    EventManager.Trigger(EventKeys.ShowObtainRewardsView,
                                         new ObtainRewardsView.Data(
                                             consumeInputAndGrantOutput.Invoke(),
                                             () => {
                                                 // Runs when the rewards view completes: the top bar
                                                 // is refreshed before the caller's success callback.
                                                 TopBar.UpdateValues(true);
                                                 onPurchaseSuccess.SafeInvoke();
                                             },
										     null,
                                             modal.OutputItemIconRt),
                                         true);
                }
                else
                {
                    EventManager.Trigger(EventKeys.ShowOutOfCurrencyModal, outOfCurrencyModalData, true);
                }
            };
            return this;
        }

        public PurchaseConfirmationModalData.Builder SetPurchaseButtonActionForStoreContext(Model.Purchase purchase, string loggingLocation, MiniStoreData miniStoreLoggingContext=null, string outOfCurrencyMiniStoreOptionalMessage=null)
        {
            // Unlike the generic action, this does not dismiss the modal. It stays open with its
            // button disabled until a StorePurchaseSuccess or StorePurchaseFailure event reaches
            // the listeners added in SubscribeToStoreContextEvents.
            data.PurchaseButtonAction = (modal) =>
            {
                EventManager.Trigger(EventKeys.StorePurchase, new StorePurchaseData(purchase, loggingLocation, miniStoreLoggingContext, outOfCurrencyMiniStoreOptionalMessage), true);                
            };
            return this;
        }

        public PurchaseConfirmationModalData.Builder SetEfficiencyBadgeType(StoreBadges.Type badgeType)
        {
            data.BadgeType = badgeType;
            return this;
        }

        /// <summary>
        /// Hands out the accumulated data and swaps in a fresh instance. Later setter calls
        /// therefore cannot change the returned object, and a second Build on the same builder
        /// throws unless a button action is set again; the factory-set fields are also gone by
        /// then.
        /// </summary>
        public PurchaseConfirmationModalData Build()
        {
            var builtData = data;

            if(builtData.PurchaseButtonAction == null)
            {
                throw new System.ArgumentNullException("Attempting to initialize Purchase Confirmation Modal without a Purchase Button action");
            }

            data = new PurchaseConfirmationModalData();
            return builtData;
        }

        private static void SubscribeToStoreContextEvents(PurchaseConfirmationModal modal, Model.Purchase purchase)
        {
            // Both lambdas capture this modal instance, so each success event is handled against
            // the modal that subscribed.
            modal.Listen<GrantedRewards>(EventKeys.StorePurchaseSuccess, (grantedRewards) => { OnStoreContextModalPurchaseSuccess(modal, grantedRewards, purchase); });
            modal.Listen(EventKeys.StorePurchaseFailure, OnStoreContextModalPurchaseFailure);
        }

        private static void OnStoreContextModalPurchaseSuccess(PurchaseConfirmationModal modal, GrantedRewards grantedRewards, Model.Purchase purchase)
        {
            // Ignores a success event that arrives while this modal is inactive or disabled, so no
            // rewards view is triggered for a modal that is not showing.
            if (!modal.isActiveAndEnabled)
            {
                return;
            }

            EventManager.Trigger(EventKeys.ShowObtainRewardsView,
                                 new ObtainRewardsView.Data(
                                     grantedRewards,
                                     () => { OnStoreContextModalRewardsGranted(purchase); },
								     null,
                                     modal.OutputItemIconRt),
                                 true);
        }

        /// <summary>
        /// Runs after the rewards view completes, so in the store flow the modal is dismissed only
        /// after the rewards are shown. The VIP message event is raised last, with the purchase.
        /// </summary>
        private static void OnStoreContextModalRewardsGranted(Model.Purchase purchase)
        {
            TopBar.UpdateValues(true);
            EventManager.Trigger(EventKeys.DismissPurchaseConfirmationModal, true);
            EventManager.Trigger(EventKeys.ShowVipTargetedMessageModalForBonusCoinsInShopIfApplicable, purchase, true);
        }

        /// <summary>
        /// On failure the modal is only dismissed; nothing else is shown from here.
        /// </summary>
        private static void OnStoreContextModalPurchaseFailure()
        {
            EventManager.Trigger(EventKeys.DismissPurchaseConfirmationModal, true);
        }

        /// <summary>
        /// Every setter mutates this single instance and returns the builder, so calls can be
        /// chained before Build.
        /// </summary>
        private PurchaseConfirmationModalData data = new PurchaseConfirmationModalData();
    }

    /// <summary>
    /// The constructor and every setter are private; only the nested Builder, which may use private
    /// members of its enclosing class, can create and fill an instance.
    /// </summary>
    private PurchaseConfirmationModalData() { }
    public Model.ItemAmountWithData InputItem { get; private set; }

    public Model.ItemAmountWithData OutputItem { get; private set; }

    public Sprite SpecificOutputItemSprite { get; private set; }

    public string SpecificPriceString { get; private set; }

    public string Name { get; private set; }

    public int? RemainingQuantity { get; private set; }
    
    public long? VipBonusQuantity { get; private set; }

    /// <summary>
    /// The sticker flags default to false and their amounts to 0; the Hide methods clear only the
    /// flag and leave any earlier amount in place.
    /// </summary>
    public bool ShowBonusSticker { get; private set; }

    public int BonusDisplayAmount { get; private set; }

    public bool ShowSavingsSticker { get; private set; }

    public int SavingsDisplayAmount { get; private set; }

    /// <summary>
    /// If SetEfficiencyBadgeType is never called, this keeps the enum's default value, which is
    /// still passed to badgeDisplay.Init.
    /// </summary>
    public StoreBadges.Type BadgeType { get; private set; }

    /// <summary>
    /// Required: Build throws when this is null.
    /// </summary>
    public UnityAction<PurchaseConfirmationModal> PurchaseButtonAction { get; private set; }

    public UnityAction<PurchaseConfirmationModal> SubscribeToCustomEvents { get; private set; }
}
