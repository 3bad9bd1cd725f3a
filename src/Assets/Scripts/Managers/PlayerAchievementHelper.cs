/*
 * Connects game events to achievement progress and reward claims. The Record methods turn gift box
 * openings, level ups, expert counts, upgrades and the login streak into
 * PlayerAchievementStore.RecordAction calls. ClaimAndGrantNextClaimableRewards claims one tier per
 * call inside a transaction. GrantRetroactiveProgress fills in progress, from current totals, for
 * eligible achievements that are flagged for it and have not had it yet.
 */
using Model;
using System.Collections.Generic;

public static class PlayerAchievementHelper
{
    const string LOGIN_STREAK = "login_streak";

    public static GrantedRewards ClaimAndGrantNextClaimableRewards(string reference)
    {
        // The lowest claimable tier comes first, so repeated calls claim tiers in ascending order;
        // a null result means there is nothing to claim.
        int? tierToReward = PlayerAchievementStore.GetLowestClaimableRewardTierIndex(reference);
        Achievement achievement = AchievementStore.Get(reference);
        if (!tierToReward.HasValue)
        {
            return null;
        }

        GrantedRewards grantedRewards = null;
        // The grant and the claimed mark share one transaction, committed after both. A tier with
        // no rewards is still marked claimed and returns null.
        using (Transaction transaction = new Transaction())
        {
            List<ItemAmountWithData> itemAmountsToGrant = achievement.RewardsForTier(tierToReward.Value);
            if (itemAmountsToGrant != null && !itemAmountsToGrant.IsEmpty())
            {
                TransactionData data = new TransactionData("achievement_reward_receive", reference);
                // The rank is one-based: tier index 0 is logged as rank 1.
                data.Data.SetRank(tierToReward.Value + 1);
                grantedRewards = Millionaire.Instance.User.Grant(new ItemsToGrant(itemAmountsToGrant), data);
            }
            PlayerAchievementStore.MarkTierRewardClaimed(reference, tierToReward.Value);
            transaction.Commit();
        }

        return grantedRewards;
    }

    public static void GrantRetroactiveProgress(User user)
    {
        AchievementStore.All((achievement) => EligibleFor(achievement.Reference) &&
            achievement.GrantProgressRetroactively &&
            !PlayerAchievementStore.HasRetroactiveProgressBeenGranted(achievement.Reference)).ForEach(achievement =>
        {
            GrantRetroactiveProgress(achievement, user);
        });
    }

    public static bool EligibleFor(string reference)
    {
        // Disabled achievements are never eligible. Enabled but hidden ones always are, and
        // visible ones depend on the "achievements" A/B test.
        if (AchievementStore.All((achievement) => !achievement.Enabled).Contains((achievement) => achievement.Reference == reference))
        {
            return false;
        }

        if (!AchievementStore.All((achievement) => achievement.Visible).Contains((achievement) => achievement.Reference == reference))
        {
            return true;
        }
        return ABTests.IsActive("achievements");
    }

    public static void RecordGiftBoxOpening(GiftBoxRewards giftBoxRewards)
    {
        // Shop boxes count with regular boxes of the same metal; 2 bronze plus 1 shop_bronze
        // records 3 for OpenBronzeBox.
        int bronzeRewards = giftBoxRewards.GetTotalAmount("bronze") + giftBoxRewards.GetTotalAmount("shop_bronze");
        int silverRewards = giftBoxRewards.GetTotalAmount("silver") + giftBoxRewards.GetTotalAmount("shop_silver");
        int goldRewards = giftBoxRewards.GetTotalAmount("gold") + giftBoxRewards.GetTotalAmount("shop_gold");

        if (bronzeRewards > 0)
        {
            PlayerAchievementStore.RecordAction(Achievement.Action.OpenBronzeBox, bronzeRewards);
        }

        if (silverRewards > 0)
        {
            PlayerAchievementStore.RecordAction(Achievement.Action.OpenSilverBox, silverRewards);
        }

        if (goldRewards > 0)
        {
            PlayerAchievementStore.RecordAction(Achievement.Action.OpenGoldBox, goldRewards);
        }
    }

    public static void RecordLevelUp(int newLevel)
    {
        // Records one UnlockStage for each stage whose unlock level equals the new level exactly.
        StageStore.All((stage) => stage.UnlockLevel == newLevel).ForEach((stage) =>
            PlayerAchievementStore.RecordAction(Achievement.Action.UnlockStage, 1, stage.Reference));
    }

    public static void RecordItemsGranted()
    {
        // Passes the current total of collected experts, not the number just granted.
        PlayerAchievementStore.RecordAction(Achievement.Action.ReceiveExpert, PlayerStats.GetUserInstance().TotalCollectedExperts);
    }

    public static void RecordUpgradeExpert()
    {
        PlayerAchievementStore.RecordAction(Achievement.Action.UpgradeExpert, PlayerExpertStore.NumUpgradesMade());
    }

    public static void RecordLogin()
    {
        PlayerAchievementStore.RecordAction(Achievement.Action.DayStreak, PlayerStreaksProgress.Instance.CurrentLoginStreak);
    }

    static void GrantRetroactiveProgress(Achievement achievement, User user)
    {
        // Only stage unlocks, expert receipts and expert upgrades are filled in; any other action
        // records nothing. The stage case records each stage at or below the user's level and
        // passes the achievement reference and true.
        switch (achievement.ActionRequired)
        {
            case Achievement.Action.UnlockStage:
                StageStore.All((stage) => stage.UnlockLevel <= user.Level).ForEach((stage) =>
                    PlayerAchievementStore.RecordAction(Achievement.Action.UnlockStage, 1, stage.Reference, achievement.Reference, true));
                break;
            case Achievement.Action.ReceiveExpert:
                PlayerAchievementStore.RecordAction(Achievement.Action.ReceiveExpert, PlayerStats.GetUserInstance().TotalCollectedExperts, null, achievement.Reference, true);
                break;
            case Achievement.Action.UpgradeExpert:
                PlayerAchievementStore.RecordAction(Achievement.Action.UpgradeExpert, PlayerExpertStore.NumUpgradesMade(), null, achievement.Reference, true);
                break;
        }
    }
}
