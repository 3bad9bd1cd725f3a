/*
 * Loads and unloads every per-player store in a fixed order and reports the result through
 * AllLoaded. LoadAll creates the User once the stores are loaded. It then runs the steps that need
 * both the stores and the User: event and meta goal setup, retroactive achievement progress, stage
 * reference repair and offer content preparation. UnloadAll follows the same list and also clears
 * the goal placement cache.
 */
using Utilities;
using Model;

public static class PlayerDataHelper
{
    public static bool AllLoaded { get; private set; }

    public static void LoadAll()
    {
        PlayerAchievementStore.Load();
        PlayerMetaGoalStore.Load();
        PlayerItemStore.Load();
        GiftBoxCellStore.Load();
        UserDataStore.Load();
        PlayerExpertStore.Load();
        MailboxMessageStore.Load();
        PlayerGoalStore.Load();
        PlayerStats.Load();
        FeatureManager.Load();
        PlayerOfferStore.Load();
        // OfferManager.Load sweeps PlayerOfferStore into its active cache, so the offer stores
        // load just before it.
        OfferManager.Load();
        PlayerEventProgressStore.Load();
        PvpData.Load();
        PlayerStageDataManager.Load();
        RatingPromptTracker.Load();
        Utilities.RatingPrompt.RatingPromptRuleSet.Load();
        QuestionStore.Load();
        FriendExpertManager.Load();
        FtueEventManager.Load();
        EquippedItems.Load();
        PlayerRivalEventProgress.Load();
        PlayerShopEventStockStore.Load();
        PlayerStreaksProgress.Load();
        PlayerVIPTracker.Load();
        FreeGiftboxStreak.Load();
        CosmeticItemSources.Load();
        GiftBoxForcedDrawTracker.Load();
        PlayerNotificationVariantTracker.Load();
        AdTracker.Load();
        PlayerVIPTargetedMessagingTracker.Load();
        PlayerFinigachaMachineStore.Load();

        // The User is built only after every store has loaded, using the logger's Transaction.
        Millionaire.Instance.User = new Model.User(VelrilixServices.SingletonMonoBehaviour<MillionaireLogger>.Instance.Transaction);

        EventHelper.Initialize();
        PlayerMetaGoalHelper.Initialize();
        // Retroactive progress reads the User's level, so this step must come after the User is
        // created.
        PlayerAchievementHelper.GrantRetroactiveProgress(Millionaire.Instance.User);
        // Broken goal stage references are pointed at the highest stage unlocked at the user's
        // level.
        PlayerGoalStore.FixBrokenStageReferences(StageStore.GetMaxUnlockedStage(Millionaire.Instance.User.Level).Reference);
        OfferHelper.PrepareAllContentForOffers();

        // Set only after every step finishes; an exception leaves it false.
        AllLoaded = true;
    }

    public static void UnloadAll()
    {
        PlayerAchievementStore.Unload();
        PlayerMetaGoalStore.Unload();
        PlayerItemStore.Unload();
        GiftBoxCellStore.Unload();
        UserDataStore.Unload();
        PlayerExpertStore.Unload();
        MailboxMessageStore.Unload();
        PlayerGoalStore.Unload();
        PlayerGoalPlacement.ClearCache();
        PlayerStats.Unload();
        FeatureManager.Unload();
        PlayerOfferStore.Unload();
        // Clears OfferManager's cache and load flag, so the next LoadAll sweeps offers again.
        OfferManager.Unload();
        PlayerEventProgressStore.Unload();
        PvpData.Unload();
        PlayerStageDataManager.Unload();
        RatingPromptTracker.Unload();
        Utilities.RatingPrompt.RatingPromptRuleSet.Unload();
        QuestionStore.Unload();
        FriendExpertManager.Unload();
        FtueEventManager.Unload();
        EquippedItems.Unload();
        PlayerRivalEventProgress.Unload();
        PlayerShopEventStockStore.Unload();
        PlayerStreaksProgress.Unload();
        PlayerVIPTracker.Unload();
        FreeGiftboxStreak.Unload();
        CosmeticItemSources.Unload();
        GiftBoxForcedDrawTracker.Unload();
        PlayerNotificationVariantTracker.Unload();
        AdTracker.Unload();
        PlayerVIPTargetedMessagingTracker.Unload();
        PlayerFinigachaMachineStore.Unload();

        AllLoaded = false;
    }
}
