global using IEvent = Model.IEvent;

using System;
using UnityEngine;

namespace Model
{
    // The common surface of the live events (CollectionEvent: basic, themed, tug of war, expert, shop;
    // FlashEvent: bonus XP/coins, speed up, bonus drop, target blaster, rivals, discount days, finigacha).
    // EventHelper lists them, IEventExtensions decides when they are active, the event views show them.
    // Most files name it IEvent without `using Model;`, a few as Model.IEvent: the alias above serves both.
    public interface IEvent : IAssetBundleUser
    {
        string Reference { get; }
        Feature Feature { get; }
        Translation Name { get; }
        Translation Description { get; }
        Translation ProgressionPhrase { get; }
        Enum Type { get; }
        DateTime StartTime { get; set; }
        DateTime EndTime { get; set; }
        int FtueOrder { get; }
        bool UsesTempAssets { get; }
        bool ShowInUpcoming { get; }
        bool ShowInRecentlyEnded { get; }
        bool AffectsAllCampaignStages { get; }
        StageReference[] AffectedStages { get; }
        bool ContentIsReady { get; set; }
        bool ShowNotificationBadge { get; }
        PlayerEventProgress Progress { get; }
        Sprite Icon { get; }
        string EventViewPrefabReference { get; }
        string EventInfoPrefabReference { get; }
        string StageViewInfoPrefabReference { get; }
        Translation EventInfoActionButtonLabel { get; }
        EventViewInfoSection.ActionButtonActions EventInfoAction { get; }
        NotificationWithVariants EventStartingNotification { get; }
        bool EventStartingNotificationNeedsEventNameSubbedIn { get; }

        void OnInitialize();
    }
}
