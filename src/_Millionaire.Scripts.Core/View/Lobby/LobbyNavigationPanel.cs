/*
 * Base lobby panel whose notification is always off, with a count of zero.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class LobbyNavigationPanel : NavigationPanel
{
    public override NotificationStatus Notification
    {
        get
        {
            return new NotificationStatus(false, 0);
        }
    }
}
