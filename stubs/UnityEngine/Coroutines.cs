// Stand-in for Unity's coroutine scheduler and yield instructions (Unity engine, not available here): Coroutine, WaitForSeconds, WaitForEndOfFrame, CustomYieldInstruction, AsyncOperation, and Invoke timers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public virtual void Reset() { }
	}

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; private set; }
		public float progress { get; internal set; }
		public bool allowSceneActivation { get; set; } = true;

		internal void Complete()
		{
			isDone = true;
			progress = 1f;
		}
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_Owner;
		internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
		internal object m_Wait;
		internal float m_WaitUntil;
		internal int m_YieldFrame;
		internal bool m_Done;
		internal List<Coroutine> m_Waiters;
	}

	// The scheduler: coroutines resume after Update (yield null, WaitForSeconds, awaited coroutines and operations) or at the end of the frame.
	internal static class Coroutines
	{
		static readonly List<Coroutine> s_All = new List<Coroutine>();
		static readonly List<Invocation> s_Invokes = new List<Invocation>();

		sealed class Invocation
		{
			public MonoBehaviour owner;
			public string method;
			public float time;
			public float rate;
		}

		internal static void Clear()
		{
			s_All.Clear();
			s_Invokes.Clear();
		}

		internal static MethodInfo FindMethod(Type t, string name, int paramCount)
		{
			for (Type b = t; b != null; b = b.BaseType)
				foreach (MethodInfo m in b.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && m.GetParameters().Length == paramCount) return m;
			return null;
		}

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine == null) throw new NullReferenceException("routine is null");
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine { m_Owner = owner };
			co.m_Stack.Push(routine);
			s_All.Add(co);
			Advance(co);
			return co;
		}

		// Runs the coroutine until its next yield, and records what it waits for.
		static void Advance(Coroutine co)
		{
			while (!co.m_Done)
			{
				IEnumerator top = co.m_Stack.Peek();
				bool moved;
				try { moved = top.MoveNext(); }
				catch (Exception e)
				{
					Debug.LogException(e);
					Finish(co);
					return;
				}
				if (co.m_Done) return;
				if (!moved)
				{
					co.m_Stack.Pop();
					if (co.m_Stack.Count == 0) { Finish(co); return; }
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator nested) { co.m_Stack.Push(nested); continue; }
				co.m_Wait = y;
				co.m_YieldFrame = Time.frameCount;
				if (y is WaitForSeconds ws) co.m_WaitUntil = Time.time + ws.m_Seconds;
				else if (y is Coroutine other && other != co)
				{
					if (other.m_Done) continue;
					if (other.m_Waiters == null) other.m_Waiters = new List<Coroutine>();
					other.m_Waiters.Add(co);
				}
				return;
			}
		}

		static void Finish(Coroutine co)
		{
			if (co.m_Done) return;
			co.m_Done = true;
			co.m_Stack.Clear();
			s_All.Remove(co);
			if (co.m_Waiters == null) return;
			foreach (Coroutine w in co.m_Waiters)
				if (!w.m_Done && ReferenceEquals(w.m_Wait, co))
				{
					w.m_Wait = null;
					if (OwnerGone(w)) Finish(w);
					else Advance(w);
				}
		}

		static bool Ready(Coroutine co)
		{
			object w = co.m_Wait;
			if (w is WaitForEndOfFrame || w is Coroutine) return false;
			if (w is AsyncOperation op) return op.isDone;
			if (Time.frameCount <= co.m_YieldFrame) return false;
			if (w is WaitForSeconds) return Time.time >= co.m_WaitUntil;
			return true;
		}

		static bool OwnerGone(Coroutine co)
		{
			return co.m_Owner.m_Destroyed || !co.m_Owner.gameObject.activeInHierarchy;
		}

		internal static void RunFrame()
		{
			foreach (Coroutine co in s_All.ToArray())
			{
				if (co.m_Done) continue;
				if (OwnerGone(co)) { Finish(co); continue; }
				if (Ready(co)) Advance(co);
			}
		}

		internal static void RunEndOfFrame()
		{
			foreach (Coroutine co in s_All.ToArray())
			{
				if (co.m_Done || !(co.m_Wait is WaitForEndOfFrame)) continue;
				if (OwnerGone(co)) { Finish(co); continue; }
				Advance(co);
			}
		}

		internal static void Stop(MonoBehaviour owner, Coroutine routine)
		{
			if (routine != null && routine.m_Owner == owner) Finish(routine);
		}

		internal static void StopAll(HashSet<MonoBehaviour> owners)
		{
			foreach (Coroutine co in s_All.ToArray())
				if (owners.Contains(co.m_Owner)) Finish(co);
		}

		// ---- Invoke / InvokeRepeating ----

		internal static void AddInvoke(MonoBehaviour owner, string method, float time, float rate)
		{
			s_Invokes.Add(new Invocation { owner = owner, method = method, time = Time.time + time, rate = rate });
		}

		internal static void CancelInvoke(MonoBehaviour owner)
		{
			s_Invokes.RemoveAll(i => i.owner == owner);
		}

		internal static void RunInvokes()
		{
			foreach (Invocation i in s_Invokes.ToArray())
			{
				if (i.owner.m_Destroyed) { s_Invokes.Remove(i); continue; }
				if (Time.time < i.time || !i.owner.gameObject.activeInHierarchy) continue;
				i.time += Mathf.Max(i.rate, 0.0001f);
				MethodInfo m = FindMethod(i.owner.GetType(), i.method, 0);
				if (m == null) Debug.LogError("Trying to Invoke method: " + i.owner.GetType().Name + "." + i.method + " couldn't be called.");
				else Engine.Call(i.owner, m);
			}
		}
	}
}
