using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Notification badge that can be used for both exclamation marks or count badges.
/// </summary>
public class NotificationBadge : MonoBehaviour {
  private const int MAX_COUNT = 9;
  private const string EXCLAMATION_TEXT = "!";

  [SerializeField] private Text notificationText;

  /// <summary>
  /// Set the badge to display a certain number.
  /// </summary>
  public void SetCount(int count, int max=MAX_COUNT) {
    // A count of zero or less hides the badge.
    if (count <= 0) {
      gameObject.SetActive(false);
      return;
    }

    gameObject.SetActive(true);
    // A count above max shows TrailingPlus of max. For example, 12 with the default max of 9 shows
    // the formatted "9".
    notificationText.text = count <= max ? count.ToString() : TextFormatter.TrailingPlus(max.ToString());
  }

  /// <summary>
  /// Toggle the exclamation point notification marker.
  /// </summary>
  public void SetExclamation(bool active) {
    if (!active) {
      gameObject.SetActive(false);
      return;
    }

    gameObject.SetActive(true);
    notificationText.text = EXCLAMATION_TEXT;
  }
}
