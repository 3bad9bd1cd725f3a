// Stand-in for the data-collection service (the server that Sony.EventStore posts the game's queued data-collection
// events to, at Sony.DataCollection's endpoint; not available here): a plain in-process service that keeps each event
// body it receives and answers success. Unity's networking stand-in (WWW) hands it the posts for its routes (POST
// /prod/userdb and /prod/userdb-test); no address is contacted. Off-line (ServerStandIn.Offline) it is out of reach like the game's server.
using System;
using System.Collections.Generic;

namespace Velrilix.Library.Web
{
	public static class DataCollectionStandIn
	{
		private static readonly string[] EVENTS_ROUTES = { "/prod/userdb", "/prod/userdb-test" };

		// The event bodies received so far.
		private static readonly List<string> received = new List<string>();

		// The answer text to a post for its routes; false for any other request, or off-line.
		public static bool Answer(string url, byte[] postData, out string text)
		{
			text = null;
			if (ServerStandIn.Offline || postData == null || Array.IndexOf(EVENTS_ROUTES, new Uri(url).AbsolutePath) < 0)
			{
				return false;
			}

			received.Add(System.Text.Encoding.ASCII.GetString(postData));
			text = "{}";
			return true;
		}
	}
}
