/*
 * Runs queued steps one at a time. Each step gets a resume callback, and the next step starts only
 * when that callback is called, so asynchronous work such as delays can be chained. Pause takes
 * effect between steps, and Unpause restarts a step that was reached while paused.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class ActionQueue
{
	readonly Queue<UnityAction<UnityAction>> queue;
	bool paused;
	bool continueOnUnpause;

	public ActionQueue ()
	{
		queue = new Queue<UnityAction<UnityAction>> ();
	}

	public bool InProgress { get; private set; }

	public bool IsEmpty { get { return queue.IsEmpty (); } }

	public void Start ()
	{
		if (InProgress) return;

		Continue ();
	}

	public void Pause ()
	{
		paused = true;
	}

	public void Unpause ()
	{
		paused = false;
		if (continueOnUnpause) {
			continueOnUnpause = false;
			Continue ();
		}
	}

	// Make sure resume is eventually called, or the queue will hang.
	public void Enqueue (UnityAction<UnityAction> action, System.Func<bool> conditional = null)
	{
		// The condition is checked when the step's turn comes, not when it is enqueued. A false
		// result skips the step by resuming at once.
		queue.Enqueue (resume => {
			if (conditional == null || conditional.Invoke ()) {
				action (resume);
			} else {
				resume ();
			}
		});
	}

	public void EnqueueImmediateConsuming (UnityAction action, System.Func<bool> conditional = null)
	{
		Enqueue (resume => {
			action ();
			resume ();
		}, conditional);
	}

	public void EnqueueDelay (MonoBehaviour mono, float delay, System.Func<bool> conditional = null)
	{
		Enqueue (resume => mono.Schedule (delay, resume), conditional);
	}

	void Continue ()
	{
		InProgress = true;
		// Pause does not interrupt a running step. It is noticed here when that step resumes, and
		// the chain then waits for Unpause.
		if (paused) {
			continueOnUnpause = true;
			return;
		}
		if (queue.IsEmpty ()) {
			InProgress = false;
		}
		queue.Consume (Continue);
	}
}
