/// <summary>
/// Data about notifications.
/// </summary>
public struct NotificationStatus {
  public readonly bool HasNotification;
  public readonly int Number;

  /// <summary>
  /// Flag and number are independent, so on with number 0 means a badge without a count.
  /// </summary>
  public NotificationStatus(bool on, int number = 0) {
    HasNotification = on;
    Number = number;
  }

  /// <summary>
  /// The flag follows the count: 3 turns it on, while 0 or a negative count turns it off.
  /// </summary>
  public NotificationStatus(int number) {
    HasNotification = number > 0;
    Number = number;
  }
}
