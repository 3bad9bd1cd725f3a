/*
 * Holds inspector references to a button and its notification badge and exposes them read-only.
 */
using UnityEngine;

public class NotificationBadgeButton : MonoBehaviour {
  [SerializeField] private JButton button;
  [SerializeField] private NotificationBadge notificationBadge;

  public JButton Button { get { return button; } }
  public NotificationBadge Badge { get { return notificationBadge; } }
}
