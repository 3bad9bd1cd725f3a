using System;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Subclasses are distinguished by Type and share the ISubViewController show, hide and logging
/// contract. OnFirstShown runs once per game, then one of the two after-question hooks runs per
/// answer.
/// </summary>
public abstract class ProgressController : EventListeningBehaviour, ISubViewController
{
	public abstract Game.ProgressControllerType Type { get; }

	public abstract void Initialize(Game.Logic logic, Game.IMode mode, Model.PowerUpTracker powerUpTracker);

	public abstract void Show(object data = null);

	public abstract void Hide();

	public abstract string GetLoggingName();

	/// <summary>
	/// Will call when the ProgressController is shown for the first time on a game.
	/// </summary>
	public abstract void OnFirstShown();

	/// <summary>
	/// Will be called every time a new question has been submitted IF the user is not gameover.
	/// </summary>
	public abstract void OnShownAfterQuestion();

	/// <summary>
	/// Will be called every time a question has been answered INCORRECTLY (i.e. a gameover) BEFORE the gameover text is shown.
	/// </summary>
	public abstract void OnShownAfterQuestionBeforeGameOver();

	/// <summary>
	/// Logic that will be executed if a powerup is used while the user is within the ProgressController.
	/// </summary>
	public abstract void HandlePowerupUsageRequest(Model.PowerUp powerUp, Game.Logic logic);
}
