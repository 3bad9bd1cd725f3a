/*
 * Four extension overloads cover UnityAction and System.Action, each with no argument or one. A
 * null delegate is skipped instead of raising NullReferenceException.
 */
using System;
using UnityEngine.Events;

// Runs a callback that may be null.
public static class UnityActionExtensions
{
	public static void SafeInvoke(this UnityAction action)
	{
		if (action != null) action();
	}

	public static void SafeInvoke<T>(this UnityAction<T> action, T arg)
	{
		if (action != null) action(arg);
	}

	public static void SafeInvoke(this Action action)
	{
		if (action != null) action();
	}

	public static void SafeInvoke<T>(this Action<T> action, T arg)
	{
		if (action != null) action(arg);
	}
}
