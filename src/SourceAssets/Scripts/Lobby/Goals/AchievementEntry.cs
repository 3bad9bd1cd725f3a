/*
 * Shows one achievement as a goal entry and picks the tier to display from the player's
 * achievement store. That tier is the lowest one with an unclaimed reward if any exists, otherwise
 * the current tier. The built data goes to GoalEntryBase. The overrides here supply its completion
 * check, reward claim, seen-progress recording and the refresh of the completed-date section.
 */
using System;
using System.Collections.Generic;
using Model;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class AchievementEntry : GoalEntryBase
{
    [SerializeField] private List<GameObject> stars;
    [SerializeField] private GameObject completedArea;
    [SerializeField] private Text completedAreaDateText;

    public Achievement Achievement { get; private set; }

    public void Initialize(Achievement achievement)
    {
        Achievement = achievement;

        string reference = achievement.Reference;

        int? lowestClaimableTierIndex = PlayerAchievementStore.GetLowestClaimableRewardTierIndex(reference);
        int currentTierIndex = PlayerAchievementStore.GetCurTierIndex(reference);

        bool isClaimable = lowestClaimableTierIndex.HasValue;
        var isCompleted = GetCompleted();

        int tierIndex = isClaimable ? lowestClaimableTierIndex.Value : currentTierIndex;

        ItemAmountWithData reward = achievement.RewardsForTier(tierIndex).First();
        int maxProgress = achievement.ProgressRequiredForTier[tierIndex];
        // A claimable tier counts as fully progressed, so the bar shows max out of max rather than
        // the live progress.
        int curProgress = isClaimable ? maxProgress : PlayerAchievementStore.GetProgress(reference);

        var data = new Data(
            achievement.Name,
            achievement.GetFormattedDescription(tierIndex),
            reward,
            curProgress,
            maxProgress,
            PlayerAchievementStore.GetLastSeenProgress(reference),
            !isCompleted,
            !isCompleted && achievement.ShowProgressBar
        );

        Initialize(data);
        // Stars count reached tiers: tier index 2 shows 2 stars, or 3 once the achievement is
        // complete and claimed.
        SetStars(tierIndex + (isCompleted ? 1 : 0));
        UpdateState();
    }

    protected override bool GetCompleted()
    {
        return PlayerAchievementStore.IsCompleteAndClaimed(Achievement.Reference);
    }

    protected override bool GetRewardClaimable()
    {
        //Since we do not want to automatically claim rewards anymore, we want a button to show up that allows the player to click to claim the reward
        return PlayerAchievementStore.GetLowestClaimableRewardTierIndex(Achievement.Reference).HasValue && !PlayerAchievementStore.HasUnseenProgress(Achievement.Reference);
    }

    protected override void ClaimRewards(UnityAction onComplete)
    {
        if (!PlayerAchievementStore.GetLowestClaimableRewardTierIndex(Achievement.Reference).HasValue)
        {
            // With nothing to claim the callback still runs, so the caller's flow continues.
            onComplete.SafeInvoke();
            return;
        }

        // Claims and grants through the helper; the granted rewards are then passed with
        // onComplete to the obtain-rewards view.
        var grantedRewards = PlayerAchievementHelper.ClaimAndGrantNextClaimableRewards(Achievement.Reference);

        ShowObtainRewardsView(grantedRewards, onComplete);
    }

    protected override void RecordProgressSeen()
    {
        PlayerAchievementStore.RecordProgressSeen(Achievement.Reference);
    }

    protected override void OnUpdateState()
    {
        UpdateCompletedSection(GetCompleted(), PlayerAchievementStore.GetDateCompleted(Achievement.Reference));
    }

    private void SetStars(int numStars)
    {
        for (int i = 0; i < stars.Count; ++i)
        {
            stars[i].gameObject.SetActive(i < numStars);
        }
    }

    private void UpdateCompletedSection(bool completed, DateTime dateCompleted)
    {
        completedArea.SetActive(completed);

        if (!completed) { return; }

        // Uses the short date format of the current culture.
        completedAreaDateText.text = dateCompleted.ToShortDateString();
    }
}
