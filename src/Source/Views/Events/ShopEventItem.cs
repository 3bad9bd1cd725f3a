/*
 * Displays one item of the event shop: the reward icon and amount, the cost in event points, the
 * remaining stock and the sold-out styling. Its button queues ShopEventBeginPurchaseFlow with the
 * item. Initialize stores the item and builds the icon. UpdateDisplay refreshes the labels, and
 * falls back to Initialize when the row now holds a different reward tier.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Utilities;

namespace View
{
    public class ShopEventItem : MonoBehaviour
    {
        [SerializeField]
        private PrefabInstantiator outputItemIconInstantiator;
        [SerializeField]
        private Color soldOutIconTint;
        [SerializeField]
        private JButton actionButton;
        [SerializeField]
        private Image inputCollectionPointIcon;
        [SerializeField]
        private Text quantityOfOutputText;
        [SerializeField]
        private Text stockOfOutputText;
        [SerializeField]
        private Text quantityOfInputText;
        [SerializeField]
        private List<TintGroup> soldOutTintGreyItems;
        [SerializeField]
        private List<GameObject> soldOutDecorations;
        [SerializeField]
        private GameObject stockOfOutputContainer;
        [SerializeField]
        private GameObject spotlight;
        
        private Model.CollectionEvent evnt;
        /// <summary>
        /// Its default has a null RewardTierReference, so the first UpdateDisplay with a real item
        /// takes the Initialize path.
        /// </summary>
        private ShopEventHelper.ShopItem shopItemData = default(ShopEventHelper.ShopItem);

        public void Initialize(Model.CollectionEvent evnt, ShopEventHelper.ShopItem shopItem)
        {
            this.evnt = evnt;
            // Stored before UpdateDisplay runs, so the reference check there matches and does not
            // call back into Initialize.
            this.shopItemData = shopItem;
            InstantiateOutputIcon(shopItem);
            UpdateDisplay(evnt, shopItem);
        }

        public void UpdateDisplay(Model.CollectionEvent evnt, ShopEventHelper.ShopItem shopItem)
        {
            // A different tier means the icon must be rebuilt. For the same tier, shopItemData is
            // not replaced.
            if (shopItem.RewardTierReference != shopItemData.RewardTierReference)
            {
                Initialize(evnt, shopItem);
                return;
            }

            inputCollectionPointIcon.sprite = evnt.Icon;
            SetUpActionButton(shopItem);
            SetUpStockAndSoldOutLabels(shopItem);

            // Currency rewards are formatted as cash, others as a plain count.
            quantityOfOutputText.text = (shopItem.Reward.IsCurrency) ? TextFormatter.Cash(shopItem.Reward.Amount) : TextFormatter.Count(shopItem.Reward.Amount);
            quantityOfInputText.text = TextFormatter.Cash(shopItem.Cost);
        }

        void InstantiateOutputIcon(ShopEventHelper.ShopItem shopItem)
        {
            ItemIconHelper.Instance.SetIcon(new ItemIconHelper.ContainerDescriptor(outputItemIconInstantiator), new ItemIconHelper.IconDescriptor(shopItem.Reward));
        }

        void SetUpActionButton(ShopEventHelper.ShopItem shopItem)
        {
            // A sold-out item only loses interactivity; the action set earlier is not replaced.
            if (shopItem.Stock.SoldOut)
            {
                actionButton.Interactable = false;
                return;
            }

            actionButton.Interactable = true;
            actionButton.SetAction(() => Purchase(shopItem));
        }

        void SetUpStockAndSoldOutLabels(ShopEventHelper.ShopItem shopItem)
        {
            if (shopItem.Stock.SoldOut)
            {
                soldOutDecorations.ForEach(decoration => decoration.SetActive(true));
                soldOutTintGreyItems.ForEach(tintGroup => tintGroup.SetTintColorAndApply(soldOutIconTint));
                stockOfOutputContainer.SetActive(false);
                spotlight.SetActive(false);
            }
            else
            {
                soldOutDecorations.ForEach(decoration => decoration.SetActive(false));
                soldOutTintGreyItems.ForEach(tintGroup => tintGroup.UnTint());
                spotlight.SetActive(true);
                // Infinite stock has no count to show, so its label stays hidden.
                if (shopItem.Stock.IsInfinite)
                {
                    stockOfOutputContainer.SetActive(false);
                }
                else
                {
                    stockOfOutputContainer.SetActive(true);
                    stockOfOutputText.text = TextFormatter.Commas(shopItem.Stock.RemainingStock);
                }
            }
        }

        void Purchase(ShopEventHelper.ShopItem shopItem)
        {
            // Checks the stock stored by Initialize, while the broadcast carries the item captured
            // when the button was last set up.
            if (shopItemData.Stock.SoldOut)
            {
                return;
            }
            
            EventManager.Trigger(EventKeys.ShopEventBeginPurchaseFlow, shopItem, toQueue:true);
        }
    }
}
