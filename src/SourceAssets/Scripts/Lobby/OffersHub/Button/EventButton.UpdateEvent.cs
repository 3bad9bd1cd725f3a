using UnityEngine;

// The lobby's event button shows one event at a time and rotates through them (EventButton.cs).
public partial class EventButton
{
    // Shows the current event: its icon, promo ribbon, badge and time left; animate pops the icon back in.
    private void UpdateEvent(bool animate)
    {
        if (NoEvents) { return; }

        currentEventIndex %= events.Count;
        IEvent evnt = events[currentEventIndex];

        eventIcon.sprite = evnt.Icon;
        promoTextRibbon.Initialize(evnt);
        notificationBadge.SetActive(evnt.ShowNotificationBadge);
        timer.Initialize(evnt.UserFacingTimeRemaining);
        timer.StartTicking();

        if (animate)
        {
            LeanTween.scale(iconContainer, Vector3.one, 0.3f).setEase(LeanTweenType.easeInOutExpo);
        }
        else
        {
            iconContainer.transform.localScale = Vector3.one;
        }
    }
}
