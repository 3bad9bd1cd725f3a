/*
 * Decides whether an offer's criteria hold for a user, reading partly from live game state and
 * partly from signals collected by event listeners. The listeners fill the singleton's sets and
 * the rollover string: powerups wanted in the mini store, bought on the spot or run out, speedups
 * wanted, new events, and the last league result. The matching criteria then read these values.
 * Before a round of checks, expired events are dropped; after a lobby-entry round, the desire sets
 * are cleared. A fired offer consumes the rollover and new-event signals, and Reset clears
 * everything.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Events;
using Model;
using VelrilixServices;
using Utilities;

public class OfferCriteriaHelper : SingletonMonoBehaviour<OfferCriteriaHelper>
{
    /// <summary>
    /// Each set holds string references that a criterion's SpecificValue is matched against, or
    /// "any" when the set is non-empty.
    /// </summary>
    private HashSet<string> powerupsDesired = new HashSet<string>();
    private HashSet<string> powerupsImpulsed = new HashSet<string>();
    private HashSet<string> speedupDesired = new HashSet<string>();
    private HashSet<string> bottomedOutPowerups = new HashSet<string>();
    private HashSet<string> newEvents = new HashSet<string>();
    
    #region CheckCriteriaForOffer
    public static bool VerboseLogging {get; set;} // Used for debug logging

    public static bool IsOfferCriteriaMet(Offer offer, User user) {
        var criteriaList = offer.GetCriteria();
        // Every criterion must pass. One that fails, or whose values fail to parse, rejects the
        // offer.
        return criteriaList.All(criterion => IsCriterionMet(criterion, user));
    }
    #endregion // CheckCriteriaForOffer
    
    #region UpdateCriteriaValues
    public static void UpdateValuesBeforeCheckingOffers() {
        // Remove expired events regardless of whether or not we display these 'offer changing' events
        SingletonMonoBehaviour<OfferCriteriaHelper>.Instance.newEvents.RemoveWhere(featureRef => {
            IEvent activeEvent = EventHelper.GetActiveEventByFeatureReference(featureRef);
            return activeEvent == null || !activeEvent.IsActive();
        });
    }

    public static void UpdateValuesAfterCheckingOffers(OfferGroup.Trigger trigger) {
        // Only the lobby-entry trigger clears anything; newEvents and the rollover result survive
        // this step.
        if (trigger == OfferGroup.Trigger.EnterLobby) {
            SingletonMonoBehaviour<OfferCriteriaHelper>.Instance.powerupsDesired.Clear(); // Remove stale desire values once offer group has been checked
            SingletonMonoBehaviour<OfferCriteriaHelper>.Instance.powerupsImpulsed.Clear(); // Remove stale desire values once offer group has been checked
            SingletonMonoBehaviour<OfferCriteriaHelper>.Instance.bottomedOutPowerups.Clear();
            SingletonMonoBehaviour<OfferCriteriaHelper>.Instance.speedupDesired.Clear(); // Remove stale desire values once offer group has been checked
        }
    }

    /// <summary>
    /// Clears all listener-collected state, including the new events and rollover result that the
    /// after-check step leaves alone.
    /// </summary>
    public static void Reset() {
        SingletonMonoBehaviour<OfferCriteriaHelper>.Instance.powerupsDesired.Clear();
        SingletonMonoBehaviour<OfferCriteriaHelper>.Instance.powerupsImpulsed.Clear();
        SingletonMonoBehaviour<OfferCriteriaHelper>.Instance.bottomedOutPowerups.Clear();
        SingletonMonoBehaviour<OfferCriteriaHelper>.Instance.newEvents.Clear();
        SingletonMonoBehaviour<OfferCriteriaHelper>.Instance.leagueRolloverResult = null;
        SingletonMonoBehaviour<OfferCriteriaHelper>.Instance.speedupDesired.Clear();
    }

    public static void UpdateValuesBasedOnTriggeredOffer(Offer offer) {
        List<OfferCriteria> triggeredCriteria = offer.GetCriteria();

        // After the clear, a LeagueRollover criterion matching a specific result stays false until
        // the next rollover event sets a value again.
        if (triggeredCriteria.Exists( criterion => criterion.Criterion == OfferCriteria.Criteria.LeagueRollover)) {
            SingletonMonoBehaviour<OfferCriteriaHelper>.Instance.leagueRolloverResult = null; // Let the user experience another offer handling a triggered rollover offer
        }
        
        if (triggeredCriteria.Exists(criterion => criterion.Criterion == OfferCriteria.Criteria.EventStart)) {
            // The whole set is cleared, not just the event this offer matched.
            SingletonMonoBehaviour<OfferCriteriaHelper>.Instance.newEvents.Clear(); // Let the user see another offer regarding a new event that's not handled. After the first one mind you
        }
    }

    public static void RegisterNewEvent(IEvent evt) {
        // Events without a feature are skipped, since the set stores feature references.
        if (evt.Feature != null) SingletonMonoBehaviour<OfferCriteriaHelper>.Instance.newEvents.Add(evt.Feature.Reference);
    }
    #endregion // UpdateValues

    #region Check helpers
    private static bool IsCriterionMet(OfferCriteria criterion, User user) {
        try {
            return SingletonMonoBehaviour<OfferCriteriaHelper>.Instance.CheckCriterion(criterion, user);
        } catch (FormatException exception) {
            var errorMsg = string.Format("Failed to properly parse offer criteria's value.\n"
                + "Offer Criteria:\t{0}\n"
                + "Offer Value:\t{1}\t{2}\t{3}\n"
                + "{4}",
                criterion.Criterion,
                criterion.MinValue ?? "none",
                criterion.MaxValue ?? "none",
                criterion.SpecificValue ?? "none",
                exception.Message
            );
            Log.Exception("OfferCriteria", errorMsg);
            return false;
        }
    }

    private bool CheckCriterion(OfferCriteria criterion, User user) {
        // Dispatches on the criterion kind; any kind not listed falls to default and fails.
        switch (criterion.Criterion) {
        case OfferCriteria.Criteria.Level:
            return CheckValueRange(criterion, user.Level);

        case OfferCriteria.Criteria.LifetimeSpend:
            // Cast to double so the numeric range overload is used.
            return CheckValueRange(criterion, (double)PlayerStats.GetUserInstance().TotalSpent);

        case OfferCriteria.Criteria.Date:
            return CheckValueRange(criterion, SystemTime.Now);

        case OfferCriteria.Criteria.CannotAffordHighestStage:
            // The value is true when the user cannot pay the event-adjusted cost of the highest
            // stage unlocked at their level; it is compared with the criterion's bool.
            return CheckSpecificValueMatch(criterion, !user.CanAfford(StageStore.GetMaxUnlockedStage(user.Level).GetEventAdjustedCost(user.Level)));

        case OfferCriteria.Criteria.LargestIAPPurchase:
            return CheckValueRange(criterion, PlayerStats.GetUserInstance().LargestPurchase);

        case OfferCriteria.Criteria.UserValue:
            return CheckValueRange(criterion, PlayerStats.GetUserInstance().UserValue);

        case OfferCriteria.Criteria.LeagueRollover:
            return CheckSpecificValueMatch(criterion, leagueRolloverResult);

        case OfferCriteria.Criteria.PowerUpDesired:
            return CheckSpecificValueMatch(criterion, powerupsDesired);

        case OfferCriteria.Criteria.PowerUpImpulsed:
            return CheckSpecificValueMatch(criterion, powerupsImpulsed);

        case OfferCriteria.Criteria.SpeedUpDesired:
            return CheckSpecificValueMatch(criterion, speedupDesired);

        case OfferCriteria.Criteria.MinutesToLeagueRollover:
            // Users not registered for leagues fail before the range check runs.
            return LeaguesHelper.UserRegistered && CheckValueRange(criterion, Gilbert.TimeUntil(Gilbert.DateTimeUtcFromSecondsSinceEpoch(LeaguesHelper.CurSeasonEndTime)).TotalMinutes);

        case OfferCriteria.Criteria.PowerUpBottomedOut:
            return CheckSpecificValueMatch(criterion, bottomedOutPowerups);

        case OfferCriteria.Criteria.VIPActive:
            return CheckSpecificValueMatch(criterion, VIPHelper.CheckIfVipIsActiveAndUpdateExpiryTracking());

        case OfferCriteria.Criteria.MinutesToVIPExpired:
            var vipEndTime = VIPHelper.GetVipEndTime();
            // With no VIP end time the value is double.MinValue, which fails any range whose
            // minimum is above it.
            return CheckValueRange(criterion, vipEndTime != null ? Gilbert.TimeUntil((DateTime)vipEndTime).TotalMinutes : double.MinValue);

        case OfferCriteria.Criteria.EventActive:
            IEvent checkingActiveEvent = EventHelper.GetActiveEventByFeatureReference(criterion.SpecificValue);
            // The event is looked up by the feature reference in SpecificValue and must exist and
            // be active. CheckBool yields the requirement unchanged.
            return CheckBool(criterion.Criterion, checkingActiveEvent != null && checkingActiveEvent.IsActive(), "no event with feature reference '"+criterion.SpecificValue+"' is active");

        case OfferCriteria.Criteria.MinutesToEventEnd:
            IEvent activeEvent = EventHelper.GetActiveEventByFeatureReference(criterion.SpecificValue);
            // The && short-circuits, so EndTime is read only when the event was found. For
            // example, an event ending in 90 minutes passes a 60–120 range.
            return CheckBool(criterion.Criterion, activeEvent != null, "The specified event doesn't seem to exist") &&
                CheckValueRange(criterion, Gilbert.TimeUntil(activeEvent.EndTime).TotalMinutes);

        case OfferCriteria.Criteria.EventStart:
            return CheckSpecificValueMatch(criterion, newEvents);
            
        default:
            return false;
        }
    }

    private bool CheckBool(OfferCriteria.Criteria criterion, bool requirement, string requirementNotMetInfo) {
        return requirement;
    }

    private bool CheckValueRange(OfferCriteria criterion, DateTime value) {
        // Both ends are inclusive.
        bool valid = value >= criterion.MinDateTimeValue && value <= criterion.MaxDateTimeValue;
        return valid;
    }

    private bool CheckValueRange(OfferCriteria criterion, double value) {
        // Inclusive on both ends: with min 5 and max 10, a level of 10 passes and 11 fails.
        bool valid = value >= criterion.MinIntValue && value <= criterion.MaxIntValue;
        return valid;
    }

    private bool CheckSpecificValueMatch(OfferCriteria criterion, string value) {
        // An exact match passes, including null against null. "any" matches any non-empty value,
        // so a null rollover result fails an "any" criterion.
        bool valid = value == criterion.SpecificValue || !String.IsNullOrEmpty(value) && criterion.SpecificValue == "any";
        return valid;
    }

    private bool CheckSpecificValueMatch(OfferCriteria criterion, bool value) {
        bool valid = value == criterion.SpecificBoolValue;
        return valid;
    }

    private bool CheckSpecificValueMatch(OfferCriteria criterion, ICollection<string> value) {
        // For example, with powerupsDesired holding "bomb", a SpecificValue of "bomb" or "any"
        // passes, while "shield" fails, as does "any" on an empty set.
        bool valid = value.Contains(criterion.SpecificValue) || value.Count > 0 && criterion.SpecificValue == "any";
        return valid;
    }
    #endregion // Check Helpers

    #region Listeners
    /// <summary>
    /// The last league season outcome: "Success", "Demote", "Stay", or null when unset or consumed.
    /// </summary>
    private string leagueRolloverResult;

    void Awake () {
        // Make sure display helper listeners are set up
        EventListeningBehaviour listener = base.gameObject.GetComponent<EventListeningBehaviour>();
        if (!listener) {
            listener = base.gameObject.AddComponent<EventListeningBehaviour>();
        }
        listener.Listen<GrantedRewards>(EventKeys.StorePurchaseSuccess, OnStorePurchaseSuccess);
        listener.Listen<LeaguesHelper.LeagueSeasonRolloverData>(EventKeys.LeagueSeasonRollover, ProcessLeagueRollover);
        listener.Listen<Game.UsedPowerUpData>(EventKeys.PowerupUsed, OnPowerUpUsed);
        listener.Listen<MiniStoreData>(EventKeys.QueueShowMiniStore, OnMiniStoreQueued);
        listener.Listen<OutOfCurrencyModal.Data>(EventKeys.ShowOutOfCurrencyModal, OnShowOutOfCurrencyModal);

        listener.DontDestroyOnLoad();
    }

    void OnShowOutOfCurrencyModal(OutOfCurrencyModal.Data data)
    {
        // Other contexts are ignored. "Expert" and "GiftBox" are the strings a SpeedUpDesired
        // criterion must name.
        if(data.Context == OutOfCurrencyModal.Context.ExpertCooldown)
        {
            speedupDesired.Add("Expert");
        }
        else if(data.Context == OutOfCurrencyModal.Context.BoxComplete)
        {
            speedupDesired.Add("GiftBox");
        }
    }

    void OnStorePurchaseSuccess(GrantedRewards grantedRewards) {
        // Only purchases that grant some hard currency clear the desire sets; the impulsed and
        // bottomed-out sets are kept.
        if (grantedRewards.AllItemsGranted.Amount("hard_currency") > 0) {
            // Reset interest in potentially new offers to show based on their hardcurrency balance
            powerupsDesired.Clear();
            speedupDesired.Clear();
        }
    }

    void ProcessLeagueRollover(LeaguesHelper.LeagueSeasonRolloverData data) {
        // Invalid data leaves the previous result in place.
        if (!data.IsValid) {
            return;
        }

        // The sign of the tier change picks the result: +1 gives "Success", -2 gives "Demote", and
        // 0 gives "Stay".
        if (data.TierIndexDelta > 0) {
            leagueRolloverResult = "Success";
        } else if (data.TierIndexDelta < 0) {
            leagueRolloverResult = "Demote";
        } else {
            leagueRolloverResult = "Stay";
        }
    }

    void OnMiniStoreQueued(MiniStoreData data) {
        // ContextData is looked up as an item reference; unknown items and items that are not
        // powerups are ignored.
        var powerup = ItemStore.Get(data.ContextData);
        if (powerup != null && powerup.Type == Item.Types.PowerUp) {
            powerupsDesired.Add(powerup.Reference);
        }
    }

    void OnPowerUpUsed(Game.UsedPowerUpData data) {
        var powerupRef = data.PowerUp.Reference;

        // The player used an owned item and now holds none of it.
        if (data.UsedPowerUpItem && Millionaire.Instance.User.ItemCount(powerupRef) == 0) {
            // Powerup was purchased before used, and bottomed out
            bottomedOutPowerups.Add(powerupRef);
        }

        // The player owned none, the use wasn't free, and a price was charged at the moment of
        // use.
        if (!data.UsedPowerUpItem && !data.FreePowerUp && data.PriceIfCharged > 0) {
            // User used a powerup they had to buy right then and there!
            powerupsImpulsed.Add(powerupRef);
        }
    }
    #endregion // Listeners
}
