/*
 * Draws one cosmetic entry and binds its button to the action that fits its state. Initialize sets
 * the icon and the name, then Refresh decides ownership. Owned items equip on click and may show a
 * new banner, purchasable ones show their cost and start a purchase flow, and the rest show a
 * tooltip with the item name. An entry with an empty reference is the default entry and always
 * counts as owned.
 */
using Model;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class CosmeticMenuItem : MonoBehaviour
{
    [SerializeField] private Utilities.PrefabInstantiator itemInstantiator;
    [SerializeField] private Utilities.PrefabInstantiator tooltipItemInstantiator;
    [SerializeField] private SpriteDictionary currencyIcons;
    [SerializeField] private TintGroup tintGroup;

    [SerializeField] private Image costIcon;
    [SerializeField] private JButton button;
    [SerializeField] private Text nameText;
    [SerializeField] private Text costText;

    [SerializeField] private GameObject checkMark, lockedImage, emptyItem, newBanner, purchaseButtonImage;

    public string ItemReference { get { return cosmeticItem.Reference; } }

    private EquippableItem cosmeticItem;

    private Tooltip itemTooltip;

    public void Initialize(EquippableItem item, string selectedItemRef)
    {
        cosmeticItem = item;

        // The default entry shows the empty graphic and a translated default name instead of an
        // icon.
        if (item.Reference == string.Empty)
        {
            emptyItem.SetActive(true);
            nameText.text = TranslationStore.Get("cosmeticitem.default");
        }
        else
        {
            var containerDescriptor = new ItemIconHelper.ContainerDescriptor(itemInstantiator);
            // Builds the icon into itemInstantiator; IsItemReady later checks whether this
            // produced an object.
            ItemIconHelper.Instance.SetIcon(containerDescriptor, new ItemIconHelper.IconDescriptor(item.Reference), null);

            emptyItem.SetActive(false);

            Model.Item itemConfig = ItemStore.Get(item.Reference);
            nameText.text = itemConfig.Name;
        }

        Refresh(selectedItemRef);
    }

    public void Refresh(string selectedItemRef)
    {
        // Other items count as owned when the player holds at least one.
        bool isOwned = cosmeticItem.Reference == string.Empty || PlayerItemStore.GetQuantity(cosmeticItem.Reference) > 0;

        ToggleSelectedState(selectedItemRef);

        if (isOwned)
        {
            bool showNewBanner = EquippedItems.IsItemNew(cosmeticItem.Reference);
            button.SetAction(() => OnClickForItem());
            newBanner.SetActive(showNewBanner);

            tintGroup.UnTint();
            lockedImage.SetActive(false);
            purchaseButtonImage.SetActive(false);
            // A new owned item is moved to sibling index 2 among its siblings.
            if (showNewBanner)
            {
                transform.SetSiblingIndex(2);
            }
        }
        else
        {
            bool isPurchasable = cosmeticItem.IsPurchasable();
            tintGroup.Tint();
            newBanner.SetActive(false);
            lockedImage.SetActive(true);
            purchaseButtonImage.SetActive(isPurchasable);
            // A locked item shows a cost only when it is purchasable; a click then starts the
            // purchase flow instead of showing a tooltip.
            if (isPurchasable)
            {
                costIcon.sprite = currencyIcons.Get(cosmeticItem.PurchaseType);
                costText.text = cosmeticItem.PurchaseCost.ToString();
                button.SetAction(() => OnClickForPurchasableItem());
            }
            else
            {
                button.SetAction(() => OnClickForUnownedItem());
            }
        }
    }

    public void ToggleSelectedState(string selectedItemRef)
    {
        // The name text is shown only on the selected entry, together with the check mark.
        bool shouldOn = selectedItemRef == cosmeticItem.Reference;
        checkMark.SetActive(shouldOn);
        nameText.gameObject.SetActive(shouldOn);
    }

    public void DisableNewState()
    {
        newBanner.SetActive(false);
    }

    public bool IsItemReady()
    {
        return itemInstantiator.InstantiatedObject != null;
    }

    private void OnClickForItem()
    {
        // The first click on a new item clears its banner, records it as seen and raises the equip
        // event before equipping; later clicks only equip.
        if (newBanner.activeSelf)
        {
            newBanner.SetActive(false);
            EquippedItems.RecordNewItemSeen(cosmeticItem.Reference);
            
            EventManager.Trigger(EventKeys.NewItemEquiped, false);
        }
        EquippedItems.EquipItem(cosmeticItem);
    }

    private void OnClickForUnownedItem()
    {
        // The tooltip is created on the first click and reused afterwards.
        if (tooltipItemInstantiator.InstantiatedObject == null)
        {
            tooltipItemInstantiator.gameObject.SetActive(true);
            itemTooltip = tooltipItemInstantiator.Instantiate<Tooltip>();
            itemTooltip.SetText(ItemStore.Get(cosmeticItem.Reference).Name);
        }
        itemTooltip.Show();
    }

    private void OnClickForPurchasableItem()
    {
        EventManager.Trigger(EventKeys.CosmeticItemBeginPurchaseFlow, cosmeticItem, true);
    }
}
