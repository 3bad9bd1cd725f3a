/*
 * Runs one-time data migrations when the app version changes. Migrate compares the version stored
 * in UserDataStore with Application.version, then saves the current version. If an older version
 * was stored, every migration whose threshold is above it runs, oldest first. Each migration
 * returns early when the last version is already at or past its threshold.
 */
using Model;
using UnityEngine;

public static class PlayerDataMigrator
{
    const string APP_VERSION_KEY = "app_version";

    public static void Migrate()
    {
        // An empty string means no version was ever stored, as on a first install.
        string currentAppVersion = UserDataStore.GetString(APP_VERSION_KEY, string.Empty);

        // if we're running the same version of the app, do nothing
        if (currentAppVersion == Application.version)
        {
            return;
        }

        System.Version lastAppVersion = string.IsNullOrEmpty(currentAppVersion) ? null : new System.Version(currentAppVersion);

        // this condition should never be true, but if an older version of the app is ever released after a newer one, don't make any changes
        // and don't store that older version number
        if (lastAppVersion != null && lastAppVersion >= new System.Version(Application.version))
        {
            return;
        }

        // The version is saved before any migration runs, so the next launch of this version
        // returns at the first check.
        UserDataStore.Set(APP_VERSION_KEY, Application.version, true);

        // if there's no previous version stored, we don't need to migrate anything.
        if (lastAppVersion == null)
        {
            return;
        }

        ApplyMigrations(lastAppVersion);
    }

    static void ApplyMigrations(System.Version lastAppVersion)
    {
        // Every upgrade resets the rating prompt count, whatever the versions are.
        RatingPromptTracker.ResetRatingPromptAppearanceCount();

        // The migrations run in ascending order. Upgrading from 14.2.0 runs 15, 16, 17, 20 and 22,
        // and skips the rest because 14.2.0 is at or past those thresholds.
        Migration_0_2_0(lastAppVersion);
        Migration_11_0_0(lastAppVersion);
        Migration_13_0_0(lastAppVersion);
        Migration_14_0_0(lastAppVersion);
        Migration_15_0_0(lastAppVersion);
        Migration_16_0_0(lastAppVersion);
        Migration_17_0_0(lastAppVersion);
        Migration_20_0_0(lastAppVersion);
        Migration_22_0_0(lastAppVersion);
    }

    #region Migrations

    static void Migration_0_2_0(System.Version lastAppVersion)
    {
        if (lastAppVersion >= new System.Version("0.2.0"))
        {
            return;
        }

        // Marks every FTUE key complete in the achievement store.
        foreach (string questReference in FTUEStore.AllKeys())
        {
            PlayerAchievementStore.MarkComplete(questReference);
        }
    }

    static void Migration_11_0_0(System.Version lastAppVersion)
    {
        if (lastAppVersion >= new System.Version("11.0.0"))
        {
            return;
        }

        PlayerStats.GetUserInstance().MigrateSubjectStatsV11();
    }

    static void Migration_13_0_0(System.Version lastAppVersion)
    {
        if (lastAppVersion >= new System.Version("13.0.0"))
        {
            return;
        }

        FtueEventManager.FtueEventsComplete = true;
    }

    static void Migration_14_0_0(System.Version lastAppVersion)
    {
        if (lastAppVersion >= new System.Version("14.0.0"))
        {
            return;
        }

        PlayerStats.GetUserInstance().MigrateGlobalRtpV14();
    }

    static void Migration_15_0_0(System.Version lastAppVersion)
    {
        if (lastAppVersion >= new System.Version("15.0.0"))
        {
            return;
        }

        PlayerStats stats = PlayerStats.GetUserInstance();
        PlayerStreaksProgress.Instance.ApplyMigrationFromPlayerStatsV15(
            stats.DeprecatedCurrentMillionDollarWinStreak,
            stats.LastLoginTime,
            stats.DeprecatedCurrentLoginStreak);
    }

    static void Migration_16_0_0(System.Version lastAppVersion)
    {
        if (lastAppVersion >= new System.Version("16.0.0"))
        {
            return;
        }

        PlayerAchievementStore.MarkComplete("ftue_first_event");
        PlayerAchievementStore.MarkComplete("ftue_event_points");
    }

    static void Migration_17_0_0(System.Version lastAppVersion)
    {
        if (lastAppVersion >= new System.Version("17.0.0"))
        {
            return;
        }

        // Sets the opened box count to 1000 and derives the pot's ready time from the old
        // last-claim time plus the interval.
        GiftBoxForcedDrawTracker.HardSetBoxesOpened(1000);
        MoneyPot.ReadyTime = MoneyPot.DeprecatedLastClaimTime + MoneyPot.Interval;
    }

    static void Migration_20_0_0(System.Version lastAppVersion)
    {
        if (lastAppVersion >= new System.Version("20.0.0"))
        {
            return;
        }
        PlayerOfferStore.MigrateDeprecatedPlayerOffers();
    }

    static void Migration_22_0_0(System.Version lastAppVersion)
    {
        if (lastAppVersion >= new System.Version("22.0.0"))
        {
            return;
        }

        // Each registered migrator decides for itself whether its goals need migrating.
        foreach (IPlayerGoalMigrator migrator in GoalPlacementSchedulerStore.Migrators)
        {
            migrator.MigrateAllAssociatedPlayerGoalsIfNecessary();
        }
    }

    #endregion
}
