// Stand-in for Velrilix.Library.Web.Http.SimpleWWW (the maker's web library, not available here): a coroutine that
// downloads the text at an address and hands it on (null when it cannot be had). The address goes to the in-process
// server stand-in like every other request: nothing is contacted.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Velrilix.Library.Web.Http
{
	public static class SimpleWWW
	{
		public static IEnumerator Get(string url, Action<string> onComplete)
		{
			yield return null;

			var wire = new VelrilixRequest("GET", url, new Dictionary<string, string>(), null);
			ServerStandIn.Handle(wire);
			onComplete(wire.StatusCode == 200 ? wire.ResponseText : null);
		}
	}
}
