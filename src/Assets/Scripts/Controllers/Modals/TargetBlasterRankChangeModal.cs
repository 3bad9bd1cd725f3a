/*
 * Shows a Target Blaster event's title, remaining time and tier list after a result, then plays a
 * tier animation and closes itself. Initialize must run before the modal is shown, because
 * OnShowComplete reads the stored data to start the clock and to choose between the save and
 * results animations. The animation's completion callback schedules the dismissal, which then runs
 * the caller's OnClose.
 */
using Model;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using View;

public class TargetBlasterRankChangeModal : GenericModal
{
    [SerializeField] private TargetBlasterTierList tierList;
    [SerializeField] private SimpleClock timeRemaining;
    [SerializeField] private Text titleText;
    private Data data;

    public new struct Data
    {
        public readonly FlashEvent TargetBlasterEvent;
        public readonly TargetBlasterHelper.ResultsData TargetBlasterResults;
        public readonly UnityEngine.Events.UnityAction OnClose;

        public Data(FlashEvent targetBlasterEvent, TargetBlasterHelper.ResultsData targetBlasterResults, UnityEngine.Events.UnityAction onClose)
        {
            TargetBlasterEvent = targetBlasterEvent;
            TargetBlasterResults = targetBlasterResults;
            OnClose = onClose;
        }
    }

    public void Initialize(Data data)
    {
        this.data = data;
        this.SetCloseAndBackButtonAction(() => this.Dismiss(this.data.OnClose));
        this.titleText.text = data.TargetBlasterEvent.Name.ToString();
        this.timeRemaining.Initialize(data.TargetBlasterEvent.UserFacingTimeRemaining);
        this.tierList.Initialize(data.TargetBlasterEvent, data.TargetBlasterResults);
    }

    protected override void OnShowComplete()
    {
        this.timeRemaining.StartTicking();
        AnimateTierList();
    }

    private void AnimateTierList()
    {
        // TierSaved selects the save animation. Both animations report back through
        // OnAnimationFinished, so either path ends in the same delayed close.
        if (this.data.TargetBlasterResults.TierSaved)
        {
          this.tierList.PlaySaveTierAnimation(OnAnimationFinished);
        }
        else
        {
          this.tierList.PlayResultsAnimation(OnAnimationFinished);
        }
    }

    private void OnAnimationFinished()
    {
        // Waits 2.5 before dismissing so the finished tier list stays visible. OnClose runs only
        // through Dismiss, the same way the close and back buttons run it.
        this.Schedule(2.5f, () =>
        {
            this.Dismiss(this.data.OnClose);
        });
    }
}
