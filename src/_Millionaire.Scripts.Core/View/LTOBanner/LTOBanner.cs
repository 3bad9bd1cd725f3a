/*
 * Builds one store banner for a limited-time offer. Initialize copies the offer group's name and
 * description into the texts, starts a clock on the offer's remaining time, and shows the
 * single-offer section only when the offer has exactly one choice, otherwise the choice section.
 * The frame comes from the offer's asset bundle when it uses one and loading succeeds, otherwise
 * from the serialized frame and color tables picked by the banner's index. For a single choice the
 * purchase's rewards are spawned as LTOItem prefabs, and clicking the banner queues the offer
 * modal while the offer is still active.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Model;
using View;
using Utilities;
using System;

public class LTOBanner : MonoBehaviour
{
    /// <summary>
    /// The frame list and both color tables are read with the same index, so each color table needs
    /// an entry for every position of bannerFrames.
    /// </summary>
    [SerializeField] private SpriteDictionary bannerFrames;
    [SerializeField] private ColorDictionary backgroundLineColors;
    [SerializeField] private ColorDictionary lightBeamColors;
    [SerializeField] private MultiPrefabInstantiator lTORewardInstantiator;

    //General settings
    [SerializeField] private JButton bannerButton;
    [SerializeField] private Text infoText;
    [SerializeField] private Text titleText;
    [SerializeField] private GameObject lTOSection;
    [SerializeField] private GameObject choiceSection;
    [SerializeField] private BonusSticker lTOBonusSticker;
    [SerializeField] private BonusSticker lTOSavingSticker;
    [SerializeField] private SimpleClock timer;

    //Panel frame settings
    [SerializeField] private Transform panelFrameContainer;
    [Header("Default Panel Frame")]
    [SerializeField] private GameObject defaultPanelFrame;
    [SerializeField] private Image backgroundFrame;
    [SerializeField] private Image backgroundLineImage;
    [SerializeField] private List<Image> lightBeamImages;
    [SerializeField] private Color defaultTitleColor = Color.white;
    [Header("Asset Bundle Settings")]
    [SerializeField] private Color assetBundleTitleColor = Color.black;
    [SerializeField] private LTOBundlePrefabModifier bundlePrefabModifier;

    /// <summary>
    /// Set by Initialize; the setup helpers and the click handler read it, so they cannot run
    /// before Initialize.
    /// </summary>
    private PlayerOffer playerOffer;

    public void Initialize(Model.PlayerOffer playerOffer, int index)
    {
        this.playerOffer = playerOffer;

        titleText.text = playerOffer.OfferGroup.Name;
        infoText.text = playerOffer.OfferGroup.Description;

        // A delegate rather than a fixed value is passed, so the clock can read TimeRemaining
        // afresh instead of a value captured now.
        timer.Initialize(
            () => playerOffer.TimeRemaining
        );
        timer.StartTicking();

        // Exactly one choice selects the single-offer layout; any other count, zero included,
        // shows the choice section.
        bool isSingleLTO = playerOffer.Offer.Choices.Length == 1;
        lTOSection.SetActive(isSingleLTO);
        choiceSection.SetActive(!isSingleLTO);
        bannerButton.SetAction(OnBannerClick);

        bool useCustomFrame = false;

        if (playerOffer.Offer.UseAssetBundle)
        {
            // Returns false when anything on the bundle path throws, which falls through to the
            // default frame below.
            useCustomFrame = SetupPanelFrameFromAssetBundle();
        }

        if (!useCustomFrame)
        {
            // The modulo cycles banners through the frame set, e.g. index 5 with 3 frames uses
            // entry 2.
            SetupDefaultPanelFrame(index % bannerFrames.Length);
        }

        if (isSingleLTO)
        {
            InitializeSingleLTO();
        }
        else
        {
            InitializeChoices();
        }
    }

    /// <summary>
    /// Hides the default frame and switches the title color before trying the bundle prefab; if
    /// anything throws, SetupDefaultPanelFrame later re-enables that frame and restores the default
    /// color. A prefab instantiated before a later step throws stays in the container.
    /// </summary>
    private bool SetupPanelFrameFromAssetBundle()
    {
        defaultPanelFrame.SetActive(false);
        titleText.color = assetBundleTitleColor;

        bool successfullyLoaded = false;

        Offer offer = playerOffer.Offer;
        try
        {
            GameObject panelFramePrefab = offer.BannerPanelFramePrefab();
            GameObject panelFrameGameObject = Instantiate(panelFramePrefab, panelFrameContainer, false);
            bundlePrefabModifier.ApplyRequiredModifications(offer, panelFrameGameObject);
            successfullyLoaded = true;
        }
        catch (Exception)
        {
            // Do nothing, default image content will be activated
        }

        return successfullyLoaded;
    }

    /// <summary>
    /// index must already be a valid position in bannerFrames; the same position picks the line
    /// color and the one color shared by every light beam.
    /// </summary>
    private void SetupDefaultPanelFrame(int index)
    {
        defaultPanelFrame.SetActive(true);
        titleText.color = defaultTitleColor;

        backgroundFrame.sprite = bannerFrames[index];
        backgroundLineImage.color = backgroundLineColors[index];

        foreach (Image lightBeamImage in lightBeamImages)
        {
            lightBeamImage.color = lightBeamColors[index];
        }
    }

    private void InitializeSingleLTO()
    {
        bool postBonus = playerOffer.OfferGroup.ShowBonus;

        // The stickers are set up only when this setting is on; otherwise they keep the state they
        // have in the prefab.
        if (SettingsStore.GetBool("show_lto_banner_stickers"))
        {
            // The bonus sticker receives postBonus and the savings sticker its negation, so the
            // two always get opposite flags.
            lTOBonusSticker.Initialize(playerOffer.Offer.Choices[0].Bonus, postBonus);
            lTOSavingSticker.Initialize(playerOffer.Offer.Choices[0].Savings, !postBonus);
        }

        InitializeLTOItem(playerOffer.Offer.Choices[0].PurchaseReference, lTORewardInstantiator);
    }

    private void InitializeChoices()
    {
    }

    /// <summary>
    /// Resolves the purchase's output including the user's bonuses and spawns one LTOItem per
    /// entry, keyed by item type: currency and power-ups by their own reference, experts and gift
    /// boxes by a fixed key, cosmetics by "cosmetic_" plus the slot reference. Types not listed
    /// here, and null results, produce no item.
    /// </summary>
    private void InitializeLTOItem(string purchaseReference, MultiPrefabInstantiator instantiator)
    {
        User user = Millionaire.Instance.User;
        Purchase purchase = PurchaseStore.Get(purchaseReference);
        List<ItemAmountWithData> output = purchase.GetOutputWithBonuses(user).AsList();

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
            }
        }
    }

    private void OnBannerClick()
    {
        // Clicks on an offer that is no longer active do nothing.
        if(playerOffer.Active)
        {
            // The modal gets all currently active offers, the source string "storeBanner" and this
            // banner's offer, and the event is raised with toQueue set.
            LTOModal.Data data = new LTOModal.Data(OfferManager.CurrentlyActiveOffers, "storeBanner", playerOffer);
            EventManager.Trigger(EventKeys.ShowLTOModal, data, toQueue: true);
        }
    }

    /// <summary>
    /// Re-enabling does not restart the countdown; only Initialize starts it.
    /// </summary>
    private void OnDisable()
    {
        timer.StopTicking();
    }
}
