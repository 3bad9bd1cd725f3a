// Stand-in for Firebase.Analytics (FirebaseAnalytics and Parameter; Firebase SDK for Unity, not available here): nothing is sent
// anywhere; each logged event and the user id are kept, in call order, in FirebaseAnalytics.Calls.
using System.Collections.Generic;
using System.Linq;

namespace Firebase.Analytics
{
	public class Parameter
	{
		readonly string name;
		readonly object value;

		/// <summary>
		/// Only string and long values can be built here; Firebase's Parameter also has a double
		/// constructor.
		/// </summary>
		public Parameter(string parameterName, string parameterValue)
		{
			name = parameterName;
			value = parameterValue;
		}

		public Parameter(string parameterName, long parameterValue)
		{
			name = parameterName;
			value = parameterValue;
		}

		public override string ToString()
		{
			return name + "=" + value;
		}
	}

	public static class FirebaseAnalytics
	{
		public const string EventEarnVirtualCurrency = "earn_virtual_currency";
		public const string EventLevelUp = "level_up";
		public const string EventLogin = "login";
		public const string EventPostScore = "post_score";
		public const string EventPresentOffer = "present_offer";
		public const string EventSpendVirtualCurrency = "spend_virtual_currency";
		public const string ParameterItemId = "item_id";
		public const string ParameterItemName = "item_name";
		public const string ParameterLevel = "level";
		public const string ParameterMethod = "method";
		public const string ParameterScore = "score";
		public const string ParameterValue = "value";
		public const string ParameterVirtualCurrencyName = "virtual_currency_name";

		// What would have been sent, e.g. "LogEvent(level_up, level=5)".
		public static readonly List<string> Calls = new List<string>();

		/// <summary>
		/// Names are recorded unchecked, whereas Firebase itself enforces limits on event and
		/// parameter names.
		/// </summary>
		public static void LogEvent(string name, params Parameter[] parameters)
		{
			Calls.Add("LogEvent(" + string.Join(", ", new[] { name }.Concat(parameters.Select(p => p.ToString()))) + ")");
		}

		public static void LogEvent(string name, string parameterName, string parameterValue)
		{
			LogEvent(name, new Parameter(parameterName, parameterValue));
		}

		public static void LogEvent(string name, string parameterName, long parameterValue)
		{
			LogEvent(name, new Parameter(parameterName, parameterValue));
		}

		public static void SetUserId(string userId)
		{
			Calls.Add("SetUserId(" + userId + ")");
		}
	}
}
