/*
 * Lists the bounties the helper generates for the user's level and soft_currency count, and runs a
 * clock until matchmaking ends. The expiry callback fires once the event expires or the end time
 * is reached, and the clock is then stopped.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

public class RivalEventPanelBountySelect : MonoBehaviour
{
    [SerializeField]
    ScrollList            bountyList;
    [SerializeField]
    SimpleClockMechanism  clockMechanism;

    Model.FlashEvent      rivalEvent;

    public void Initialize(Model.FlashEvent rivalEvent, UnityAction onBountySelectionTimeExpiry) 
    {
        this.rivalEvent = rivalEvent;
        var user = Millionaire.Instance.User;
        // This local list of bounties shadows the ScrollList field, which is reached through
        // this.bountyList below.
        var bountyList = RivalEventHelper.GetInstance(this.rivalEvent).GetBounties(user.Level, user.ItemCount("soft_currency"));

        // The returned time is shown even when it is zero or negative, after the expiry callback
        // has run.
        clockMechanism.Initialize(() =>
                                 {
                                     var timeUntil = Gilbert.TimeUntil(this.rivalEvent.RivalEventData.MatchmakingEndTime);

                                     if (rivalEvent.IsExpired() || timeUntil <= TimeSpan.Zero)
                                     {
                                         onBountySelectionTimeExpiry();
                                         clockMechanism.StopTicking();
                                     }

                                     return timeUntil;
                                 });
        clockMechanism.StartTicking();

        this.bountyList.AddItemsAndInit<View.RivalEventBounty, RivalEventHelper.GeneratedBounty>(
            bountyList,
            (item, itemData, index) => item.Initialize(itemData)
        );
    }
}
