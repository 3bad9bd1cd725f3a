/*
 * Shows an item icon next to a formatted amount. Either Initialize overload hides everything on
 * null input. Otherwise it records DisplayedAmount, lets ItemIconHelper place the icon in the
 * instantiator, and writes the amount through BaseInitialize and SetText. SetText remembers the
 * last amount, and UpdateAmount uses that value as the start of a half-second count tween toward
 * the new one. The formatter given at initialization is used everywhere, with TextFormatter.Cash
 * as the fallback.
 */
using System;
using Model;
using UnityEngine;
using UnityEngine.UI;
using Utilities;

/// <summary>
/// Displays the amount and item together.
/// </summary>
public class ItemAmountDisplay : MonoBehaviour {
  [SerializeField] private PrefabInstantiator itemInstantiator;
  [SerializeField] private Text amount;

  private Func<long, string> textFormatter;
  private long amountCount;
  private ItemAmount itemAmount;
  private bool hideAmountTextIfOneOrLess;

  /// <summary>
  /// Gets the item's rect transform which is stored inside the prefab instantiatior.
  /// This allows us to instantiate any item with extension prefabs and get the rect transform as well.
  /// </summary>
  public RectTransform ItemRectTransform {
    get {
      return itemInstantiator.transform as RectTransform;
    }
  }

  /// <summary>
  /// The currently displayed item.
  /// </summary>
  public ItemAmountWithData DisplayedAmount { get; set; }

  /// <summary>
  /// Initialize the object with a reference to the item and an amount.
  /// </summary>
  public void Initialize(ItemAmountWithData itemAmountWithData, Func<long, string> textFormatter = null, string stageReference = null, string type = null, bool hideAmountTextIfOneOrLess = false, bool replaceByAlt = true) {
    SetActive(itemAmountWithData != null);

    if (itemAmountWithData == null) {
      return;
    }

    if (replaceByAlt) {
      // Replacement happens before DisplayedAmount and the icon descriptor are built, so both
      // reflect the replaced item.
      itemAmountWithData = itemAmountWithData.ReplacedByAltIfNeeded();
    }

    DisplayedAmount = itemAmountWithData;
    var descriptor = new ItemIconHelper.IconDescriptor(DisplayedAmount, replaceByAlt, type);
    BaseInitialize(descriptor, itemAmountWithData.Amount, textFormatter, stageReference, type, hideAmountTextIfOneOrLess);

    // OverrideTextByItemType reads this field; here it comes from the possibly replaced data.
    this.itemAmount = itemAmountWithData.ItemAmount;
  }

  ///<inheritdoc cref="Initialize(Model.ItemAmountWithData, System.Func{long, string}, string, string, bool, bool)"/>
  public void Initialize(ItemAmount itemAmount, Func<long, string> textFormatter = null, string stageReference = null, string type = null, bool hideAmountTextIfOneOrLess = false) {
    SetActive(itemAmount != null);

    if (itemAmount == null) {
      return;
    }

    // This overload does no alt replacement; DisplayedAmount just wraps the raw reference and
    // amount.
    DisplayedAmount = new ItemAmountWithData(itemAmount.ItemReference, itemAmount.Amount);
    var descriptor = new ItemIconHelper.IconDescriptor(itemAmount, type);
    BaseInitialize(descriptor, itemAmount.Amount, textFormatter, stageReference, type, hideAmountTextIfOneOrLess);

    this.itemAmount = itemAmount;
  }

  /// <summary>
  /// Update the amount displayed.
  /// </summary>
  /// <param name="newAmount">New amount.</param>
  public void UpdateAmount(long newAmount, bool animate = true) {
    if (!animate) {
      // Without animation the text jumps straight to the value and amountCount is updated.
      SetText(newAmount);
      return;
    }

    Func<long, string> resultingTextFormatter = textFormatter ?? ((long amt) => TextFormatter.Cash(amt));

    // start with the old text
    amount.gameObject.SetActive(true);
    // The tween starts from amountCount, the last value SetText stored: going from 100 to 250
    // counts up from 100 over 0.5 seconds.
    amount.text = resultingTextFormatter(amountCount);

    LeanTweenHelper.TweenCount(amount, amountCount, newAmount, 0.5f, resultingTextFormatter)
      .SetOnComplete(() => {
        // The final SetText reapplies the hide rule and stores newAmount as the start for the next
        // tween.
        SetText(newAmount);
      });
  }

  public void SetActive(bool active) {
    this.gameObject.SetActive(active);
    // Activating also re-enables the amount text, even if SetText had hidden it before.
    amount.gameObject.SetActive(active);
    itemInstantiator.gameObject.SetActive(active);
  }

  public void OverrideTextByItemType() {
    if (null == itemAmount) {
      return;
    }

    Item.Types type = itemAmount.Item.Type;
    // Only cosmetic items change the text, to their slot translation; other types, or a cosmetic
    // not found in the store, leave it as it is.
    switch (type) {
      case Item.Types.Cosmetic:
        var cosmeticItem = EquippableItemStore.Get(itemAmount.Item.Reference);
        if (null != cosmeticItem) {
          amount.text = cosmeticItem.SlotTranslation;
        }
        break;
    }
  }

  private void BaseInitialize(ItemIconHelper.IconDescriptor descriptor, int amount,
    Func<long, string> textFormatter = null, string stageReference = null, string type = null,
    bool hideAmountTextIfOneOrLess = false
  ) {
    this.textFormatter = textFormatter;
    this.hideAmountTextIfOneOrLess = hideAmountTextIfOneOrLess;

    var containerDescriptor = new ItemIconHelper.ContainerDescriptor(itemInstantiator);
    ItemIconHelper.Instance.SetIcon(containerDescriptor, descriptor, stageReference);
    SetText(amount);
  }

  private void SetText(long amount) {
    this.amountCount = amount;

    // With hiding on, amounts of 1, 0 or below hide the text, while 2 shows it.
    var hideText = hideAmountTextIfOneOrLess && amount <= 1;

    this.amount.gameObject.SetActive(!hideText);

    if (hideText) {
      return;
    }

    this.amount.text = textFormatter == null ? TextFormatter.Cash(amount) : textFormatter(amount);
  }
}
