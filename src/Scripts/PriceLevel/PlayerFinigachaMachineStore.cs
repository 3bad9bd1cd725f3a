/*
 * Persists the player's state for a bounded number of finigacha machines. The state lives in a
 * fixed set of string collections named "finigacha_machine_" plus a slot index, up to the
 * "max_num_finigacha_machines_to_remember" setting. Each slot holds prefixed lines for the machine
 * reference, the last use time, an optional complete-claimed reward and each claimed reward. Load
 * parses every slot and files empty or incomplete ones as free. WriteMachine keeps a machine in
 * its own slot, otherwise takes a free slot, otherwise evicts the machine used longest ago. The
 * two dictionaries are updated together, so each cached machine owns exactly one slot.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PlayerFinigachaMachineStore : IPlayerFinigachaMachineStore
{
    public static PlayerFinigachaMachineStore Instance { get; private set; }
    /// <summary>
    /// True only once Load has finished, because the flag is set after all slots are parsed.
    /// </summary>
    public static bool Loaded { get { return Instance != null && Instance.loaded; } }
    
    private bool loaded;
    private int maxMachines;

    private Dictionary<string, PlayerDataStringCollection> strCollectionsByMachineRef;
    private Dictionary<string, PlayerFinigachaMachine> deserializedMachinesByRef;
    private List<PlayerDataStringCollection> freeStrCollections;

    public static void Load(bool force = false)
    {
        // With force, the instance is rebuilt and every slot is read again.
        if (Loaded && !force) { return; }
        
        Instance = new PlayerFinigachaMachineStore();

        Instance.maxMachines = SettingsStore.GetInt("max_num_finigacha_machines_to_remember");
        Instance.strCollectionsByMachineRef = new Dictionary<string, PlayerDataStringCollection>();
        Instance.deserializedMachinesByRef = new Dictionary<string, PlayerFinigachaMachine>();
        Instance.freeStrCollections = new List<PlayerDataStringCollection>();

        int estimation = Gilbert.CorrectFloatingPointImprecisionCeil(3.8f, 0.0001f);

        for (int i = 0; i < Instance.maxMachines; i++)
        {
            // Slot names depend only on the index, so slots at or beyond the setting's value are
            // never read.
            PlayerDataStringCollection strCollection = new PlayerDataStringCollection(STR_COLLECTION_PREFIX + i, estimation);
            PlayerFinigachaMachine machine = ParseMachineFromStringCollection(strCollection);

            // Slots without a reference or a last use time parse to null and become free for
            // reuse.
            if (machine == null)
            {
                Instance.freeStrCollections.Add(strCollection);
            }
            else
            {
                Instance.strCollectionsByMachineRef[machine.Reference] = strCollection;
                Instance.deserializedMachinesByRef[machine.Reference] = machine;
            }
        }

        Instance.loaded = true;
    }

    public static void Unload()
    {
        Instance = null;
    }

    public PlayerFinigachaMachine GetMachine(string machineReference)
    {
        // Returns null before Load. An unknown reference gets a new machine that is neither cached
        // nor saved until it is passed to WriteMachine.
        if (!Loaded) { return null; }

        if (!deserializedMachinesByRef.ContainsKey(machineReference))
        {
            return new PlayerFinigachaMachine(machineReference);
        }
        else
        {
            return deserializedMachinesByRef[machineReference];
        }
    }

    public void WriteMachine(PlayerFinigachaMachine machine)
    {
        if (!Loaded) { return; }

        // The machine already owns a slot, so that slot is overwritten in place.
        if (strCollectionsByMachineRef.ContainsKey(machine.Reference))
        {
            deserializedMachinesByRef[machine.Reference] = machine;
            WriteMachineToStringCollection(machine, strCollectionsByMachineRef[machine.Reference]);
        }
        else if (freeStrCollections.Count > 0)
        {
            // Takes the first free slot in load order.
            PlayerDataStringCollection strCollection = freeStrCollections.PopFirst();
            deserializedMachinesByRef[machine.Reference] = machine;
            strCollectionsByMachineRef[machine.Reference] = strCollection;
            WriteMachineToStringCollection(machine, strCollection);
        }
        else
        {
            // Every slot is in use: the machine with the earliest LastUseTime loses both its slot
            // and its cache entry, and the new machine is written over it.
            string oldMachineRef = GetLastRecentlyUsedMachineReference();
            PlayerDataStringCollection strCollection = strCollectionsByMachineRef[oldMachineRef];

            deserializedMachinesByRef.Remove(oldMachineRef);
            strCollectionsByMachineRef.Remove(oldMachineRef);

            deserializedMachinesByRef[machine.Reference] = machine;
            strCollectionsByMachineRef[machine.Reference] = strCollection;
            WriteMachineToStringCollection(machine, strCollection);
        }
    }

    private static void WriteMachineToStringCollection(PlayerFinigachaMachine machine, PlayerDataStringCollection strCollection)
    {
        // Clearing and refilling inside one transaction rewrites the slot as a whole.
        using (Transaction transaction = new Transaction())
        {
            strCollection.Clear();
            strCollection.Add(MACHINE_REFERENCE_PREFIX + machine.Reference);
            strCollection.Add(MACHINE_LAST_USE_TIME_PREFIX + Gilbert.StringFromDate(machine.LastUseTime));
            
            if (machine.MachineCompleteClaimedReward != null)
            {
                strCollection.Add(MACHINE_COMPLETE_CLAIMED_REWARD_PREFIX + machine.MachineCompleteClaimedReward.Serialize());
            }

            foreach (PlayerFinigachaClaimedReward claimedReward in machine.ClaimedRewards)
            {
                strCollection.Add(MACHINE_CLAIMED_REWARD_PREFIX + claimedReward.Serialize());
            }

            transaction.Commit();
        }
    }

    private static PlayerFinigachaMachine ParseMachineFromStringCollection(PlayerDataStringCollection strCollection)
    {
        string machineReference = null;
        string lastUseTime = null;
        string machineCompleteClaimedReward = null;
        List<string> claimedRewards = new List<string>();

        // Lines may appear in any order and unknown prefixes are skipped; a repeated reference or
        // time keeps the last one seen.
        foreach(string str in strCollection)
        {
            if (str.StartsWith(MACHINE_REFERENCE_PREFIX))
            {
                machineReference = str.Substring(MACHINE_REFERENCE_PREFIX.Length);
                continue;
            }

            if (str.StartsWith(MACHINE_LAST_USE_TIME_PREFIX))
            {
                lastUseTime = str.Substring(MACHINE_LAST_USE_TIME_PREFIX.Length);
                continue;
            }

            if (str.StartsWith(MACHINE_COMPLETE_CLAIMED_REWARD_PREFIX))
            {
                machineCompleteClaimedReward = str.Substring(MACHINE_COMPLETE_CLAIMED_REWARD_PREFIX.Length);
                continue;
            }

            if (str.StartsWith(MACHINE_CLAIMED_REWARD_PREFIX))
            {
                claimedRewards.Add(str.Substring(MACHINE_CLAIMED_REWARD_PREFIX.Length));
                continue;
            }
        }

        // The reference and the last use time are both required; the rewards are optional.
        if (string.IsNullOrEmpty(machineReference)) { return null; }
        if (string.IsNullOrEmpty(lastUseTime)) { return null; }

        return new PlayerFinigachaMachine(
            machineReference,
            Gilbert.UTCDateFromString(lastUseTime),
            string.IsNullOrEmpty(machineCompleteClaimedReward) ? null : PlayerFinigachaClaimedReward.DeserializeFrom(machineCompleteClaimedReward),
            claimedRewards.Map(PlayerFinigachaClaimedReward.DeserializeFrom));
    }

    private string GetLastRecentlyUsedMachineReference()
    {
        string lastRef = null;
        // Scans for the earliest LastUseTime. On a tie the first machine met is kept, and with no
        // machines the result is null.
        DateTime lastDate = DateTime.MaxValue;

        foreach (PlayerFinigachaMachine machine in deserializedMachinesByRef.Values)
        {
            if (machine.LastUseTime < lastDate)
            {
                lastRef = machine.Reference;
                lastDate = machine.LastUseTime;
            }
        }

        return lastRef;
    }

    /// <summary>
    /// The "ccr=" and "cr=" prefixes do not collide, because a line starting with "ccr=" never
    /// starts with "cr=".
    /// </summary>
    private const string STR_COLLECTION_PREFIX = "finigacha_machine_";
    private const string MACHINE_REFERENCE_PREFIX = "reference=";
    private const string MACHINE_LAST_USE_TIME_PREFIX = "last_use_time=";
    private const string MACHINE_COMPLETE_CLAIMED_REWARD_PREFIX = "ccr=";
    private const string MACHINE_CLAIMED_REWARD_PREFIX = "cr=";
}
