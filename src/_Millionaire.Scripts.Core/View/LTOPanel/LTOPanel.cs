/*
 * Shows the full modal for a limited-time offer and handles buying from it. Initialize registers
 * for purchase success, resets per-offer state, starts the countdown and lays out either one offer
 * with the panel's own buy button or up to three LTOChoice rows, then adds asset-bundle art and
 * badges for the offer type. Every buy path goes through OnConfirmButtonClick, which logs the
 * click, remembers the chosen purchase reference and queues a store purchase. When that purchase
 * succeeds, the reward items spawned for the reference are animated in turn, the panel closes, and
 * either the gift box view or the post-reward animations follow.
 */
using System;
using System.Collections.Generic;
using Model;
using UnityEngine;
using UnityEngine.Events;
using View;
using UnityEngine.UI;
using Utilities;

public class LTOPanel : EventListeningBehaviour
{
    [SerializeField] private MultiPrefabInstantiator lTORewardInstantiator;
    [SerializeField] private List<MultiPrefabInstantiator> choiceInstantiators;
    [SerializeField] private List<LTOChoice> choices;
    [SerializeField] private JButton closeButton;
    [SerializeField] private JButton buyButton;
    [SerializeField] private PurchasePrice price;
    [SerializeField] private Text singleChoiceInfoText;
    [SerializeField] private Text multiChoiceInfoText;
    [SerializeField] private Text titleText;
    [SerializeField] private GameObject lTOSection;
    [SerializeField] private GameObject choiceSection;
    [SerializeField] private BonusSticker lTOBonusSticker;
    [SerializeField] private BonusSticker lTOSavingSticker;
    [SerializeField] private SimpleClock timer;

    //Special content with Model.Offer.Types special treatment 
    [Header("Special Content")]
    [SerializeField] private GameObject headerClockIcon;
    [SerializeField] private View.VipStatusBadge vipStatusBadge;

    //Asset bundle content       
    [Header("AssetBundle Content")]
    [SerializeField] private GameObject defaultTopImage;
    [SerializeField] private Transform headerBackgroundContainer;
    [SerializeField] private Transform headerForegroundContainer;
    [SerializeField] private Transform frameBackgroundContainer;
    [SerializeField] private LTOBundlePrefabModifier bundlePrefabModifier;


    /// <summary>
    /// Maps each purchase reference to the LTOItems spawned for it, so the success handler knows
    /// which views to animate from; a repeated reference replaces the earlier list.
    /// </summary>
    private Dictionary<string, List<LTOItem>> ltoItemsByPurchaseReference = new Dictionary<string, List<LTOItem>>();

    private PlayerOffer playerOffer;
    private UnityAction closeAction;
    /// <summary>
    /// Purchase reference started from this panel; null means nothing is pending and success events
    /// are ignored.
    /// </summary>
    private string selectedPurchaseReference;
    private string activationSource;

    public void Initialize(PlayerOffer playerOffer, string activationSource, UnityAction closeAction)
    {
        Listen<GrantedRewards>(EventKeys.StorePurchaseSuccess, OnStorePurchaseSuccess);

        // Clears what a previous offer left behind, so its items or a pending selection cannot be
        // used for this one.
        ltoItemsByPurchaseReference.Clear();
        selectedPurchaseReference = null;
        this.closeAction = closeAction;
        this.playerOffer = playerOffer;
        this.activationSource = activationSource;

        closeButton.SetAction(this.closeAction);

        titleText.text = playerOffer.OfferGroup.Name;
        timer.Initialize(
            () => playerOffer.TimeRemaining
        );
        timer.StartTicking();

        bool isSingleLTO = playerOffer.Offer.Choices.Length == 1;

        lTOSection.SetActive(isSingleLTO);
        choiceSection.SetActive(!isSingleLTO);
        // Only the single-offer layout uses the panel's own buy button; each choice row carries
        // its own.
        buyButton.gameObject.SetActive(isSingleLTO);

        singleChoiceInfoText.gameObject.SetActive(false);
        multiChoiceInfoText.gameObject.SetActive(false);

        if (isSingleLTO)
        {
            InitializeSingleLTO();
        }
        else
        {
            InitializeChoices();
        }

        SetupContent();
    }

    /// <summary>
    /// Same type-to-key mapping as the banner, but each spawned item is also collected and stored
    /// under purchaseReference for the success animation; an empty list is stored when nothing
    /// spawns.
    /// </summary>
    private void InitializeLTOItem(string purchaseReference, MultiPrefabInstantiator instantiator)
    {
        User user = Millionaire.Instance.User;
        Purchase purchase = PurchaseStore.Get(purchaseReference);
        List<ItemAmountWithData> output = purchase.GetOutputWithBonuses(user).AsList();
        List<LTOItem> ltoItems = new List<LTOItem>();
        foreach (ItemAmountWithData item in output)
        {
            LTOItem prefab = null;

            switch (item.Item.Type)
            {
                case Model.Item.Types.Currency:
                case Model.Item.Types.PowerUp:
                    prefab = instantiator.InstantiateByDictionary<LTOItem>(item.ItemReference);
                    break;
                case Model.Item.Types.Expert:
                    prefab = instantiator.InstantiateByDictionary<LTOItem>("expert");
                    break;
                case Model.Item.Types.GiftBox:
                    prefab = instantiator.InstantiateByDictionary<LTOItem>("giftbox");
                    break;
                case Model.Item.Types.Cosmetic:
                    Model.EquippableItem cosmeticItem = EquippableItemStore.Get(item.ItemReference);
                    string instantiatorKey = "cosmetic_" + cosmeticItem.SlotReference;
                    prefab = instantiator.InstantiateByDictionary<LTOItem>(instantiatorKey);
                    break;
            }

            if (prefab != null)
            {
                prefab.Initialize(item);
                ltoItems.Add(prefab);
            }
        }

        ltoItemsByPurchaseReference[purchaseReference] = ltoItems;
    }

    private void SetupContent()
    {
        // The default top image is hidden up front for bundle offers and shown again by the loader
        // if it throws.
        bool useCustomContent = playerOffer.Offer.UseAssetBundle;
        defaultTopImage.SetActive(!useCustomContent);
        if (useCustomContent)
        {
            InitializeContentForAssetBundle();
        }   

        // The VIP badge and header clock do not depend on the bundle path and are set from the
        // offer type alone.
        vipStatusBadge.gameObject.SetActive(playerOffer.Offer.Type == global::Model.Offer.Types.VIP);
        headerClockIcon.SetActive(playerOffer.Offer.Type == global::Model.Offer.Types.EventEnd);
    }

    private void InitializeSingleLTO()
    {
        // The price label, buy button and stickers all read the first and only choice.
        Purchase purchase = PurchaseStore.Get(playerOffer.Offer.Choices[0].PurchaseReference);
        bool postBonus = playerOffer.OfferGroup.ShowBonus;

        price.Initialize(purchase);
        buyButton.SetAction(() => OnConfirmButtonClick(playerOffer.Offer.Choices[0].PurchaseReference));
        lTOBonusSticker.Initialize(playerOffer.Offer.Choices[0].Bonus, postBonus);
        lTOSavingSticker.Initialize(playerOffer.Offer.Choices[0].Savings, !postBonus);

        singleChoiceInfoText.gameObject.SetActive(true);
        singleChoiceInfoText.text = playerOffer.Offer.Description;

        InitializeLTOItem(playerOffer.Offer.Choices[0].PurchaseReference, lTORewardInstantiator);
    }

    /// <summary>
    /// Slots 0 and 2 are filled in both branches; a two-choice offer hides the middle slot, so
    /// choices A and B land in slots 0 and 2, while three choices fill slots 0, 1 and 2. Choices
    /// beyond the third are not shown, and choiceInstantiators is indexed by the same slot as
    /// choices.
    /// </summary>
    private void InitializeChoices()
    {
        multiChoiceInfoText.gameObject.SetActive(true);
        multiChoiceInfoText.text = playerOffer.Offer.Description;

        bool postBonus = playerOffer.OfferGroup.ShowBonus;

        choices[0].Initialize(playerOffer.Offer.Choices[0], postBonus, OnConfirmButtonClick);
        InitializeLTOItem(playerOffer.Offer.Choices[0].PurchaseReference, choiceInstantiators[0]);

        if (playerOffer.Offer.Choices.Length == 2)
        {
            choices[1].gameObject.SetActive(false);

            choices[2].Initialize(playerOffer.Offer.Choices[1], postBonus, OnConfirmButtonClick);
            InitializeLTOItem(playerOffer.Offer.Choices[1].PurchaseReference, choiceInstantiators[2]);
        }
        else
        {
            choices[1].Initialize(playerOffer.Offer.Choices[1], postBonus, OnConfirmButtonClick);
            choices[2].Initialize(playerOffer.Offer.Choices[2], postBonus, OnConfirmButtonClick);

            InitializeLTOItem(playerOffer.Offer.Choices[1].PurchaseReference, choiceInstantiators[1]);
            InitializeLTOItem(playerOffer.Offer.Choices[2].PurchaseReference, choiceInstantiators[2]);
        }
    }

    /// <summary>
    /// The frame background is instantiated without a null check, while both header prefabs are
    /// optional. Any exception shows the default top image again, but objects instantiated before
    /// the failure stay in their containers.
    /// </summary>
    private void InitializeContentForAssetBundle()
    {
        Offer offer = playerOffer.Offer;

        try
        {
            GameObject backgroundFramePrefab = offer.PanelFrameBackgroundPrefab();
            Instantiate(backgroundFramePrefab, frameBackgroundContainer, false);

            GameObject headerBackgroundPrefab = offer.PanelHeaderBackgroundPrefab();
            if(headerBackgroundPrefab != null)
            {
                Instantiate(headerBackgroundPrefab, headerBackgroundContainer, false);
            }

            GameObject headerForegroundPrefab = offer.PanelHeaderForegroundPrefab();
            if(headerForegroundPrefab != null)
            {
                GameObject headerForeground = Instantiate(headerForegroundPrefab, headerForegroundContainer, false);
                bundlePrefabModifier.ApplyRequiredModifications(offer, headerForeground);
            }
        }
        catch (Exception)
        {
            defaultTopImage.SetActive(true);
        }
    }

    private void OnConfirmButtonClick(string purchaseReference)
    {
        // The click is logged with the offer, the chosen purchase, the activation source and the
        // trigger before the purchase is queued.
        MillionaireLogger.Instance.LTOModalClick(playerOffer.OfferReference, purchaseReference, activationSource, playerOffer.Trigger);

        selectedPurchaseReference = purchaseReference;
        // Queued with the string "lto"; the outcome comes back later through
        // OnStorePurchaseSuccess.
        EventManager.Trigger(EventKeys.StorePurchase, new StorePurchaseData(PurchaseStore.Get(purchaseReference), "lto"), toQueue: true);
    }

    private void OnStorePurchaseSuccess(GrantedRewards grantedRewards)
    {

        // Ignored while the panel is inactive or no purchase from it is pending, so store
        // purchases made elsewhere neither animate nor close this panel.
        if (!isActiveAndEnabled || selectedPurchaseReference == null)
        {
            return;
        }

        List<LTOItem> ltoItems = ltoItemsByPurchaseReference[selectedPurchaseReference];
        // Cleared at once so a second success event cannot replay the animation.
        selectedPurchaseReference = null;

        // Each reward animation starts at its item's ItemRect and resumes the queue when done, so
        // the items animate one after another; the close action follows them, then either the gift
        // box view, which resumes on close, or the post-reward animations.
        ActionQueue queue = new ActionQueue();

        foreach (LTOItem ltoItem in ltoItems)
        {
            queue.Enqueue(resume => RewardAnimationSequenceHelper.AnimateReward(ltoItem.DisplayedOutput.ItemAmount, grantedRewards, ltoItem.ItemRect, resume));
        }

        queue.EnqueueImmediateConsuming(() => closeAction.SafeInvoke());

        // Any gift box among the granted rewards switches the last step to the box opening view.
        if (grantedRewards.GiftBoxRewards != null && grantedRewards.GiftBoxRewards.Count > 0)
        {
            queue.Enqueue(resume => EventManager.Trigger(EventKeys.ShowBoxOpenView, new BoxOpenView.Data(grantedRewards, onClose: resume), toQueue: true));
        }
        else
        {
            queue.Enqueue(resume => RewardAnimationSequenceHelper.PlayPostAnimations(resume));
        }

        queue.Start();
    }

    private void OnDisable()
    {
        timer.StopTicking();
    }
}
