// Stand-in for UnityEngine.Resources (Unity engine, not available here): TextAssets read from <AppContext.BaseDirectory>/Resources, prefabs and assets the host registers, and blank placeholder art.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly string[] s_TextExtensions = { ".json", ".txt", ".bytes", ".csv" };
		static readonly Dictionary<string, Object> s_Registered = new Dictionary<string, Object>();
		static readonly Dictionary<string, Object> s_Placeholders = new Dictionary<string, Object>();

		// The host's prefabs/assets: what Load returns for a path that is not a file in the Resources folder.
		// A GameObject registered here becomes an asset: out of the scene, no lifecycle calls; Instantiate makes live copies.
		public static void RegisterPrefab(string path, Object prefab)
		{
			s_Registered[path] = prefab;
			GameObject go = prefab as GameObject ?? (prefab as Component)?.gameObject;
			if (go != null) Engine.MakeAsset(go);
		}

		internal static void Clear()
		{
			s_Registered.Clear();
			s_Placeholders.Clear();
		}

		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
		public static Object Load(string path) { return Load(path, typeof(Object)); }

		public static Object Load(string path, Type systemTypeInstance)
		{
			if (systemTypeInstance.IsAssignableFrom(typeof(TextAsset)))
			{
				string file = Path.Combine(AppContext.BaseDirectory, "Resources", path);
				foreach (string ext in s_TextExtensions)
					if (File.Exists(file + ext)) return new TextAsset(File.ReadAllBytes(file + ext)) { name = Path.GetFileName(path) };
			}
			Object o;
			if (s_Registered.TryGetValue(path, out o) && Object.IsAlive(o))
			{
				if (systemTypeInstance.IsInstanceOfType(o)) return o;
				if (o is GameObject go && typeof(Component).IsAssignableFrom(systemTypeInstance)) return go.GetComponent(systemTypeInstance);
			}
			return Placeholder(path, systemTypeInstance);
		}

		// Blank art for a path that has none here (the same object for the same path and type).
		static Object Placeholder(string path, Type type)
		{
			string key = type.Name + ":" + path;
			Object o;
			if (s_Placeholders.TryGetValue(key, out o) && Object.IsAlive(o)) return o;
			string name = Path.GetFileName(path);
			if (type == typeof(Sprite)) o = Sprite.Blank(name);
			else if (type == typeof(Texture2D) || type == typeof(Texture)) o = new Texture2D(4, 4) { name = name };
			else if (type == typeof(Material)) o = new Material { name = name };
			else if (type == typeof(AudioClip)) o = new AudioClip { name = name };
			else return null;
			s_Placeholders[key] = o;
			return o;
		}

		public static void UnloadAsset(Object assetToUnload) { }

		public static AsyncOperation UnloadUnusedAssets()
		{
			AsyncOperation op = new AsyncOperation();
			op.Complete();
			return op;
		}
	}
}
