using UnityEngine;

/// <summary>
/// This view tells the players to restart the game.
/// </summary>
public class ForceRestartView : MonoBehaviour {
	[SerializeField] private JButton restartButton;

	public void Start() {
		restartButton.SetAction(() => {
			// Restarts by going back to the Splash scene through the Loader transition.
			Millionaire.Instance.TransitionToScene("Splash", LevelManager.TransitionScene.Loader);
		});
	}
}
