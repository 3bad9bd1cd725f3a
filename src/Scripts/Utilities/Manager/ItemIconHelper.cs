/*
 * Works out which icon prefab represents an item and instantiates it into a UI container. Callers
 * build an IconDescriptor from an item amount, a reference or a bare item type, and a
 * ContainerDescriptor from a parent object or a PrefabInstantiator. GetIconPrefab turns the
 * descriptor into a lookup key. GetPrefab then finds that key in a dictionary chosen by item type
 * and cosmetic slot, falling back to TempAssetBundle. SetIcon instantiates the result and
 * initializes event, expert and gift-box icons further.
 */
using UnityEngine;
using UnityEngine.UI;

public class ItemIconHelper : MonoBehaviour {
  /// <summary>
  /// Each constructor sets exactly one of the two targets and leaves the other null.
  /// </summary>
  public struct ContainerDescriptor {
    public readonly GameObject ParentContainer;
    public readonly Utilities.PrefabInstantiator PrefabInstantiator;

    public ContainerDescriptor(GameObject parentContainer) {
      ParentContainer = parentContainer;
      PrefabInstantiator = null;
    }

    public ContainerDescriptor(Utilities.PrefabInstantiator prefabInstantiator) {
      ParentContainer = null;
      PrefabInstantiator = prefabInstantiator;
    }

    public Transform Transform {
      get { return ParentContainer != null ? ParentContainer.transform : PrefabInstantiator.gameObject.transform; }
    }
  }

  /// <summary>
  /// Which fields are set depends on the constructor, and that decides the branch GetIconPrefab
  /// takes.
  /// </summary>
  public struct IconDescriptor {
    public readonly string ItemReference;
    public readonly Model.Item.Types? SpecifiedItemType;
    public readonly long? Quantity;
    public readonly string IconType;
    public readonly IEvent EventInterface;

    /// <summary>
    /// When replaceByAlt is true, data is swapped first, so the reference, amount and event all
    /// come from the replaced value.
    /// </summary>
    public IconDescriptor(Model.ItemAmountWithData data, bool replaceByAlt = true, string iconType = null) {
      if (replaceByAlt) {
        data = data.ReplacedByAltIfNeeded();
      }

      ItemReference = data.ItemReference;
      SpecifiedItemType = null;
      Quantity = data.Amount;
      IconType = iconType;
      EventInterface = data.Item.CollectionEventIfApplicable;
    }

    public IconDescriptor(Model.ItemAmount data, string iconType = null) {
      ItemReference = data.ItemReference;
      SpecifiedItemType = null;
      Quantity = data.Amount;
      IconType = iconType;
      EventInterface = data.Item.CollectionEventIfApplicable;
    }

    /// <summary>
    /// Quantity stays null, so without an icon type the quantity-free default path is used; an
    /// unresolved reference leaves EventInterface null.
    /// </summary>
    public IconDescriptor(string itemReference, string iconType = null) {
      var item = ItemStore.Get(itemReference);

      ItemReference = itemReference;
      SpecifiedItemType = null;
      Quantity = null;
      IconType = iconType;
      EventInterface = item == null ? null : item.CollectionEventIfApplicable;
    }

    public IconDescriptor(Model.Item.Types specifiedItemType) {
      ItemReference = null;
      SpecifiedItemType = specifiedItemType;
      Quantity = null;
      IconType = null;
      EventInterface = null;
    }

    public Model.Item Item {
      get {
        return ItemStore.Get(ItemReference);
      }
    }

    /// <summary>
    /// An explicit type wins; otherwise the stored item's type is used, or None when the reference
    /// does not resolve.
    /// </summary>
    public Model.Item.Types ItemType {
      get {
        return SpecifiedItemType ?? (Item == null ? Model.Item.Types.None : Item.Type);
      }
    }

  }

  /// <summary>
  /// Only currency gets an icon type. An amount of 1 or less gives single; above 1, hard_currency
  /// gives briefcase and other currencies give multiple. For example, 500 hard_currency gives
  /// briefcase and 500 soft_currency gives multiple.
  /// </summary>
  public static IconDescriptor GetEventRewardIconDescriptor(Model.ItemAmountWithData rewardItem, bool replaceByAlt = true) {
    string iconType = null;

    if (rewardItem.Item.Type == Model.Item.Types.Currency) {
      iconType = SINGLE;
      if (rewardItem.Amount > 1) {
        iconType = rewardItem.ItemReference == "hard_currency" ? BRIEFCASE : MULTIPLE;
      }
    }

    return new IconDescriptor(rewardItem, replaceByAlt, iconType);
  }

  public static ItemIconHelper Instance { get; private set; }

  public const string SINGLE   = "single";
  public const string MULTIPLE = "multiple";
  public const string BRIEFCASE   = "briefcase";
  public const string HEAP = "heap";

  [SerializeField]
  private PrefabDictionary itemIconsDictionary;

  [SerializeField]
  private PrefabDictionary avatarHats;

  [SerializeField]
  private PrefabDictionary avatarFrames;

  [SerializeField]
  private PrefabDictionary stampPrefabs;

  /// <summary>
  /// Fallbacks for descriptors built from a bare type, which carry no ItemReference; each takes the
  /// first entry of its store.
  /// </summary>
  private string DefaultExpertReference {
    get { return ExpertStore.All().First().Reference; }
  }

  private string DefaultGiftBoxReference {
    get { return GiftBoxStore.All().First().Reference; }
  }

  /// <summary>
  /// Event items go straight to the shared eventicon prefab, whose sprite SetIcon replaces.
  /// Otherwise the key comes from the first field that is set, in this order: icon type, explicit
  /// item type, quantity, plain default.
  /// </summary>
  public GameObject GetIconPrefab(IconDescriptor descriptor) {
    if (descriptor.EventInterface != null) {
      return itemIconsDictionary.Get("eventicon");
    }

    string referenceToUse;

    if (!string.IsNullOrEmpty(descriptor.IconType)) {
      referenceToUse = GetSpecificReference(descriptor);
    } else if (descriptor.SpecifiedItemType != null) {
      referenceToUse = GetReferenceForItemType(descriptor.SpecifiedItemType.Value);
    } else if (descriptor.Quantity != null) {
      referenceToUse = GetDefaultReference(descriptor, descriptor.Quantity.Value);
    } else {
      referenceToUse = GetDefaultReference(descriptor);
    }

    return GetPrefab(referenceToUse, GetPrefabDictionary(descriptor));
  }

  /// <summary>
  /// Returns null when no prefab resolves. With a PrefabInstantiator, the previous instance is
  /// destroyed before the new one is created, so repeated calls replace the icon instead of
  /// stacking. stageReference only reaches gift-box initialization.
  /// </summary>
  public GameObject SetIcon(ContainerDescriptor containerDescriptor, IconDescriptor iconDescriptor, string stageReference = null) {
    var iconPrefab = GetIconPrefab(iconDescriptor);
    if (iconPrefab == null) {
      return null;
    }

    GameObject resultPrefab = null;

    if (containerDescriptor.ParentContainer) {
      resultPrefab = GameObject.Instantiate(iconPrefab, containerDescriptor.ParentContainer.transform, false);
    } else if (containerDescriptor.PrefabInstantiator) {
      containerDescriptor.PrefabInstantiator.DestroyObject();
      resultPrefab = containerDescriptor.PrefabInstantiator.Instantiate<GameObject>(iconPrefab);
    }

    if (iconDescriptor.EventInterface != null) {
      resultPrefab.GetComponent<Image>().sprite = iconDescriptor.EventInterface.Icon;
    }

    if (iconDescriptor.ItemType == Model.Item.Types.Expert) {
      InitializeExpertRewardIcon(resultPrefab, containerDescriptor.Transform, iconDescriptor.ItemReference ?? DefaultExpertReference);
    } else if (iconDescriptor.ItemType == Model.Item.Types.GiftBox) {
      InitializeBoxReward(resultPrefab, iconDescriptor.ItemReference ?? DefaultGiftBoxReference, stageReference);
    }

    return resultPrefab;
  }


  private static void InitializeExpertRewardIcon(GameObject rewardObject, Transform parentTransform, string itemReference) {
    var expert = ExpertStore.Get(itemReference);
    var options = new ExpertMenuItem.ExpertOptionsData(false, false, false, false, false, false, true, false);

    // Initializes the expert item with a fixed option set, then fits it to the container's size.
    // Both transforms are cast to RectTransform.
    rewardObject.GetComponent<ExpertMenuItem>().Initialize(0, expert, 0, null, options);
    ((RectTransform)rewardObject.transform).FitDimensions(((RectTransform)parentTransform).GetDimensions(), true);
  }

  private static void InitializeBoxReward(GameObject rewardObject, string itemReference, string stageReference = null) {
    var box = rewardObject.GetComponent<Box>();
    box.Initialize(itemReference, stageReference);
  }

  /// <summary>
  /// Cosmetics use the hat, frame or stamp dictionary by slot; every other type or slot uses the
  /// general item icon dictionary.
  /// </summary>
  private PrefabDictionary GetPrefabDictionary(IconDescriptor iconDescriptor) {
    if (iconDescriptor.ItemType != Model.Item.Types.Cosmetic) {
      return itemIconsDictionary;
    }

    var cosmetic = EquippableItemStore.Get(iconDescriptor.ItemReference);
    switch (cosmetic.Slot) {
      case Model.EquippableItem.Slots.Hat:
        return avatarHats;
      case Model.EquippableItem.Slots.Frame:
        return avatarFrames;
      case Model.EquippableItem.Slots.Stamp:
        return stampPrefabs;
    }

    return itemIconsDictionary;
  }

  private string GetReferenceForItemType(Model.Item.Types itemType) {
    switch (itemType) {
      case Model.Item.Types.Currency:
        return GetSpecificReference(new IconDescriptor("soft_currency", MULTIPLE));
      case Model.Item.Types.PowerUp:
        return "powerup_audience";
      case Model.Item.Types.Expert:
        return "expert";
      case Model.Item.Types.GiftBox:
        return "box";
      default:
        return null;
    }
  }

  /// <summary>
  /// Builds a key such as soft_currency.multiple. Existence is checked only in the item icon
  /// dictionary, and a missing key falls back to the default reference.
  /// </summary>
  private string GetSpecificReference(IconDescriptor descriptor) {
    var specificReference = descriptor.ItemReference + "." + descriptor.IconType;

    //This is probably the best place that we can find all possible situations, for when our icon is not found on the dictionary
    if (itemIconsDictionary.Get(specificReference) == null) {
      return GetDefaultReference(descriptor);
    }

    return specificReference;
  }

  /// <summary>
  /// Only these three references depend on quantity: exactly 1 gives single, anything else
  /// (including the default 0) gives multiple. The IconType comparison ends the recursion. For
  /// example, a missing soft_currency.briefcase retries soft_currency.multiple; if that is also
  /// missing, the types now match and the bare soft_currency key is returned.
  /// </summary>
  private string GetDefaultReference(IconDescriptor descriptor, long quantity = 0) {
    string typeToUse = null;

    //These should be the only descriptors that depend on quantity for the base uber referece
    switch (descriptor.ItemReference) {
      case "soft_currency":
      case "hard_currency":
      case "energy":
        typeToUse = quantity == 1 ? SINGLE : MULTIPLE;
        break;
    }

    if (!string.IsNullOrEmpty(typeToUse) && typeToUse != descriptor.IconType) {
      return GetSpecificReference(new IconDescriptor(descriptor.ItemReference, typeToUse));
    }

    switch (descriptor.ItemType) {
      case Model.Item.Types.Expert:
        return "expert";
      case Model.Item.Types.GiftBox:
        return "box";
      default:
        return descriptor.ItemReference;
    }
  }

  /// <summary>
  /// A null or empty key yields null; a key missing from the dictionary is tried in
  /// TempAssetBundle.
  /// </summary>
  private GameObject GetPrefab(string reference, PrefabDictionary prefabDictionary) {
    if (string.IsNullOrEmpty(reference)) {
      return null;
    }

    var result = prefabDictionary.Get(reference);

    if (result == null) {
      result = TempAssetBundle.GetAsset<GameObject>(reference);
    }

    return result;
  }

  void Awake() {
    Instance = GetComponent<ItemIconHelper>();
  }
}
