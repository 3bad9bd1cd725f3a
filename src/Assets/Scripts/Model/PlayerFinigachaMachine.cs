/*
 * Keeps one player's state for a machine: the last use time, the completion reward once claimed,
 * and the list of per-push rewards. The list is capped at MAX_CLAIMED_REWARDS. DebugResetProgress
 * clears both kinds of reward but keeps LastUseTime.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Contains information for tracking the Player's progress on a certain Finigacha machine.
/// </summary>
public class PlayerFinigachaMachine
{
    public const int MAX_CLAIMED_REWARDS = 190;

    public string Reference { get; private set; }
    public DateTime LastUseTime { get; private set; }
    public PlayerFinigachaClaimedReward MachineCompleteClaimedReward { get; private set; }
    public List<PlayerFinigachaClaimedReward> ClaimedRewards { get; private set; } // rewards claimed by user push-by-push

    /// <summary>
    /// A null MachineCompleteClaimedReward means the completion reward has not been claimed yet.
    /// </summary>
    public bool MachineCompleteRewardHasBeenClaimed { get { return (MachineCompleteClaimedReward != null); } }

    public PlayerFinigachaMachine(string reference)
    {
        Reference = reference;
        LastUseTime = DateTime.MinValue;
        MachineCompleteClaimedReward = null;
        ClaimedRewards = new List<PlayerFinigachaClaimedReward>();
    }

    /// <summary>
    /// Stores the given list itself rather than a copy, so later AddClaimedReward calls also change
    /// the caller's list. A null list makes AddClaimedReward throw.
    /// </summary>
    public PlayerFinigachaMachine(string reference, DateTime lastUseTime, PlayerFinigachaClaimedReward machineCompleteClaimedReward, List<PlayerFinigachaClaimedReward> claimedRewards)
    {
        Reference = reference;
        LastUseTime = lastUseTime;
        MachineCompleteClaimedReward = machineCompleteClaimedReward;
        ClaimedRewards = claimedRewards;
    }

    public void UpdateLastUseTimeToNow()
    {
        LastUseTime = SystemTime.Now;
    }

    public void RecordMachineCompleteRewardClaimed(PlayerFinigachaClaimedReward reward)
    {
        MachineCompleteClaimedReward = reward;
    }

    public void AddClaimedReward(PlayerFinigachaClaimedReward reward)
    {
        // Once 190 rewards are stored, further rewards are dropped without notice and the list
        // stays at 190.
        if (ClaimedRewards.Count >= MAX_CLAIMED_REWARDS)
        {
            return;
        }

        ClaimedRewards.Add(reward);
    }

    public void DebugResetProgress()
    {
        MachineCompleteClaimedReward = null;
        ClaimedRewards = new List<PlayerFinigachaClaimedReward>();
    }
}
