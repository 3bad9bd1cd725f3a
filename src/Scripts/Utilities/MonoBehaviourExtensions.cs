using System.Collections;
using UnityEngine;
using UnityEngine.Events;

// Timed callbacks that run on a behaviour's coroutines (so they stop with it).
public static class MonoBehaviourExtensions
{
	// Runs action after delay seconds; Deschedule with the returned coroutine cancels it.
	public static Coroutine Schedule(this MonoBehaviour mono, float delay, UnityAction action)
	{
		return mono.StartCoroutine(RunAfter(delay, action));
	}

	public static void Deschedule(this MonoBehaviour mono, Coroutine scheduled)
	{
		mono.StopCoroutine(scheduled);
	}

	// Runs action at the end of the frame, framesToSkip frames from now.
	public static Coroutine OnFrameEnd(this MonoBehaviour mono, UnityAction action, int framesToSkip = 0)
	{
		return mono.StartCoroutine(RunAtFrameEnd(action, framesToSkip));
	}

	static IEnumerator RunAfter(float delay, UnityAction action)
	{
		yield return new WaitForSeconds(delay);
		action();
	}

	static IEnumerator RunAtFrameEnd(UnityAction action, int framesToSkip)
	{
		for (int i = 0; i < framesToSkip; i++) yield return null;
		yield return new WaitForEndOfFrame();
		action();
	}
}
