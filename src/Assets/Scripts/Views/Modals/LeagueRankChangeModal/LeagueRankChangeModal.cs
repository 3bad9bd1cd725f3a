/*
 * Shows the player's league leaderboard and animates their move from the previous rank to the new
 * one. Initialize builds the entry list with league dividers and records where the player's old
 * and new entries sit. StartRankChangeAnimation then tweens the rank number, animates the list
 * reorder between those two positions, and dismisses after a fixed pause. A non-final result hides
 * the close button and shows a season countdown, while a final result shows the results title and
 * allows dismissal immediately.
 */
using System;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

using Model;

using View;

public class LeagueRankChangeModal : GenericModal
{
  private const float ANIM_DELAY = 1f;
  private const float DELAY_AFTER_ANIM = 2.5f;
  private const int TOP_ENTRY_BREAK_INDEX = 5;

  [SerializeField] private Image leagueIcon;
  [SerializeField] private Text title;
  [SerializeField] private ScrollList scrollList;
  [SerializeField] private SpriteDictionary leagueIcons;
  [SerializeField] private SimpleClock timer;
  [SerializeField] private GameObject timerSection;
  [SerializeField] private JButton closeButton;

  private int prevRank;
  private int newRank;
  private int startIndex;
  private int endIndex;

  /// <summary>
  /// Stays visible when another modal opens above it.
  /// </summary>
  public override bool HideWhenOtherModalShowsOnTop { get { return false; } }

  public void Initialize(LeaguesHelper.LeagueDisplayData data, bool finalResult, UnityAction closeAction)
  {
    SetCloseAndBackButtonAction(() => Dismiss(closeAction));
    Dismissability = ModalDismissability.NotDismissable;

    leagueIcon.sprite = data.LeagueTier.Icon(leagueIcons);
    title.text = finalResult
      ? TranslationStore.Format("league_rank_change_modal.results_title", data.LeagueTier.Name)
      : data.LeagueTier.Name;

    prevRank = (int)data.RankChangeData.PrevRank;
    newRank = (int)data.RankChangeData.NewRank;

    var allEntries = data.Entries.Map(entry => LeaderboardEntry.Data.FromLeagueDisplayEntry(entry));

    // Ranks are 1-based and clamped into the list, so a rank of 0 maps to the first entry and a
    // rank beyond the list maps to the last.
    var prevRankEntry = allEntries[Mathf.Clamp(prevRank - 1, 0, allEntries.Count - 1)];
    var newRankEntry = allEntries[Mathf.Clamp(newRank - 1, 0, allEntries.Count - 1)];

    allEntries = allEntries.InsertMany(LeaguesHelper.GetLeagueDividersByInsertionIndex(data));

    // Entries are located again after dividers are inserted, because insertion shifts their
    // positions.
    startIndex = allEntries.IndexOf(prevRankEntry);
    endIndex = allEntries.IndexOf(newRankEntry);

    if (finalResult)
    {
      timerSection.gameObject.SetActive(false);
      Dismissability = ModalDismissability.Dismissable;
    }
    else
    {
      closeButton.gameObject.SetActive(false);
      
      // The countdown never goes negative, showing zero once the season end time has passed, and
      // it stops ticking once this component is no longer active and enabled.
      timer.Initialize(() => data.SeasonEndTime > DateTime.Now ? data.SeasonEndTime - DateTime.Now : TimeSpan.Zero,
        () => !isActiveAndEnabled);
      timer.StartTicking();
    }

    scrollList.AddItemsAndInit<LeaderboardEntry, LeaderboardEntry.Data>(allEntries, (item, itemData, i) =>
    {
      item.Initialize();
      item.Refresh(itemData, LeaderboardView.LeaderboardType.League);
    });
  }

  public void StartRankChangeAnimation(UnityAction onComplete)
  {
    // An unranked previous rank below 1 is treated as 100 for the animation.
    if (prevRank < 1)
      prevRank = 100;

    var rankChange = Mathf.Abs(newRank - prevRank);

    // Takes 0.1 seconds per place moved, kept between 1 and 2 seconds. For example, from 10 to 4
    // gives 0.6, raised to 1, and from 30 to 15 gives 1.5.
    float animationDuration = Mathf.Clamp(rankChange * 0.1f, 1f, 2f);

    // After reordering, the player's entry sits at endIndex. It is reset to show the old rank and
    // then counts to the new one.
    var prevRankEntry = scrollList.GetItemAtIndex<LeaderboardEntry>(endIndex);
    prevRankEntry.SetRank(prevRank);
    prevRankEntry.TweenRank(prevRank, newRank, animationDuration, ANIM_DELAY);

    this.Schedule(0.1f, () => scrollList.AnimateOrderChange(startIndex, endIndex, 200, ANIM_DELAY, animationDuration));

    // The total time is the start delay, the animation and a pause. With a 1.5-second animation,
    // the modal becomes dismissable and closes after 1 + 1.5 + 2.5 = 5 seconds.
    this.Schedule(ANIM_DELAY + animationDuration + DELAY_AFTER_ANIM, () =>
    {
      Dismissability = ModalDismissability.Dismissable;
      Dismiss(onComplete);
    });
  }

  public void ScrollToPlayer()
  {
    scrollList.ScrollToItemOnFrameEnd(endIndex, 200);
  }
}
