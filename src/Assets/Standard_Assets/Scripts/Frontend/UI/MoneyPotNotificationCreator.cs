/*
 * Schedules a pot-full notification for when the money pot's remaining time runs out, provided the
 * pot is not ready yet and a free-giftbox streak exists. It uses the bonus wording when the next
 * claim carries a bonus.
 */
using Model;
using Utilities;

public class MoneyPotNotificationCreator : ILocalNotificationCreator  {

    public const string POT_FULL_KEY = "local_notification.pot_full";
    public const string POT_FULL_WITH_BONUS_KEY = "local_notification.pot_full.upgraded_box";
    private const string NOTIFICATION_GROUP_ID = "pot_full";

    public void Create(INotificationScheduler scheduler) {
        if (!MoneyPot.IsReady && FreeGiftboxStreak.Instance != null) {
            string key = FreeGiftboxStreak.Instance.BonusOnNextClaim ? POT_FULL_WITH_BONUS_KEY : POT_FULL_KEY;
            scheduler.Schedule(this, TranslationStore.Get(key), key, NOTIFICATION_GROUP_ID, SystemTime.Now + MoneyPot.TimeRemaining);
        }
    }
}
