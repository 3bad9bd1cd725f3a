// Stand-in for Com.Velrilix.Adlib's GdprHandler (the maker's ad library, not available here): there is no consent dialog to show, so a
// request for consent is only kept, in order, in GdprHandler.Calls; MoPub's consent stays unknown.
using System.Collections.Generic;

namespace Com.Velrilix.Adlib
{
	public static class GdprHandler
	{
		public static readonly List<string> Calls = new List<string>();

		public static void GetConsentIfApplicable(bool force)
		{
			Calls.Add("GetConsentIfApplicable(" + force + ")");
		}
	}
}
