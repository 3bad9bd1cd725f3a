/*
 * Sets up a badge on an event from its feature's promo text type. "New" shows the feature's promo
 * text until the event's progress is marked introduced. Every other type, and an introduced "New"
 * event, falls back to an "ends soon" label, shown only when the event qualifies for that notice
 * and hidden otherwise.
 */
using UnityEngine.UI;
using Model;

public class EventPromoRibbon : LabelBadge
{
    public void Initialize(IEvent evnt)
    {
        switch (evnt.Feature.PromoTextType)
        {
            case Feature.PromoTextTypes.New:
                SetUpForNewPromoText(evnt);
                break;
            case Feature.PromoTextTypes.EventEndsSoon:
            default:
                SetUpForNoPromoText(evnt);
                break;
        }
    }

    private void SetUpForNewPromoText(IEvent evnt)
    {
        if (evnt.Progress.Introduced)
        {
            SetUpForNoPromoText(evnt);
            return;
        }

        SetActive(true);
        UpdateText(evnt.Feature.PromoText);
    }

    private void SetUpForNoPromoText(IEvent evnt)
    {
        bool showRibbon = EventHelper.EligibleToShowEventEndingSoonNotification(evnt);

        if (showRibbon)
        {
            UpdateText(TranslationStore.Get("event_ribbon.endssoon"));
            SetActive(true);
        }
        else
        {
            SetActive(false);
        }
    }
}
