/*
 * Extension methods on IEvent that decide whether an event is running, upcoming or over for the
 * player, work out times shown to the user, pick affected stages and drive content loading. The
 * timing checks compare SystemTime.Now with StartTime and EndTime, and they also require server
 * time, ready content, an unlocked feature and no FTUE suppression. PrepareContent first refreshes
 * ContentIsReady. If content is still missing and the event is inside its preload window, it
 * starts a bundle download, a question-pack fetch or both. Each of these calls
 * EventHelper.CheckContentReadinessForEvents when it finishes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public static class IEventExtensions {
    public static bool IsActive(this IEvent evnt) {
        // Discount-days flash events count as inactive unless their A/B test is on. Finigacha
        // events also need their machine to exist with its bundle loaded.
        if (evnt is Model.FlashEvent && ((Model.FlashEvent)evnt).Type == Model.FlashEvent.Types.DiscountDays && !ABTests.IsActive("flash_event_discount_days")) {
            return false;
        }
        
        if (evnt is Model.FlashEvent && ((Model.FlashEvent)evnt).Type == Model.FlashEvent.Types.Finigacha) {
            var machine = FinigachaMachineStore.Get(((Model.FlashEvent)evnt).FinigachaEventMachine.Reference);
            if (machine == null || machine.AssetBundleNeedsToDownloadOrLoad()) {
                return false;
            }
        }

        // Both time bounds are inclusive, so an event is active exactly at StartTime and at
        // EndTime.
        return evnt.ContentIsReady && 
               !evnt.FeatureLocked() && 
               SystemTime.HasServerTime && 
               SystemTime.Now >= evnt.StartTime && 
               SystemTime.Now <= evnt.EndTime && 
               !evnt.SuppressedByFTUE() &&
               !evnt.Progress.Finished;
    }

    public static bool PlayerWillBeEligibleFor(this IEvent evnt) {
        // Only events that have not started count as upcoming. Missing progress is allowed;
        // existing progress must not be finished.
        return evnt.ContentIsReady && 
               !evnt.FeatureLocked() &&
               SystemTime.HasServerTime &&
               SystemTime.Now < evnt.StartTime &&
               SystemTime.Now < evnt.EndTime &&
               !evnt.SuppressedByFTUE() &&
               (!evnt.HasProgress() || !evnt.Progress.Finished);
    }

    public static bool EndedAndPlayerWasEligibleFor(this IEvent evnt) {
        // Because && binds tighter than ||, an event counts as ended either when EndTime has
        // passed or when stored progress exists and is finished.
        return evnt.ContentIsReady &&
               !evnt.FeatureLocked() &&
               SystemTime.HasServerTime &&
               SystemTime.Now >= evnt.StartTime && 
               (SystemTime.Now >= evnt.EndTime || evnt.HasProgress() && evnt.Progress.Finished) &&
               !evnt.SuppressedByFTUE();
    }

    public static bool HasProgress(this IEvent evnt) {
        return PlayerEventProgressStore.Get(evnt.Reference) != null;
    }

    public static Model.PlayerEventProgress GetProgress(this IEvent evnt) {
        // With no stored progress, a fresh object from GetNew is bound to this event's reference
        // and returned.
        Model.PlayerEventProgress progress = PlayerEventProgressStore.Get(evnt.Reference);

        if (progress == null) {
            progress = PlayerEventProgressStore.GetNew();
            progress.SetNewEvent(evnt.Reference);
        }

        return progress;
    }

    public static bool FeatureLocked(this IEvent evnt) {
        var feature = evnt.Feature;
        // Events with no feature are never locked.
        return feature != null && !feature.Available;
    }

    public static string GetLoggingReference(this IEvent evnt) {
        // Adding the start date keeps separate runs of the same event apart in logs.
        return evnt.Reference + "-" + Gilbert.StringFromDate(evnt.StartTime);
    }

    public static string GetLoggingClass(this IEvent evnt) {
        var collectionEvent = evnt as Model.CollectionEvent;
        if (collectionEvent != null) {
            // Collection and flash events log the name of their own type enum, passed through
            // Underscore; any other event logs its full type name.
            return collectionEvent.Type.ToString().Underscore();
        }

        var flashEvent = evnt as Model.FlashEvent;
        if (flashEvent != null) {
            return flashEvent.Type.ToString().Underscore();
        }

        return evnt.GetType().ToString();
    }

    public static bool IsTargetBlasterEvent(this IEvent evnt) {
        return evnt is Model.FlashEvent && ((Model.FlashEvent)evnt).Type == Model.FlashEvent.Types.TargetBlaster;
    }

    ///<summary>
    ///Returns the difference between start and end dates for the event.
    ///</summary>
    public static TimeSpan Duration(this IEvent evnt) {
        return evnt.EndTime - evnt.StartTime;
    }

    public static DateTime UserFacingEndTime(this IEvent evnt) {
        if (evnt is Model.FlashEvent && ((Model.FlashEvent)evnt).Type == Model.FlashEvent.Types.Rivals) {
            // Rivals flash events show the end of matchmaking instead of EndTime.
            return ((Model.FlashEvent)evnt).RivalEventData.MatchmakingEndTime;
        }

        return evnt.EndTime;
    }

    public static TimeSpan UserFacingTimeRemaining(this IEvent evnt) {
        var userFacingEndTime = evnt.UserFacingEndTime();
        // The result is clamped to zero only after EndTime, even when the user-facing end time is
        // earlier.
        return evnt.IsExpired() ? TimeSpan.Zero : userFacingEndTime - SystemTime.Now;
    }

    public static TimeSpan TimeUntilStart(this IEvent evnt) {
        return SystemTime.Now > evnt.StartTime ? TimeSpan.Zero : evnt.StartTime - SystemTime.Now;
    }

    public static bool IsExpired(this IEvent evnt) {
        return SystemTime.Now > evnt.EndTime;
    }

    ///<summary>
    /// Returns true if the given stage is affected by this event.
    ///</summary>
    public static bool AppliesToStage(this IEvent evnt, Model.Stage stage) {
        if (evnt.AffectsAllCampaignStages && stage.IsCampaignStage) {
            return true;
        }
        // Maps each affected reference to whether its Stage equals this stage, then ORs the
        // results starting from false, so an empty list gives false.
        return new List<Model.StageReference>(evnt.AffectedStages).Map(stageRef => stageRef.Stage == stage)
                                               .Reduce((acc, affectsStage) => acc || affectsStage, false);
    }

    public static Model.Stage HighestUnlockedAffectedStage(this IEvent evnt, int level) {
        if (evnt.IsExpired()) return null;
        // Events covering all campaign stages use the store's highest unlocked stage for this
        // level.
        if (evnt.AffectsAllCampaignStages) return StageStore.GetMaxUnlockedStage(level);
        
        // With unlock levels 3, 10 and 20 at level 12, the first two are kept, sorted ascending,
        // and the stage at 10 is returned.
        var validStageRefs = new List<Model.StageReference>(evnt.AffectedStages).FindAll(sr => sr.Stage != null && sr.Stage.UnlockLevel <= level);
        if (validStageRefs.IsEmpty()) return null;

        validStageRefs.Sort((sr1, sr2) => sr1.Stage.UnlockLevel.CompareTo(sr2.Stage.UnlockLevel));
        return validStageRefs.Last().Stage;
    }

    public static GameObject BannerPrefab(this IEvent evnt) {
        return evnt.GetAsset<GameObject>("BannerPrefab");
    }

    public static GameObject EventViewPrefab(this IEvent evnt, PrefabDictionary prefabDictionary) {
        // A named prefab reference takes priority over the bundle's own EventViewPrefab asset.
        if (evnt.EventViewPrefabReference != null) {
            return prefabDictionary.Get(evnt.EventViewPrefabReference);
        }
        return evnt.GetAsset<GameObject>("EventViewPrefab");
    }

    ///<summary>
    ///Returns true if the event's feature is available and its content should be loaded by now.
    ///</summary>
    public static bool ShouldLoadContent(this IEvent evt) {
        var now = SystemTime.Now;
        if (evt.Feature != null && (!evt.Feature.Enabled || !evt.Feature.FilterCriteriaMet)) {
            return false;
        }
        // Loading starts once now plus the preload hours reaches StartTime and stops after
        // EndTime. With 24 hours set, a start 30 hours away returns false and a start 10 hours
        // away returns true.
        if (now.AddHours(SettingsStore.GetInt("asset_bundle_preload_time_hours")) < evt.StartTime || now > evt.EndTime) {
            return false;
        }

        return true;
    }

    public static void UpdateContentReadiness(this IEvent evt) {
        evt.ContentIsReady = !evt.AssetBundleNeedsToDownloadOrLoad() && evt.HasAdditionalRequiredContent();
        // IsActive depends on the ContentIsReady value set just above, so this order matters.
        // Because SetInitialized is called afterwards, OnInitialize and the offer registration run
        // only once per progress.
        if (evt.IsActive() && !evt.Progress.Initialized) {
            evt.OnInitialize();
            evt.Progress.SetInitialized();

            OfferCriteriaHelper.RegisterNewEvent(evt);
        }
    }

    public static void PrepareContent(this IEvent evt) {
        evt.UpdateContentReadiness();

        // Nothing is fetched when content is already ready or the event is outside the preload
        // window.
        if (evt.ContentIsReady || !evt.ShouldLoadContent()) return;

        if (evt.AssetBundleNeedsToDownloadOrLoad()) {
            evt.DownloadOrLoadAssetBundle(onComplete: EventHelper.CheckContentReadinessForEvents);
        }

        if (!evt.HasAdditionalRequiredContent()) {
            evt.FetchQuestionContent(EventHelper.CheckContentReadinessForEvents);
        }
    }

    static bool SuppressedByFTUE(this IEvent evnt) {
        // Only collection events that cover all campaign stages, with an FtueOrder of zero or
        // less, are hidden, and only while the FTUE campaign collection is active.
        return evnt.FtueOrder <= 0 && FtueEventManager.FTUECampaignCollectionActive && evnt is Model.CollectionEvent && evnt.AffectsAllCampaignStages;
    }

    static bool HasAdditionalRequiredContent(this IEvent evt) {
        if (evt.UsesTempAssets && !TempAssetBundle.IsReady) {
            return false;
        }

        return evt.HasRequiredQuestionContent();
    }

    static bool HasRequiredQuestionContent(this IEvent evt) {
        // Only an event tied to exactly one specific stage with themed questions needs a question
        // pack; every other event passes.
        if (evt.AffectedStages.Length == 1 && evt.AffectedStages[0].SpecificStage != null) {
            var stage = evt.AffectedStages[0].SpecificStage;
            if (stage.ThemedQuestionInfo != null) {
                return QuestionStore.IsPackReady(stage.ThemedQuestionInfo.PackReferenceForLang);
            }
        }

        return true;
    }

    ///<summary>
    ///Assumes that the event has singular stage reference and that stage has themedQuestionInfo set.
    ///</summary>
    static void FetchQuestionContent(this IEvent evt, UnityAction onComplete = null) {
        // This guard means the fetch happens only when HasRequiredQuestionContent is false. That
        // case requires a single specific stage with themed info, so the index 0 lookup below is
        // valid.
        if (evt.HasRequiredQuestionContent()) return;

        var stage = evt.AffectedStages[0].SpecificStage;

        QuestionStore.FetchPack(stage.ThemedQuestionInfo.PackReferenceForLang, (pack) => { 
            // The fetched pack is ignored; the callback only starts the readiness check again.
            onComplete.SafeInvoke();
        });
    }
}
