/*
 * Keeps a list of modal types to hide for each reason string. After every register or unregister
 * it broadcasts two events: one hides the top modal if its type is in the combined list, and one
 * unhides it if its type was just removed and no reason still lists it.
 */
using System.Collections.Generic;

using Events;

public static class ModalHider
{
    public static readonly List<System.Type> MODALS_TO_HIDE_DURING_BOX_OPEN_VIEW_FLOW = new List<System.Type>
    {
        typeof(PurchaseConfirmationModal),
        typeof(DailyCalendarModal),
        typeof(ItemClaimModal)
    };
    
    /// <summary>
    /// This is the same list instance as the box-open list, so a change to either changes both.
    /// </summary>
    public static readonly List<System.Type> MODALS_TO_HIDE_DURING_EXPERT_UPGRADE_VIEW = MODALS_TO_HIDE_DURING_BOX_OPEN_VIEW_FLOW;
    
    /// <summary>
    /// Types can repeat within one reason, because AddRange does not check for duplicates.
    /// </summary>
    private static Dictionary<string, List<System.Type>> hideBlacklistByReason = new Dictionary<string, List<System.Type>>();
    /// <summary>
    /// Types removed by the latest Unregister call, kept until the next broadcast.
    /// </summary>
    private static List<System.Type> recentlyUnregisteredTypes = new List<System.Type>();
    
    public static void RegisterModalsToHide(string reason, List<System.Type> modalTypesToHide)
    {
        if (!hideBlacklistByReason.ContainsKey(reason))
        {
            hideBlacklistByReason[reason] = new List<System.Type>();
        }
        
        // Registering a type twice under one reason needs two Unregister calls, because Remove
        // takes out only one occurrence.
        hideBlacklistByReason[reason].AddRange(modalTypesToHide);
        OnBlacklistModified();
    }
    
    public static void Unregister(string reason, List<System.Type> modalTypesToUnhide)
    {
        if (!hideBlacklistByReason.ContainsKey(reason))
        {
            return;
        }
        
        foreach (var type in modalTypesToUnhide)
        {
            var wasRemoved = hideBlacklistByReason[reason].Remove(type);
            
            if (wasRemoved && !recentlyUnregisteredTypes.Contains(type))
            {
                recentlyUnregisteredTypes.Add(type);
            }
        }
        
        OnBlacklistModified();
    }
    
    private static void OnBlacklistModified()
    {
        var typesToHide = hideBlacklistByReason.Values.AsList().FlattenRemovingDupes();
        
        // A type removed from one reason stays hidden if another reason still lists it.
        var typesToUnhide = recentlyUnregisteredTypes.FindAll(type => !typesToHide.Contains(type));
        
        EventManager.Trigger(EventKeys.HideTopModalIfOfAMatchingType, typesToHide);
        EventManager.Trigger(EventKeys.UnHideTopModalIfOfAMatchingType, typesToUnhide);
        
        // Cleared after each broadcast, so the unhide event only carries types from the latest
        // change.
        recentlyUnregisteredTypes = new List<System.Type>();
    }
}
