using View;
using UnityEngine;
using UnityEngine.UI;

public class ThemedStageInfo : MonoBehaviour
{
	[SerializeField] private JButton eventPanelButton;
	[SerializeField] private Image eventPanelButtonIcon;
	[SerializeField] private Text titleText;
	[SerializeField] private SimpleClock timer;

	// Shows the event of an event stage (its name, time left and a button to its event panel) while it runs.
	// Returns true when shown: the stage view then hides its own title.
	public bool UpdateForStage(StageViewStage stage, int userLevel)
	{
		IEvent evnt = stage.StageModel.RelatedStageEvent;
		// Hidden when the stage has no related event or the event is inactive.
		bool show = evnt != null && evnt.IsActive();
		gameObject.SetActive(show);
		if (!show)
		{
			return false;
		}

		titleText.text = evnt.Name;
		eventPanelButtonIcon.sprite = evnt.Icon;
		eventPanelButton.SetAction(EventManager.Action(EventKeys.ShowEventView, new EventView.Data(evnt, "stage_view")));
		// The timer is re-initialized and restarted on every update.
		timer.Initialize(evnt.UserFacingTimeRemaining);
		timer.StartTicking();
		return true;
	}

	private bool IsHidden()
	{
		return !gameObject.activeSelf;
	}
}
