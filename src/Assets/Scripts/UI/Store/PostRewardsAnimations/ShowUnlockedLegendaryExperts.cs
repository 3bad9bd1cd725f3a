/*
 * Post-rewards step that is eligible while any new legendary experts are pending. It shows one
 * upgrade view per expert in order, and each view resumes the next before onComplete runs.
 */
using UnityEngine.Events;

namespace PostRewardsAnimation
{
  public class ShowUnlockedLegendaryExperts : IPostRewardsAnimation
  {
    private UnityAction<string, UnityAction> showLegendaryExpertUpgradeView;

    public ShowUnlockedLegendaryExperts(UnityAction<string, UnityAction> showLegendaryExpertUpgradeView)
    {
      this.showLegendaryExpertUpgradeView = showLegendaryExpertUpgradeView;
    }

    public bool EligibleToShow()
    {
      return PlayerExpertStore.NewLegendaryExperts.Count > 0;
    }

    public void Show(UnityAction onComplete)
    {
      ActionQueue queue = new ActionQueue();

      foreach (var newLegendaryExpertReference in PlayerExpertStore.NewLegendaryExperts) {
        string expertRef = newLegendaryExpertReference;
        queue.Enqueue(resume =>
        {
          showLegendaryExpertUpgradeView(expertRef, resume);
        });
      }

      // The pending list is cleared as soon as the views are queued; the queued closures already
      // hold each reference.
      PlayerExpertStore.ClearNewLegendaryExperts();

      queue.EnqueueImmediateConsuming(() => onComplete.SafeInvoke());
      queue.Start();
    }
  }
}
