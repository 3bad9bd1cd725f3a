/*
 * Describes a feature read from JSON and decides whether it is shown and how it is introduced. It
 * is available only when it is enabled, the user's level has reached UnlockLevel, and every
 * FeatureFilter passes. The name, description, unlock and promo texts come from the translation
 * store. Introduced asks FeatureManager, and OnIntroduction fetches an event action by EventKey.
 * Enabled is a property with a setter, so unlike the readonly fields it can change after loading.
 */
using VelrilixServices.LitJson;
using System;
using UnityEngine.Events;

namespace Model {
  public class Feature {
    [JsonAlias("reference", false)]
    public readonly string Reference;
    [JsonAlias("unlock_level", false)]
    public readonly int UnlockLevel;
    [JsonAlias("name", false)]
    public readonly string NameReference;
    [JsonAlias("description", false)]
    public readonly string DescriptionReference;
    [JsonAlias("promo_text_type", false)]
    public readonly PromoTextTypes PromoTextType;

    [JsonAlias("introduce_with_modal", false)]
    public readonly bool IntroduceWithModal;
    [JsonAlias("modal_log_name", false)]
    public readonly string ModalLogName;

    [JsonAlias("event_key", false)]
    public readonly string EventKey;

    [JsonAlias("filters", false)]
    public readonly FeatureFilter[] Filters;


    public Feature() {

    }
    
    public Feature(string reference,
                   int unlockLevel,
                   string nameReference,
                   string descriptionReference,
                   PromoTextTypes promoTextType,
                   bool enabled,
                   bool introduceWithModal,
                   string modalLogName,
                   string eventKey,
                   FeatureFilter[] filters) {
      Reference = reference;
      UnlockLevel = unlockLevel;
      NameReference = nameReference;
      DescriptionReference = descriptionReference;
      PromoTextType = promoTextType;
      Enabled = enabled;
      IntroduceWithModal = introduceWithModal;
      ModalLogName = modalLogName;
      EventKey = eventKey;
      Filters = filters;
    }

    [JsonAlias("enabled", false)]
    public bool Enabled {
      get;
      set;
    }

    [JsonIgnore]
    public Translation Name {
      get {
        return TranslationStore.Get(NameReference);
      }
    }

    [JsonIgnore]
    public Translation Description {
      get {
        return TranslationStore.Get(DescriptionReference);
      }
    }

    [JsonIgnore]
    public bool Introduced {
      get {
        return FeatureManager.Introduced(Reference);
      }
    }

    [JsonIgnore]
    public bool FilterCriteriaMet {
      get {
        // A null Filters counts as met, and so does an empty array. Otherwise every filter must
        // pass. A filter of type None always fails, so it blocks the feature.
        return Filters == null || !Array.Exists(Filters, (filter) => !filter.CriteriaMet);
      }
    }

    [JsonIgnore]
    public bool Available {
      get {
        // Unlocked reads the current user's level through Millionaire.Instance on every access.
        return Enabled && Unlocked && FilterCriteriaMet;
      }
    }

    [JsonIgnore]
    public bool Unlocked {
      get {
        // Reaching the level exactly is enough: UnlockLevel 5 with a user at level 5 gives true.
        return UnlockLevel <= Millionaire.Instance.User.Level; 
      }
    }

    [JsonIgnore]
    public string UnlockText {
      get {
        // Fills the feature_unlock text with the translated name and the level number.
        return TranslationStore.Format("feature_unlock", Name, UnlockLevel.ToString());
      }
    }

    [JsonIgnore]
    public string PromoText {
      get {
        // Only New has ribbon text. None and EventEndsSoon both return null.
        switch (PromoTextType) {
          case PromoTextTypes.New:
            return TranslationStore.Get("event_promo_ribbon.new");
          default:
            return null;
        }
      }
    }

    /// <summary>
    /// Gets the event action to play when this feature is introduced.
    /// </summary>
    /// <returns>The event action.</returns>
    /// <param name="onClose">On close action to sub if there is an introduction event</param>
    public UnityAction OnIntroduction(UnityAction onClose=null) {
      // With no EventKey it returns null and ignores onClose. Otherwise it passes the key, onClose
      // and true to EventManager.
      return EventKey == null ? null : EventManager.ActionByName<UnityAction>(EventKey, onClose, true);
    }

    public enum PromoTextTypes {
      None,
      New,
      EventEndsSoon
    }
  }
}
