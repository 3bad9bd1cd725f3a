/*
 * Decides when limited-time offers are granted and tracks which are active. A static ordered set
 * caches active player offers, sorted by group priority (highest first) and then earliest expiry.
 * Reading CurrentlyActiveOffers drops offers whose Active flag has turned false. Load must run
 * first: it loads the backing stores, then SweepOfferStore rebuilds the cache from
 * PlayerOfferStore. Trigger checks readiness, finds groups matching the trigger, picks up to one
 * top offer per free slot and drops offers whose temp assets aren't ready. It then activates each
 * one through Provide, which creates or reuses the group's PlayerOffer and raises LTOUpdate.
 */
using Model;
using System;
using System.Collections.Generic;
using UnityEngine;
using Utilities;

public static class OfferManager
{
    /// <summary>
    /// Makes repeated Load calls without force do nothing; Unload resets it.
    /// </summary>
    private static bool loaded = false;
    public const string ConcurrentOfferLimitKey = "lto_max_concurrent";

    public static int ConcurrentOfferLimit
    {
        get
        {
            return SettingsStore.GetInt(OfferManager.ConcurrentOfferLimitKey);
        }
    }

    /// <summary>
    /// Because of the comparer, the first entry is the soonest-expiring offer of the
    /// highest-priority group.
    /// </summary>
    private static Utilities.OrderedSet<PlayerOffer> currentlyActiveOffers = new Utilities.OrderedSet<PlayerOffer>(new OfferManager.PlayerOfferRankThenExpiryComparer());

    public static List<PlayerOffer> CurrentlyActiveOffers
    {
        get
        {
            // If any cached offer is no longer Active, the set is rebuilt from the survivors, so
            // later reads start from the trimmed cache.
            List<PlayerOffer> result = currentlyActiveOffers
                .GetList()
                .Filter((PlayerOffer po) => po.Active);

            if (result.Count != currentlyActiveOffers.Count)
            {
                currentlyActiveOffers.Clear();
                result.ForEach((PlayerOffer po) => currentlyActiveOffers.Add(po));
            }

            return result;
        }
    }

    public static bool HasActiveOffer
    {
        get { return OfferManager.CurrentlyActiveOffers.Count > 0; }
    }

    public static bool AtConcurrentOfferLimit
    {
        get { return OfferManager.CurrentlyActiveOffers.Count >= OfferManager.ConcurrentOfferLimit; }
    }

    public static PlayerOffer NextExpiringOffer
    {
        // This is the first entry in sorted order, so group priority ranks first and expiry only
        // breaks ties; it is not always the earliest expiry overall.
        get { return OfferManager.HasActiveOffer ? OfferManager.CurrentlyActiveOffers.First() : null; }
    }

    public struct TriggerData
    {
        public readonly OfferGroup.Trigger Trigger;
        public readonly string Parameter;

        public TriggerData(OfferGroup.Trigger trigger, string parameter = null)
        {
            this.Trigger = trigger;
            this.Parameter = parameter;
        }
    }

    public static void Load(bool force = false)
    {
        if (OfferManager.loaded && !force)
        {
            return;
        }

        // The stores load before the sweep because SweepOfferStore reads settings and
        // PlayerOfferStore.
        OfferStore.Load(force);
        OfferGroupStore.Load(force);
        SettingsStore.Load(force);
        UserDataStore.Load(force);
        PlayerOfferStore.Load(force);

        OfferManager.SweepOfferStore();

        OfferManager.loaded = true;
    }

    public static void Unload()
    {
        OfferManager.loaded = false;
        OfferManager.ClearActiveOfferCache();
    }

    public static void ClearActiveOfferCache()
    {
        OfferManager.currentlyActiveOffers.Clear();
    }

    public static bool CheckIfReadyForNewOffer()
    {
        // All three checks must pass: the "lto" A/B test is active, server time is known, and the
        // active count is below the configured limit.
        if (!ABTests.IsActive("lto"))
        {
            return false;
        }

        if (!SystemTime.HasServerTime)
        {
            return false;
        }

        if (OfferManager.AtConcurrentOfferLimit)
        {
            return false;
        }

        return true;
    }

    public static List<PlayerOffer> Trigger(OfferGroup.Trigger trigger, User user, string parameter = null)
    {
        List<PlayerOffer> triggeredPlayerOffers = new List<PlayerOffer>();

        if (!OfferManager.CheckIfReadyForNewOffer())
        {
            return triggeredPlayerOffers;
        }

        // The criteria helper runs before eligibility is checked and again afterwards with the
        // trigger, even when no offer ends up granted.
        OfferCriteriaHelper.UpdateValuesBeforeCheckingOffers();

        List<OfferGroup> triggeredGroups = OfferManager.GetTriggeredGroups(trigger, parameter);
        // Free slots are the limit minus the active count; a limit of 3 with 1 active allows up to
        // 2 new offers.
        List<Offer> groupOffers = OfferManager.GetTopOffersInGroups(triggeredGroups, user, OfferManager.ConcurrentOfferLimit - OfferManager.CurrentlyActiveOffers.Count);
        // Offers that need temp assets are dropped unless the temp bundle is ready, and the slot
        // they took is not refilled.
        List<Offer> readyGroupOffers = groupOffers.Filter((Offer offer) => TempAssetBundle.IsReady || !offer.NeedsTempAssets());

        OfferCriteriaHelper.UpdateValuesAfterCheckingOffers(trigger);

        if (readyGroupOffers.IsEmpty())
        {
            return triggeredPlayerOffers;
        }

        foreach (Offer offer in readyGroupOffers)
        {
            triggeredPlayerOffers.Add(OfferManager.Provide(offer, trigger));
            OfferCriteriaHelper.UpdateValuesBasedOnTriggeredOffer(offer);
        }

        // The returned list uses the same order as the active cache.
        triggeredPlayerOffers.Sort(new OfferManager.PlayerOfferRankThenExpiryComparer());

        return triggeredPlayerOffers;
    }

    public static PlayerOffer Provide(Offer offer, OfferGroup.Trigger trigger)
    {
        DateTime expiresAt = SystemTime.Now + offer.CalcDurationMinutesFromCurrent(SystemTime.Now);

        // Player offers are keyed by group reference, so each group has at most one PlayerOffer,
        // which is reused whenever any offer in the group is activated.
        PlayerOffer playerOffer = PlayerOfferStore.Get(offer.GroupReference);
        if (playerOffer == null)
        {
            playerOffer = new PlayerOffer(offer.Reference, trigger, expiresAt);
            PlayerOfferStore.Add(playerOffer);
        }
        else
        {
            playerOffer.Activate(offer.Reference, trigger, expiresAt);
        }

        OfferManager.currentlyActiveOffers.Add(playerOffer);

        MillionaireLogger.Instance.OfferStarted(playerOffer);

        EventManager.Trigger(EventKeys.LTOUpdate);

        return playerOffer;
    }

    public static void EndOffer(PlayerOffer offer)
    {
        // Ending an inactive offer only logs an exception and changes nothing.
        if (!offer.Active)
        {
            Log.Exception("LTOEndOfferException", offer.OfferReference + " is not currently active and cannot be ended");
            return;
        }

        offer.End();

        EventManager.Trigger(EventKeys.LTOUpdate);
    }

    public static IEnumerable<string> GetCurrentlyActiveOfferReferences()
    {
        return OfferManager.CurrentlyActiveOffers.Map((po) => po.OfferReference);
    }

    public static int GetTopGroupPriority()
    {
        // The highest group priority among active offers; GetTopOffersInGroups uses it as the
        // starting bar that triggered groups must reach.
        return new List<PlayerOffer>(CurrentlyActiveOffers).Max(offer => offer.OfferGroup.Priority);
    }

    public static void SweepOfferStore()
    {
        // The cache is cleared first, so it stays empty when the lto setting is off or server time
        // is unknown.
        OfferManager.ClearActiveOfferCache();

        var allOffers = PlayerOfferStore.All;

        bool ltoTestIsActive = SettingsStore.GetBool("ab_test.lto");

        if (!ltoTestIsActive || !SystemTime.HasServerTime)
        {
            return;
        }

        foreach (PlayerOffer playerOffer in allOffers)
        {
            // Offers whose definition or group no longer resolves are ended. The rest are cached
            // whatever their Active state, and the CurrentlyActiveOffers getter filters out
            // inactive ones later.
            if (playerOffer.Offer == null || playerOffer.OfferGroup == null)
            {
                playerOffer.End();
            }
            else
            {
                OfferManager.currentlyActiveOffers.Add(playerOffer);
            }
        }
    }

    private static List<Offer> GetTopOffersInGroups(List<OfferGroup> groups, User user, int availableOfferSlots)
    {
        List<Offer> topOffers = new List<Offer>();
        int topPriority = OfferManager.GetTopGroupPriority();

        // Each pass fills one slot with one offer and stops early when no group gives a new offer.
        for (; availableOfferSlots > 0; availableOfferSlots--)
        {
            Offer topOffer = null;

            foreach (OfferGroup group in groups)
            {
                // A group below the current bar is skipped unless it has PriorityOverride. Within
                // a pass, the last qualifying group wins and raises the bar, so after a priority-5
                // group is chosen, a priority-3 group needs the override to be considered.
                if (group.Priority < topPriority && !group.PriorityOverride)
                {
                    continue;
                }

                Offer groupOffer = OfferManager.TopOffer(OfferManager.AllEligibleOffers(group, user));

                // The Contains check keeps one offer from filling two slots.
                if (groupOffer == null || topOffers.Contains(groupOffer))
                {
                    continue;
                }

                topOffer = groupOffer;
                topPriority = Math.Max(group.Priority, topPriority);
            }

            if (topOffer == null)
            {
                break;
            }

            topOffers.Add(topOffer);
        }

        return topOffers;
    }

    private static Offer TopOffer(List<Offer> eligibleOffers)
    {
        Offer topOffer = null;
        // Starting at -1 means offers with negative priority never win. Because the check is <=,
        // ties keep the earlier offer: priorities 2, 5, 5 pick the first 5.
        int topPriority = -1;
        foreach (Offer eligibleOffer in eligibleOffers)
        {
            if (eligibleOffer.Priority <= topPriority)
            {
                continue;
            }

            topPriority = eligibleOffer.Priority;
            topOffer = eligibleOffer;
        }

        return topOffer;
    }

    private static List<Offer> AllEligibleOffers(OfferGroup og, User user)
    {
        return og.Offers.FindAll(offer => OfferCriteriaHelper.IsOfferCriteriaMet(offer, user));
    }

    private static List<OfferGroup> GetTriggeredGroups(OfferGroup.Trigger trigger, string parameter)
    {
        return OfferGroupStore.All(offergroup =>
        {
            // A group must match the trigger and parameter, pass its filter and be within its
            // active time. If it already has a player offer, that offer must also be under its
            // activation limit and past its cooldown.
            if (!offergroup.MatchesTriggerAndParameter(trigger, parameter) ||
                !offergroup.FilterCriteriaMet ||
                !offergroup.WithinActiveTime)
            {
                return false;
            }

            var playerOffer = PlayerOfferStore.Get(offergroup.Reference);
            if (playerOffer != null)
            {
                return playerOffer.WithinActivationLimit && playerOffer.PastCoolDown;
            }

            return true;
        });
    }

    private class PlayerOfferRankThenExpiryComparer : IComparer<PlayerOffer>
    {
        public int Compare(PlayerOffer a, PlayerOffer b)
        {
            // Comparing b with a puts higher group priority first; equal priorities fall back to
            // the earlier ExpiresAt.
            int priorityCompare = b.OfferGroup.Priority.CompareTo(a.OfferGroup.Priority);
            return priorityCompare != 0 ? priorityCompare : a.ExpiresAt.CompareTo(b.ExpiresAt);
        }
    }
}
