/*
 * Holds the grid of cosmetic items for one equip slot, with an entry for equipping nothing at the
 * top. Initialize and AddNewItem create the menu items and grow the background platforms to match.
 * UpdateSelectedStates re-marks the equipped entry. The new-item notification is cleared once per
 * showing, through OnShow and then DisableNotifications.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Model;
using UnityEngine.Events;

public class CosmeticItemsPanel : NavigationPanel
{
    [SerializeField] private GridLayoutGroup gridLayout;
    [SerializeField] private Utilities.MultiPrefabInstantiator menuItemInstantiator;
    [SerializeField] private Utilities.MultiPrefabInstantiator backgroundInstantiator;

    private EquippableItem.Slots itemType;
    private bool isShowed = false;

    /// <summary>
    /// Tracks every item that is shown, the default entry first; items that failed to build an icon
    /// are never added.
    /// </summary>
    private List<CosmeticMenuItem> menuItemlist = new List<CosmeticMenuItem>();

    public override NotificationStatus Notification
    {
        get
        {
            // Counts new items for the slot; the None slot always reports 0.
            int newItems = itemType != EquippableItem.Slots.None ? EquippedItems.GetNewItemCountForSlot(itemType) : 0;
            return new NotificationStatus(newItems);
        }
    }

    public void Initialize(List<EquippableItem> list, EquippableItem.Slots itemType)
    {
        this.itemType = itemType;
        
        // fill the cosmetics list
        string equippedItemRef = EquippedItems.GetEquippedItemRef(this.itemType);

        // use a fake item for the default NONE option
        EquippableItem emptyItem = new EquippableItem(string.Empty, this.itemType, 0, 0, 0.0f, 0, null, default(System.DateTime));
        // The empty-reference entry is created first, so it always heads the list and always
        // counts as owned.
        CosmeticMenuItem newItem = menuItemInstantiator.InstantiateOneOfMany<CosmeticMenuItem>();
        newItem.Initialize(emptyItem, equippedItemRef);
        menuItemlist.Add(newItem);
        
        for (int i = 0; i < list.Count; i++)
        {
            newItem = menuItemInstantiator.InstantiateOneOfMany<CosmeticMenuItem>();
            newItem.Initialize(list[i], equippedItemRef);

            // Items whose icon was not instantiated are destroyed and left out of the list.
            if (newItem.IsItemReady())
            {
                menuItemlist.Add(newItem);
            }
            else
            {
                Destroy(newItem.gameObject);
            }
        }

        UpdateBackgroundPlatforms();
    }

    /// <summary>
    /// Maps the panel name to a slot: Frame to Frame, Accessory to Hat, and any other name to
    /// Stamp.
    /// </summary>
    public EquippableItem.Slots GetSlotType()
    {
        if (PanelName == "Frame")
            return EquippableItem.Slots.Frame;
        if (PanelName == "Accessory")
            return EquippableItem.Slots.Hat;
        else
            return EquippableItem.Slots.Stamp;
    }

    public void UpdateSelectedStates()
    {
        string equippedItemRef = EquippedItems.GetEquippedItemRef(itemType);
        for (int i = 0; i < menuItemlist.Count; i++)
        {
            menuItemlist[i].ToggleSelectedState(equippedItemRef);
        }
    }

    public void DisableNotifications()
    {
        // OnShow sets isShowed and this method clears it, so the new state is cleared and recorded
        // once per showing and later calls do nothing.
        if (isShowed)
        {
            isShowed = false;
            for (int i = 0; i < menuItemlist.Count; i++)
            {
                menuItemlist[i].DisableNewState();
            }
            EquippedItems.RecordNewItemSeen(itemType);
        }
    }

    public override void OnShow(bool playAnimation)
    {
        base.OnShow(playAnimation);
        isShowed = true;
    }

    public void AddNewItem(EquippableItem newItem)
    {
        string equippedItemRef = EquippedItems.GetEquippedItemRef(itemType);
        CosmeticMenuItem findingItem = GetMenuItem(newItem.Reference);
        
        // An existing entry is only refreshed, so granting the same item twice adds no duplicate
        // entry.
        if (findingItem != null)
        {
            findingItem.Refresh(equippedItemRef);
        }
        else
        {
            findingItem = menuItemInstantiator.InstantiateOneOfMany<CosmeticMenuItem>();
            findingItem.Initialize(newItem, equippedItemRef);
            menuItemlist.Add(findingItem);
            UpdateBackgroundPlatforms();
        }
    }

    private CosmeticMenuItem GetMenuItem(string newItemRef)
    {
        return menuItemlist.Find(item => item.ItemReference == newItemRef);
    }
    
    private void UpdateBackgroundPlatforms()
    {
        float itemPerRow = 3;
        // Three items per row, with at least three platforms; for example, 10 items give ceil(10 /
        // 3) = 4. The float divisor keeps the division from truncating.
        int targetPlatformCount = Mathf.Max(3, Mathf.CeilToInt(menuItemlist.Count / itemPerRow));
        int currentPlatformCount = backgroundInstantiator.GetObjectCount();

        int needToInstantiate = targetPlatformCount - currentPlatformCount;
        // Only adds platforms; when the count is already high enough the loop does not run, and no
        // platform is removed.
        for (int i = 0; i < needToInstantiate; i++)
        {
            backgroundInstantiator.InstantiateOneOfMany<Transform>();
        }
    }
}
