// Stand-in for the maker's push service (the server that Com.Velrilix.Platform.Push's APIClient posts a device's
// push token to, not available here): a plain in-process service that keeps each token with the topics it is
// subscribed to and answers success. Unity's networking stand-in hands it the requests for its route
// (POST /api/tokens); no address is contacted. Off-line (ServerStandIn.Offline) it is out of reach like the game's server.
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace Velrilix.Library.Web
{
	public static class PushServiceStandIn
	{
		private const string TOKENS_ROUTE = "/api/tokens";

		// The tokens subscribed so far, each with its topics.
		private static readonly Dictionary<string, List<string>> subscriptions = new Dictionary<string, List<string>>();

		// The answer (status and text) to a request for its route; false for any other request, or off-line.
		public static bool Answer(string method, string url, string body, out long status, out string text)
		{
			status = 0;
			text = string.Empty;
			if (ServerStandIn.Offline || method != "POST" || new Uri(url).AbsolutePath != TOKENS_ROUTE)
			{
				return false;
			}

			// The request's token and topics (their names in any case).
			JObject request = JObject.Parse(body);
			string token = (string)request.GetValue("token", StringComparison.OrdinalIgnoreCase);
			JToken topics = request.GetValue("topics", StringComparison.OrdinalIgnoreCase);

			List<string> kept;
			if (!subscriptions.TryGetValue(token, out kept))
			{
				subscriptions[token] = kept = new List<string>();
			}
			foreach (JToken topic in topics)
			{
				if (!kept.Contains((string)topic)) kept.Add((string)topic);
			}
			status = 200;
			text = "{}";
			return true;
		}
	}
}
