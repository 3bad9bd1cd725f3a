/*
 * Fills a scroll list with one GachaMenuItem per gift box, built from the assigned prefab and
 * initialized with its box, with no click handler.
 */
using System.Collections.Generic;
using UnityEngine;


public class EventPanelMiniGachaView : MonoBehaviour
{
    [SerializeField] private ScrollList scrollList = null;
    [SerializeField] private GameObject eventPanelGachaViewItemPrefab = null;

    public void Initialize(List<Model.GiftBox> giftBoxes)
    {
        scrollList.AddItemsAndInit<GachaMenuItem, Model.GiftBox>(giftBoxes, (item, itemData, i) => item.Initialize(itemData), onItemClick: null, prefab: eventPanelGachaViewItemPrefab);
    }
}
