/*
 * At game end, records the game's total soft currency as the player's score in the given rival
 * event, but only while the event is in its ActiveRivalry state.
 */
using Model;

namespace Game {
    
    public class RivalEventUpdater : DefaultLogicSubscriber {
        FlashEvent rivalEvent;

        public
        RivalEventUpdater(FlashEvent rivalEvent) {
            this.rivalEvent = rivalEvent;
        }

        public override void
        GameEnd(Logic logic, ResultsData resultsData)
        {
            RivalEventHelper rivalEventHelper = RivalEventHelper.GetInstance(rivalEvent);

            if (rivalEventHelper.GetState() != RivalEventHelper.State.ActiveRivalry) {
                return;
            }

            rivalEventHelper.RecordPlayerScore(resultsData.TotalSoftCurrency);
        }
    }
}
