/*
 * Displays one reward entry of an offer: the amount as text, a visual for the item's type spawned
 * through itemInstantiator, and a glow colored by a key for that type. The entry is kept in
 * DisplayedOutput, and ItemRect is exposed, so a caller can animate the granted reward from this
 * item's position.
 */
using System;
using UnityEngine;
using Utilities;

public class LTOItem : MonoBehaviour
{
    [SerializeField] private PrefabInstantiator itemInstantiator;
    [SerializeField] private UnityEngine.UI.Text itemName;
    [SerializeField] private UnityEngine.UI.Text amountText;
    [SerializeField] private UnityEngine.UI.Image movingGlowEffect;
    [SerializeField] private ColorDictionary glowEffectColorsPerItem;
    [SerializeField] private RectTransform itemRect;

    /// <summary>
    /// Kept so the panel can match this item to the reward that is granted after a purchase.
    /// </summary>
    public Model.ItemAmountWithData DisplayedOutput { get; set; }

    public RectTransform ItemRect
    {
        get
        {
            return itemRect;
        }
    }

    public void Initialize(Model.ItemAmountWithData rewardItem)
    {
        DisplayedOutput = rewardItem;

        itemName.gameObject.SetActive(false);

        // Every type except currency gets an "x" in front of the formatted amount.
        string amount = TextFormatter.Cash(rewardItem.Amount, 2, false);
        if (rewardItem.Item.Type != Model.Item.Types.Currency)
        {
            amount = "x" + amount;
        }

        // Types outside the switch keep this empty key, which is then still looked up in the glow
        // color table.
        string effectKey = string.Empty;

        switch (rewardItem.Item.Type)
        {
            case Model.Item.Types.Currency:
            case Model.Item.Types.PowerUp:
                effectKey = rewardItem.ItemReference;
                break;
            case Model.Item.Types.Expert:
                ExpertMenuItem expert = itemInstantiator.Instantiate<ExpertMenuItem>(null);
                Model.Expert expertData = ExpertStore.Get(rewardItem.ItemReference);
                ExpertMenuItem.ExpertOptionsData optionsData = new ExpertMenuItem.ExpertOptionsData(false, false, false, false, false, true, true, false);
                expert.Initialize(0, expertData, 0, null, optionsData);
                effectKey = "expert";
                break;
            case Model.Item.Types.GiftBox:
                Box giftBox = itemInstantiator.Instantiate<Box>(null);
                giftBox.Initialize(rewardItem.ItemReference, null);
                effectKey = "giftbox";
                break;
            case Model.Item.Types.Cosmetic:
                Model.EquippableItem cosmetic = EquippableItemStore.Get(rewardItem.ItemReference);
                // Frame cosmetics are shown on an empty avatar updated with an empty string and
                // the cosmetic's reference; every other cosmetic gets a plain icon placed in the
                // instantiator's container.
                if (cosmetic.Slot == Model.EquippableItem.Slots.Frame)
                {
                    UserAvatarDisplay avatarDisplayWithFrame = itemInstantiator.Instantiate<UserAvatarDisplay>();
                    avatarDisplayWithFrame.InitializeEmpty();
                    avatarDisplayWithFrame.UpdateEquippedItems(string.Empty, cosmetic.Reference);
                }
                else
                {
                    ItemIconHelper.Instance.SetIcon(new ItemIconHelper.ContainerDescriptor(itemInstantiator), new ItemIconHelper.IconDescriptor(rewardItem.ItemReference));
                }
                effectKey = "cosmetic";
                break;
        }

        // The glow key is "expert", "giftbox", "cosmetic" or, for currency and power-ups, the
        // item's own reference.
        SetFlashlightColor(effectKey);

        amountText.text = amount;
    }

    private void SetFlashlightColor(string key)
    {
        movingGlowEffect.color = glowEffectColorsPerItem.Get(key);
    }
}
