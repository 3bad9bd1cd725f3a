/*
 * Stores, in per-user data, the last stage whose unlock was shown, and compares it with the
 * highest stage the user level unlocks. The gap between the two decides whether the unlock
 * animation plays, and the setters move the stored stage forward.
 */
using System;
using Model;

public class StageUnlockHelper
{
    private const string LAST_UNLOCKED_STAGE = "last_unlocked_stage";
    private const string FIRST_STAGE = "stage_01";

    public static Stage GetLastUnlockedStage()
    {
        string reference = UserDataStore.GetString(LAST_UNLOCKED_STAGE, FIRST_STAGE);
        return StageStore.Get(reference);
    }

    public static int CalculateDistanceToHus(int userLevel)
    {
        int hus_index = StageStore.GetMaxUnlockedStageIndex(userLevel);
        // Uses the same key and stage_01 default as GetLastUnlockedStage; e.g. a max unlocked
        // index of 5 and a stored index of 3 give a distance of 2.
        int last_unlocked_index = StageStore.GetIndex(UserDataStore.GetString(LAST_UNLOCKED_STAGE, FIRST_STAGE));

        return hus_index - last_unlocked_index;
    }

    public static void UpdateLastUnlockedStageToHUS(int userLevel)
    {
        Stage hus = StageStore.GetMaxUnlockedStage(userLevel);
        UserDataStore.Set(LAST_UNLOCKED_STAGE, hus.Reference);
    }

    public static void UpdateLastUnlockedStageToStage(string reference)
    {
        UserDataStore.Set(LAST_UNLOCKED_STAGE, reference);
    }

    /// <summary>
    /// A distance of 0 or less gives false even while the A/B test is active.
    /// </summary>
    public static bool ShouldPerformStageUnlockAnim(int userLevel)
    {
        return ABTests.IsActive("stage_unlock_rewards") && CalculateDistanceToHus(userLevel) > 0;
    }

    /// <summary>
    /// Currency values show as cash, a gift box with a value of 1 or less shows nothing, and
    /// anything else gets a leading multiplier on the number.
    /// </summary>
    public static Func<long, string> FormatStageUnlockRewardAmountText(ItemAmount reward)
    {
        return (long val) =>
        {
            if (reward.Item.Type == Item.Types.Currency)
            {
                return TextFormatter.Cash(val);
            }
            else if (reward.Item.Type == Item.Types.GiftBox && val <= 1)
            {
                return string.Empty;
            }
            else
            {
                return TextFormatter.LeadingMult(val.ToString());
            }
        };
    }
}
