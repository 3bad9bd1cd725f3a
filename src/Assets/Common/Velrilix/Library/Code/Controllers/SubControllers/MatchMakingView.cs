using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Utilities;

// The matchmaking screen before a PvP game: it looks for an opponent (the mode's opponent, dressed as a random player), shows them,
// and after a moment reports matchmaking complete (after the matchmaking tutorial, when one plays).
public class MatchMakingView : MonoBehaviour
{
	private const float SEARCH_TIME = 1.5f;
	private const float SHOW_OPPONENT_TIME = 1.5f;

	[SerializeField] private Text statusText;
	[SerializeField] private PrefabInstantiator opponentAvatarInstantiator;

	private Game.IMode mode;

	public void Initialize(Game.IMode gameMode)
	{
		mode = gameMode;
		gameObject.SetActive(false);
	}

	public void Show()
	{
		gameObject.SetActive(true);
		StartCoroutine(Matchmake());
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}

	private IEnumerator Matchmake()
	{
		statusText.text = string.Empty;
		yield return new WaitForSeconds(SEARCH_TIME);

		bool found = mode.OpponentData == null;
		if (!found)
		{
			mode.OpponentData.FetchRandomFacebookOpponentData(() => found = true);
		}
		while (!found)
		{
			yield return null;
		}

		if (mode.OpponentData != null)
		{
			statusText.text = mode.OpponentData.Name;
			mode.OpponentData.SetUpAvatarDisplay(opponentAvatarInstantiator.Instantiate<UserAvatarDisplay>(), true, true, true);
		}
		yield return new WaitForSeconds(SHOW_OPPONENT_TIME);

		if (FTUEManager.Trigger(Model.FTUE.Trigger.EnterMatchMaking))
		{
			FTUEManager.SetOnComplete(() => EventManager.Trigger(EventKeys.MatchmakingComplete));
		}
		else
		{
			EventManager.Trigger(EventKeys.MatchmakingComplete);
		}
	}
}
