// Stand-in for UnityEngine.SceneManagement (Unity engine, not available here): scenes are built by callbacks the host registers by name; a load happens at the start of the next frame and destroys the old scene's objects except DontDestroyOnLoad ones.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
	public struct Scene : IEquatable<Scene>
	{
		readonly string m_Name;
		readonly int m_Handle;
		internal Scene(string name, int handle) { m_Name = name; m_Handle = handle; }

		public string name { get { return m_Name ?? ""; } }

		public static bool operator ==(Scene a, Scene b) { return a.m_Handle == b.m_Handle; }
		public static bool operator !=(Scene a, Scene b) { return a.m_Handle != b.m_Handle; }
		public bool Equals(Scene other) { return m_Handle == other.m_Handle; }
		public override bool Equals(object other) { return other is Scene s && Equals(s); }
		public override int GetHashCode() { return m_Handle; }
	}

	public static class SceneManager
	{
		sealed class Pending
		{
			public string name;
			public AsyncOperation op;
			public int frame;
		}

		static readonly Dictionary<string, Action> s_Builders = new Dictionary<string, Action>();
		static readonly List<Pending> s_Pending = new List<Pending>();
		static int s_NextHandle = 2;
		static Scene s_Active = new Scene("", 1);
		internal static readonly Scene s_DontDestroyScene = new Scene("DontDestroyOnLoad", -1);

		// The host's builder for a scene name: it creates the scene's root objects.
		public static void RegisterScene(string name, Action build) { s_Builders[name] = build; }

		public static Scene GetActiveScene() { return s_Active; }

		public static void LoadScene(string sceneName) { Request(sceneName, null); }

		public static AsyncOperation LoadSceneAsync(string sceneName)
		{
			AsyncOperation op = new AsyncOperation();
			return Request(sceneName, op) ? op : null;
		}

		static bool Request(string sceneName, AsyncOperation op)
		{
			if (sceneName == null || !s_Builders.ContainsKey(sceneName))
			{
				Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
				return false;
			}
			s_Pending.Add(new Pending { name = sceneName, op = op, frame = Time.frameCount });
			return true;
		}

		// Start of a frame: performs the loads asked for in earlier frames, in order; one held by allowSceneActivation = false waits at 0.9.
		internal static void ProcessPending()
		{
			while (s_Pending.Count > 0)
			{
				Pending p = s_Pending[0];
				if (p.frame >= Time.frameCount) return;
				if (p.op != null && !p.op.allowSceneActivation) { p.op.progress = 0.9f; return; }
				s_Pending.RemoveAt(0);
				Load(p.name);
				if (p.op != null) p.op.Complete();
			}
		}

		static void Load(string name)
		{
			Engine.UnloadSceneObjects();
			s_Active = new Scene(name, s_NextHandle++);
			Engine.Guard(s_Builders[name]);
		}

		internal static void Clear()
		{
			s_Builders.Clear();
			s_Pending.Clear();
			s_Active = new Scene("", 1);
		}
	}
}
