using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

// Timeouts by reference: a registered timeout calls its action after its time unless it is unregistered first.
// One instance lives across scenes (Initialize makes it).
public class TimeoutHelper : MonoBehaviour
{
	public static TimeoutHelper Instance { get; private set; }

	private readonly Dictionary<string, Coroutine> pending = new Dictionary<string, Coroutine>();

	public static void Initialize()
	{
		if (Instance) return;
		var holder = new GameObject("TimeoutHelper");
		DontDestroyOnLoad(holder);
		Instance = holder.AddComponent<TimeoutHelper>();
	}

	// Registers a timeout under a new reference, which is returned.
	public string RegisterTimeout(float seconds, UnityAction onTimeout)
	{
		string reference = Guid.NewGuid().ToString();
		RegisterTimeout(reference, seconds, onTimeout);
		return reference;
	}

	// Registers (or restarts) the timeout of that reference.
	public void RegisterTimeout(string reference, float seconds, UnityAction onTimeout)
	{
		UnregisterTimeout(reference);
		pending[reference] = StartCoroutine(RunTimeout(reference, seconds, onTimeout));
	}

	public void UnregisterTimeout(string reference)
	{
		Coroutine routine;
		if (pending.TryGetValue(reference, out routine))
		{
			pending.Remove(reference);
			StopCoroutine(routine);
		}
	}

	public bool TimeoutPending(string reference)
	{
		return pending.ContainsKey(reference);
	}

	private IEnumerator RunTimeout(string reference, float seconds, UnityAction onTimeout)
	{
		yield return new WaitForSeconds(seconds);
		pending.Remove(reference);
		onTimeout();
	}
}
