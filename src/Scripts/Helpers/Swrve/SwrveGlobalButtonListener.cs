/*
 * Handles custom button actions from in-app messages by reading the action string's prefix and
 * dot-separated parts: go to a panel, grant an item through the mailbox, open a URL, or mark a
 * collection event's intro seen. An action that passes parsing ends in a click log whose type
 * names the branch taken.
 */
using SwrveUnity.Messaging;
using Model;

public class SwrveGlobalButtonListener : ISwrveCustomButtonListener
{
    const string ACTION_PREFIX_GO_TO_PANEL = "go_to_panel";
    const string ACTION_PREFIX_GRANT_ITEM = "grant_item";

    public void OnAction(string customAction)
    {
        string type = "dismiss";

        if (customAction.StartsWith(ACTION_PREFIX_GO_TO_PANEL))
        {
            type = "panel";

            string[] panelParts = customAction.Split('.');
            // An action with no dot part returns early and skips the click log; e.g.
            // go_to_panel.shop goes to shop.
            if (panelParts.Length <= 1)
            {
                return;
            }

            string goToPanel = panelParts[1];
            EventManager.Trigger(EventKeys.GoToPanel, goToPanel);
        }
        else if (customAction.StartsWith(ACTION_PREFIX_GRANT_ITEM))
        {
            type = ACTION_PREFIX_GRANT_ITEM;
            string[] actionParts = customAction.Split('.');
            // Expects grant_item.item.amount, e.g. grant_item.coins.5; an unknown item or a
            // non-integer amount returns without granting or logging.
            if (actionParts.Length < 3)
            {
                return;
            }

            if (ItemStore.Get(actionParts[1]) == null)
            {
                return;
            }

            int amount;
            if (!int.TryParse(actionParts[2], out amount))
            {
                return;
            }

            MailboxMessage message = MailboxMessage.NewAdminGrantItem(actionParts[1], amount, string.Empty);
            // The campaign name comes from the message listener's OnShow.
            message.SourceName = SwrveManager.Instance.ActiveCampaignName;
            MailboxMessageStore.AddNewMessage(message);
        }
        else if (customAction.StartsWith("http") || customAction.StartsWith("www.") || customAction.StartsWith("mailto:"))
        {
            type = "deep_link";
            UnityEngine.Application.OpenURL(customAction);
        }
        else if (customAction.StartsWith("event"))
        {
            // The event branch leaves type as dismiss, and only the final dot part is compared
            // with the active collection event's feature reference.
            var split = customAction.Split('.');
            var collectionEvent = EventHelper.GetActiveCampaignCollectionEvent();
            if (collectionEvent != null && collectionEvent.FeatureReference == split.Last())
            {
                collectionEvent.Progress.SetIntroSwrveSeen();
            }
        }

        EventData eventData = new EventData()
                                .SetType(type)
                                .SetMailType(SwrveManager.Instance.ActiveCampaignName);

        MillionaireLogger.Instance.UIEvent("SWRVE_click", eventData);
    }
}
