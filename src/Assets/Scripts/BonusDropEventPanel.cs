/*
 * Shows either a default view or a shop built from a flash event's bonus-drop gift boxes, keeping
 * exactly one of the two containers active. The shop prefab is looked up by name on the event
 * view.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Model;

public class BonusDropEventPanel : EventListeningBehaviour, IEventPanel
{
    // Constant
    private const string SHOP_PREFAB = "bonus_drop_shop";

    // Serialized Fields
    [SerializeField] private GameObject defaultView;
    [SerializeField] private Utilities.PrefabInstantiator shopContainer;

    // IEventPanel
    public void Initialize(IEvent evnt, EventView view, JButton infoButton, bool openedForFirstTime, UnityAction onIntroComplete)
    {
        // The cast throws if the event is not a FlashEvent.
        FlashEvent e = (FlashEvent)evnt;
        List<GiftBox> giftBoxes = e.FlashEventDataBonusDrop.AffectedShopGiftBoxes;
        bool showShop = !giftBoxes.IsEmpty();

        defaultView.gameObject.SetActive(!showShop);
        shopContainer.gameObject.SetActive(showShop);

        // With no gift boxes the method returns here, so onIntroComplete is not invoked.
        if (!showShop) { return; }

        GameObject prefab = view.GetEventSpecificPrefab(SHOP_PREFAB);
        EventPanelMiniGachaView shop = shopContainer.Instantiate<EventPanelMiniGachaView>(prefab);
        shop.Initialize(giftBoxes);
        onIntroComplete.SafeInvoke();
    }

    public void OnShown() { }
}
