// Stand-in for the MEC (More Effective Coroutines) add-on, namespace MovementEffects (not available here): IEnumerator<float> coroutines run on the engine's frame clock; a yielded value is the time to resume at.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MovementEffects
{
	public class Timing
	{
		sealed class Routine
		{
			public IEnumerator<float> body;
			public float resumeAt;
		}

		static readonly List<Routine> s_Routines = new List<Routine>();

		static Timing() { Engine.AddUpdater(Update, () => s_Routines.Clear()); }

		// Runs the coroutine to its first yield now, then each frame once its resume time has come.
		public static IEnumerator<float> RunCoroutine(IEnumerator<float> coroutine)
		{
			Routine r = new Routine { body = coroutine };
			s_Routines.Add(r);
			Advance(r);
			return coroutine;
		}

		public static float WaitForSeconds(float waitTime) { return Time.time + waitTime; }

		public static int KillCoroutines() { int n = s_Routines.Count; s_Routines.Clear(); return n; }

		static void Advance(Routine r)
		{
			bool more;
			try { more = r.body.MoveNext(); }
			catch (Exception e) { Debug.LogException(e); more = false; }
			if (!more) { s_Routines.Remove(r); return; }
			r.resumeAt = r.body.Current;
		}

		static void Update()
		{
			foreach (Routine r in s_Routines.ToArray())
				if (s_Routines.Contains(r) && Time.time >= r.resumeAt) Advance(r);
		}
	}
}
