/*
 * Shows an expert panel section for a limited event, with the expert's icon, the event's icon and
 * description, and a button that opens the event view. Initialize stores the event and wires the
 * button once. AssociatedEvent and GetRectTransform let the containing panel identify and lay out
 * this section.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using View;

namespace View {
    public class LimitedExpertEventSection : MonoBehaviour, IExpertPanelSection {
        #pragma warning disable 649
        [SerializeField]
        private Utilities.PrefabInstantiator expertInstantiator;

        [SerializeField]
        private RectTransform rectTransform;

        [SerializeField]
        private Image eventIcon;

        [SerializeField]
        private Text descriptionText;

        [SerializeField]
        private JButton actionButton;
        #pragma warning restore 649
        
        private IEvent associatedEvent;
        
        /// <summary>
        /// Null until Initialize runs.
        /// </summary>
        public IEvent AssociatedEvent {
            get {
                return associatedEvent;
            }
        }
        
        public void Initialize(Model.Expert expert, IEvent associatedEvent) {
            this.associatedEvent = associatedEvent;
            // Places the expert's item icon into the container made from the instantiator. The
            // null second argument leaves the icon descriptor without a string value.
            ItemIconHelper.Instance.SetIcon(new ItemIconHelper.ContainerDescriptor(this.expertInstantiator), new ItemIconHelper.IconDescriptor(expert.Reference, (string)null), null);
            this.descriptionText.text = (string)associatedEvent.Description;
            this.eventIcon.sprite = associatedEvent.Icon;
            // The action is built once with the stored event and a fixed label string, so the
            // button keeps opening this event until Initialize is called again.
            this.actionButton.SetAction(EventManager.Action<EventView.Data>(EventKeys.ShowEventView, new EventView.Data(this.associatedEvent, "limited_expert_section")));
        }
        
        public void UpdateDisplay() {
        }
        
        public void RefreshTimersOnExperts() {
        }
        
        public RectTransform GetRectTransform() {
            return this.rectTransform;
        }
    }
}
