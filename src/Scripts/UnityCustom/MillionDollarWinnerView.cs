/*
 * Shows a strip of million-dollar winners for one leaderboard that scrolls sideways on its own.
 * Initialize toggles visibility and, when the view is newly shown, listens for winner updates and
 * builds the list. StartScroll and EndScroll start and stop the movement that Update advances each
 * frame. The list holds the top entries, padded out, then an empty spacer item, then the first
 * screenful again, so the end of the strip shows the same entries as its start.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MillionDollarWinnerView : EventListeningBehaviour
{
    /// <summary>
    /// The number of items that fit in one screen width; that many leading entries are repeated
    /// after the spacer.
    /// </summary>
    private const int NumOnSingleScreen = 5;

    [SerializeField] private ScrollList scrollList;
    [SerializeField] private ScrollRect scrollRect;
    [SerializeField] private float scrollSpeed;

    private string leaderboardReference;
    private List<MillionDollarWinnerItem> winnerList;

    private bool isMoving;
    private bool isShowing;

    public void Initialize(string leaderboardRef, bool show)
    {
        // The list is rebuilt only on a change from hidden to shown. A second call with show true
        // keeps the existing list.
        var hasChanged = isShowing != show;
        isShowing = show;
        gameObject.SetActive(show);

        if (show == false || hasChanged == false) { return; }

        winnerList = new List<MillionDollarWinnerItem>();

        leaderboardReference = leaderboardRef;

        Listen(EventKeys.MillionDollarWinnersUpdated, OnDataUpdate);

        RefreshList();
    }

    public void StartScroll()
    {
        if (isShowing)
        {
            if (winnerList != null)
            {
                // Avatars load only when scrolling starts, not when the items are created.
                foreach (var item in winnerList)
                {
                    item.LoadAvatar();
                }
            }

            isMoving = true;
            gameObject.SetActive(true);
            ResetPosition();
        }
    }

    public void EndScroll()
    {
        if (isShowing)
        {
            isMoving = false;
            gameObject.SetActive(false);
        }
    }

    private void Start()
    {
        ResetPosition();
    }

    private void ResetPosition()
    {
        scrollRect.normalizedPosition = new Vector2(0, scrollRect.normalizedPosition.y);
    }

    private void Update()
    {
        if (isMoving)
        {
            // The position advances by scrollSpeed per second and wraps with % 1; e.g. at 0.98
            // with a step of 0.05 it becomes 0.03.
            scrollRect.normalizedPosition = new Vector2((scrollRect.normalizedPosition.x + scrollSpeed * Time.deltaTime) % 1f, scrollRect.normalizedPosition.y);
        }
    }

    private void OnDataUpdate()
    {
        // Rebuilds only while there are no items, so later updates do not reset a list that is
        // already on screen.
        if (winnerList.IsEmpty())
        {
            RefreshList();
        }
    }

    private void RefreshList()
    {
        var hasData = LeaderboardHelper.MillionDollarWinners != null
                   && LeaderboardHelper.MillionDollarWinners.ContainsKey(leaderboardReference)
                   && LeaderboardHelper.MillionDollarWinners[leaderboardReference].Leaderboard != null;

        if (hasData)
        {
            var leaderboard = LeaderboardHelper.MillionDollarWinners[leaderboardReference];
            var entityList = GetCurrentEntityList(leaderboard);
            if (entityList == null) { return; }

            scrollList.Clear();
            winnerList.Clear();

            // initialNum, read from settings, caps how many top entries are added, and FillWinners
            // pads up to that count by repeating the first entry; e.g. with 10 and only 3 entries,
            // 7 copies of entry 0 follow.
            var initialNum = SettingsStore.GetInt("million_dollar_winners_loaded");

            AddWinners(entityList, initialNum);
            FillWinners(entityList, initialNum);

            var item = scrollList.AddItem<MillionDollarWinnerItem>(null);
            item.Initialize(null);
            item.gameObject.name = "empty";

            // After the spacer, up to five leading entries are added again, then the list is
            // padded to initialNum + 6 items. With initialNum 10 and 3 entries: 10 + 1 spacer + 3
            // = 14, so 2 more copies of entry 0 are added.
            AddWinners(entityList, NumOnSingleScreen);
            FillWinners(entityList, initialNum + NumOnSingleScreen + 1);

            // winnerList mirrors every item in scrollList, including the spacer, whose data is
            // null.
            scrollList.Items.ForEach(i => winnerList.Add((MillionDollarWinnerItem)i));
        }
        else
        {
            // Without leaderboard data the view hides and is marked not showing, so StartScroll
            // and EndScroll do nothing. A later Initialize with show true counts as a change and
            // rebuilds.
            gameObject.SetActive(false);
            isShowing = false;
        }
    }

    private void AddWinners(List<LeaderboardManager.Entity> entityList, int count)
    {
        var addList = count < entityList.Count ? entityList.GetRange(0, count) : entityList;
        scrollList.AddItemsAndInit<MillionDollarWinnerItem, LeaderboardManager.Entity>(addList, (item, data, index) =>
        {
            item.Initialize(data);
        });
    }

    private void FillWinners(List<LeaderboardManager.Entity> entityList, int count)
    {
        var fillList = new List<LeaderboardManager.Entity>();
        // Padding counts from the total number of items already in the scroll list, and nothing is
        // added when entityList is empty.
        for (var i = scrollList.Items.Count; i < count && entityList.Count > 0; i++) fillList.Add(entityList[0]);
        scrollList.AddItemsAndInit<MillionDollarWinnerItem, LeaderboardManager.Entity>(fillList, (item, data, index) =>
        {
            item.Initialize(data);
        });
    }

    private List<LeaderboardManager.Entity> GetCurrentEntityList(LeaderboardManager.LeaderboardScores scores)
    {
        if (scores == null) { return null; }
        return scores.TopEntities;
    }
}
