using UnityEngine;

// The game's sounds and music. There is no sound device here: it keeps the player's sound and music
// switches (in PlayerPrefs) and plays nothing.
public static class SoundManager
{
	const string SOUND_KEY = "sound_enabled";
	const string MUSIC_KEY = "music_enabled";

	public static bool SoundEnabled
	{
		get { return PlayerPrefs.GetInt(SOUND_KEY, 1) == 1; }
		set { PlayerPrefs.SetInt(SOUND_KEY, value ? 1 : 0); }
	}

	public static bool MusicEnabled
	{
		get { return PlayerPrefs.GetInt(MUSIC_KEY, 1) == 1; }
		set { PlayerPrefs.SetInt(MUSIC_KEY, value ? 1 : 0); }
	}

	public static void PlaySound(string soundName, float volume = 1f, float pitch = 1f)
	{
	}

	public static void SetMusic(string musicName)
	{
	}
}
