// Stand-in for the Unity player loop (Unity engine, not available here): object registry, MonoBehaviour lifecycle, Destroy, and Engine.Step/Reset that advance the frame clock for the host and tests.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		public static int frameCount { get; internal set; }
		public static float timeScale { get; set; } = 1f;
	}

	public static class Engine
	{
		// Lifecycle methods of a script type, found by reflection (non-public and inherited ones too).
		internal sealed class Script
		{
			public MethodInfo Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy, OnApplicationQuit, OnRectTransformDimensionsChange;
		}

		static readonly Dictionary<Type, Script> s_Scripts = new Dictionary<Type, Script>();
		static readonly List<GameObject> s_Roots = new List<GameObject>();
		static readonly List<GameObject> s_Assets = new List<GameObject>();
		static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
		static readonly List<Object> s_PendingDestroy = new List<Object>();
		static readonly List<Action> s_Updaters = new List<Action>();
		static readonly List<Action> s_Resetters = new List<Action>();

		// The frame: scene loads, Start, Update, tweens, Invoke, coroutines, LateUpdate, due Destroys, end-of-frame coroutines.
		public static void Step(float deltaTime)
		{
			if (deltaTime < 0f) deltaTime = 0f;
			Time.frameCount++;
			// Unlike Unity, nothing caps Time.deltaTime here; Unity limits it to
			// Time.maximumDeltaTime, a third of a second by default, so one long step moves time
			// further than a Unity frame would.
			Time.deltaTime = deltaTime * Time.timeScale;
			Time.time += Time.deltaTime;

			SceneManager.ProcessPending();
			int count = s_Behaviours.Count;
			for (int i = 0; i < count; i++) StartIfDue(s_Behaviours[i]);
			for (int i = 0; i < count; i++)
			{
				MonoBehaviour mb = s_Behaviours[i];
				if (mb.m_Started && mb.m_EnableCalled && !mb.m_Destroyed) Call(mb, mb.m_Script.Update);
			}
			foreach (Action a in s_Updaters.ToArray()) Guard(a);
			Coroutines.RunInvokes();
			Coroutines.RunFrame();
			for (int i = 0; i < count; i++)
			{
				MonoBehaviour mb = s_Behaviours[i];
				if (mb.m_Started && mb.m_EnableCalled && !mb.m_Destroyed) Call(mb, mb.m_Script.LateUpdate);
			}
			RunPendingDestroys();
			Coroutines.RunEndOfFrame();
			s_Behaviours.RemoveAll(b => b.m_Destroyed);
		}

		// Destroys every object (kept and prefab ones too) and clears engine state, scenes, prefabs and tweens.
		public static void Reset()
		{
			foreach (GameObject go in s_Roots.ToArray()) DestroyNow(go);
			foreach (GameObject go in s_Assets.ToArray()) DestroyNow(go);
			s_Roots.Clear();
			s_Assets.Clear();
			s_Behaviours.Clear();
			s_PendingDestroy.Clear();
			Coroutines.Clear();
			foreach (Action a in s_Resetters.ToArray()) Guard(a);
			SceneManager.Clear();
			Resources.Clear();
			Social.Reset();
			PlayerPrefs.Unload();
			Application.QuitRequested = false;
			Time.time = Time.deltaTime = 0f;
			Time.frameCount = 0;
			Time.timeScale = 1f;
		}

		// Lets an add-on (LeanTween) run each frame after Update (none: only reset) and clear its state on Reset.
		internal static void AddUpdater(Action update, Action reset)
		{
			if (update != null) s_Updaters.Add(update);
			s_Resetters.Add(reset);
		}

		internal static void Guard(Action a)
		{
			try { a(); }
			catch (Exception e) { Debug.LogException(e); }
		}

		internal static Script ScriptOf(Type t)
		{
			Script s;
			if (s_Scripts.TryGetValue(t, out s)) return s;
			s = new Script();
			foreach (FieldInfo f in typeof(Script).GetFields()) f.SetValue(s, Coroutines.FindMethod(t, f.Name, 0));
			s_Scripts[t] = s;
			return s;
		}

		internal static void Call(MonoBehaviour mb, MethodInfo m, params object[] args)
		{
			if (m == null) return;
			try
			{
				object r = m.Invoke(mb, args);
				if (r is System.Collections.IEnumerator e) mb.StartCoroutine(e);
			}
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
			catch (Exception e) { Debug.LogException(e); }
		}

		static void StartIfDue(MonoBehaviour mb)
		{
			if (mb.m_Started || !mb.m_EnableCalled || mb.m_Destroyed) return;
			mb.m_Started = true;
			Call(mb, mb.m_Script.Start);
		}

		// ---- registry ----

		internal static void Register(GameObject go)
		{
			// Every new GameObject gets a RectTransform here, unlike Unity, which gives it a plain
			// Transform.
			Create(go, typeof(RectTransform));
			go.m_Scene = SceneManager.GetActiveScene();
			s_Roots.Add(go);
		}

		internal static void Root(GameObject go) { if (!go.m_Asset) s_Roots.Add(go); }
		internal static void Unroot(GameObject go) { s_Roots.Remove(go); }

		// Marks a hierarchy as an asset (a prefab): out of the scene, never updated, found or unloaded.
		internal static void MakeAsset(GameObject go)
		{
			if (go.transform.parent != null) go.transform.SetParent(null, false);
			if (go.activeInHierarchy) Deactivate(go);
			s_Roots.Remove(go);
			go.m_Asset = true;
			go.m_ActiveSelf = true;
			if (!s_Assets.Contains(go)) s_Assets.Add(go);
		}

		// Pre-order walk of a hierarchy; inactive objects (and their children) are left out unless asked for.
		internal static IEnumerable<GameObject> Subtree(GameObject go, bool includeInactive)
		{
			if (!includeInactive && !go.activeInHierarchy) yield break;
			yield return go;
			foreach (Transform c in go.transform.m_Children.ToArray())
				foreach (GameObject g in Subtree(c.gameObject, includeInactive))
					yield return g;
		}

		// Active objects and their components of a type, in hierarchy order.
		internal static IEnumerable<Object> FindObjects(Type type)
		{
			foreach (GameObject root in s_Roots.ToArray())
				foreach (GameObject go in Subtree(root, false))
				{
					if (type.IsInstanceOfType(go)) yield return go;
					foreach (Component c in go.m_Components.ToArray())
						if (type.IsInstanceOfType(c)) yield return c;
				}
		}

		// ---- components and lifecycle ----

		internal static Component AddComponent(GameObject go, Type type, bool autoFill)
		{
			if (go == null || go.m_Destroyed) throw new NullReferenceException("AddComponent on a destroyed GameObject");
			if (typeof(Transform).IsAssignableFrom(type)) return go.transform;
			if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract || type.ContainsGenericParameters)
			{
				Debug.LogError("AddComponent: cannot add a component of type " + type);
				return null;
			}
			// There is no DisallowMultipleComponent check, so a second copy of such a type is
			// added, whereas Unity refuses it and returns null.
			foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (go.GetComponent(rc.m_Type0) == null) AddComponent(go, rc.m_Type0, autoFill);
			Component c = Create(go, type);
			if (autoFill) AutoFill.Fill(c);
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null && go.activeInHierarchy) Wake(mb);
			return c;
		}

		// Makes the component object and attaches it, without any lifecycle call.
		internal static Component Create(GameObject go, Type type)
		{
			GameObject prev = Component.s_Constructing;
			Component.s_Constructing = go;
			Component c;
			try { c = (Component)Activator.CreateInstance(type, true); }
			catch (TargetInvocationException e) { throw e.InnerException ?? e; }
			finally { Component.s_Constructing = prev; }
			go.m_Components.Add(c);
			if (c is MonoBehaviour mb)
			{
				mb.m_Script = ScriptOf(type);
				s_Behaviours.Add(mb);
			}
			return c;
		}

		static void Wake(MonoBehaviour mb)
		{
			if (!mb.m_Awoken)
			{
				mb.m_Awoken = true;
				Call(mb, mb.m_Script.Awake);
			}
			if (mb.m_Enabled && !mb.m_EnableCalled && !mb.m_Destroyed && mb.m_GameObject.activeInHierarchy)
			{
				mb.m_EnableCalled = true;
				Call(mb, mb.m_Script.OnEnable);
			}
		}

		static List<MonoBehaviour> BehavioursIn(GameObject go, bool includeInactive)
		{
			List<MonoBehaviour> l = new List<MonoBehaviour>();
			foreach (GameObject g in Subtree(go, includeInactive))
				foreach (Component c in g.m_Components)
					if (c is MonoBehaviour mb) l.Add(mb);
			return l;
		}

		internal static void Activate(GameObject go)
		{
			foreach (MonoBehaviour mb in BehavioursIn(go, false))
				if (!mb.m_Destroyed && mb.m_GameObject.activeInHierarchy) Wake(mb);
		}

		internal static void Deactivate(GameObject go)
		{
			List<MonoBehaviour> list = BehavioursIn(go, true);
			foreach (MonoBehaviour mb in list)
				if (mb.m_EnableCalled)
				{
					mb.m_EnableCalled = false;
					Call(mb, mb.m_Script.OnDisable);
				}
			Coroutines.StopAll(new HashSet<MonoBehaviour>(list));
		}

		internal static void EnabledChanged(MonoBehaviour mb)
		{
			if (mb.m_Destroyed) return;
			if (mb.m_Enabled && mb.m_Awoken && !mb.m_EnableCalled && mb.m_GameObject.activeInHierarchy)
			{
				mb.m_EnableCalled = true;
				Call(mb, mb.m_Script.OnEnable);
			}
			else if (!mb.m_Enabled && mb.m_EnableCalled)
			{
				mb.m_EnableCalled = false;
				Call(mb, mb.m_Script.OnDisable);
			}
		}

		// A RectTransform's size changed: its enabled scripts hear of it.
		internal static void DimensionsChanged(GameObject go)
		{
			foreach (Component c in go.m_Components.ToArray())
				if (c is MonoBehaviour mb && mb.m_EnableCalled && !mb.m_Destroyed) Call(mb, mb.m_Script.OnRectTransformDimensionsChange);
		}

		internal static void ApplicationQuit()
		{
			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
				if (!mb.m_Destroyed && mb.m_Awoken) Call(mb, mb.m_Script.OnApplicationQuit);
		}

		// The player sends the app to the background (paused) or brings it back: OnApplicationPause(bool) runs on each
		// live script, as Unity calls it.
		public static void ApplicationPause(bool paused)
		{
			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
				if (!mb.m_Destroyed && mb.m_Awoken) Call(mb, Coroutines.FindMethod(mb.GetType(), "OnApplicationPause", 1), paused);
		}

		// ---- destroy ----

		// Destroy: the object goes at the end of the frame (after LateUpdate).
		internal static void Destroy(Object obj)
		{
			if (Object.IsAlive(obj)) s_PendingDestroy.Add(obj);
		}

		static void RunPendingDestroys()
		{
			Object[] due = s_PendingDestroy.ToArray();
			s_PendingDestroy.Clear();
			foreach (Object o in due) DestroyNow(o);
		}

		internal static void DestroyNow(Object obj)
		{
			if (!Object.IsAlive(obj)) return;
			if (obj is GameObject go)
			{
				if (go.activeInHierarchy) Deactivate(go);
				List<MonoBehaviour> list = BehavioursIn(go, true);
				foreach (MonoBehaviour mb in list)
					if (mb.m_Awoken) Call(mb, mb.m_Script.OnDestroy);
				Coroutines.StopAll(new HashSet<MonoBehaviour>(list));
				if (go.m_Destroyed) return;
				Transform t = go.transform;
				if (t.m_Parent != null) t.m_Parent.m_Children.Remove(t);
				s_Roots.Remove(go);
				s_Assets.Remove(go);
				foreach (GameObject g in Subtree(go, true))
				{
					foreach (Component c in g.m_Components) c.m_Destroyed = true;
					g.m_Destroyed = true;
				}
			}
			else if (obj is Component c)
			{
				if (c is Transform) { Debug.LogError("Can't destroy Transform component of '" + c.name + "'."); return; }
				if (c is MonoBehaviour mb)
				{
					if (mb.m_EnableCalled) { mb.m_EnableCalled = false; Call(mb, mb.m_Script.OnDisable); }
					if (mb.m_Awoken) Call(mb, mb.m_Script.OnDestroy);
					Coroutines.StopAll(new HashSet<MonoBehaviour> { mb });
				}
				c.m_Destroyed = true;
				if (c.m_GameObject != null) c.m_GameObject.m_Components.Remove(c);
			}
			else obj.m_Destroyed = true;
		}

		internal static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (!Object.IsAlive(go)) return;
			if (go.transform.parent != null) { Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects."); return; }
			go.m_Scene = SceneManager.s_DontDestroyScene;
		}

		// Destroys the loaded scene's root objects, except DontDestroyOnLoad ones (scene change).
		internal static void UnloadSceneObjects()
		{
			foreach (GameObject go in s_Roots.ToArray())
				if (go.m_Scene != SceneManager.s_DontDestroyScene) DestroyNow(go);
		}
	}
}
