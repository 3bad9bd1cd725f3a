/*
 * Extension helpers over sequences and lists. Most return a new list or a value and leave the
 * input untouched, while PopFirst, RemoveLast and Shuffle change the list they are called on.
 * Random picks use Gilbert.Rand unless Shuffle is given its own source.
 */
using System;
using System.Collections.Generic;
using System.Linq;

// List helpers. Those that share a name with System.Linq take a List/IList, so that where a file also
// imports System.Linq these are the closer match and nothing is ambiguous.
public static class ListExtensions
{
	public static bool IsEmpty<T>(this IEnumerable<T> source)
	{
		// A null source counts as empty, so IsNotEmpty gives false for null rather than throwing.
		return source == null || !source.Any();
	}

	public static bool IsNotEmpty<T>(this IEnumerable<T> source)
	{
		return !source.IsEmpty();
	}

	public static List<T> AsList<T>(this IEnumerable<T> source)
	{
		// Always a new list, even when source already is one, so changes to the result don't reach
		// the source.
		return new List<T>(source);
	}

	public static List<TResult> Map<T, TResult>(this IEnumerable<T> source, Func<T, TResult> selector)
	{
		var result = new List<TResult>();
		foreach (var item in source) result.Add(selector(item));
		return result;
	}

	public static List<T> Filter<T>(this IEnumerable<T> source, Func<T, bool> predicate)
	{
		var result = new List<T>();
		foreach (var item in source)
		{
			if (predicate(item)) result.Add(item);
		}
		return result;
	}

	public static int CountWhere<T>(this IEnumerable<T> source, Func<T, bool> predicate)
	{
		int count = 0;
		foreach (var item in source)
		{
			if (predicate(item)) count++;
		}
		return count;
	}

	public static bool Contains<T>(this IEnumerable<T> source, Func<T, bool> predicate)
	{
		foreach (var item in source)
		{
			if (predicate(item)) return true;
		}
		return false;
	}

	// Folds the items from the first one; an empty list gives default(T).
	public static T Reduce<T>(this IEnumerable<T> source, Func<T, T, T> combine)
	{
		// The first item seeds the fold, and combine is never called for it: [2, 3, 4] with
		// addition gives (2 + 3) + 4 = 9, and a single item comes back as it is.
		bool first = true;
		T result = default(T);
		foreach (var item in source)
		{
			result = first ? item : combine(result, item);
			first = false;
		}
		return result;
	}

	public static TResult Reduce<T, TResult>(this IEnumerable<T> source, Func<TResult, T, TResult> combine, TResult seed)
	{
		TResult result = seed;
		foreach (var item in source) result = combine(result, item);
		return result;
	}

	public static List<T> Flatten<T>(this List<List<T>> lists)
	{
		var result = new List<T>();
		foreach (var list in lists) result.AddRange(list);
		return result;
	}

	public static List<T> FlattenRemovingDupes<T>(this List<List<T>> lists)
	{
		return lists.Flatten().DistinctPreservingOrder();
	}

	// The items without repeats, each where it first appears.
	public static List<T> DistinctPreservingOrder<T>(this List<T> list)
	{
		var seen = new HashSet<T>();
		// HashSet.Add is false for an item already seen, so FindAll keeps only first appearances:
		// [3, 1, 3, 2, 1] gives [3, 1, 2].
		return list.FindAll(item => seen.Add(item));
	}

	public static bool AnyTrue(this List<bool> list)
	{
		return list.Contains(true);
	}

	public static bool IsSubsetOf<T>(this IEnumerable<T> source, IEnumerable<T> other)
	{
		// Set comparison, so repeats don't count: [1, 1] is a subset of [1].
		return new HashSet<T>(other).IsSupersetOf(source);
	}

	public static bool HasSameElementsAs<T>(this List<T> list, List<T> other)
	{
		// Equal counts plus mutual containment; how often each item occurs is not compared, so [1,
		// 1, 2] and [1, 2, 2] give true.
		return other != null && list.Count == other.Count && list.All(other.Contains) && other.All(list.Contains);
	}

	public static List<T> Safe<T>(this List<T> list)
	{
		return list ?? new List<T>();
	}

	public static T First<T>(this IList<T> list)
	{
		// Gives default(T) on an empty list, while Last below indexes directly and throws
		// ArgumentOutOfRangeException.
		return list.Count > 0 ? list[0] : default(T);
	}

	public static T Last<T>(this IList<T> list)
	{
		return list[list.Count - 1];
	}

	public static T PopFirst<T>(this List<T> list)
	{
		// Throws on an empty list; RemoveAt(0) shifts every remaining item down one place.
		T item = list[0];
		list.RemoveAt(0);
		return item;
	}

	public static T RemoveLast<T>(this List<T> list)
	{
		T item = list[list.Count - 1];
		list.RemoveAt(list.Count - 1);
		return item;
	}

	// Items start to end, both included.
	public static List<T> SliceInclusive<T>(this List<T> list, int start, int end)
	{
		// Start 2 and end 4 give three items; GetRange throws when the span runs past the list.
		return list.GetRange(start, end - start + 1);
	}

	// A copy with the lists of itemsByIndex inserted, each before the item that had that index (or at the end).
	public static List<T> InsertMany<T>(this List<T> list, Dictionary<int, List<T>> itemsByIndex)
	{
		var result = new List<T>();
		for (int i = 0; i < list.Count; i++)
		{
			List<T> inserted;
			if (itemsByIndex.TryGetValue(i, out inserted)) result.AddRange(inserted);
			result.Add(list[i]);
		}
		// Keys past the end or below zero are appended after all items, in key order: [a, b] with
		// {0: [x], 5: [y], -1: [z]} gives [x, a, b, z, y].
		foreach (var index in itemsByIndex.Keys.Where(index => index >= list.Count || index < 0).OrderBy(index => index))
		{
			result.AddRange(itemsByIndex[index]);
		}
		return result;
	}

	// A sorted copy (by the comparer, else by the items' own order); equal items keep their order.
	public static List<T> Sorted<T>(this List<T> list, IComparer<T> comparer = null)
	{
		// OrderBy is a stable sort, which is what keeps equal items in their order.
		return list.OrderBy(item => item, comparer ?? Comparer<T>.Default).ToList();
	}

	public static List<T> OrderedBy<T, TKey>(this List<T> list, Func<T, TKey> key)
	{
		return list.OrderBy(key).ToList();
	}

	public static List<T> DistinctBy<T, TKey>(this List<T> list, Func<T, TKey> key)
	{
		var seen = new HashSet<TKey>();
		// Keeps the first item for each key and drops later items whose key was already seen.
		return list.FindAll(item => seen.Add(key(item)));
	}

	public static Dictionary<TKey, TValue> ToDictionary<T, TKey, TValue>(this List<T> list, Func<T, TKey> key, Func<T, TValue> value)
	{
		var result = new Dictionary<TKey, TValue>();
		foreach (var item in list) result.Add(key(item), value(item));
		return result;
	}

	public static bool All<T>(this List<T> list, Func<T, bool> predicate)
	{
		return list.TrueForAll(item => predicate(item));
	}

	// The largest (smallest) selected value; defaultValue for an empty list.
	public static int Max<T>(this IList<T> list, Func<T, int> selector, int defaultValue = 0)
	{
		return list.Count == 0 ? defaultValue : Enumerable.Max(list, selector);
	}

	public static int Min<T>(this IList<T> list, Func<T, int> selector, int defaultValue = 0)
	{
		return list.Count == 0 ? defaultValue : Enumerable.Min(list, selector);
	}

	public static int Sum<T>(this List<T> list, Func<T, int> selector)
	{
		return Enumerable.Sum(list, selector);
	}

	public static int Sum(this List<int> list)
	{
		return Enumerable.Sum(list);
	}

	public static float Sum(this List<float> list)
	{
		return Enumerable.Sum(list);
	}

	// The item whose key is the largest (smallest).
	public static T MaxItem<T, TKey>(this List<T> list, Func<T, TKey> key) where TKey : IComparable<TKey>
	{
		// Aggregate throws InvalidOperationException on an empty list; the strict comparison keeps
		// the earlier item on ties.
		return list.Aggregate((best, item) => key(item).CompareTo(key(best)) > 0 ? item : best);
	}

	public static T MinItem<T, TKey>(this List<T> list, Func<T, TKey> key) where TKey : IComparable<TKey>
	{
		return list.Aggregate((best, item) => key(item).CompareTo(key(best)) < 0 ? item : best);
	}

	public static int MaxElementIdx<T>(this IList<T> list) where T : IComparable<T>
	{
		// Ties keep the first index, and an empty list gives 0, the same as a list whose first
		// item is largest.
		int maxIndex = 0;
		for (int i = 1; i < list.Count; i++)
		{
			if (list[i].CompareTo(list[maxIndex]) > 0) maxIndex = i;
		}
		return maxIndex;
	}

	public static T PickOne<T>(this List<T> list)
	{
		// Throws on an empty list: Next(0) gives 0 and index 0 is out of range.
		return list[Gilbert.Rand.Next(list.Count)];
	}

	// count different items, picked at random.
	public static List<T> Pick<T>(this List<T> list, int count)
	{
		var pool = new List<T>(list);
		pool.Shuffle();
		return pool.GetRange(0, Math.Min(count, pool.Count));
	}

	public static void Shuffle<T>(this List<T> list, Random rand = null)
	{
		rand = rand ?? Gilbert.Rand;
		for (int i = list.Count - 1; i > 0; i--)
		{
			// j is drawn from 0 to i inclusive as positions are filled from the end, a
			// Fisher–Yates shuffle.
			int j = rand.Next(i + 1);
			T item = list[i];
			list[i] = list[j];
			list[j] = item;
		}
	}

	// 0, 1, ..., count - 1
	public static List<int> IndexList(int count)
	{
		return Enumerable.Range(0, count).ToList();
	}
}
