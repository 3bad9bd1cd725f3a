using System.Collections.Generic;
using Model;

/// <summary>
/// Manages the current player's list of active player offers.
/// </summary>
public static class PlayerOfferStore
{
    // These are what's stored in player data
    private static PlayerDataVariableKeyDictionary<string> serializedOffers;
    /// <summary>
    /// Keyed by offer group reference, the same key used in serializedOffers.
    /// </summary>
    private static Dictionary<string, PlayerOffer> offers;
    private static bool loaded;
    
    /// <summary>
    /// public accessor for the list of player offers
    /// if this needs to change in the future it'll be easy enough to just change the backing
    /// store here
    /// </summary>
    public static List<PlayerOffer> All
    {
        get { return new List<PlayerOffer>(offers.Values); }
    }

    /// <summary>
    /// Clears the loaded flag so the next time 
    /// this class get's accessed we call Load again
    /// </summary>
    public static void Unload()
    {
        loaded = false;
    }

    /// <summary>
    /// Loads the player offer list from persistence
    /// </summary>
    public static void Load(bool force = false)
    {
        if (loaded && !force)
        {
            return;
        }

        OfferStore.Load(force); // offer store needs to come first because the player offers reference it
        serializedOffers = new PlayerDataVariableKeyDictionary<string>("player_offers", -1);
        offers = new Dictionary<string, PlayerOffer>();

        // Entries whose offer no longer exists are skipped here but stay in serializedOffers.
        foreach (var offer in serializedOffers)
        {
            var deserialized = PlayerOffer.DeserializedFrom(offer.Value);
            if (deserialized.Offer == null) // if the offer object doesn't exist it means the offer data is part of a previous bundle
            {
                continue;
            }

            offers.Add(offer.Key, deserialized);
        }

        loaded = true;
    }

    /// <summary>
    /// Gets the offer that was created because of this purchase
    /// </summary>
    public static PlayerOffer GetForPurchase(Purchase purchase)
    {
        List<PlayerOffer> matchingOffers = All.Filter(offer => offer.Offer.HasPurchaseReference(purchase.Reference));
        // Sorted ascending by ExpiresAt, so the last match is the one that expires latest. Null
        // when nothing matches.
        matchingOffers.Sort((o1, o2) => o1.ExpiresAt.CompareTo(o2.ExpiresAt));
        return matchingOffers.Count > 0 ? matchingOffers[matchingOffers.Count-1] : null;
    }

    // Utility method
    // Gets the player offer stored under the provided offer group reference, or null if there is none
    public static PlayerOffer Get(string groupReference)
    {
        PlayerOffer offer;
        offers.TryGetValue(groupReference, out offer); // Can happen if an item is depleted

        return offer;
    }

    public static void Add(PlayerOffer offer)
    {
        // Clear out any expired offers on each add so that we always have a fresh list
        PurgePastOffers();

        // One offer per group: a new offer replaces any earlier one for the same group.
        offers[offer.OfferGroup.Reference] = offer;
        Write(offer); // If we don't write immediately the offer won't show in the dialog because of an issue with the writing queue
    }

    public static void Write(PlayerOffer offer)
    {
        // Saved under the offer's GroupReference, falling back to the group's Reference. When
        // neither gives a non-empty key, nothing is written.
        string groupRef = string.Empty;

        if (offer.Offer != null)
        {
            groupRef = offer.Offer.GroupReference;
        }
        else if (offer.OfferGroup != null)
        {
            groupRef = offer.OfferGroup.Reference;
        }

        if (!string.IsNullOrEmpty(groupRef))
        {
            serializedOffers[groupRef] = offer.Serialized();
        }
    }

    public static void PurgePastOffers()
    {
        if (!SystemTime.HasServerTime) { return; } // No point if we can't get the time

        List<string> toBeRemoved = null;

        foreach (var kvp in offers)
        {
            // A group no longer in OfferGroupStore counts as past and is purged.
            OfferGroup group = OfferGroupStore.Get(kvp.Key);

            if (group == null || !group.WithinActiveTime)
            {
                toBeRemoved = toBeRemoved ?? new List<string>();

                // Can't remove now b/c it would break the enumerator
                toBeRemoved.Add(kvp.Key);
            }
        }

        if (toBeRemoved == null)
        {
            return;
        }

        foreach (var offerKey in toBeRemoved)
        {
            // Removed from both maps so that memory and persisted data stay in step.
            offers.Remove(offerKey);
            serializedOffers.Remove(offerKey);
        }
    }

    public static IEnumerable<string> AllKeys()
    {
        // A live view of the keys, not a copy. Changing offers while enumerating it throws.
        return offers.Keys;
    }

    public static void Reset()
    {
        offers.Clear();
        serializedOffers.Clear();
    }

    public static void MigrateDeprecatedPlayerOffers()
    {
        foreach(var depOffer in PlayerData.ReadAllFromDB<DeprecatedPlayerOffer>())
        {
            // Only deprecated offers whose offer and group exist and whose group is still active
            // are carried over. Add also purges and writes each one.
            if (depOffer.Offer != null && depOffer.OfferGroup != null && 
                depOffer.OfferGroup.WithinActiveTime)
            {
                Add(new PlayerOffer(depOffer));
            }
        }

        OfferManager.SweepOfferStore();
    }
}
