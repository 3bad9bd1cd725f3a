/*
 * Runs the matchmaking screen. It shows the player, a team colour picked by the helper, the chosen
 * reward and a spinning empty avatar for the opponent. It asks RivalOpponentDataFactory for an
 * opponent using the bounty's target games, the user's level and league index. When the opponent
 * arrives, it reveals them 0.3 seconds later, pops the avatar and runs a countdown from a settings
 * value. It then queues RivalMatchmakingCompleted with the opponent and colour, which
 * RivalEventPanel uses to start the rivalry.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Utilities;

public class RivalEventPanelMatchmaking : MonoBehaviour
{
    /// <summary>
    /// Payload of the RivalMatchmakingCompleted broadcast.
    /// </summary>
    public struct MatchmakingResult
    {
        public readonly RivalOpponentData OpponentData;
        public readonly RivalEventHelper.TeamColor UserTeamColor;

        public MatchmakingResult(RivalOpponentData opponentData, RivalEventHelper.TeamColor userTeamColor)
        {
            OpponentData = opponentData;
            UserTeamColor = userTeamColor;
        }
    }

    [SerializeField]
    PrefabInstantiator  userAvatarContainer;
    [SerializeField]
    PrefabInstantiator  opponentAvatarContainer;
    [SerializeField]
    PrefabInstantiator  glovesIconContainer;
    [SerializeField]
    ItemAmountDisplay   rewardDisplay;
    [SerializeField]
    Text                opponentName;
    [SerializeField]
    Text                readyText;

    Model.FlashEvent    rivalEvent;
    RivalEventHelper.TeamColor      userTeamColor;
    /// <summary>
    /// Kept so that RevealOpponent can fill in the placeholder created by Initialize.
    /// </summary>
    UserAvatarDisplay   opponentAvatar;

    public void Initialize(Model.FlashEvent rivalEvent, RivalEventHelper.GeneratedBounty chosenBounty)
    {
        this.rivalEvent = rivalEvent;
	    // The colour is decided here and passed on in MatchmakingResult, so the later rivalry uses
	    // the same colour.
	    userTeamColor = RivalEventHelper.GetInstance(this.rivalEvent).GeneratePlayerTeamColor();

	    RivalEventViewUtilities.SetUpPlayerAvatar(userAvatarContainer);

	    var glovesIcon = glovesIconContainer.Instantiate<RivalEventGlovesIcon>();
	    glovesIcon.Initialize(userTeamColor);

	    rewardDisplay.Initialize(chosenBounty.Reward);

	    opponentAvatar = opponentAvatarContainer.Instantiate<UserAvatarDisplay>();
	    opponentAvatar.InitializeEmpty();
	    opponentAvatar.ToggleFrameSpin(true);
	    opponentAvatar.ToggleUsername(false);
	    opponentAvatar.EnableMissingAvatarIcon();

	    opponentName.text = TranslationStore.Get("pvp.opponent_search_desc");
	    
	    readyText.gameObject.SetActive(false);

	    FetchOpponentData(chosenBounty.TargetGames);
    }

	void FetchOpponentData(int targetGames)
	{
		var user = Millionaire.Instance.User;
	    // A user with no league tier yet is treated as index 0.
	    var userLeagueIndex = LeaguesHelper.MostRecentTier == null ? 0 : LeaguesHelper.MostRecentTier.Index;

		var dataFactory = new RivalOpponentDataFactory(rivalEvent, user.Level, userLeagueIndex);
		dataFactory.GetRivalEventOpponent(targetGames, OnOpponentReady);
	}

    void OnOpponentReady(RivalOpponentData opponentData)
    {
        // Short delay before the opponent is shown.
        this.Schedule(0.3f, () => RevealOpponent(opponentData));
    }

    void RevealOpponent(RivalOpponentData opponentData)
    {
        opponentData.SetUpAvatarDisplayLoadingIfNecessary(opponentAvatar);
        opponentAvatar.ToggleFrameSpin(false);

        // A null name is shown as empty text.
        opponentName.text = opponentData.Name ?? string.Empty;

        var matchmakingResult = new MatchmakingResult(opponentData, userTeamColor);
        PlayOpponentFoundAnimations(() =>
        {
            EventManager.Trigger(EventKeys.RivalMatchmakingCompleted, matchmakingResult, toQueue:true);
        });
    }

    void PlayOpponentFoundAnimations(UnityAction onComplete)
    {
        LeanTweenHelper.PopForAttention(opponentAvatar.gameObject);

        //countdown
        readyText.gameObject.SetActive(true);
        var matchReadyDelayTime = SettingsStore.GetFloat("pvp_opponent_search_finish_seconds");
        // The cast drops any fraction of the setting, so 2.9 counts down from 2.
        StartCoroutine(CountDown(TranslationStore.Get("pvp.match_ready_desc"), (int)matchReadyDelayTime, onComplete));
    }

    /// <summary>
    /// Example: time 3 shows 3, 2, 1 and 0, one second each, so onComplete runs after about four
    /// seconds. A negative time skips the loop and completes at once. message is formatted with the
    /// count as its argument.
    /// </summary>
    IEnumerator CountDown(string message, int time, UnityAction onComplete)
    {
        while (time >= 0) 
        {
            readyText.text = string.Format(message, time);
            yield return new WaitForSeconds(1);
            time--;
        }

        onComplete();
    }
}
