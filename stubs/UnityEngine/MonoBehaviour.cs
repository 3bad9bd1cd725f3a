// Stand-in for UnityEngine.MonoBehaviour (Unity engine, not available here): script base with lifecycle state, coroutines and Invoke by method name; the engine (Engine.cs) calls its messages.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal Engine.Script m_Script;
		internal bool m_Awoken;
		internal bool m_EnableCalled;
		internal bool m_Started;

		public Coroutine StartCoroutine(IEnumerator routine) { return Coroutines.Start(this, routine); }

		public void StopCoroutine(Coroutine routine) { Coroutines.Stop(this, routine); }
		public void StopAllCoroutines() { Coroutines.StopAll(new HashSet<MonoBehaviour> { this }); }

		public void InvokeRepeating(string methodName, float time, float repeatRate) { Coroutines.AddInvoke(this, methodName, time, repeatRate); }
		public void CancelInvoke() { Coroutines.CancelInvoke(this); }
	}
}
