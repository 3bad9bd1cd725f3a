// Stand-in for Velrilix.VelrilixLogger (the maker's Velrilix library, not available here): keeps each message it is
// given, in order, and writes it to the engine's log.
using System.Collections.Generic;

namespace Velrilix
{
	public static class VelrilixLogger
	{
		public static readonly List<string> Errors = new List<string>();

		public static void Error(string message)
		{
			Errors.Add(message);
			UnityEngine.Debug.LogError(message);
		}
	}
}
