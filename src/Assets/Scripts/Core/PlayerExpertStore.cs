/*
 * Keeps the experts the player owns, keyed by expert reference. An expert held as an item with
 * positive quantity becomes an owned record the first time Get sees it, spending one item in a
 * transaction, and All, Find and the helpers built on them first run this conversion for every
 * known expert. UpdateLegendaryExpertData grants a stage's legendary experts once the player owns
 * every non-legendary expert of that stage, collecting them in NewLegendaryExperts, which each
 * Load resets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Model;

public static class PlayerExpertStore {
    private static Dictionary<string, PlayerExpert> experts;

    public static bool Loaded { get; private set; }
    public static HashSet<string> NewLegendaryExperts { get; private set; }

    public static void Unload() {
        Loaded = false;
    }
    public static void Load(bool force = false)
    {
        if (Loaded && !force) {
            return;
        }
        Loaded = true;
        ExpertStore.Load(force);
        Database.Load();
        ClearAndAddFromList(PlayerData.ReadAllFromDB<PlayerExpert>());
    }

    public static PlayerExpert Find(Predicate<PlayerExpert> predicate)
    {
        UpdateOwnedExperts();
        foreach (var expert in experts.Values) {
            if (predicate(expert)) {
                return expert;
            }
        }

        return null;
    }

    public static List<PlayerExpert> All() {
        UpdateOwnedExperts();
        return new List<PlayerExpert>(experts.Values);
    }

    /// <summary>
    /// Reads the dictionary directly without converting items first, so experts still held only as
    /// items are not counted.
    /// </summary>
    public static int UpgradeableCount(User user, bool cardsOnly) {
        int count = 0;
        foreach (var expert in experts.Values)
        {
            var upgradeable = cardsOnly ? expert.HasCardsToUpgrade(user) : expert.CanUpgrade(user);
            if (upgradeable)
            {
                count++;
            }
        }

        return count;
    }

    public static int NumUpgradesMade() {
        // Sums levels above 1: levels 1, 3 and 4 give 0 + 2 + 3 = 5.
        return experts.Values.AsList().Map((playerExpert) => Math.Max(0, playerExpert.Level - 1)).Reduce((sum, amt) => sum + amt, 0);
    }

    public static PlayerExpert Get(string reference)
    {
        // Returns null whenever the store is not loaded, including before the first Load creates
        // the dictionary.
        if (!Loaded)
        {
            return null;
        }

        if (experts.ContainsKey(reference))
        {
            return experts[reference];
        }

        // When an expert is held only as an item, turn it into an owned expert
        // The quantity has to be greater than 0, otherwise this would loop forever
        var playerQuantity = PlayerItemStore.GetQuantity(reference);
        if (playerQuantity > 0 && ItemStore.Get(reference).Type == Item.Types.Expert) {
            var playerExpert = new PlayerExpert(reference);

            using (var transaction = new Transaction()) {
                // One item is taken from the quantity and the owned record is written inside the
                // same transaction, which is committed after both.
                PlayerItemStore.SetQuantity(reference, playerQuantity - 1);
                experts.Add(reference, playerExpert);
                playerExpert.Write();

                transaction.Commit();
            }

            return playerExpert;
        }

        return null;
    }

    public static bool IsExpertOwned(string expertReference) {
        // May convert a held expert item into an owned expert as a side effect.
        return Get(expertReference) != null;
    }

    public static List<Expert> GetExpertsForStage(string stageReference, bool ownedOnly = false) {
        // With ownedOnly the stage's owned experts are returned; otherwise every expert in
        // ExpertStore for that stage, owned or not.
        return ownedOnly ? All().FindAll(expert => expert.Expert.UnlockStageReference == stageReference).Map(playerExpert => playerExpert.Expert) :
            ExpertStore.All(expert => expert.UnlockStageReference == stageReference);
    }

    public static void UpdateLegendaryExpertData(User user) {
        // Both lists are built once, so a legendary granted in the loop below does not change
        // which stages qualify.
        var allNonLegendaryNonOwnedExperts = ExpertStore.All(expert => !expert.Legendary && !IsExpertOwned(expert.Reference));
        var allLegendaryNonOwnedExperts = ExpertStore.All(expert => expert.Legendary && !IsExpertOwned(expert.Reference));

        foreach (var attemptedLegendaryExpert in allLegendaryNonOwnedExperts) {
            var targetStageRef = attemptedLegendaryExpert.UnlockStageReference;

            // A legendary expert is granted only when no unowned non-legendary expert shares its
            // unlock stage; a stage with no non-legendary experts at all qualifies straight away.
            if (!allNonLegendaryNonOwnedExperts.Exists(expert => expert.UnlockStageReference == targetStageRef)) {
                var transactionData = new TransactionData("legendary_reward_receive", attemptedLegendaryExpert.Reference);
                user.UnsafeGrant(attemptedLegendaryExpert.Reference, transactionData);
                // NewLegendaryExperts is created in ClearAndAddFromList, so this needs Load to
                // have run.
                NewLegendaryExperts.Add(attemptedLegendaryExpert.Reference);
            }
        }
    }

    public static bool HasLegendaryExpertForStage(string stageReference) {
        return All().Contains(expert => expert.Expert.Legendary && expert.Expert.UnlockStageReference == stageReference);
    }

    public static IEnumerable<string> AllKeys() {
        return All().Map((e) => e.Reference);
    }

    public static void ClearAndAddFromList(List<PlayerExpert> playerExpertsToAdd) {
        experts = new Dictionary<string, PlayerExpert>();
        foreach (var playerExpert in playerExpertsToAdd) {
            // Saved records whose expert no longer exists in ExpertStore are left out.
            if (ExpertStore.Get(playerExpert.Reference) != null) {
                experts.Add(playerExpert.Reference, playerExpert);
            }
        }

        ClearNewLegendaryExperts();
    }

    public static void ClearNewLegendaryExperts() {
        NewLegendaryExperts = new HashSet<string>();
    }

    private static void UpdateOwnedExperts()
    {
        foreach (var expertReference in ExpertStore.AllKeys())
        {
            Get(expertReference);
        }
    }
}
