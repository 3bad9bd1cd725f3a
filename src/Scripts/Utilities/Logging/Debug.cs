using UnityEngine;

namespace Utilities
{
	// The switches of the debugging log categories, kept in PlayerPrefs as "log_<category>" = 1.
	public static class Debug
	{
		public static bool IsEnabled(string logType)
		{
			return PlayerPrefs.GetInt("log_" + logType.ToLower(), 0) == 1;
		}
	}
}
