/*
 * Shows a modal warning that an event is ending soon, filling its title, description, icon and a
 * newly built event banner from the event passed to Initialize, and logging that it appeared.
 * Closing or going back dismisses the modal with the caller's cancel callback. The action button
 * opens the event view and dismisses without that callback. Initialize must run before the modal
 * is used, since all button actions are wired there.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using I2.Loc;

public class EventEndingSoonModal : GenericModal {

    public struct Data {
        public readonly IEvent Evnt;
        public readonly UnityAction OnCancel;

        public Data(IEvent evnt, UnityAction onCancel) {
            this.Evnt = evnt;
            this.OnCancel = onCancel;
        }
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
    private JButton actionButton;

    private Data data;

    public void Initialize(Data data) {
        this.data = data;

        // The lambda reads this.data when pressed, so it calls the cancel callback stored by this
        // Initialize call.
        SetCloseAndBackButtonAction(() => Dismiss(this.data.OnCancel));
                
        actionButton.SetAction(OnActionButtonClicked);

        SetUpTitleAndDescription();

        this.eventIcon.sprite = this.data.Evnt.Icon;

        SetUpEventBanner();

        VelrilixServices.SingletonMonoBehaviour<MillionaireLogger>.Instance.EventEndingModalAppear(this.data.Evnt);
    }

	private void SetUpTitleAndDescription() {
		var eventName = (string) this.data.Evnt.Name;
		this.title.text = TranslationStore.Format("event_ending_soon_modal.title", eventName);

		string progressionPhrase = this.data.Evnt.ProgressionPhrase;
		// A null progression phrase falls back to the generic description key, which takes only
		// the event name.
		if (progressionPhrase != null) {
			this.description.text = TranslationStore.Format("event_ending_soon_modal.description", eventName, progressionPhrase);
		} else {
			this.description.text = TranslationStore.Format("event_ending_soon_modal.description.generic", eventName);
		}
	}

    private void SetUpEventBanner() {
        // Any banner from an earlier Initialize call is destroyed before the new one is
        // instantiated and filled with non-interactable banner data.
        this.eventBannerInstantiator.DestroyObject();
        var banner = this.eventBannerInstantiator.Instantiate<EventBanner>();
        banner.Initialize(new EventBannerDataFactory(data.Evnt).GetForNonInteractableEventBanner(true));
    }

    private void OnActionButtonClicked() {
        EventManager.Trigger(EventKeys.ShowEventView, new EventView.Data(this.data.Evnt, locationOpenedFrom: "ending_modal"));
        Dismiss();
    }

}
