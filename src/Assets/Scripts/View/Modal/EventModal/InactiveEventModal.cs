/*
 * Shows a modal for an event that is either upcoming or recently ended. Initialize stores the
 * data, binds the close and back buttons to Dismiss, and sets the event icon. It then picks the
 * title, description, decorations and banner settings for the state. Finally it logs the modal's
 * appearance with a short state string.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class InactiveEventModal : GenericModal {
	public struct Data {
		public readonly IEvent Evnt;
		public readonly State State;

		public Data(IEvent evnt, State state) {
			Evnt = evnt;
			State = state;
		}
	}

	public enum State {
		Upcoming,
		RecentlyEnded
	}

	[SerializeField]
	private Utilities.PrefabInstantiator eventBannerInstantiator;
	[SerializeField]
	private Text title;
	[SerializeField]
	private Text description;
	[SerializeField]
	private Image eventIcon;
	[SerializeField]
	private List<GameObject> eventUpcomingDecoration;
	[SerializeField]
	private List<GameObject> eventEndedDecoration;

	private Data data;

	public void Initialize(Data data) {
		this.data = data;
		SetCloseAndBackButtonAction(Dismiss);

		eventIcon.sprite = this.data.Evnt.Icon;

		switch(this.data.State) {
			case State.Upcoming:
				SetUpTitleAndDescriptionForUpcoming();
				EnableUpcomingEventDecoration();
				// Upcoming events show a banner clock timed to the start. Ended events show no
				// clock at all.
				SetUpEventBanner(true, true);
				break;
			case State.RecentlyEnded:
				SetUpTitleAndDescriptionForRecentlyEnded();
				EnableEndedEventDecoration();
				SetUpEventBanner(false, false);
				break;
		}

		VelrilixServices.SingletonMonoBehaviour<MillionaireLogger>.Instance.InactiveEventModalAppear(this.data.Evnt, GetLoggingStringFromState(this.data.State));
	}

	private void SetUpTitleAndDescriptionForUpcoming() {
		title.text = TranslationStore.Format("inactive_event_modal.title.upcoming", data.Evnt.Name);
		// Upcoming events use the event's own description. Ended events use a translated sentence
		// built from the event name.
		description.text = data.Evnt.Description;
	}

	private void SetUpTitleAndDescriptionForRecentlyEnded() {
		var eventName = data.Evnt.Name;
		title.text = TranslationStore.Format("inactive_event_modal.title.ended", eventName);
		description.text = TranslationStore.Format("inactive_event_modal.description.ended", eventName);
	}

	private void SetUpEventBanner(bool showClock, bool showStartTimeInsteadOfEndTime) {
		// Any earlier banner is cleared before a new one is created, so calling Initialize again
		// does not leave two banners.
		eventBannerInstantiator.DestroyObject();

		var eventBanner = eventBannerInstantiator.Instantiate<EventBanner>();
		eventBanner.Initialize(new EventBannerDataFactory(data.Evnt)
			.GetForNonInteractableEventBanner(showClock, showStartTimeInsteadOfEndTime));
	}

	private void EnableUpcomingEventDecoration() {
		// Everything is switched off first, so only the chosen state's decorations stay visible
		// when the modal is reused.
		DisableAllDecoration();
		eventUpcomingDecoration.ForEach(decoration => decoration.SetActive(true));
	}

	private void EnableEndedEventDecoration() {
		DisableAllDecoration();
		eventEndedDecoration.ForEach(decoration => decoration.SetActive(true));
	}

	private void DisableAllDecoration() {
		eventUpcomingDecoration.ForEach(decoration => decoration.SetActive(false));
		eventEndedDecoration.ForEach(decoration => decoration.SetActive(false));
	}

	private string GetLoggingStringFromState(State state) {
		switch(state) {
			case State.Upcoming: return "upcoming";
			case State.RecentlyEnded: return "ended";
			// Reached only for values outside the enum. In that case Initialize sets up no
			// state-specific content and logs an empty string.
			default: return string.Empty;
		}
	}
}
