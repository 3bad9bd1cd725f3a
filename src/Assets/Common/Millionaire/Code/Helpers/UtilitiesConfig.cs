using System;

// What the shared helpers need from the game: the Facebook settings and the game's translations.
// The game makes one (MillionaireUtilitiesConfig) at start; the latest made is Instance.
public class UtilitiesConfig
{
	public static UtilitiesConfig Instance { get; private set; }

	public readonly int FacebookAvatarPixelSize;
	public readonly string FacebookAppToken;

	readonly Func<string, object[], string> translate;

	public UtilitiesConfig(int facebookAvatarPixelSize, string facebookAppToken, Func<string, object[], string> translate)
	{
		FacebookAvatarPixelSize = facebookAvatarPixelSize;
		FacebookAppToken = facebookAppToken;
		this.translate = translate;
		Instance = this;
	}

	// The game's text for key, formatted with data (if any); fallback, formatted the same, where the game has none.
	public static string Translate(string key, string fallback, params object[] data)
	{
		bool noData = data == null || data.Length == 0;
		if (Instance != null && TranslationStore.Get(key) != null)
		{
			return Instance.translate(key, noData ? null : data);
		}
		return noData ? fallback : string.Format(fallback, data);
	}
}
