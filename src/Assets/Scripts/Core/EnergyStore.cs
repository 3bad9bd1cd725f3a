/*
 * Tracks refilling energy stored as a player item, crediting one unit per full refill interval
 * since the last recorded grant time, with the maximum and the interval read from settings.
 * Reading CurrentEnergy applies any pending refills and writes both the quantity and the grant
 * time.
 */
using System;
using Model;
using UnityEngine;

public static class EnergyStore
{
    public const string ITEM_REFERENCE = "energy";
    public const string LAST_GRANT_TIME_KEY = "energy_last_grant_time";

    private static bool loaded = false;

    public static int Max { get { return SettingsStore.GetInt("energy_max"); }}
    public static int MinutesPerEnergy { get { return SettingsStore.GetInt("energy_refill_minutes"); }}
    public static TimeSpan TimeUntilNextEnergy {
        get { return LastEnergyGrantedTime.AddMinutes(MinutesPerEnergy) - SystemTime.Now; }
    }

    public static DateTime FullTime {
        get {
            var energyBeyondCurrent = Max - CurrentEnergy;
            if (energyBeyondCurrent <= 0) {
                return SystemTime.Now;
            }
            else {
                // Each missing unit takes one interval counted from the last grant: 3 missing at
                // 30 minutes each gives last grant plus 90 minutes.
                return LastEnergyGrantedTime.AddMinutes(MinutesPerEnergy * energyBeyondCurrent);
            }
        }
    }

    public static TimeSpan TimePassedAfterGranting {
        get { return SystemTime.Now - LastEnergyGrantedTime; }
    }

    public static DateTime LastEnergyGrantedTime {
        get { return UserDataStore.GetDateTime(LAST_GRANT_TIME_KEY, DateTime.MinValue); }
        private set { UserDataStore.Set(LAST_GRANT_TIME_KEY, value); }
    }

    public static int CurrentEnergy {
        get {
            var current = (int)PlayerItemStore.GetQuantity(ITEM_REFERENCE);
            if (current < Max) {
                // Whole intervals elapsed, truncated: 95 minutes at 30 minutes each gives 3.
                var halfEnergyGained = (int)((SystemTime.Now - LastEnergyGrantedTime).TotalMinutes / MinutesPerEnergy);
                if (halfEnergyGained > 0) {
                    var actual = Math.Min(current + halfEnergyGained, Max);
                    PlayerItemStore.SetQuantity(ITEM_REFERENCE, actual);
                    // Advances only by the intervals credited, so leftover minutes carry over: at
                    // 8 of 10 with 3 due, energy becomes 10 and the time moves 60 minutes, not 90.
                    LastEnergyGrantedTime = LastEnergyGrantedTime.AddMinutes((actual - current) * MinutesPerEnergy);
                    current = actual;
                }
            }
            return current;
        }
    }

    public static void OnEnergyConsumed(long previousAmount, long currentAmount) {
        // Only a drop from full starts a new interval; while below the maximum the running timer
        // is kept.
        if (previousAmount >= Max && currentAmount < Max) {
            LastEnergyGrantedTime = SystemTime.Now;
        }
    }
}
