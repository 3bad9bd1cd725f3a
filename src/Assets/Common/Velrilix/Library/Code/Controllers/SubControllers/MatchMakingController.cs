/*
 * Forwards setup and visibility to its matchmaking view, and switches the game top bar to the
 * matchmaking state on each Show.
 */
using UnityEngine;

public class MatchMakingController : MonoBehaviour, ISubViewController
{
	[SerializeField] MatchMakingView view;

	public void Initialize(Game.IMode gameMode)
	{
		view.Initialize(gameMode);
	}

	public string GetLoggingName()
	{
		return "matchmaking";
	}

	public void Show(object data = null)
	{
		view.Show();
		GameTopBarHelper.ConfigureTopBarForViewState(GameTopBarHelper.ViewState.MatchMaking);
	}

	public void Hide()
	{
		view.Hide();
	}
}
