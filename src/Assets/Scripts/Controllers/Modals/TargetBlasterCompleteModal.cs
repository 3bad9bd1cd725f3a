/*
 * Modal shown when a target blaster event's final tier is complete. Initialize sets the
 * description text from the final-tier behaviour in Data. It also makes both close and back
 * dismiss the modal, passing Data.OnClose to Dismiss.
 */
using UnityEngine;
using UnityEngine.UI;

public class TargetBlasterCompleteModal : GenericModal
{
    [SerializeField] private Text mainText;

    public void Initialize(Data data)
    {
        this.SetCloseAndBackButtonAction(() =>
        {
            this.Dismiss(data.OnClose);
        });

        this.mainText.text = GetMainText(data.FinalTierCompleteBehaviour);
    }

    private string GetMainText(TargetBlasterHelper.FinalTierCompleteBehaviour finalTierCompleteBehaviour)
    {
        switch (finalTierCompleteBehaviour)
        {
            case TargetBlasterHelper.FinalTierCompleteBehaviour.ResetProgress:
                return TranslationStore.Get("target_blaster.event_complete.description.event_reset");
            case TargetBlasterHelper.FinalTierCompleteBehaviour.MaintainTopPosition:
                return TranslationStore.Get("target_blaster.event_complete.description.event_maintain_top_tier");
            case TargetBlasterHelper.FinalTierCompleteBehaviour.EndEvent:
                return TranslationStore.Get("target_blaster.event_complete.description.event_end");
            // Any behaviour not listed returns null, so mainText gets a null text.
            default:
                return null;
        }
    }

    public struct Data
    {
        public readonly TargetBlasterHelper.FinalTierCompleteBehaviour FinalTierCompleteBehaviour;
        public readonly UnityEngine.Events.UnityAction OnClose;

        public Data(TargetBlasterHelper.FinalTierCompleteBehaviour finalTierCompleteBehaviour, UnityEngine.Events.UnityAction onClose)
        {
            FinalTierCompleteBehaviour = finalTierCompleteBehaviour;
            OnClose = onClose;
        }
    }
}
