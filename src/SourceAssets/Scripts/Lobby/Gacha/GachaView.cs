/*
 * Fills the gacha store scroll list with every gift box flagged to show in the store, cheapest
 * hard currency cost first. Each entry is scaled up by its cost rank, and the most expensive entry
 * is marked as last. During the gacha tutorials it locks vertical scrolling. Once the tutorial
 * completes, it unlocks scrolling and resets each entry's tutorial price.
 */
using System;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

using Model;

public class GachaView : LobbyNavigationPanel
{
    [SerializeField] private ScrollList scrollList;

    public void InitializeBoxes()
    {
        var giftBoxList = GiftBoxStore.All(giftBox => giftBox.ShowInStore);

        giftBoxList.Sort((a, b) => a.HardCurrencyCost.CompareTo(b.HardCurrencyCost));

        scrollList.AddItemsAndInit<GachaMenuItem, GiftBox>(giftBoxList, (item, data, index) => item.Initialize(data));

        int count = scrollList.ItemCount;

        // Scales grow with 2^i and are divided by the largest: with 4 items, largest is 7 and the
        // entries get 0, 1/7, 3/7 and 1 of the 0.25 maximum; with one item the floor of 1 avoids
        // dividing by zero.
        float largest = Mathf.Max(Mathf.Pow(2f, count - 1) - 1f, 1);

        for (var i = 0; i < count; i++)
        {
            var gachaItem = (GachaMenuItem)scrollList.Items[i];

            float scaleAmount = (Mathf.Pow(2f, i) - 1f) / largest;

            scaleAmount = scaleAmount * 0.25f;

            gachaItem.AddScaleForScalingGOs(scaleAmount);

            if (i == count - 1)
            {
                gachaItem.SetAsLastItem();
            }
        }

        Listen<FTUE>(EventKeys.ShowFTUE, OnShowFTUE);
    }

    public override void OnShow(bool openedFromNavBar)
    {
        base.OnShow(openedFromNavBar);

        if (openedFromNavBar)
        {
            EventManager.Trigger<OfferManager.TriggerData>(EventKeys.LTOTrigger, new OfferManager.TriggerData(Model.OfferGroup.Trigger.EnterGachaTab));
        }
    }

    private void OnShowFTUE(FTUE ftue)
    {
        if (ftue.Reference == "ftue_lobby_gacha" || ftue.Reference == "ftue_lobby_gacha_v2")
        {
            scrollList.ScrollRect.vertical = false;
            FTUEManager.SetOnComplete(OnFTUEComplete);
        }
    }

    private void OnFTUEComplete()
    {
        scrollList.ScrollRect.vertical = true;

        for (int i = 0; i < scrollList.ItemCount; i++)
        {
            scrollList.GetItemAtIndex<GachaMenuItem>(i).SetTutorialState();
        }
    }
}
