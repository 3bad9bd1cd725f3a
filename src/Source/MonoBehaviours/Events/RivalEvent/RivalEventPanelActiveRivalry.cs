/*
 * Shows a running rivalry between the player and an opponent. It displays both avatars, team
 * gloves, the bounty reward, both scores as soft_currency amounts and a countdown to the rivalry's
 * end. The clock calls GetTimeRemaining on each tick. When time is up it raises RivalMatchupTimeUp
 * and stops. While the view is visible it refreshes the rivalry from RivalEventHelper on every
 * fifth whole second.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Utilities;

public class RivalEventPanelActiveRivalry : MonoBehaviour
{
    /// <summary>
    /// How often, in whole seconds of remaining time, the opponent score is re-read.
    /// </summary>
    const int               POLL_SCORE_INTERVAL_SECONDS = 5;
    [SerializeField]
    PrefabInstantiator      userAvatarContainer;
    [SerializeField]
    PrefabInstantiator      opponentAvatarContainer;
    [SerializeField]
    PrefabInstantiator      glovesIconContainer;
    [SerializeField]
    ItemAmountDisplay       rewardDisplay;
    [SerializeField]
    ItemAmountDisplay       userScore;
    [SerializeField]
    ItemAmountDisplay       opponentScore;
    [SerializeField]
    View.SimpleClock        timeRemainingClock;
    [SerializeField]
    Text                    opponentName;

    Model.FlashEvent        rivalEvent;
    ActiveRivalry           activeRivalry;

    public void Initialize(Model.FlashEvent rivalEvent,
                           ActiveRivalry activeRivalry)
    {
        this.rivalEvent = rivalEvent;
        this.activeRivalry = activeRivalry;

        RivalEventViewUtilities.SetUpPlayerAvatar(userAvatarContainer);
        RivalEventViewUtilities.SetUpOpponentAvatar(opponentAvatarContainer, opponentName, activeRivalry);
        
	    var glovesIcon = glovesIconContainer.Instantiate<RivalEventGlovesIcon>();
	    glovesIcon.Initialize(activeRivalry.TeamColor, activeRivalry.PlayerScore, activeRivalry.RivalOpponentData.CurrentScore);

        rewardDisplay.Initialize(activeRivalry.GeneratedBounty.Reward);
	    // Scores are cast to int for display as soft_currency amounts.
	    userScore.Initialize(new Model.ItemAmount("soft_currency", (int)activeRivalry.PlayerScore));
	    opponentScore.Initialize(new Model.ItemAmount("soft_currency", (int)activeRivalry.RivalOpponentData.CurrentScore));

	    timeRemainingClock.Initialize(GetTimeRemaining, playCaching:false);
	    timeRemainingClock.StartTicking();
	}

	/// <summary>
	/// Example: with 42.7 s left, floor gives 42 and 42 % 5 = 2, so there is no poll. With 40.2 s
	/// left, floor gives 40 and 40 % 5 = 0, so it polls.
	/// </summary>
	TimeSpan GetTimeRemaining()
	{
        var timeLeft = activeRivalry.EndTime.TimeUntil();
        if (timeLeft <= TimeSpan.Zero)
        {
            EventManager.Trigger(EventKeys.RivalMatchupTimeUp, true);
	        timeRemainingClock.StopTicking();
        } 
        else if (gameObject.activeInHierarchy && (int)Math.Floor(timeLeft.TotalSeconds) % POLL_SCORE_INTERVAL_SECONDS == 0)
        {
            PollForNewRivalScore();
        }
        return timeLeft;
    }

    /// <summary>
    /// Replaces the cached rivalry with the helper's current one, which also refreshes EndTime.
    /// Only the opponent score display is updated, and only when that score changed.
    /// </summary>
    void PollForNewRivalScore()
    {
        var cachedScore = activeRivalry.RivalOpponentData.CurrentScore;
        activeRivalry = RivalEventHelper.GetInstance(rivalEvent).GetActiveRivalry();
        var newScore = activeRivalry.RivalOpponentData.CurrentScore;
        if (cachedScore == newScore)
        {
            return;
        }
        opponentScore.UpdateAmount(newScore);
    }
}
