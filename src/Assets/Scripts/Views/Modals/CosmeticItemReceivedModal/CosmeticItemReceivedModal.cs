/*
 * Announces newly received cosmetic items and lets the player equip them through the caller's
 * EquipAction. Initialize chooses between two layouts. With more than one item, a generic
 * customization image and "multiple" texts are shown. With exactly one item, the avatar or a stamp
 * icon previews it, depending on its slot. The three logging fields are filled during setup and
 * read again when the modal closes, so the appear and dismiss log events report the same item,
 * slot and outcome.
 */
using System.Collections.Generic;
using Model;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Utilities;

public class CosmeticItemReceivedModal : GenericModal
{
  private const string COSMETIC_ITEM_FULL_NAME_LANG_POST_FIX = ".full_name";

  [SerializeField] private PrefabInstantiator avatarContainer;
  [SerializeField] private PrefabInstantiator stampInstantiator;
  [SerializeField] private GameObject customizationImage;
  [SerializeField] private JButton okButton;
  [SerializeField] private Text titleText;
  [SerializeField] private Text infoText;
  [SerializeField] private Text questionText;

  private UserAvatarDisplay avatar;
  /// <summary>
  /// Guards InitializeAvatar so the avatar prefab is instantiated and configured once per modal
  /// instance, even when Initialize runs again.
  /// </summary>
  private bool avatarInitialized;

  private string loggingAction;
  private string loggingItemReference;
  private string loggingItemSlot;

  public struct Data
  {
    public List<string> ItemReferences;
    public UnityEngine.Events.UnityAction EquipAction;

    public Data(List<string> itemReferences, UnityEngine.Events.UnityAction equipAction)
    {
      ItemReferences = itemReferences;
      EquipAction = equipAction;
    }
  }

  public void Initialize(Data data, UnityAction onClose)
  {
    // Default outcome reported to the dismiss log; the OK action overwrites it just before
    // logging.
    loggingAction = "dismiss";

    // Removes any stamp icon from a previous showing, because the stamp layout adds a new icon
    // into this instantiator.
    stampInstantiator.DestroyObject();

    // Must run before InitializeForSingleItem, which calls UpdateEquippedItems on the avatar for
    // hat and frame items.
    InitializeAvatar();

    // Expects at least one reference. An empty list fails at index 0, more than one takes the
    // multiple layout, and exactly one is looked up in EquippableItemStore.
    if (data.ItemReferences.Count > 1)
    {
      InitializeForMultipleItems();
    }
    else
    {
      InitializeForSingleItem(EquippableItemStore.Get(data.ItemReferences[0]));
    }

    okButton.SetAction(() =>
    {
      data.EquipAction.Invoke();
      // InitializeForMultipleItems sets loggingItemReference to "multiple", so this logs "go" for
      // that layout and "equip" for a single item. EquipAction has already run by this point.
      loggingAction = loggingItemReference == "multiple" ? "go" : "equip";
      DismissWithLog(onClose);
    });
    SetCloseAndBackButtonAction(() => DismissWithLog(onClose));

    MillionaireLogger.Instance.CosmeticItemReceivedModalAppear(loggingItemReference, loggingItemSlot);
  }

  private void DismissWithLog(UnityAction onComplete)
  {
    MillionaireLogger.Instance.CosmeticItemReceivedModalDismiss(loggingItemReference, loggingItemSlot, loggingAction);
    Dismiss(onComplete);
  }

  private void InitializeAvatar()
  {
    if (avatarInitialized)
      return;

    avatar = avatarContainer.Instantiate<UserAvatarDisplay>();
    avatar.InitializeForLocalUser(false);
    avatar.ToggleUserLevel(false);
    avatar.ToggleLeagueTier(false);
    avatarInitialized = true;
    avatar.IgnoreAllEvents();
  }

  private void InitializeForMultipleItems()
  {
    loggingItemReference = "multiple";
    loggingItemSlot = "multiple";

    customizationImage.SetActive(true);
    avatarContainer.gameObject.SetActive(false);
    stampInstantiator.gameObject.SetActive(false);

    titleText.text = TranslationStore.Get("cosmeticitem_receive_modal.title_multiple");
    infoText.text  = TranslationStore.Get("cosmeticitem_receive_modal.infotext_multiple");
    questionText.text = TranslationStore.Get("cosmeticitem_receive_modal.questiontext_multiple");
  }

  private void InitializeForSingleItem(EquippableItem item)
  {
    // Feeds the appear and dismiss log calls with the concrete item and slot references instead of
    // "multiple".
    loggingItemReference = item.Reference;
    loggingItemSlot      = item.SlotReference;

    customizationImage.SetActive(false);

    questionText.text = TranslationStore.Get("cosmeticitem_receive_modal.questiontext_single");

    string itemTypeName = TranslationStore.Get("cosmeticitem_type." + item.SlotReference);
    // The slot reference selects the translated item-type name, e.g. "cosmeticitem_type." plus the
    // slot, which is then inserted into the title.
    titleText.text = TranslationStore.Format("cosmeticitem_receive_modal.title_single", itemTypeName);
    infoText.text = TranslationStore.Format("cosmeticitem_receive_modal.infotext_single",
      TranslationStore.Get(item.Item.NameRawReference + COSMETIC_ITEM_FULL_NAME_LANG_POST_FIX));

    // Hats and frames are previewed on the avatar by passing the item as the first or second
    // argument with the other emptied. Stamps hide the avatar and place the item's icon in the
    // stamp container instead.
    switch (item.Slot)
    {
      case EquippableItem.Slots.Hat:
        avatarContainer.gameObject.SetActive(true);
        stampInstantiator.gameObject.SetActive(false);
        avatar.UpdateEquippedItems(item.Reference, string.Empty);
        break;
      case EquippableItem.Slots.Frame:
        avatarContainer.gameObject.SetActive(true);
        stampInstantiator.gameObject.SetActive(false);
        avatar.UpdateEquippedItems(string.Empty, item.Reference);
        break;
      case EquippableItem.Slots.Stamp:
        stampInstantiator.gameObject.SetActive(true);
        avatarContainer.gameObject.SetActive(false);
        ItemIconHelper.Instance.SetIcon(new ItemIconHelper.ContainerDescriptor(stampInstantiator),
          new ItemIconHelper.IconDescriptor(item.Reference));
        break;
    }
  }
}
