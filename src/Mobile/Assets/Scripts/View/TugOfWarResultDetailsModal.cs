using Controller;
using Model;
using UnityEngine;
using UnityEngine.UI;
using Utilities;

/// <summary>
/// Modal to show event board for Tug-of-War events.
/// </summary>
public class TugOfWarResultDetailsModal : GenericModal
{
    [SerializeField]
    Image icon;

    [SerializeField]
    PrefabInstantiator userListInstantiator;

    TugOfWarUserList userList;

    /// <summary>
    /// Initializes this instance with the specified event and user data.
    /// </summary>
    /// <param name="data">The information about the event and user data.</param>
    /// <param name="closeAction">What should happen when window is closed.</param>
    public void Initialize(TugOfWarBoardInfo.RewardData data, UnityEngine.Events.UnityAction closeAction)
    {
        SetCloseAndBackButtonAction(() => Dismiss(closeAction));

        // The score is looked up by the event's own reference.
        var boardScore = data.Event.TugOfWarBoards.TeamBoardScore(data.Event.Reference);

        this.icon.SetSpriteHideIfNull(data.Event.Icon);
        // A new list is instantiated on each Initialize.
        this.userList = this.userListInstantiator.Instantiate<TugOfWarUserList>();
        // The list is capped at LeaderboardHelper.MaxEntries and must be initialized before scores
        // are applied.
        this.userList.Initialize(data.Event, LeaderboardHelper.MaxEntries);
        this.userList.UpdateScores(boardScore, data.Event.TugOfWarBoards.GetRewardTierData());
    }
}
