/*
 * Schedules a gift-box-ready notification, naming the box, at the active box's completion time.
 * Nothing is scheduled when there is no active box or it is already collectable.
 */
using Model;
using Utilities;

public class GiftBoxReadyNotificationCreator : ILocalNotificationCreator {
  public const string GIFT_BOX_READY_KEY = "local_notification.gift_box_ready";
  private const string NOTIFICATION_GROUP_ID = "gift_ready";

  public GiftBoxReadyNotificationCreator() { }

  public void Create(INotificationScheduler scheduler) {
    GiftBoxCell activeBox = GiftBoxCellStore.Active;

    if (activeBox == null || activeBox.IsReadyToCollect) {
      return;
    }

    var message = TranslationStore.Format(GIFT_BOX_READY_KEY, activeBox.GetGiftBoxModel().Name);

    scheduler.Schedule(this, message, GIFT_BOX_READY_KEY, NOTIFICATION_GROUP_ID, activeBox.CompleteTime);
  }
}
