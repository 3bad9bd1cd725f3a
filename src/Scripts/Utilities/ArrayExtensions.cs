/*
 * Extension methods that give arrays List-style calls, each handing straight to the matching
 * static Array method or to a new List copy.
 */
using System;
using System.Collections.Generic;

public static class ArrayExtensions
{
	public static List<T> AsList<T>(this T[] array)
	{
		return new List<T>(array);
	}

	public static bool Contains<T>(this T[] array, T value)
	{
		return Array.IndexOf(array, value) >= 0;
	}

	public static T Find<T>(this T[] array, Predicate<T> match)
	{
		return Array.Find(array, match);
	}

	public static T[] FindAll<T>(this T[] array, Predicate<T> match)
	{
		return Array.FindAll(array, match);
	}

	public static bool Exists<T>(this T[] array, Predicate<T> match)
	{
		return Array.Exists(array, match);
	}

	public static void ForEach<T>(this T[] array, Action<T> action)
	{
		Array.ForEach(array, action);
	}

	public static T[] GetRange<T>(this T[] array, int index, int count)
	{
		// Copies count elements from index into a new array, so index 2 and count 3 give elements
		// 2 to 4.
		var range = new T[count];
		Array.Copy(array, index, range, 0, count);
		return range;
	}
}
