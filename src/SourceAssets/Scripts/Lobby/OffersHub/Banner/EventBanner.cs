/*
 * Builds an event banner from EventBannerData: the event's own content prefab, title, optional
 * subtitle, a countdown clock with label, a notification badge, the tap action, a promo ribbon and
 * an optional dark overlay. When the event asks for it, a shared flash event background is added
 * and colored from the event's accent colors. The function handed to the clock also refreshes the
 * badge. It hides and stops the clock once the remaining time reaches zero.
 */
using System;
using Model;
using Utilities;
using UnityEngine;
using UnityEngine.UI;

public class EventBanner : MonoBehaviour
{
    /// <summary>
    /// Prefab references the event list uses for full and compact banners.
    /// </summary>
    public const string DEFAULT_PREFAB_REF = "default";
    public const string COMPACT_PREFAB_REF = "compact";

    [SerializeField] private PrefabInstantiator bannerContentInstantiator;
    [SerializeField] private PrefabInstantiator flashEventBannerBackgroundInstantiator;
    [SerializeField] private Text titleText;
    [SerializeField] private Text optionalSubtitleText;

    [SerializeField] private View.SimpleClock clock;
    [SerializeField] private Text clockLabel;

    [SerializeField] private JButton button;

    [SerializeField] private EventPromoRibbon promoTextRibbon;

    [SerializeField] private GameObject notificationsBadge;

    [SerializeField] private GameObject optionalDarkeningOverlay;

    public void Initialize(EventBannerData data)
    {
        SetUpBannerContent(data.Evnt);
        SetUpCommonFlashEventBgIfApplicable(data.Evnt);

        SetGameObjectTagIfApplicable(data.GameObjectTag);

        titleText.text = data.Title;
        SetUpSubtitleText(data.Subtitle, data.ShowSubtitle);

        SetUpClockAndNotificationBadge(data);

        SetUpButton(data.ButtonAction, data.Interactable);
        SetUpPromoTextRibbon(data.Evnt, data.AllowPromoTextRibbon);

        SetUpDarkeningOverlay(data.UseDarkOverlay);
    }

    private void SetUpBannerContent(IEvent evnt)
    {
        bannerContentInstantiator.Instantiate<GameObject>(evnt.BannerPrefab());
    }

    private void SetUpCommonFlashEventBgIfApplicable(IEvent evnt)
    {
        // Runs before the check, so the path for other events returns with the instantiator
        // already cleared.
        flashEventBannerBackgroundInstantiator.DestroyObject();

        bool shouldDisplayCommonFlashEventBanner = evnt is FlashEvent && ((FlashEvent)evnt).UseSharedFlashEventBannerBg;
        if (!shouldDisplayCommonFlashEventBanner) { return; }

        var commonBackground = flashEventBannerBackgroundInstantiator.Instantiate<FlashEventBannerCommonBackground>();
        var accentColors = ((FlashEvent)evnt).AccentColors;
        commonBackground.SetColor(accentColors.Get("foreground1"), accentColors.Get("foreground2"), accentColors.Get("background"));
    }

    private void SetGameObjectTagIfApplicable(string tag)
    {
        if (string.IsNullOrEmpty(tag)) { return; }

        gameObject.tag = tag;
    }

    private void SetUpSubtitleText(string subtitleText, bool showSubtitle)
    {
        // The subtitle component is optional in the prefab; a hidden flag, empty text or a missing
        // component each leave no subtitle, and the null check guards the hide.
        if (!showSubtitle || string.IsNullOrEmpty(subtitleText) || optionalSubtitleText == null)
        {
            if (optionalSubtitleText != null) { optionalSubtitleText.gameObject.SetActive(false); }
            return;
        }

        optionalSubtitleText.gameObject.SetActive(true);
        optionalSubtitleText.text = subtitleText;
    }

    private void SetUpClockAndNotificationBadge(EventBannerData data)
    {
        // The badge follows the event only when the data allows it; otherwise it stays hidden.
        notificationsBadge.SetActive(data.AllowNotificationBadge ? data.Evnt.ShowNotificationBadge : false);

        // The clock needs all three of the show flag, a time function and a label; lacking any
        // one, both the clock and its label are hidden.
        if (!data.ShowClock || data.GetTimeToDisplay == null || string.IsNullOrEmpty(data.ClockLabel))
        {
            SetClockActive(false);
            return;
        }

        SetClockActive(true);
        clockLabel.text = data.ClockLabel;

        clock.Initialize(() =>
        {
            if (data.AllowNotificationBadge)
            {
                notificationsBadge.SetActive(data.Evnt.ShowNotificationBadge);
            }

            var timeToDisplay = data.GetTimeToDisplay();
            // At zero or below the clock hides and stops itself; the value is still returned for
            // this tick.
            if (timeToDisplay <= TimeSpan.Zero)
            {
                SetClockActive(false);
                clock.StopTicking();
            }
            return timeToDisplay;
        });
        clock.StartTicking();
    }

    private void SetUpButton(UnityEngine.Events.UnityAction buttonAction, bool interactable)
    {
        // A missing action disables the button the same way a non-interactable flag does.
        if (!interactable || buttonAction == null)
        {
            button.Interactable = false;
            return;
        }
        button.Interactable = true;
        button.SetAction(buttonAction);
    }

    private void SetUpPromoTextRibbon(IEvent evnt, bool allowPromoTextRibbon)
    {
        if (!allowPromoTextRibbon)
        {
            promoTextRibbon.gameObject.SetActive(false);
            return;
        }

        promoTextRibbon.Initialize(evnt);
    }

    private void SetUpDarkeningOverlay(bool useDarkOverlay)
    {
        // The overlay is optional in the prefab.
        if (optionalDarkeningOverlay == null) { return; }
        optionalDarkeningOverlay.SetActive(useDarkOverlay);
    }

    private void SetClockActive(bool active)
    {
        clock.gameObject.SetActive(active);
        clockLabel.gameObject.SetActive(active);
    }
}
