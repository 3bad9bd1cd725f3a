// Stand-in for com.adjust.sdk (Adjust, AdjustEnvironment, AdjustAttribution; Adjust's attribution SDK for Unity, not available here):
// nothing is sent anywhere; the calls that would send are kept, in order, in Adjust.Calls. No attribution is known for this device
// (getAttribution answers null, as before Adjust has heard of the install) and the advertising id is the zeroed one that a device
// with ad tracking limited gives.
using System;
using System.Collections.Generic;

namespace com.adjust.sdk
{
	public enum AdjustEnvironment
	{
		Sandbox,
		Production
	}

	public class AdjustAttribution
	{
		public string network { get; set; }
		public string campaign { get; set; }
	}

	public static class Adjust
	{
		public static readonly List<string> Calls = new List<string>();

		public static AdjustAttribution getAttribution()
		{
			return null;
		}

		public static void getGoogleAdId(Action<string> onDeviceIdsRead)
		{
			onDeviceIdsRead("00000000-0000-0000-0000-000000000000");
		}

		public static void gdprForgetMe()
		{
			Calls.Add("gdprForgetMe()");
		}
	}
}
