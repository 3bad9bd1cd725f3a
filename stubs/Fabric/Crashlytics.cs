// Stand-in for Fabric.Crashlytics (Fabric's crash reporter for Unity, not available here): nothing is sent anywhere; the calls are kept,
// in order, in Crashlytics.Calls. Crash and ThrowNonFatal throw, as the real ones make the game fail (the console reports it).
using System;
using System.Collections.Generic;

namespace Fabric.Crashlytics
{
	public static class Crashlytics
	{
		public static readonly List<string> Calls = new List<string>();

		public static void SetUserIdentifier(string identifier)
		{
			Calls.Add("SetUserIdentifier(" + identifier + ")");
		}

		public static void Crash()
		{
			Calls.Add("Crash()");
			throw new InvalidOperationException("Crashlytics.Crash: a crash forced on purpose");
		}

		public static void ThrowNonFatal()
		{
			Calls.Add("ThrowNonFatal()");
			throw new NullReferenceException("Crashlytics.ThrowNonFatal: a non-fatal error thrown on purpose");
		}
	}
}
