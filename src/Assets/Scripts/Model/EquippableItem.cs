/*
 * Describes one item that goes in a slot, loaded from JSON by the key in each JsonAlias attribute,
 * or built with the full constructor. The readonly fields hold the stored data. The JsonIgnore
 * properties are worked out again on each read: the slot name as lowercase text, the Item looked
 * up by Reference, and a translated slot label. Whether the item can be bought depends on its cost
 * fields and on an A/B test.
 */
using VelrilixServices.LitJson;
using System;

namespace Model {
  public class EquippableItem {
    [JsonAlias("reference", false)]
    public readonly string Reference;
    [JsonAlias("slot", false)]
    public readonly Slots Slot;
    [JsonAlias("min_a_i_level", false)]
    public readonly int MinAILevel;
    [JsonAlias("gem_value", false)]
    public readonly int GemValue;
    [JsonAlias("random_weight", false)]
    public readonly float RandomWeight;
    [JsonAlias("purchase_cost", false)]
    public readonly int PurchaseCost;
    [JsonAlias("purchase_type", false)]
    public readonly string PurchaseType;
    [JsonAlias("min_display_date", false)]
    public readonly DateTime MinDisplayDate;

    public enum Slots {
      None,
      Hat,
      Frame,
      Stamp
    }

    public EquippableItem() { }

    public EquippableItem(string reference, Slots slot, int minAILevel, int gemValue, float randomWeight, int purchaseCost, string purchaseType, DateTime minDisplayDate) {
      Reference = reference;
      Slot = slot;
      MinAILevel = minAILevel;
      GemValue = gemValue;
      RandomWeight = randomWeight;
      PurchaseCost = purchaseCost;
      PurchaseType = purchaseType;
      MinDisplayDate = minDisplayDate;
    }

    [JsonIgnore]
    public string SlotReference {
      get {
        return GetSlotReference(Slot);
      }
    }

    [JsonIgnore]
    public Item Item {
      get {
        return ItemStore.Get(Reference);
      }
    }

    [JsonIgnore]
    public string SlotTranslation {
      get {
        // Frame, Stamp and Hat each read a different translation key: Stamp uses the "pattern" key
        // and Hat the "accessory" key. Slots.None, or any other value, gives an empty string and
        // does no lookup.
        switch (Slot) {
          case Slots.Frame:
            return TranslationStore.Get("customizationpanel.frame");
          case Slots.Stamp:
            return TranslationStore.Get("customizationpanel.pattern");
          case Slots.Hat:
            return TranslationStore.Get("customizationpanel.accessory");
          default:
            return string.Empty;
        }
      }
    }

    public static string GetSlotReference(Slots slot) {
      // Example: Slots.Frame gives "frame". ToLower follows the current culture.
      return slot.ToString().ToLower();
    }

    public bool IsPurchasable() {
      // All three conditions must hold: a positive cost, a purchase type that is not null, and the
      // active A/B test. A cost of zero or below is enough to make it false.
      return PurchaseCost > 0 && PurchaseType != null && ABTests.IsActive("purchasable_ar");
    }
  }
}
