/*
 * Drives the increase and decrease bet buttons for the focused stage. Initialize wires the buttons
 * once. UpdateForStage must run before any press, since ChangeBet uses the stage and callback it
 * stores.
 */
using Game;
using Model;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class StageViewBetButtons : MonoBehaviour
{
	[SerializeField]
	private BetButton increaseBetButton = null;
	[SerializeField]
	private BetButton decreaseBetButton = null;

	private StageViewStage stageInFocus = null;
	private UnityAction onBetChanged;

	private ItemAmount reward;

	public void Initialize()
	{
		increaseBetButton.SetAction(() => { ChangeBet(1); });
		decreaseBetButton.SetAction(() => { ChangeBet(-1); });
	}

	/// <summary>
	/// Returns whether the bet UI applies. For a non-collection stage it hides itself and leaves
	/// the previous focus and callback unchanged.
	/// </summary>
	public bool UpdateForStage(StageViewStage stage, int userLevel, UnityAction onBetChanged)
	{
		bool isCollectionStage = stage.StageModel.RelatedStageEvent is CollectionEvent;
		gameObject.SetActive(isCollectionStage);
		if (!isCollectionStage)
		{
			// Return here because we are hiding this betting UI and don't want to mess with any stored bet
			return false;
		}

		stageInFocus = stage;
		this.onBetChanged = onBetChanged;

		// A stage keeps its bet across focus changes; a stage without one starts at index 0.
		if (stage.Bet == null)
		{
			stage.Bet = new ThemedStageBet(0, StageStore.GetMaxUnlockedStage(userLevel));
		}

		UpdateBetButtons();

		return true;
	}

	private void UpdateBetButtons()
	{
		// The bet index stays within 0 to 2 because any button that would leave that range is
		// disabled.
		increaseBetButton.SetInteractable(stageInFocus.Bet.Index < 2);
		decreaseBetButton.SetInteractable(stageInFocus.Bet.Index > 0);
	}

	private void ChangeBet(int delta)
	{
		stageInFocus.Bet.Index += delta;
		UpdateBetButtons();
		onBetChanged.Invoke();
	}
}
