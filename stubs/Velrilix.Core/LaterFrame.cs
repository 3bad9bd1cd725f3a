// Helper of the stand-ins in these folders (server, billing): runs an action on a later frame of the engine's frame
// clock, as an answer that comes back over the network or from a store would. Actions run in the order given;
// Engine.Reset drops the ones still waiting.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Velrilix.Core
{
	internal static class LaterFrame
	{
		private static readonly List<KeyValuePair<int, Action>> waiting = new List<KeyValuePair<int, Action>>();
		private static bool registered;

		public static void Run(Action action)
		{
			if (!registered)
			{
				registered = true;
				Engine.AddUpdater(RunDue, waiting.Clear);
			}
			waiting.Add(new KeyValuePair<int, Action>(Time.frameCount, action));
		}

		private static void RunDue()
		{
			var due = waiting.FindAll(entry => entry.Key < Time.frameCount);
			waiting.RemoveAll(entry => entry.Key < Time.frameCount);
			foreach (var entry in due)
			{
				Engine.Guard(entry.Value);
			}
		}
	}
}
