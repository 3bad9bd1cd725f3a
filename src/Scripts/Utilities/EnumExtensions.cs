using System;
using System.Text.RegularExpressions;
using Model;

public static class EnumExtensions
{
	// The value as analytics name it: ShowReason.UpsellPrompt -> "upsell_prompt".
	public static string LoggingReference(this Enum value)
	{
		return value.ToString().Underscore();
	}

	// The value's name for players: the translation "<enum>.<value>" (e.g. "subject_type.sports_and_hobbies"),
	// else the name in words ("Sports And Hobbies").
	public static string DisplayString(this Enum value)
	{
		return UtilitiesConfig.Translate(TranslationKey(value), Words(value));
	}

	// The plural name of an item type ("<types>.<value>.plural"), else the name in words with an s.
	public static string DisplayStringPlural(this Item.Types type)
	{
		return UtilitiesConfig.Translate(TranslationKey(type) + ".plural", Words(type) + "s");
	}

	// Rarities in order, Common lowest.
	public static int SortingIndex(this Item.Rarities rarity)
	{
		return (int)rarity;
	}

	static string TranslationKey(Enum value)
	{
		return value.GetType().Name.Underscore() + "." + value.LoggingReference();
	}

	static string Words(Enum value)
	{
		return Regex.Replace(value.ToString(), "(?<=[a-z])(?=[A-Z])", " ");
	}
}
