/*
 * Models a collection event whose settings come from JSON keys named by JsonAlias and whose stored
 * references are looked up in stores on every access. Points enter through GrantPoints, which
 * routes them to tug-of-war boards or adds them to local progress. ApplyPointsForCycle later turns
 * pending progress into applied progress inside one Transaction, grants the reward of every tier
 * crossed, and rolls into the next loop when the event is repeatable. Tier requirements grow with
 * the loop number through a settings scaler. Point values for questions and gift boxes shrink or
 * grow with the stage's distance from the highest unlocked stage through ApplyPointMultiplier.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Analytics;
using VelrilixGames.Config.Released;
using Tweaker;
using VelrilixGames.Model.Notifications;
using VelrilixGames.UI;
using VelrilixGames.Util.ProspectorExtensions;
using VelrilixGames.View.Achievements;
using VelrilixGames.View.News;
using VelrilixGames.View.Nodes;
using VelrilixServices.LitJson;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Model
{
    /// <summary>
    /// Tier lookups below use the Progress record for this event. The tier properties assume
    /// RewardTiers has at least one entry, because RewardTiers[Length - 1] and RewardTiers.Last()
    /// are read directly.
    /// </summary>
    public class CollectionEvent : IEvent, IAssetBundleUser
    {
        [JsonAlias("feature", false)]
        public readonly string FeatureReference;
        [JsonAlias("collection_point", false)]
        public readonly string CollectionPointReference;
        [JsonAlias("name", false)]
        public readonly string NameReference;
        [JsonAlias("description", false)]
        public readonly string DescriptionReference;
        [JsonAlias("type", false)]
        public readonly Types Type;
        [JsonAlias("event_starting_notification", false)]
        public readonly string EventStartingNotificationReference;
        /// <summary>
        /// Indexed by a stage reward tier's position in stage.RewardTiers (see PointsForTier), not
        /// by question number.
        /// </summary>
        [JsonAlias("question_tier_points", false)]
        public readonly int[] QuestionTierPoints;
        /// <summary>
        /// Searched front to back for the first tier whose scaled requirement exceeds applied
        /// progress, so the tier and bucket properties expect requirements to rise with index.
        /// </summary>
        [JsonAlias("reward_tiers", false)]
        public readonly CollectionRewardTier[] RewardTiers;
        /// <summary>
        /// Looked up by gift box reference. Where several entries share a reference, only the first
        /// is used.
        /// </summary>
        [JsonAlias("gift_box_points", false)]
        public readonly CollectionGiftBoxPoints[] GiftBoxPoints;
        /// <summary>
        /// Chosen as the minimum count (1 or 0) of the gift box constraint added in
        /// ModifyGiftBoxConstraintsAndItems.
        /// </summary>
        [JsonAlias("guarantee_gift_box_points", false)]
        public readonly bool GuaranteeGiftBoxPoints;
        /// <summary>
        /// Read only on TugOfWar paths: icon, team logging, leaderboard results, granting points
        /// and wallet amounts.
        /// </summary>
        [JsonAlias("tug_of_war_boards", false)]
        public readonly TugOfWarBoardInfo TugOfWarBoards;
        [JsonAlias("is_repeatable", false)]
        public readonly bool IsRepeatable;
        /// <summary>
        /// Zero or below means unlimited loops. Otherwise looping is allowed while the loop number
        /// is below this value.
        /// </summary>
        [JsonAlias("max_replay", false)]
        public readonly int MaxReplay;
        [JsonAlias("progression_phrase", false)]
        public readonly string ProgressionPhraseReference;

        /// <summary>
        /// Leaves every member at its default value.
        /// </summary>
        public CollectionEvent()
        {
        }

        /// <summary>
        /// Copies each argument to the member of the same name, with no checks or defaults.
        /// </summary>
        public CollectionEvent(string reference, string featureReference, string collectionPointReference,
            string nameReference, string descriptionReference, DateTime startTime, DateTime endTime, string assetBundleName,
            int assetBundleVersion, Types type, string eventViewPrefabReference, string eventInfoPrefabReference,
            string eventStartingNotificationReference, int[] questionTierPoints, CollectionRewardTier[] rewardTiers,
            bool affectsAllCampaignStages, StageReference[] affectedStages, int ftueOrder, bool usesTempAssets,
            CollectionGiftBoxPoints[] giftBoxPoints, bool guaranteeGiftBoxPoints, TugOfWarBoardInfo tugOfWarBoards,
            ShopEventRewardTier[] shopEventRewardTiers, bool isRepeatable, int maxReplay, bool showInUpcoming,
            bool showInRecentlyEnded, string progressionPhraseReference)
        {
            Reference = reference;
            FeatureReference = featureReference;
            CollectionPointReference = collectionPointReference;
            NameReference = nameReference;
            DescriptionReference = descriptionReference;
            StartTime = startTime;
            EndTime = endTime;
            AssetBundleName = assetBundleName;
            AssetBundleVersion = assetBundleVersion;
            Type = type;
            EventViewPrefabReference = eventViewPrefabReference;
            EventInfoPrefabReference = eventInfoPrefabReference;
            EventStartingNotificationReference = eventStartingNotificationReference;
            QuestionTierPoints = questionTierPoints;
            RewardTiers = rewardTiers;
            AffectsAllCampaignStages = affectsAllCampaignStages;
            AffectedStages = affectedStages;
            FtueOrder = ftueOrder;
            UsesTempAssets = usesTempAssets;
            GiftBoxPoints = giftBoxPoints;
            GuaranteeGiftBoxPoints = guaranteeGiftBoxPoints;
            TugOfWarBoards = tugOfWarBoards;
            ShopEventRewardTiers = shopEventRewardTiers;
            IsRepeatable = isRepeatable;
            MaxReplay = maxReplay;
            ShowInUpcoming = showInUpcoming;
            ShowInRecentlyEnded = showInRecentlyEnded;
            ProgressionPhraseReference = progressionPhraseReference;
        }

        [JsonAlias("reference", false)]
        public string Reference { get; set; }

        [JsonAlias("start_time", false)]
        public DateTime StartTime { get; set; }

        [JsonAlias("end_time", false)]
        public DateTime EndTime { get; set; }

        [JsonAlias("asset_bundle_name", false)]
        public string AssetBundleName { get; set; }

        [JsonAlias("asset_bundle_version", false)]
        public int AssetBundleVersion { get; set; }

        [JsonAlias("event_view_prefab_reference", false)]
        public string EventViewPrefabReference { get; set; }

        [JsonAlias("event_info_prefab_reference", false)]
        public string EventInfoPrefabReference { get; set; }

        [JsonAlias("affects_all_campaign_stages", false)]
        public bool AffectsAllCampaignStages { get; set; }

        [JsonAlias("affected_stages", false)]
        public StageReference[] AffectedStages { get; set; }

        [JsonAlias("ftue_order", false)]
        public int FtueOrder { get; set; }

        [JsonAlias("uses_temp_assets", false)]
        public bool UsesTempAssets { get; set; }

        [JsonAlias("shop_event_reward_tiers", false)]
        public ShopEventRewardTier[] ShopEventRewardTiers { get; set; }

        [JsonAlias("show_in_upcoming", false)]
        public bool ShowInUpcoming { get; set; }

        [JsonAlias("show_in_recently_ended", false)]
        public bool ShowInRecentlyEnded { get; set; }

        [JsonIgnore]
        public Feature Feature
        {
            // Resolved through the store on each read and never cached, so store changes show up
            // at once.
            get { return FeatureStore.Get(FeatureReference); }
        }

        [JsonIgnore]
        public Item CollectionPoint
        {
            get { return ItemStore.Get(CollectionPointReference); }
        }

        [JsonIgnore]
        public Translation Name
        {
            get { return TranslationStore.Get(NameReference); }
        }

        [JsonIgnore]
        public Translation Description
        {
            get { return TranslationStore.Get(DescriptionReference); }
        }

        [JsonIgnore]
        public NotificationWithVariants EventStartingNotification
        {
            get { return NotificationWithVariantsStore.Get(EventStartingNotificationReference); }
        }

        [JsonIgnore]
        public Translation ProgressionPhrase
        {
            get { return TranslationStore.Get(ProgressionPhraseReference); }
        }

        [JsonIgnore]
        public bool ContentIsReady { get; set; }

        [JsonIgnore]
        public PlayerEventProgress Progress
        {
            // Fetched anew on each read. The tier properties below read it once into a local so
            // one calculation sees a single record.
            get { return this.GetProgress(); }
        }

        [JsonIgnore]
        public bool ShowNotificationBadge
        {
            get
            {
                // The four collection types show a badge while points are still waiting to be
                // applied. Shop asks its helper, and None or any other value gives no badge.
                switch (Type)
                {
                    case Types.BasicCollection:
                    case Types.ThemedRoom:
                    case Types.TugOfWar:
                    case Types.Expert:
                        return Progress.UnAppliedProgress > 0;
                    case Types.Shop:
                        return ShopEventHelper.GetInstance(this).ShouldShowNotification();
                    default:
                        return false;
                }
            }
        }

        [JsonIgnore]
        public int CurrentRewardBucket
        {
            get
            {
                var progress = Progress;
                // Picks the first tier not yet reached in the current loop. Example: requirements
                // 100, 250, 500 and applied 260 pick the 500 tier. With all tiers reached, the
                // last tier's bucket is used.
                var tier = Array.Find(RewardTiers, x => x.GetScaledRequirements(progress.CurrentTierLoop) > progress.AppliedProgress);
                return tier == null ? RewardTiers[RewardTiers.Length - 1].Bucket : tier.Bucket;
            }
        }

        [JsonIgnore]
        public int NextRewardTierIndex
        {
            get
            {
                var progress = Progress;
                // With requirements 100, 250, 500: applied 260 gives 2, and applied 600 finds
                // nothing, so it gives RewardTiers.Length (3).
                var idx = Array.FindIndex(RewardTiers, x => x.GetScaledRequirements(progress.CurrentTierLoop) > progress.AppliedProgress);
                return idx < 0 ? RewardTiers.Length : idx;
            }
        }

        [JsonIgnore]
        public int ActiveRewardTierIndex
        {
            // Clamped at 0, so applied 50 (next 0) and applied 120 (next 1) both report 0, while
            // applied 260 reports 1.
            get { return Math.Max(0, NextRewardTierIndex - 1); }
        }

        [JsonIgnore]
        public float PercentageTowardsNextRewardTier
        {
            get
            {
                var progress = Progress;
                var nextTierIdx = NextRewardTierIndex;
                // Once every tier in the loop is reached there is no next tier, so the bar reads
                // 0.
                if (nextTierIdx >= RewardTiers.Length)
                {
                    return 0;
                }

                var nextTierRequirements = RewardTiers[nextTierIdx].GetScaledRequirements(progress.CurrentTierLoop);
                var prevTierRequirements = nextTierIdx <= 0 ? 0 : RewardTiers[nextTierIdx - 1].GetScaledRequirements(progress.CurrentTierLoop);
                // Fraction between the previous tier's requirement (0 before the first tier) and
                // the next one. Example: 175 between 100 and 250 gives (175-100)/150 = 0.5.
                return Mathf.InverseLerp(prevTierRequirements, nextTierRequirements, progress.AppliedProgress);
            }
        }

        //Interface Items
        [JsonIgnore]
        public Sprite Icon
        {
            get
            {
                // Tug-of-war icons are keyed by the team name, and every other type uses the asset
                // named "Icon".
                return Type == Types.TugOfWar ? this.GetAsset<Sprite>(TugOfWarBoards.Team) : this.GetAsset<Sprite>("Icon");
            }
        }

        [JsonIgnore]
        public Translation EventInfoActionButtonLabel
        {
            get { return TranslationStore.Get("play.small"); }
        }

        [JsonIgnore]
        public EventViewInfoSection.ActionButtonActions EventInfoAction
        {
            get { return EventViewInfoSection.ActionButtonActions.ShowHighestAffectedStage; }
        }

        [JsonIgnore]
        public string StageViewInfoPrefabReference { get { return null; } }

        /// <summary>
        /// Explicit interface member that hands out the typed enum as a plain Enum.
        /// </summary>
        [JsonIgnore]
        Enum IEvent.Type { get { return Type; } }

        public void OnInitialize()
        {
            if (Type == Types.TugOfWar)
            {
                // Team "team_a" is logged as placement 1, and any other team name as 2.
                MillionaireLogger.Instance.TeamPlacement(TugOfWarBoards.Team == "team_a" ? 1 : 2, this);
            }
        }

        public CollectionGiftBoxPoints GetCollectionGiftBoxPointsForReference(string giftBoxReference)
        {
            // Filters a copy of the array and returns the first match, or null if none.
            var pointsList = new List<CollectionGiftBoxPoints>(GiftBoxPoints).FindAll(pts => pts.GiftBoxReference == giftBoxReference);
            if (pointsList.IsEmpty())
            {
                return null;
            }

            return pointsList.First();
        }

        [JsonIgnore]
        public bool CanRepeat {
            // Example with MaxReplay 3: loops 0, 1 and 2 may repeat, and loop 3 may not.
            get { return IsRepeatable && (MaxReplay <= 0 || Progress.CurrentTierLoop < MaxReplay); }
        }

        public bool ProcessLeaderboardResult(LeaderboardManager.LeaderboardResult result) {
            if (Type == Types.TugOfWar) {
                // Only tug-of-war events act on leaderboard results, and the rest report false.
                return TugOfWarBoards.ProcessLeaderboardResult(result, this);
            }

            return false;
        }

        [JsonIgnore]
        public bool EventStartingNotificationNeedsEventNameSubbedIn { get { return false; } }

        public int MinCollectionPointsFromGiftBox(string giftboxReference, int stageIndex, int userLevel)
        {
            // Gives 0 when the gift box has no points entry. Otherwise the configured minimum is
            // scaled by stage distance.
            var data = GiftBoxPoints.Find(points => points.GiftBoxReference == giftboxReference);
            return data == null ? 0 : ApplyPointMultiplier(data.Min, stageIndex, userLevel);
        }

        public int MaxCollectionPointsFromGiftBox(string giftboxReference, int stageIndex, int userLevel)
        {
            // Same as the minimum lookup, but for the configured maximum.
            var data = GiftBoxPoints.Find(points => points.GiftBoxReference == giftboxReference);
            return data == null ? 0 : ApplyPointMultiplier(data.Max, stageIndex, userLevel);
        }

        public void GrantPoints(int points)
        {
            // Zero points are dropped before any routing, so tug-of-war boards are not sent empty
            // progress.
            if (points == 0)
            {
                return;
            }

            if (Type == Types.TugOfWar)
            {
                // Tug-of-war points go to the boards only and never touch this event's local
                // progress.
                TugOfWarBoards.SendProgress(points, this);
                return;
            }

            // Adds to the total that ApplyPointsForCycle compares against applied progress when it
            // picks the tiers to grant.
            Progress.AddProgress(points);
        }

        public CollectionRewardTier[] RewardTiersForBucket(int bucket)
        {
            // Keeps the order of RewardTiers.
            return Array.FindAll(RewardTiers, tier => tier.Bucket == bucket);
        }

        /// <summary>
        /// Before-and-after numbers from one ApplyPointsForCycle call. The start values are
        /// readonly fields. The final values have private setters so UpdateWithNewerResult can
        /// overwrite them.
        /// </summary>
        public struct ApplyPointsResultData
        {
           
            public readonly GrantedRewards GrantedRewards;
            public readonly int InitialPts;
            public readonly int StartActiveRewardTierIdx;
            public readonly int StartCycle;
            
            public ApplyPointsResultData(GrantedRewards grantedRewards, int bucket, int rewardTier, int initialPts,
                int finalPts, int ptsToNextTier, int ptsAdded, int startActiveRewardTierIdx,
                int finalActiveRewardTierIdx, int startCycle, int finalCycle, int initialUnappliedProgress, int unappliedProgressLeft, bool reachedLastTier) : this()
            {
                GrantedRewards = grantedRewards;
                InitialPts = initialPts;
                StartActiveRewardTierIdx = startActiveRewardTierIdx;
                StartCycle = startCycle;
                Bucket = bucket;
                RewardTier = rewardTier;
                FinalPts = finalPts;
                PtsToNextTier = ptsToNextTier;
                PtsAdded = ptsAdded;
                FinalActiveRewardTierIdx = finalActiveRewardTierIdx;
                InitialUnappliedProgress = initialUnappliedProgress;
                UnappliedProgressLeft = unappliedProgressLeft;
                ReachedLastTier = reachedLastTier;
                FinalCycle = finalCycle;
            }

            public int Bucket { get; private set; }
            public int RewardTier { get; private set; }
            public int FinalPts { get; private set; }
            public int PtsToNextTier { get; private set; }
            public int PtsAdded { get; private set; }
            public int FinalActiveRewardTierIdx { get; private set; }
            public int InitialUnappliedProgress { get; private set; }
            public int UnappliedProgressLeft { get; private set; }
            public bool ReachedLastTier { get; private set; }
            public int FinalCycle { get; private set; }

            //A little hacky, but the idea is to merge the results when the player gets new points while a TOW AutoProgress is still running,
            //otherwise, the animation will get confused as the points go down and back up.
            public ApplyPointsResultData UpdateWithNewerResult(ApplyPointsResultData data)
            {
                // Keeps this instance's start values (InitialPts, StartActiveRewardTierIdx,
                // StartCycle) and takes every final value from the newer result. As a struct, it
                // changes the instance it is called on and returns a copy.
                Bucket = data.Bucket;
                RewardTier = data.RewardTier;
                FinalPts = data.FinalPts;
                PtsToNextTier = data.PtsToNextTier;
                // Added rather than replaced. Example: 40 from the first result plus 30 from the
                // newer one gives 70.
                PtsAdded += data.PtsAdded;
                FinalActiveRewardTierIdx = data.FinalActiveRewardTierIdx;
                InitialUnappliedProgress = data.InitialUnappliedProgress;
                UnappliedProgressLeft = data.UnappliedProgressLeft;
                ReachedLastTier = data.ReachedLastTier;
                FinalCycle = data.FinalCycle;
                return this;
            }
        }

        /// <summary>
        /// Must run after GrantPoints has added progress. It grants every tier whose requirement
        /// lies between applied and total progress, then applies the progress, and may wrap into
        /// the next loop, all in one Transaction.
        /// </summary>
        public ApplyPointsResultData ApplyPointsForCycle(User user)
        {
            var grantedRewards = new GrantedRewards();

            // A single TransactionData is shared by every grant. Its tier fields are overwritten
            // before each grant.
            var transactionData = new TransactionData("event_tier_reward_claim",
                this.GetLoggingReference(), null);
            transactionData.Data.SetEventClass(this.GetLoggingClass());

            // Start values are read before ApplyProgress changes them, so the result can describe
            // the whole move.
            var currentProgress = Progress;
            var initialProgress = currentProgress.AppliedProgress;
            var initialUnappliedProgress = currentProgress.UnAppliedProgress;
            var initialRewardTierIdx = ActiveRewardTierIndex;
            var finalRewardTierIdx = initialRewardTierIdx;
            // Overwritten with the last tier's requirement if the loop wraps below.
            var initialTotalProgress = currentProgress.Progress;
            var initialTierLoop = currentProgress.CurrentTierLoop;
            var reachedLast = false;

            CollectionRewardTier[] claimedTiers;

            using (var tx = new Transaction())
            {
                // Taken before the loop counter may increase, so tier selection, logging and
                // rewards all use the loop the points were earned in.
                var curCycle = currentProgress.CurrentTierLoop;
                // Picks tiers with requirement above applied and at or below total progress.
                // Example: requirements 100, 250, 500, applied 120 and total 300 pick only the 250
                // tier.
                claimedTiers = Array.FindAll(RewardTiers, tier =>
                {
                    var scaled = tier.GetScaledRequirements(curCycle);
                    return scaled > currentProgress.AppliedProgress && scaled <= currentProgress.Progress;
                });

                // Must follow the selection, because the selection reads AppliedProgress before
                // this call changes it.
                currentProgress.ApplyProgress();

                // Running tier number that starts at the active index and steps once for each
                // claimed tier, including tiers without a reward. It is passed to logging as the
                // reward tier.
                var idx = initialRewardTierIdx;
                foreach (var tier in claimedTiers)
                {
                    idx++;
                    if (tier.Reward == null)
                    {
                        // A tier with no reward still counts toward the tier number but grants
                        // nothing.
                        continue;
                    }

                    // The log records the loop number plus one and the scaled requirement that was
                    // crossed.
                    transactionData.Data.SetTier(tier.Bucket).SetRewardTier(idx).SetPointsEarned(tier.GetScaledRequirements(curCycle))
                        .SetTime(curCycle + 1);
                    // Each grant's results are merged into one GrantedRewards, which is returned
                    // to the caller.
                    grantedRewards.Append(user.Grant(tier.GetReward(this, curCycle), transactionData));
                }

                // Read after ApplyProgress, so it reflects the newly applied points.
                finalRewardTierIdx = ActiveRewardTierIndex;

                var lastTier = RewardTiers.Last();
                var lastTierReq = lastTier.GetScaledRequirements(currentProgress.CurrentTierLoop);
                reachedLast = claimedTiers.Contains(lastTier);
                // Wraps only when the event may repeat, its last tier was claimed in this call,
                // and the total reached that tier's requirement for the current loop.
                if (CanRepeat && reachedLast && currentProgress.Progress >= lastTierReq)
                {
                    //Just moved from start-of-loop; set progress to correct value after applying the overflow bits
                    var overflow = currentProgress.Progress - lastTierReq;
                    // Example: last requirement 500 and total 560 leave overflow 60. Progress is
                    // reset and applied at 0, then 60 is added back as pending progress for the
                    // next loop.
                    currentProgress.OverWriteProgressAndApply(0);
                    currentProgress.AddProgress(overflow);
                    currentProgress.CurrentTierLoop++;
                    // Makes the result end at the last tier's requirement, so the animation stops
                    // at the finished loop.
                    initialTotalProgress = lastTierReq;
                }

                // Records this event as the source of the granted items. IsItemFromSource later
                // checks that record when choosing alternative rewards.
                CosmeticItemSources.RememberSource(grantedRewards.GrantedItems, Reference);

                // Commit is the last step in the block, after every grant and progress change.
                tx.Commit();
            }

            // Falls back to the tier at the final active index when nothing was claimed.
            var finalTier = claimedTiers.Length == 0 ? RewardTiers[finalRewardTierIdx] : claimedTiers.Last();

            // Example without a wrap: applied 120, total 300, next requirement 500 give RewardTier
            // = start index + claimed count, PtsAdded 180 and PtsToNextTier 200. The next tier
            // index is clamped, so a completed loop measures against its last tier.
            return new ApplyPointsResultData(grantedRewards, finalTier.Bucket,
                initialRewardTierIdx + claimedTiers.Length,
                initialProgress, initialTotalProgress,
                RewardTiers[Mathf.Clamp(NextRewardTierIndex, 0, RewardTiers.Length - 1)].GetScaledRequirements(currentProgress.CurrentTierLoop) -
                    initialTotalProgress,
                initialTotalProgress - initialProgress, initialRewardTierIdx, finalRewardTierIdx, initialTierLoop, currentProgress.CurrentTierLoop, initialUnappliedProgress, currentProgress.UnAppliedProgress, reachedLast);
        }

        /// <summary>
        /// Builds one point value per question, stopping at the last question that ends a stage
        /// reward tier. A tier's points are spread over the questions since the previous rewarded
        /// question.
        /// </summary>
        public List<int> GetCollectionPointValues(Stage stage, int userLevel)
        {
            var list = new List<int>();
            var tierValues = stage.QuestionTierValues;
            var lastTierGiven = -1;
            // The count of Cash values bounds the questions looked at. Questions after the last
            // reward tier get no entry, so the list may be shorter.
            for (var i = 0; i < tierValues.Cash.Length; ++i)
            {
                var stageTier =
                    Array.Find(stage.RewardTiers, tier => { return tier.QuestionTierIndex == i; });
                // Position of the tier in stage.RewardTiers, which is also the index into
                // QuestionTierPoints.
                var index = stageTier == null ? -1 : Array.IndexOf(stage.RewardTiers, stageTier);

                if (stageTier != null)
                {
                    var pointsForTier = PointsForTier(stage, index, userLevel);
                    // Example: tiers ending at questions 4 and 9 with 50 and 100 points give
                    // questions 0-4 ceil(50/5)=10 each and 5-9 get 20 each. Rounding up can raise
                    // the sum, as 50 over 3 questions gives 17 each, 51 in all.
                    var ptsPerQOfTier = Mathf.CeilToInt((float) pointsForTier / (i - lastTierGiven));

                    for (var j = lastTierGiven + 1; j <= i; j++)
                    {
                        list.Add(ptsPerQOfTier);
                    }

                    lastTierGiven = i;
                }
            }

            return list;
        }

        public int MaxPointsPossible(Stage stage, int userLevel, Game.ThemedStageBet bet)
        {
            var list = GetCollectionPointValues(stage, userLevel);
            // A non-null bet rewrites each question's value before summing. Without a bet, the
            // values are summed as they are.
            if (bet != null)
            {
                for (var i = 0; i < list.Count; ++i)
                {
                    list[i] = bet.ModifiedPointsValue(list[i]);
                }
            }

            var total = list.Reduce((sum, amt) => (sum + amt), 0);
            return total;
        }

        public int PointsForTier(Stage stage, int rewardTierIndex, int userLevel)
        {
            // The tier's base points are scaled by how far the stage sits from the highest stage
            // unlocked at this user level.
            return ApplyPointMultiplier(QuestionTierPoints[rewardTierIndex], StageStore.GetIndex(stage == null ? null : stage.Reference), userLevel);
        }

        /// <summary>
        /// Leaves both lists untouched when the gift box has no points entry. Otherwise it adds one
        /// constraint and one item for collection points.
        /// </summary>
        public void ModifyGiftBoxConstraintsAndItems(string giftboxReference, List<GiftBoxTypeConstraints> constraints,
            List<GiftBoxItem> items, int stageIndex, int userLevel)
        {
            var data = GiftBoxPoints.Find(points => points.GiftBoxReference == giftboxReference);
            if (data == null)
            {
                return;
            }

            var min = ApplyPointMultiplier(data.Min, stageIndex, userLevel);
            var max = ApplyPointMultiplier(data.Max, stageIndex, userLevel);

            // The minimum count is 1 when GuaranteeGiftBoxPoints is set, else 0. The maximum count
            // is 1, and the entry's Weight is used.
            constraints.Add(new GiftBoxTypeConstraints(string.Empty, string.Empty, GuaranteeGiftBoxPoints ? 1 : 0, 1, data.Weight, CollectionPointReference, Item.Types.None));
            // The item amount range is the scaled minimum and maximum for this stage and level.
            items.Add(new GiftBoxItem(string.Empty, min, max, 1.0f, 0, CollectionPointReference));
        }

        public long ResultsWalletAmount(int pointsJustEarned)
        {
            if (Type == Types.TugOfWar)
            {
                return TugOfWarBoards.ResultWalletAmount(Reference, pointsJustEarned);
            }

            // Pending points left over from before this round. Example: 90 pending with 30 just
            // earned gives 60.
            return Progress.UnAppliedProgress - pointsJustEarned;
        }

        public bool CanRepeatFromCycle(int curCycle) {
            // Same rule as CanRepeat, but for any given loop number instead of the current one.
            return IsRepeatable && (MaxReplay <= 0 || curCycle < MaxReplay);
        }

        /// <summary>
        /// Sorts by loop first, then by the tier's position in RewardTiers.
        /// </summary>
        public struct RewardOverrideWithTierIdx : IComparable<RewardOverrideWithTierIdx> {
            public readonly ItemAmountWithData Reward;
            public readonly CollectionRewardTier Tier;
            public readonly int Cycle;
            public readonly int RewardTierIdx;
            public RewardOverrideWithTierIdx(ItemAmountWithData reward, CollectionRewardTier tier,int cycle, int rewardTierIdx) {
                Reward = reward;
                Tier = tier;
                Cycle = cycle;
                RewardTierIdx = rewardTierIdx;
            }

            public int CompareTo(RewardOverrideWithTierIdx other)
            {
                if (Cycle != other.Cycle)
                {
                    return Cycle.CompareTo(other.Cycle);
                }

                return RewardTierIdx.CompareTo(other.RewardTierIdx);
            }
        }

        /// <summary>
        /// Keeps only overrides that IsInterestingSpecialReward accepts. Each kept reward is
        /// swapped for its alternative unless this event is already recorded as the item's source.
        /// </summary>
        public List<RewardOverrideWithTierIdx> GetAllInterestingSpecialRewards() {
            var override_list = GetAllSpecialRewards();
            var interesting_list = new List<RewardOverrideWithTierIdx>();
            foreach (RewardOverrideWithTierIdx item in override_list) {
                if (! item.Tier.IsInterestingSpecialReward(this, item.Cycle)) {
                    continue;
                }
                var potential_reward = item.Reward;
                if (!CosmeticItemSources.IsItemFromSource(potential_reward.ItemReference, Reference)) {
                    potential_reward = potential_reward.ReplacedByAltIfNeeded();
                }

                var potential_cycle = item.Cycle;
                interesting_list.Add(new RewardOverrideWithTierIdx(potential_reward, item.Tier, potential_cycle, item.RewardTierIdx));
            }

            return interesting_list;
        }

        private List<RewardOverrideWithTierIdx> GetAllSpecialRewards() {
            var list = new List<RewardOverrideWithTierIdx>();
            // Non-repeatable events have no loops, so no overrides are gathered.
            if (!IsRepeatable) {
                return list;
            }
            for (var i = 0; i < RewardTiers.Length; i++) {
                var tier = RewardTiers[i];
                if (tier.RepeatRewardOverrides == null) {
                    continue;
                }

                foreach (var repeat_override in tier.RepeatRewardOverrides) {
                    list.Add(new RewardOverrideWithTierIdx(repeat_override.Reward, tier, repeat_override.Cycle, i));
                }
            }
            // Uses CompareTo above, giving loop order with tier order inside each loop.
            list.Sort();
            return list;
        }

        /// <summary>
        /// Multiplies by the setting raised to (highest unlocked index - stage index) and rounds
        /// up. Example: setting 0.8, highest 5, stage 3 turn 50 into ceil(50*0.64)=32. A negative
        /// stage index leaves points unscaled.
        /// </summary>
        private int ApplyPointMultiplier(int points, int stageIndex, int userLevel)
        {
            var maxIndex = StageStore.GetMaxUnlockedStageIndex(userLevel);
            var huMod = stageIndex < 0 ? 1.0f : Mathf.Pow(SettingsStore.GetFloat("collection_point_hus_mod"), maxIndex - stageIndex);
            return Mathf.CeilToInt(points * huMod);
        }

        /// <summary>
        /// None and any unlisted value fall through to the default cases, so they get no badge and
        /// no special handling.
        /// </summary>
        public enum Types
        {
            None,
            BasicCollection,
            ThemedRoom,
            TugOfWar,
            Expert,
            Shop,
        }
    }

    /// <summary>
    /// Range and weight of collection points granted from one gift box, matched by
    /// GiftBoxReference.
    /// </summary>
    public class CollectionGiftBoxPoints
    {
        [JsonAlias("min", false)]
        public readonly int Min;
        [JsonAlias("max", false)]
        public readonly int Max;
        [JsonAlias("weight", false)]
        public readonly float Weight;
        [JsonAlias("gift_box", false)]
        public readonly string GiftBoxReference;

        public CollectionGiftBoxPoints()
        {
        }

        public CollectionGiftBoxPoints(int min, int max, float weight, string giftBoxReference)
        {
            Min = min;
            Max = max;
            Weight = weight;
            GiftBoxReference = giftBoxReference;
        }

        [JsonIgnore]
        public GiftBox GiftBox
        {
            // Resolved through the store on each read.
            get { return GiftBoxStore.Get(GiftBoxReference); }
        }
    }

    /// <summary>
    /// One step of an event's reward track. It holds the points needed in loop 0, a bucket, an
    /// optional reward and per-loop reward overrides.
    /// </summary>
    public class CollectionRewardTier
    {
        [JsonAlias("base_points", false)]
        public readonly int BasePoints;
        [JsonAlias("bucket", false)]
        public readonly int Bucket;
        [JsonAlias("reward", false)]
        public readonly ItemAmountWithData Reward;
        [JsonAlias("node", false)]
        public readonly int Node;
        [JsonAlias("allow_reward_scaling", false)]
        public readonly bool AllowRewardScaling;
        [JsonAlias("repeat_reward_overrides", false)]
        public readonly CollectionRewardTierRepeatOverride[] RepeatRewardOverrides;

        public CollectionRewardTier()
        {
        }

        public CollectionRewardTier(int basePoints, int bucket, ItemAmountWithData reward, int node, bool allowRewardScaling, CollectionRewardTierRepeatOverride[] repeatRewardOverrides)
        {
            BasePoints = basePoints;
            Bucket = bucket;
            Reward = reward;
            Node = node;
            AllowRewardScaling = allowRewardScaling;
            RepeatRewardOverrides = repeatRewardOverrides;
        }

        public int GetScaledRequirements(int cycle)
        {
            // The setting is read on every call, so a changed scaler affects all later requirement
            // checks.
            var scaler = SettingsStore.GetFloat("repeatable_event_requirement_scaler");
            // Example with scaler 1.3 and base 100: loop 1 gives 130/5=26, so 130. Loop 2 gives
            // 169/5=33.8, which rounds up to 34, so 170.
            var rawValue = BasePoints * Mathf.Pow(scaler, cycle) / 5.0f;
            var rounded = ((int) Mathf.CeilToInt(rawValue)) * 5; //Extra * 5 so that their last digit is always a zero or five
            return rounded;
        }

        public ItemAmountWithData GetReward(CollectionEvent evnt, int cycle) {
            // Tiers without a reward give null, and ApplyPointsForCycle skips them before asking.
            if (Reward == null) {
                return null;
            }

            // One-off events use the base reward with no override or scaling.
            if (! evnt.IsRepeatable) {
                return Reward.ReplacedByAltIfNeeded();
            }
            
            // A qualifying override for this exact loop replaces the base reward. Otherwise the
            // base reward is scaled by loop.
            if (IsInterestingSpecialReward(evnt, cycle)) {
                var potential_reward = GetRepeatRewardOverride(cycle);
                return potential_reward.ReplacedByAltIfNeeded();
            }
            return GetScaledRewardAmount(Reward, cycle);
        }

        public bool IsInterestingSpecialReward(CollectionEvent evnt, int cycle) {
            // Requires a base reward, a repeatable event and an override for this loop. Then the
            // override qualifies if it is acceptable, was already sourced from this event, or its
            // alternative is not currency.
            var special_reward = GetRepeatRewardOverride(cycle);
            if (Reward == null || !evnt.IsRepeatable || special_reward == null) {
                return false;
            }

            var preferred_reward = special_reward.ReplacedByAltIfNeeded();
            return AltRewardHelper.RewardIsAcceptable(special_reward) || CosmeticItemSources.IsItemFromSource(special_reward.ItemReference,evnt.Reference) || !preferred_reward.IsCurrency;
        }

        public ItemAmountWithData GetRepeatRewardOverride(int cycle) {
            if (RepeatRewardOverrides == null) {
                return null;
            }
            // Matches the loop number exactly and takes the first match. Loops with no entry give
            // null.
            var repeat_override = Array.Find(RepeatRewardOverrides, r => r.Cycle == cycle);
            return repeat_override != null ? repeat_override.Reward : null;
        }
        
        private ItemAmountWithData GetScaledRewardAmount(ItemAmountWithData reward, int cycle)
        {
            // Tiers that do not allow scaling keep the same amount in every loop.
            if (!AllowRewardScaling)
            {
                return reward.ReplacedByAltIfNeeded();
            }
            var scaler = SettingsStore.GetFloat("repeatable_event_reward_scaler");
            // Passes the factor scaler^cycle for every item reference. Example: scaler 1.2 in loop
            // 2 gives 1.44.
            return reward.ReplacedByAltIfNeeded().WithScaledAmount((reference) => Mathf.Pow(scaler, cycle));
        }
    }

    /// <summary>
    /// Replacement reward for one tier in one specific loop of a repeatable event.
    /// </summary>
    public class  CollectionRewardTierRepeatOverride {
        [JsonAlias("cycle", false)]
        public readonly int Cycle;
        [JsonAlias("reward", false)]
        public readonly ItemAmountWithData Reward;

        public CollectionRewardTierRepeatOverride() {
        }
        
        public CollectionRewardTierRepeatOverride(int cycle, ItemAmountWithData reward)
        {
            Cycle = cycle;
            Reward = reward;
        }
    }

    /// <summary>
    /// Pairs a sprite name with a tint color. The color is a settable property that has its own
    /// JSON key.
    /// </summary>
    public class ColoredSprite
    {
        [JsonAlias("sprite", false)]
        public readonly string Sprite;

        public ColoredSprite()
        {
        }

        public ColoredSprite(Color color, string sprite)
        {
            Color = color;
            Sprite = sprite;
        }

        [JsonAlias("color", false)]
        public Color Color { get; set; }
    }
}
