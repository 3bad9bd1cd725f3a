// The game's debugging logs, by category. A category shows only while it is switched on
// (console: LogEnable / LogDisable / LogEnableAll / LogDisableAll).
public static class Log
{
	// The categories the game logs under.
	public static readonly string[] LogTypes = { "json", "FTUE", "LTOEndOfferException", "OfferCriteria" };

	// For the console's autocompletion of LogEnable / LogDisable.
	public static string[] AllLogTypes()
	{
		return LogTypes;
	}

	// A handled exception: the game goes on, the category's log tells what happened.
	public static void Exception(string logType, string message)
	{
		if (Utilities.Debug.IsEnabled(logType))
		{
			UnityEngine.Debug.LogError("[" + logType + "] " + message);
		}
	}
}
