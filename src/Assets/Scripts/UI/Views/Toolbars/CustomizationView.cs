/*
 * Drives the customization tab. It has three cosmetic panels for frames, hats and stamps, a
 * preview avatar of the local user with level and league tier hidden, and a showcase of the
 * equipped stamp. InitializeCustomization builds these and subscribes to item-equipped events.
 * After that, each equip refreshes the matching panel's selection and, for stamps, the showcase.
 * The tab badge counts new items, and the number of equips between OnShow and OnHide is logged
 * when the tab closes.
 */
using UnityEngine;
using UnityEngine.Events;
using MovementEffects;
using I2.Loc;

public class CustomizationView : LobbyNavigationPanel {

    public override NotificationStatus Notification {
        get {
            int count = Model.EquippedItems.GetNewItemCount();
            return new NotificationStatus(count);
        }
    }

    [SerializeField]
    private CosmeticItemsPanelController cosmeticItemPanels;

    [SerializeField]
    private Utilities.PrefabInstantiator avatarContainer;
    [SerializeField]
    private TileStampImage patternShowcaseImage;

    [SerializeField]
    private JButton helpButton;

    private UserAvatarDisplay avatar;

    private CosmeticItemsPanel framePanel;
    private CosmeticItemsPanel accessoryPanel;
    private CosmeticItemsPanel patternPanel;

    /// <summary>
    /// Reset in OnShow, increased once per equip event, and sent to the logger in OnHide.
    /// </summary>
    private int itemsChangedSinceActivating = 0;

    public void InitializeCustomization()
    {
        this.cosmeticItemPanels.Initialize();
        this.helpButton.SetAction(EventManager.Action(EventKeys.ShowCustomizationInfoModal));
        this.avatar = this.avatarContainer.Instantiate<UserAvatarDisplay>();
        this.avatar.InitializeForLocalUser(false);
        this.avatar.ToggleUserLevel(false);
        this.avatar.ToggleLeagueTier(false);
        // Panels are looked up and filled with every item of their slot before the notifications
        // are updated.
        InitializePanels();
        UpdateNotifications();

        this.UpdateStampShowcase(Model.EquippedItems.GetEquippedItemRef(Model.EquippableItem.Slots.Stamp));

        this.Listen<Model.EquippableItem>(EventKeys.ItemEquipped, EquipItem);
        
    }
    
    public void UpdateNotifications () {
        this.cosmeticItemPanels.UpdateAllNotifications();
    }

    /// <summary>
    /// Routes a newly obtained item to the panel for its slot, then refreshes only that panel's
    /// notification by its index.
    /// </summary>
    public void UpdatePanelForNewItem(string newItemReference) {
        Model.EquippableItem newItem = EquippableItemStore.Get(newItemReference);
        CosmeticItemsPanel panel = this.GetPanelBySlot(newItem.Slot);
        panel.AddNewItem(newItem);
        this.cosmeticItemPanels.UpdatePanelNotification(panel.PanelIndex);
    }

    /// <summary>
    /// Notifications on the three panels are disabled before the shared notification state is
    /// recomputed. The equip count for this visit is then logged.
    /// </summary>
    public override void OnHide(bool playAnimation, UnityAction onComplete) {
        this.framePanel.DisableNotifications();
        this.accessoryPanel.DisableNotifications();
        this.patternPanel.DisableNotifications();
        this.cosmeticItemPanels.UpdateAllNotifications();
        VelrilixServices.SingletonMonoBehaviour<MillionaireLogger>.Instance.CustomizeMenuDismiss(itemsChangedSinceActivating);
        base.OnHide(playAnimation, onComplete);
    }

    public override void OnShow(bool openedFromNavBar) {
        base.OnShow(openedFromNavBar);

        // The logging and the offer trigger fire only when the tab is opened from the navigation
        // bar.
        if (openedFromNavBar) {
            VelrilixServices.SingletonMonoBehaviour<MillionaireLogger>.Instance.CustomizeMenuAppear("tab");
            EventManager.Trigger<OfferManager.TriggerData>(EventKeys.LTOTrigger, new OfferManager.TriggerData(Model.OfferGroup.Trigger.EnterCustomizeTab));
        }
        itemsChangedSinceActivating = 0;
    }

    // Helper methods

    private CosmeticItemsPanel GetPanelBySlot(Model.EquippableItem.Slots slot) {
        // Hats map to the accessory panel, and frames and stamps to their own panels. Any other
        // slot gives null.
        switch (slot) {
            case Model.EquippableItem.Slots.Hat:
                return this.accessoryPanel;
            case Model.EquippableItem.Slots.Frame:
                return this.framePanel;
            case Model.EquippableItem.Slots.Stamp:
                return this.patternPanel;
            default:
                return null;
        }
    }

    /// <summary>
    /// Runs for every equip event once InitializeCustomization has subscribed. Stamps also update
    /// the showcase image.
    /// </summary>
    private void EquipItem(Model.EquippableItem item) {
        this.itemsChangedSinceActivating++;
        if (item.Slot == Model.EquippableItem.Slots.Stamp)
        {
            this.UpdateStampShowcase(item.Reference);
        }
        this.GetPanelBySlot(item.Slot).UpdateSelectedStates();
    }

    private void UpdateStampShowcase(string reference)
    {
        this.patternShowcaseImage.ApplyProperties(reference);
    }

    private void InitializePanels()
    {
        this.framePanel = cosmeticItemPanels.GetPanelByItemType(Model.EquippableItem.Slots.Frame);
        this.accessoryPanel = cosmeticItemPanels.GetPanelByItemType(Model.EquippableItem.Slots.Hat);
        this.patternPanel = cosmeticItemPanels.GetPanelByItemType(Model.EquippableItem.Slots.Stamp);
        this.framePanel.Initialize(EquippableItemStore.AllForSlot(Model.EquippableItem.Slots.Frame), Model.EquippableItem.Slots.Frame);
        this.accessoryPanel.Initialize(EquippableItemStore.AllForSlot(Model.EquippableItem.Slots.Hat), Model.EquippableItem.Slots.Hat);
        this.patternPanel.Initialize(EquippableItemStore.AllForSlot(Model.EquippableItem.Slots.Stamp), Model.EquippableItem.Slots.Stamp);
    }
}
