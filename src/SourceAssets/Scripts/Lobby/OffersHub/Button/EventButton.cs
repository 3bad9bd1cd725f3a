/*
 * Shows a lobby button for a list of events and hides itself when none of them is active. It
 * cycles through the events every ROTATION_PERIOD seconds by shrinking the icon and then updating
 * it. Rotation starts in OnEnable, and again when UpdateEventList replaces the list on an active
 * object. A click logs the event currently shown and then runs the given action.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public partial class EventButton : MonoBehaviour
{
    private const float ROTATION_PERIOD = 4;

    [SerializeField] private JButton button;
    [SerializeField] private View.SimpleClock timer;
    [SerializeField] private Image eventIcon;
    [SerializeField] private Image frame;
    [SerializeField] private List<Sprite> backgroundFrames;
    [SerializeField] private EventPromoRibbon promoTextRibbon;
    [SerializeField] private GameObject notificationBadge;
    [SerializeField] private GameObject iconContainer;

    private UnityEngine.Events.UnityAction onClose;
    private List<IEvent> events;
    private int currentEventIndex = 0;

    private bool NoEvents
    {
        get
        {
            // True for a null list, an empty list, or a list where no event is active.
            return (events == null)
                || events.IsEmpty()
                || !events.Map(IEventExtensions.IsActive).Reduce((a, b) => a || b, false);
        }
    }

    public void Initialize(List<IEvent> events, UnityEngine.Events.UnityAction onClick)
    {
        this.events = events;
        Refresh();
        button.SetAction((() =>
        {
            VelrilixServices.SingletonMonoBehaviour<MillionaireLogger>.Instance.EventUIEvent("lobby_event_button_click", this.events[currentEventIndex]);
            onClick();
        }));
    }

    public void UpdateEventList(List<IEvent> events)
    {
        StopAllCoroutines();
        this.events = events;
        Refresh();
        if (gameObject.activeInHierarchy)
        {
            StartEventRotation();
        }
    }

    public void Refresh()
    {
        // Deactivating the object also leads to OnDisable, which stops coroutines.
        gameObject.SetActive(!NoEvents);
    }

    private void RotateEvents()
    {
        // A single event never rotates; each scheduled step advances the index, so 3 events wrap
        // from 2 back to 0, and then schedules the next step.
        if (NoEvents || events.Count == 1) { return; }
        this.Schedule(ROTATION_PERIOD, () =>
        {
            currentEventIndex = (currentEventIndex + 1) % events.Count;
            AnimateIcon();
            RotateEvents();
        });
    }

    private void AnimateIcon()
    {
        LeanTween.scale(iconContainer, Vector3.zero, 0.3f).setEase(LeanTweenType.easeInOutExpo).SetOnComplete(() =>
        {
            UpdateEvent(true);
        });
    }

    private void StartEventRotation()
    {
        UpdateEvent(false);
        RotateEvents();
    }

    private void OnEnable()
    {
        StartEventRotation();
    }

    private void OnDisable()
    {
        StopAllCoroutines();
        onClose.SafeInvoke();
    }
}
