using System;
using System.Text;

public static class StringExtensions
{
	public static bool IsEmpty(this string text)
	{
		return string.IsNullOrEmpty(text);
	}

	// "SportsAndHobbies" -> "sports_and_hobbies"
	public static string Underscore(this string text)
	{
		var result = new StringBuilder();
		for (int i = 0; i < text.Length; i++)
		{
			char c = text[i];
			if (char.IsUpper(c) && i > 0 && text[i - 1] != '_' && (char.IsLower(text[i - 1]) || char.IsDigit(text[i - 1]) || (i + 1 < text.Length && char.IsLower(text[i + 1]))))
			{
				result.Append('_');
			}
			result.Append(char.ToLowerInvariant(c));
		}
		return result.ToString();
	}

	// The enum value named by text, in any case, with or without underscores ("best_value" -> BestValue).
	public static T ParseEnum<T>(this string text) where T : struct
	{
		return (T)Enum.Parse(typeof(T), text.Replace("_", string.Empty), true);
	}

	public static string EncodeToBase64(this string text)
	{
		return Convert.ToBase64String(Encoding.UTF8.GetBytes(text));
	}

	public static string DecodeFromBase64(this string base64)
	{
		return Encoding.UTF8.GetString(Convert.FromBase64String(base64));
	}

	public static bool StartsWithVowel(this string text)
	{
		return !string.IsNullOrEmpty(text) && "aeiouAEIOU".IndexOf(text[0]) >= 0;
	}

	// The game's translation of this key.
	public static string Get(this string translationKey)
	{
		return UtilitiesConfig.Translate(translationKey, translationKey);
	}

	// The value of a hexadecimal digit (other characters count as their code).
	public static int ToHexValue(this char c)
	{
		return Uri.IsHexDigit(c) ? Uri.FromHex(c) : c;
	}
}
