using System;
using System.Text.RegularExpressions;

// Names of players without a name: "Guest" and a number, in the player's language ("guest_name").
public static class GuestNameHelper
{
	const string GUEST_NAME_KEY = "guest_name";
	const string DEFAULT_FORMAT = "Guest {0}";

	// A guest name; the same id always gives the same number, no id gives a random one.
	public static string GetGuestName(string id = null)
	{
		int digitCount = Math.Max(1, SettingsStore.GetInt(Model.Settings.GUEST_USER_DIGIT_COUNT));
		int max = (int)Math.Min(int.MaxValue, Math.Pow(10, digitCount));
		int number = string.IsNullOrEmpty(id) ? Gilbert.Rand.Next(max) : (int)(StableHash(id) % (uint)max);
		return FormatName(number.ToString().PadLeft(digitCount, '0'));
	}

	// The stored guest name written in the current language (same number); other names stay as they are.
	public static string UpdateForLanguage(string name)
	{
		if (string.IsNullOrEmpty(name)) return name;
		Match number = Regex.Match(name, @"\d+$");
		return number.Success ? FormatName(number.Value) : name;
	}

	static string FormatName(string number)
	{
		return UtilitiesConfig.Translate(GUEST_NAME_KEY, DEFAULT_FORMAT, number);
	}

	static uint StableHash(string text)
	{
		uint hash = 2166136261;
		foreach (char c in text) hash = (hash ^ c) * 16777619;
		return hash;
	}
}
