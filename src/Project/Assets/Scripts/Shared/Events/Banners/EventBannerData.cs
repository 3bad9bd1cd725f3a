/*
 * Immutable bundle of everything needed to display one event banner: its texts, clock, click
 * action and visual flags. The clock time is stored as a delegate, so the remaining time is worked
 * out fresh on each call rather than fixed when the struct is built.
 */
using System;
using UnityEngine.Events;

public struct EventBannerData
{
    public readonly IEvent Evnt;
    public readonly string Title;
    public readonly string Subtitle;
    public readonly bool ShowSubtitle;
    /// <summary>
    /// Null for banners without a clock (the recently-ended factory method passes null with
    /// ShowClock false), so callers should check ShowClock before invoking it.
    /// </summary>
    public readonly Func<TimeSpan> GetTimeToDisplay;
    public readonly string ClockLabel;
    public readonly bool ShowClock;
    public readonly UnityAction ButtonAction;
    public readonly bool Interactable;
    public readonly bool AllowNotificationBadge;
    public readonly bool AllowPromoTextRibbon;
    public readonly bool UseDarkOverlay;
    public readonly string GameObjectTag;

    /// <summary>
    /// The parameter order differs from the field order: clockLabel comes before getTimeToDisplay.
    /// Positional callers must follow the parameter list.
    /// </summary>
    public EventBannerData(
        IEvent evnt,
        string title,
        string subtitle,
        bool showSubtitle,
        string clockLabel,
        Func<TimeSpan> getTimeToDisplay,
        bool showClock,
        UnityAction buttonAction,
        bool interactable,
        bool allowNotificationBadge,
        bool allowPromoTextRibbon,
        bool useDarkOverlay,
        string gameObjectTag)
    {
        Evnt = evnt;
        Title = title;
        Subtitle = subtitle;
        ShowSubtitle = showSubtitle;
        GetTimeToDisplay = getTimeToDisplay;
        ClockLabel = clockLabel;
        ShowClock = showClock;
        ButtonAction = buttonAction;
        Interactable = interactable;
        AllowNotificationBadge = allowNotificationBadge;
        AllowPromoTextRibbon = allowPromoTextRibbon;
        UseDarkOverlay = useDarkOverlay;
        GameObjectTag = gameObjectTag;
    }
}
