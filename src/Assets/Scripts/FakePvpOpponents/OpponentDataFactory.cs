/*
 * Builds parts of fake PvP opponent data for subclasses. It takes an identity from a random
 * Facebook profile, or on failure a guest name with no id or avatar. It can roll an optional
 * cosmetic item for a slot against a level-scaled chance, then make a weighted pick among the
 * items allowed at that level. It also makes a weighted pick of a league tier among the tiers that
 * are both open by time and reachable at the opponent's level. Every tuning number is read from
 * SettingsStore on each call.
 */
using System;
using UnityEngine.Events;
using UnityEngine;
using System.Collections.Generic;
using Model;
using Utilities;

public abstract class OpponentDataFactory
{
    /// <summary>
    /// The callback gets id, name and sprite; on the failure path both id and sprite are null, so
    /// callers must handle a missing avatar.
    /// </summary>
    protected void FetchRandomFacebookOpponentData(UnityAction<string, string, Sprite> onComplete)
    {
        FacebookProfileHelper.GetRandomProfileData(profileData =>
        {
            onComplete(profileData.FbId, profileData.Name, profileData.Avatar.SpriteFromTexture2D());
        }, () =>
        {
            onComplete(null, GenerateGuestName(), null);
        });
    }

    protected string GenerateFakeCosmeticItem(EquippableItem.Slots slot, int fakeLevel)
    {
        // The slot's minimum level gates the whole roll; for example, a minimum of 10 with fake
        // level 8 returns null at once.
        int minLevelForSlot = SettingsStore.GetInt("ai_min_level." + EquippableItem.GetSlotReference(slot));

        if (minLevelForSlot > fakeLevel)
        {
            return null;
        }

        float aestheticChanceBase = SettingsStore.GetFloat("ai_aesthetic_chance_base");
        float aestheticChanceMod = SettingsStore.GetFloat("ai_aesthetic_chance_mod");
        // The chance grows linearly with levels above the slot minimum: base 0.1, mod 0.02, level
        // 15 and minimum 10 give 0.1 + 5 * 0.02 = 0.2.
        float aestheticChanceForFakeLevel = aestheticChanceBase + ((fakeLevel - minLevelForSlot) * aestheticChanceMod);

        // One draw in [0, 1) decides; the item is skipped when the draw is above the chance, so a
        // chance of 1 or more always continues.
        if (aestheticChanceForFakeLevel < Gilbert.Rand.NextDouble())
        {
            return null;
        }

        // Each eligible item is weighted by its RandomWeight for the pick below.
        Dictionary<EquippableItem, float> eligibleItems = EquippableItemStore.All((item) => item.Slot == slot && item.MinAILevel <= fakeLevel)
            .ToDictionary((item) => item, (item) => item.RandomWeight);

        if (eligibleItems.Count == 0)
        {
            return null;
        }

        return eligibleItems.ChooseByWeight(null).Reference;
    }

    protected LeagueTier GenerateFakeLeagueTier(int opponentLevel, int userLeagueTierIndex)
    {
        Feature leaguesFeature = FeatureStore.Get("leagues");

        // If the feature is disabled or data unavailable, do nothing
        if (!leaguesFeature.Enabled || LeagueStore.All().IsEmpty())
        {
            return null;
        }

        League league = LeaguesHelper.GetActiveLeague();
        // Opponents below the league's entry level get the default tier instead of a weighted
        // pick.
        if (opponentLevel < league.MinLevel)
        {
            return LeaguesHelper.GetDefaultLeagueTier();
        }

        List<LeagueTier> eligibleTiers = league.Tiers.AsList().FindAll(tier =>
        {
            // Tier n opens n season durations after InitTime; with 7-day seasons, tier 2 opens 14
            // days after InitTime.
            DateTime tierStartTime = league.InitTime + TimeSpan.FromTicks(league.SeasonDuration.Ticks * tier.Index);
            // The required level rises by a fixed step per tier index: MinLevel 10 and step 5 mean
            // tier 2 needs level 20.
            int tierMinLevel = league.MinLevel + (tier.Index * SettingsStore.GetInt("pvp.fake_opponent.league_tier_min_level_per_index"));
            return SystemTime.Now > tierStartTime && opponentLevel >= tierMinLevel;
        });

        Dictionary<LeagueTier, float> tierRarityMap = new Dictionary<LeagueTier, float>();
        foreach (LeagueTier eligibleTier in eligibleTiers)
        {
            int tierIndexDiff = Math.Abs(eligibleTier.Index - userLeagueTierIndex);
            // The weight is the reduction raised to the distance from the user's tier; with 0.5,
            // the same tier weighs 1, one away 0.5 and two away 0.25, so tiers near the player are
            // favoured.
            float tierRarity = Mathf.Pow(SettingsStore.GetFloat("pvp.fake_opponent.league_tier_rarity_reduction"), tierIndexDiff);
            tierRarityMap[eligibleTier] = tierRarity;
        }

        return tierRarityMap.ChooseByWeight(null);
    }

    private string GenerateGuestName(string facebookId = null)
    {
        return GuestNameHelper.GetGuestName(facebookId);
    }
}
