//using Millionaire;
using Model;

namespace Game {
    /// <summary>
    /// Records one game played for VIP targeted messaging on every game end, whatever the result.
    /// </summary>
    public class VipTargetedMessagingUpdater : DefaultLogicSubscriber {
        public
        VipTargetedMessagingUpdater() {}

        public override void
        GameEnd(Logic logic, ResultsData resultsData)
        {
            VIPTargetedMessagingHelper.RecordGamePlayed();
        }
    }
}
