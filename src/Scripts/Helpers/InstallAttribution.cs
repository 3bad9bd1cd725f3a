using com.adjust.sdk;

namespace Utilities
{
	/*
	 * Install attribution (Adjust): where the install came from, and the events and revenue that measure the
	 * campaigns, each under the event token that the Adjust dashboard gives it. Adjust's SDK here sends nothing:
	 * what would be tracked is written to the log.
	 */
	public static class InstallAttribution
	{
		private static string appToken;
		private static AdjustEnvironment environment;

		// The network and campaign of the install, once Adjust knows them.
		public static AdjustAttribution Attribution
		{
			get { return appToken == null ? null : Adjust.getAttribution(); }
		}

		public static void Setup(string adjustAppToken, AdjustEnvironment adjustEnvironment)
		{
			appToken = adjustAppToken ?? string.Empty;
			environment = adjustEnvironment;
		}

		public static void TrackEvent(string eventToken)
		{
			Track("event " + eventToken);
		}

		public static void TrackRevenue(double amount, string currency, string transactionId)
		{
			Track("revenue " + amount.ToString(System.Globalization.CultureInfo.InvariantCulture) + " " + currency + " " + transactionId);
		}

		private static void Track(string entry)
		{
			if (appToken != null)
			{
				UnityEngine.Debug.Log("Attribution (" + environment + "): " + entry);
			}
		}
	}
}
