// Stand-in for Velrilix.Core.VelrilixSubroutineController (the maker's Velrilix.Core library, not available here):
// runs coroutines for static code. StartCoroutine queues one; the owner (Millionaire) calls Update each engine frame,
// which advances every queued coroutine by one step. A yielded IEnumerator runs nested to its end first;
// any other yielded value waits one frame. Engine.Reset drops them all.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Velrilix.Core
{
	public class VelrilixSubroutineController
	{
		private static readonly List<Stack<IEnumerator>> running = new List<Stack<IEnumerator>>();
		private static bool registered;

		public VelrilixSubroutineController()
		{
			if (!registered)
			{
				registered = true;
				Engine.AddUpdater(null, running.Clear);
			}
		}

		public static void StartCoroutine(IEnumerator routine)
		{
			var stack = new Stack<IEnumerator>();
			stack.Push(routine);
			running.Add(stack);
		}

		public void Update(float deltaTime)
		{
			foreach (var stack in running.ToArray())
			{
				if (!Step(stack))
				{
					running.Remove(stack);
				}
			}
		}

		// One frame of one coroutine; false once it has finished.
		private static bool Step(Stack<IEnumerator> stack)
		{
			while (stack.Count > 0)
			{
				var top = stack.Peek();
				if (!top.MoveNext())
				{
					stack.Pop();
					continue;
				}
				var nested = top.Current as IEnumerator;
				if (nested == null)
				{
					return true;
				}
				stack.Push(nested);
			}
			return false;
		}
	}
}
