/*
 * Fills a tug-of-war leaderboard scroll list from team scores, shows the reward tiers just above
 * and below the player's own rank, and loads row avatars only as rows come near the visible area.
 * Initialize must run first: it stores the event, creates maxEntries + 1 rows and subscribes
 * OnVisibilityChanged to the list's visibility updates. UpdateScores then places one entity per
 * row, marks the player's row and refreshes the reward tier labels. OnVisibilityChanged keeps
 * lastLoadedAvatarIdx so each call loads avatars only for rows it has not already passed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TugOfWarUserList : MonoBehaviour {
    /// <summary>
    /// Number of rows past the last visible row whose avatars are loaded ahead of time.
    /// </summary>
    private const int AVATAR_LOADING_LEAD = 5;

    [SerializeField] private ScrollList scrollList;
    [SerializeField] private GameObject noDataMessage;
    [SerializeField] private Text nextRewardRankText;
    [SerializeField] private Text previousRewardRankText;
    [SerializeField] private ItemAmountDisplay nextRewardAmount;
    [SerializeField] private ItemAmountDisplay previousRewardAmount;

    private Model.CollectionEvent evnt;
    /// <summary>
    /// Row index of the player's own entity in the list, or -1 when there is none; Start reads it
    /// to scroll to that row.
    /// </summary>
    private int selfIndex;
    /// <summary>
    /// Rows below this index have already had LoadAvatar called, so each visibility update starts
    /// from here instead of reloading them.
    /// </summary>
    private int lastLoadedAvatarIdx;

    public LeaderboardManager.Entity SelfEntity { get; private set; }

    /// <summary>
    /// Gives -1 when there is no self entity; UpdateRewardTierInfo looks this rank up in the tier
    /// ranges.
    /// </summary>
    public int SelfRank => SelfEntity == null ? -1 : SelfEntity.Rank;


    public void Initialize(Model.CollectionEvent evnt, int maxEntries) {
        this.evnt = evnt;

        selfIndex = -1;
        scrollList.ClearEventHandlers();
        scrollList.OnVisibilityUpdated += OnVisibilityChanged;

        // The row beyond maxEntries is room for the player's own entity when it is appended after
        // the top entries.
        scrollList.AddItems<TugOfWarUserEntry>(maxEntries + 1, true).ForEach(item => item.Initialize());
    }

    public void UpdateScores(
            LeaderboardManager.LeaderboardScores teamScores,
            List<Model.TugOfWarBoardInfo.RewardTierData> rewardTierData
    ) {
        // A missing scores object or a missing top list both count as no data: the message shows,
        // the list hides, and SelfEntity is cleared so tier info is worked out from rank -1.
        var scoresNull = teamScores == null || teamScores.TopEntities == null;
        noDataMessage.SetActive(scoresNull);
        scrollList.gameObject.SetActive(!scoresNull);

        if (scoresNull) {
            SelfEntity = null;
            UpdateRewardTierInfo(rewardTierData);
            return;
        }

        SelfEntity = teamScores.SelfEntity;
        if (SelfEntity != null) {
            selfIndex = teamScores.TopEntities.FindIndex(entity => entity.EntityId == SelfEntity.EntityId);
            // When the player is not among the top entities, it is appended to the caller's list.
            // With 10 top entries, selfIndex becomes 10 and the list grows to 11, which fits the
            // extra row made in Initialize.
            if (selfIndex < 0) {
                selfIndex = teamScores.TopEntities.Count;
                teamScores.TopEntities.Add(SelfEntity);
            }
        } else {
            selfIndex = -1;
        }

        // The threshold is inclusive, so a percentage of exactly 0.5 counts as winning.
        var winningTeam = evnt.TugOfWarBoards.CurrentTeamPercentage(evnt) >= 0.5f;
        Sprite avatar = evnt.Icon;

        for (var i = 0; i < scrollList.ItemCount; i++) {
            var entry = scrollList.GetItemAtIndex<TugOfWarUserEntry>(i);
            // Rows past the end of the entity list are hidden. Entities past the last row are not
            // shown.
            if (teamScores.TopEntities.Count <= i) {
                entry.gameObject.SetActive(false);
            } else {
                entry.gameObject.SetActive(true);

                var entity = teamScores.TopEntities[i];
                var reward = evnt.TugOfWarBoards.TeamRewardForRank(entity.Rank);

                entry.UpdateDisplay(entity, selfIndex == i, winningTeam, reward, avatar);
            }
        }

        UpdateRewardTierInfo(rewardTierData);

        // Have to toggle it off and back on to get it to appear in the right place.
        scrollList.ScrollRect.gameObject.SetActive(false);
        scrollList.ScrollRect.gameObject.SetActive(true);

        scrollList.ForceVisibilityUpdate();
    }

    public void UpdateWinningTeam() {
        // Recomputes the same 0.5 threshold and updates only the winning flag on existing rows,
        // without refilling them.
        var winningTeam = evnt.TugOfWarBoards.CurrentTeamPercentage(evnt) >= 0.5f;
        scrollList.ForEach<TugOfWarUserEntry>(entry => entry.UpdateWinningTeam(winningTeam));
    }

    public void UpdateRewardTierInfo(List<Model.TugOfWarBoardInfo.RewardTierData> rewardTierData) {
        // This local selfIndex is a tier index and hides the row-index field. Tiers are read as
        // ordered so index - 1 is the next tier and index + 1 the previous one. For example, with
        // three tiers and the player in tier 1, "next" shows tier 0's MaxRank and "previous" shows
        // tier 2's MinRank. If no tier matches (-1), both are hidden.
        var selfIndex = rewardTierData.FindIndex(tier => tier.RankIsWithinRange(SelfRank));

        nextRewardAmount.gameObject.SetActive(selfIndex > 0);
        previousRewardAmount.gameObject.SetActive(selfIndex < rewardTierData.Count - 1 && selfIndex >= 0);

        // The activeSelf states just set act as the bounds checks, so the index - 1 and index + 1
        // reads stay inside the list.
        if (nextRewardAmount.gameObject.activeSelf) {
            var tier = rewardTierData[selfIndex - 1];
            nextRewardRankText.text = TranslationStore.Format("tug_of_war_next_reward", tier.MaxRank);
            nextRewardAmount.Initialize(tier.UserReward);
        }

        if (previousRewardAmount.gameObject.activeSelf) {
            var tier = rewardTierData[selfIndex + 1];
            previousRewardRankText.text = TranslationStore.Format("tug_of_war_prev_reward", tier.MinRank);
            previousRewardAmount.Initialize(tier.UserReward);
        }
    }

    /// <summary>
    /// Positions are rounded to one decimal and then truncated. For example, firstVisible 3.96
    /// gives row 4, and lastVisible 7.2 gives maxIdx = min(ItemCount - 1, 12). With
    /// lastLoadedAvatarIdx at 0, rows 4 through 11 load, because the upper bound is exclusive.
    /// </summary>
    private void OnVisibilityChanged(float firstVisible, float lastVisible) {
        var minVisible = Math.Round(firstVisible, 1);
        var maxVisible = Math.Round(lastVisible, 1);

        var minIdx = Math.Max(lastLoadedAvatarIdx, (int) minVisible);
        var maxIdx = Math.Min(scrollList.ItemCount - 1, (int) maxVisible + AVATAR_LOADING_LEAD);

        for (var i = minIdx; i < maxIdx; i++) {
            var entry = scrollList.GetItemAtIndex<TugOfWarUserEntry>(i);
            if (entry != null) {
                entry.LoadAvatar();
            }
        }

        // Clamped to 0 because maxIdx is -1 when the list has no items.
        lastLoadedAvatarIdx = Math.Max(0, maxIdx);
    }
    
    /// <summary>
    /// Unity calls Start only once, so this scroll happens only if selfIndex was already set before
    /// then. The first row needs no scroll.
    /// </summary>
    private void Start() {
        if (selfIndex > 0) {
            scrollList.ScrollToItemOnFrameEnd(selfIndex, 200);
        }
    }
}
