/*
 * Runs first-time-user tutorial steps (FTUEs) off game triggers, one at a time. Initialize
 * indexes, by trigger, each FTUE that isn't complete and is listed for the current tutorial
 * version. Trigger then activates a match when nothing is active, or queues those marked Queue.
 * OnComplete advances multi-step chains, marks them complete, commits the database transaction a
 * chain opened, starts queued FTUEs, and finally runs the onComplete and onAllComplete callbacks.
 * Abort drops the active step and rolls its transaction back; all of this state is static and
 * shared.
 */
using System;
using System.Collections.Generic;
using UnityEngine.Events;

public static class FTUEManager
{
    /// <summary>
    /// FTUEs that matched a trigger while another was active; each is held at most once, and they
    /// start in arrival order as earlier ones complete.
    /// </summary>
    private static Queue<Model.FTUE> queue = new Queue<Model.FTUE>();
    
    private static Dictionary<Model.FTUE.Trigger, List<Model.FTUE>> ftues;
    /// <summary>
    /// Reference of the first step of the running multi-step chain, or null; completion and
    /// IsActive use it so the whole chain counts as one FTUE.
    /// </summary>
    private static string multiStepStart;

    private static UnityAction onComplete;
    private static UnityAction onAllComplete;

    public static Model.FTUE ActiveFTUE { get; private set; }

    public static bool TransactionInProgress { get; private set; }

    public static int ActiveTriggerParameter { get; private set; }

    public static bool ActiveIsMultiStep { get { return multiStepStart != null; } }

    public static int Version { get { return SettingsStore.GetInt("tutorial_version"); } }

    // Values of the "tutorial_version" setting (each FTUE step lists the versions it belongs to).
    public static class Versions { public const int VideoFTUE = 2; }

    /// <summary> Call before any triggers start or we'll break. </summary>
    public static void Initialize()
    {
        // Rebuilds the index from scratch, so a later call drops FTUEs completed since the last
        // one.
        ftues = new Dictionary<Model.FTUE.Trigger, List<Model.FTUE>>();

        foreach (var ftue in FTUEStore.All())
        {
            // Version reads the setting on each access; Array.IndexOf returns -1 when the current
            // version isn't in ftue.Versions.
            if (PlayerAchievementStore.IsComplete(ftue.Reference) || Array.IndexOf(ftue.Versions, Version) < 0)
            {
                // We finished this FTUE or it isn't available in this major version
                continue;
            }

            if (ftue.NeverShow)
            {
                // NeverShow FTUEs are recorded as complete at once, so prerequisites that name
                // them pass in CanBeActivated.
                PlayerAchievementStore.MarkComplete(ftue.Reference);
                continue;
            }

            foreach (var trigger in ftue.Triggers)
            {
                ftues.CreateOrAddToList(trigger, ftue);
            }
        }
    }
    
    /// <summary>
    /// True only while OnComplete runs its callbacks, so an FTUE triggered from inside a callback
    /// activates without raising ShowFTUE.
    /// </summary>
    private static bool suppressModalTrigger;

    /// <returns> Did we actually start anything? </returns>
    public static bool Trigger(Model.FTUE.Trigger trigger, int value = -1, bool ignoreCompleteStatus = false)
    {
        if (!ftues.ContainsKey(trigger))
        {
            return false;
        }

        // Every FTUE listed for the trigger is checked: whenever nothing is active, a match
        // activates; otherwise a match is queued only if its Queue flag is set, and one without it
        // is dropped.
        foreach (var ftue in ftues[trigger])
        {
            if (TriggerAndValueMatch(ftue, trigger, value) && CanBeActivated(ftue, ignoreCompleteStatus))
            {
                if (ActiveFTUE == null)
                {
                    ActiveTriggerParameter = value;
                    ActivateFTUE(ftue, suppressModalTrigger);
                }
                else if (ftue.Queue && ftue != ActiveFTUE && !queue.Contains(ftue))
                {
                    queue.Enqueue(ftue);
                }
            }
        }

        return ActiveFTUE != null;
    }

    public static void OnComplete()
    {
        var giveControl = false;
        if (ActiveFTUE != null)
        {
            giveControl = ActiveFTUE.GiveControl;

            if (ActiveFTUE.NextStep != null)
            {
                // The first step's reference is kept across the chain, and the next step activates
                // with fTUEAlreadyShowing true, so no new ShowFTUE event fires.
                multiStepStart = multiStepStart ?? ActiveFTUE.Reference;
                ActivateFTUE(ActiveFTUE.NextStep, true);
                return;
            }

            if (ActiveFTUE.MarkComplete)
            {
                // A chain is marked complete under its first step's reference, and only if its
                // last step has MarkComplete set.
                PlayerAchievementStore.MarkComplete(multiStepStart ?? ActiveFTUE.Reference);
            }
            multiStepStart = null;

            if (TransactionInProgress)
            {
                TransactionInProgress = false;
                // The transaction opened when a chain began is committed only once the chain ends;
                // a chain cut off by Abort is rolled back there instead.
                Database.CommitTransaction();
            }
        }

        ActiveFTUE = null;

        if (queue.Count > 0)
        {
            ActivateFTUE(queue.Dequeue(), true);
        }

        // Callbacks run only when nothing further has started, whether a queued FTUE or a chained
        // no_action step.
        if (ActiveFTUE == null)
        {
            // If the callback registers a new onComplete through SetOnComplete, that one is kept;
            // otherwise the callback is cleared after one use.
            var last = onComplete;
            suppressModalTrigger = true;
            onComplete.SafeInvoke();
            if (onComplete == last)
            {
                onComplete = null;
            }

            // onAllComplete needs the step that just ended to have GiveControl set, and nothing to
            // have been activated by onComplete.
            if (ActiveFTUE == null && onAllComplete != null && giveControl)
            {
                onAllComplete.SafeInvoke();
                onAllComplete = null;
            }
            suppressModalTrigger = false;
        }
    }

    public static void SetOnComplete(UnityAction onComplete)
    {
        FTUEManager.onComplete = onComplete;
    }

    public static void SetOnAllComplete(UnityAction onAllComplete)
    {
        FTUEManager.onAllComplete = onAllComplete;
    }

    /// <param name="reference"> The FTUE in question; null for "any FTUE" </param>
    public static bool IsActive(string reference = null)
    {
        if (ActiveFTUE == null)
        {
            return false;
        }

        // Also true when asked about the first step of a running chain.
        return reference == null || reference == ActiveFTUE.Reference || reference == multiStepStart;
    }

    public static bool ProgressFTUEIfActive()
    {
        if (ActiveFTUE == null)
        {
            return false;
        }

        EventManager.Trigger(EventKeys.ProgressFTUE, true);
        return true;
    }

    public static void Abort()
    {
        if (ActiveFTUE == null)
        {
            return;
        }

        if (TransactionInProgress)
        {
            // Rolls back the chain's transaction and runs onComplete once, but leaves queued FTUEs
            // and onAllComplete alone.
            Database.AbortTransaction();
            TransactionInProgress = false;
        }

        ActiveFTUE = null;
        multiStepStart = null;

        onComplete.SafeInvoke();
        onComplete = null;
    }

    public static void ClearCallbacks()
    {
        onAllComplete = null;
        onComplete = null;
    }

    private static void ActivateFTUE(Model.FTUE ftue, bool fTUEAlreadyShowing = false)
    {
        ActiveFTUE = ftue;

        // A transaction opens on the first step that has a NextStep and stays open until
        // OnComplete commits it or Abort rolls it back.
        if (ActiveFTUE.NextStep != null && !TransactionInProgress)
        {
            TransactionInProgress = true;
            Database.StartTransaction();
        }

        // A step whose only highlight is "no_action" completes at once, recursing into OnComplete
        // without showing anything.
        if (ActiveFTUE.Highlight.Length == 1 && ActiveFTUE.Highlight[0] == "no_action")
        {
            OnComplete();
            return;
        }

        if (!fTUEAlreadyShowing)
        {
            EventManager.Trigger(EventKeys.ShowFTUE, ftue);
        }
        
    }

    private static bool TriggerAndValueMatch(Model.FTUE ftue, Model.FTUE.Trigger trigger, int value)
    {
        // Triggers and TriggerValue are parallel arrays, and -1 in TriggerValue matches any value:
        // a stored -1 matches Trigger(t, 5), while a stored 3 matches only value 3.
        for (var i = 0; i < ftue.Triggers.Length; i++)
        {
            if (ftue.Triggers[i] == trigger)
            {
                if (ftue.TriggerValue[i] == value || ftue.TriggerValue[i] == -1)
                {
                    return true;
                }
            }
        }

        return false;
    }

    private static bool CanBeActivated(Model.FTUE ftue, bool ignoreCompleteStatus)
    {
        // ignoreCompleteStatus lets a completed FTUE replay, but prerequisites are always checked.
        if (!ignoreCompleteStatus && PlayerAchievementStore.IsComplete(ftue.Reference))
        {
            return false;
        }

        foreach (var prereqRef in ftue.Prereqs)
        {
            if (!PlayerAchievementStore.IsComplete(prereqRef))
            {
                return false;
            }
        }

        return true;
    }
}
