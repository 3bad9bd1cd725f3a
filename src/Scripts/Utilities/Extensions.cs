using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;

// A queue of steps where each step ends by consuming (running) the next one.
public static class QueueExtensions
{
	public static void Consume(this Queue<UnityAction> queue)
	{
		if (queue.Count > 0) queue.Dequeue()();
	}

	public static void Consume<T>(this Queue<UnityAction<T>> queue, T arg = default(T))
	{
		if (queue.Count > 0) queue.Dequeue()(arg);
	}

	public static void Consume<T>(this Queue<Action<T>> queue, T arg = default(T))
	{
		if (queue.Count > 0) queue.Dequeue()(arg);
	}

	public static void Consume<T1, T2>(this Queue<Action<T1, T2>> queue, T1 arg1 = default(T1), T2 arg2 = default(T2))
	{
		if (queue.Count > 0) queue.Dequeue()(arg1, arg2);
	}

	public static void Consume<T1, T2, T3>(this Queue<Action<T1, T2, T3>> queue, T1 arg1 = default(T1), T2 arg2 = default(T2), T3 arg3 = default(T3))
	{
		if (queue.Count > 0) queue.Dequeue()(arg1, arg2, arg3);
	}

	// Runs all the steps left, in turn.
	public static void ConsumeFully(this Queue<UnityAction> queue)
	{
		while (queue.Count > 0) queue.Dequeue()();
	}

	// A step that runs action and goes straight on to the next step.
	public static void EnqueueImmediateConsuming(this Queue<UnityAction> queue, UnityAction action)
	{
		queue.Enqueue(() =>
		{
			action();
			queue.Consume();
		});
	}

	// (what the step was given goes on to the next step)
	public static void EnqueueImmediateConsuming<T>(this Queue<Action<T>> queue, UnityAction action)
	{
		queue.Enqueue(arg =>
		{
			action();
			queue.Consume(arg);
		});
	}

	// A step that waits delay seconds (on mono's clock) before the next step.
	public static void EnqueueDelay(this Queue<UnityAction> queue, MonoBehaviour mono, float delay)
	{
		queue.Enqueue(() => mono.Schedule(delay, () => queue.Consume()));
	}
}

public static class DictionaryExtensions
{
	public static void CreateOrAddToList<TKey, TValue>(this Dictionary<TKey, List<TValue>> dictionary, TKey key, TValue value)
	{
		List<TValue> list;
		if (!dictionary.TryGetValue(key, out list))
		{
			list = new List<TValue>();
			dictionary[key] = list;
		}
		list.Add(value);
	}

	public static void CreateOrAddToList<TKey, TValue>(this Dictionary<TKey, List<TValue>> dictionary, TKey key, List<TValue> values)
	{
		List<TValue> list;
		if (!dictionary.TryGetValue(key, out list))
		{
			list = new List<TValue>();
			dictionary[key] = list;
		}
		list.AddRange(values);
	}

	public static void CreateOrAddToCount<TKey>(this Dictionary<TKey, int> dictionary, TKey key, int amount)
	{
		int count;
		dictionary.TryGetValue(key, out count);
		dictionary[key] = count + amount;
	}

	public static void CreateOrAddToCount<TKey>(this Dictionary<TKey, float> dictionary, TKey key, float amount)
	{
		float count;
		dictionary.TryGetValue(key, out count);
		dictionary[key] = count + amount;
	}

	// The first key, or the default (null) when the dictionary is empty (its callers then find nothing under it).
	public static TKey FirstKey<TKey, TValue>(this Dictionary<TKey, TValue> dictionary)
	{
		foreach (var key in dictionary.Keys) return key;
		return default(TKey);
	}
}

public static class NumberExtensions
{
	public static TimeSpan TimeSpanFromMinutes(this int minutes)
	{
		return TimeSpan.FromMinutes(minutes);
	}

	// The nearest multiple of multiple.
	public static int RoundTo(this int value, int multiple)
	{
		return (int)Math.Round(value / (double)multiple, MidpointRounding.AwayFromZero) * multiple;
	}

	public static long RoundTo(this long value, long multiple)
	{
		return (long)Math.Round(value / (double)multiple, MidpointRounding.AwayFromZero) * multiple;
	}

	// value up to a multiple of interval.
	public static int Ceiling(this int value, int interval)
	{
		return (int)Math.Ceiling(value / (double)interval) * interval;
	}

	public static int Ceiling(this float value, int interval)
	{
		return (int)Math.Ceiling(value / interval) * interval;
	}

	// The nearest multiple of interval.
	public static TimeSpan Round(this TimeSpan time, TimeSpan interval)
	{
		return TimeSpan.FromTicks((long)Math.Round(time.Ticks / (double)interval.Ticks, MidpointRounding.AwayFromZero) * interval.Ticks);
	}

	// value down to a multiple of divisor.
	public static int RemoveRemainder(this int value, int divisor)
	{
		return value - value % divisor;
	}
}

public static class TypeExtensions
{
	// The fields of the type and of its base types (flags as for Type.GetFields).
	public static List<FieldInfo> GetAllFields(this Type type, BindingFlags flags)
	{
		var fields = new List<FieldInfo>();
		for (var t = type; t != null; t = t.BaseType)
		{
			fields.AddRange(t.GetFields(flags | BindingFlags.DeclaredOnly));
		}
		return fields;
	}
}
