using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

// General helpers: the shared random source, dates as stored in the player data, weighted choices,
// long interpolation and a few UI geometry helpers.
public static class Gilbert
{
	public static readonly System.Random Rand = new System.Random();

	public static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

	const string DATE_FORMAT = "yyyy-MM-dd HH:mm:ss";
	const string DATE_FORMAT_PRECISE = "yyyy-MM-dd HH:mm:ss.fff";

	// A date as text (to the second, or to the millisecond), without a zone: dates are kept in UTC.
	public static string StringFromDate(DateTime date, bool precise = false)
	{
		return date.ToString(precise ? DATE_FORMAT_PRECISE : DATE_FORMAT, CultureInfo.InvariantCulture);
	}

	// Reads a date written by StringFromDate or the reference data (ISO 8601 and the like) as UTC.
	public static DateTime UTCDateFromString(string date)
	{
		return DateTime.Parse(date, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);
	}

	public static DateTime DateTimeUtcFromSecondsSinceEpoch(long secondsSinceEpoch)
	{
		return Epoch.AddSeconds(secondsSinceEpoch);
	}

	public static TimeSpan TimeUntil(this DateTime date)
	{
		return date - SystemTime.Now;
	}

	public static bool IsInPast(this DateTime date)
	{
		return date < SystemTime.Now;
	}

	public static string GetMonthName(DateTime date)
	{
		try
		{
			return new CultureInfo(LocaleManager.LangKey).DateTimeFormat.GetMonthName(date.Month);
		}
		catch (CultureNotFoundException)
		{
			return CultureInfo.InvariantCulture.DateTimeFormat.GetMonthName(date.Month);
		}
	}

	public static List<T> ConcatLists<T>(params IEnumerable<T>[] lists)
	{
		var result = new List<T>();
		foreach (var list in lists) result.AddRange(list);
		return result;
	}

	// A key drawn at random, each with the chance of its weight among all.
	public static T ChooseByWeight<T>(this Dictionary<T, float> weights, System.Random rand = null)
	{
		float total = 0f;
		foreach (var weight in weights.Values) total += Math.Max(0f, weight);

		double roll = (rand ?? Rand).NextDouble() * total;
		T last = default(T);
		foreach (var entry in weights)
		{
			if (entry.Value <= 0f) continue;
			last = entry.Key;
			roll -= entry.Value;
			if (roll < 0) return entry.Key;
		}
		return last;
	}

	// How many of numRolls rolls succeed, each with the given chance.
	public static int WinningRolls(int numRolls, float odds)
	{
		int wins = 0;
		for (int i = 0; i < numRolls; i++)
		{
			if (Rand.NextDouble() < odds) wins++;
		}
		return wins;
	}

	public static int GetRandomSeed()
	{
		return Rand.Next();
	}

	public static long Next(this System.Random rand, long minValue, long maxValue)
	{
		return rand.NextInt64(minValue, maxValue);
	}

	public static long LerpLong(long from, long to, float t, bool clamp = false)
	{
		if (clamp) t = Mathf.Clamp01(t);
		return from + (long)Math.Round((to - from) * (double)t);
	}

	public static float InverseLerpLong(long from, long to, long value)
	{
		return from == to ? 0f : (float)((value - from) / (double)(to - from));
	}

	// Ceiling that ignores float error just above a whole number (e.g. 3.0000002 -> 3).
	public static int CorrectFloatingPointImprecisionCeil(float value, float epsilon = 0.0001f)
	{
		return (int)Math.Ceiling(value - epsilon);
	}

	public static bool ApproximatelyWithinRange(float a, float b, float range)
	{
		return Math.Abs(a - b) <= range;
	}

	public static Sprite SpriteFromTexture2D(this Texture2D texture)
	{
		return Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
	}

	// False for a missing picture and for the 8x8 placeholder a failed download gives.
	public static bool TextureIsValid(this Texture2D texture)
	{
		return texture != null && !(texture.width == 8 && texture.height == 8);
	}

	// The centre of target, as a local position beside mover (in mover's parent's space).
	public static Vector3 ConvertCenterOfRectToLocalPoint(RectTransform target, RectTransform mover)
	{
		Vector3 worldCenter = target.TransformPoint(target.rect.center);
		return mover.parent == null ? worldCenter : mover.parent.InverseTransformPoint(worldCenter);
	}

	// Cubic Bezier curve through p0 and p3, pulled by p1 and p2.
	public static Vector2 Calculate2DBezierPoint(float t, Vector2 p0, Vector2 p1, Vector2 p2, Vector2 p3)
	{
		float u = 1f - t;
		return u * u * u * p0 + 3f * u * u * t * p1 + 3f * u * t * t * p2 + t * t * t * p3;
	}

	// Uniform Catmull-Rom spline segment from p1 (t = 0) to p2 (t = 1), shaped by p0 before it and p3 after it.
	public static Vector2 CatMullRom2D(float t, Vector2 p0, Vector2 p1, Vector2 p2, Vector2 p3)
	{
		Vector2 tangent = Vector2.zero;
		return CatMullRom2D(t, p0, p1, p2, p3, ref tangent);
	}

	// The same, also giving the curve's direction (derivative) at t.
	public static Vector2 CatMullRom2D(float t, Vector2 p0, Vector2 p1, Vector2 p2, Vector2 p3, ref Vector2 tangent)
	{
		Vector2 a = 2f * p1;
		Vector2 b = p2 - p0;
		Vector2 c = 2f * p0 - 5f * p1 + 4f * p2 - p3;
		Vector2 d = -p0 + 3f * p1 - 3f * p2 + p3;
		tangent = 0.5f * (b + 2f * c * t + 3f * d * t * t);
		return 0.5f * (a + b * t + c * t * t + d * t * t * t);
	}

	public static bool IsOnline()
	{
		return Application.internetReachability != NetworkReachability.NotReachable;
	}
}
