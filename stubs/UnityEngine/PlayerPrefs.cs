// Stand-in for UnityEngine.PlayerPrefs (Unity engine, not available here): int/float/string settings kept in PlayerPrefs.json under Application.persistentDataPath, written on every change and reloaded when that folder changes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		const string FileName = "PlayerPrefs.json";
		static Dictionary<string, object> s_Values;
		static string s_LoadedFrom;

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, FileName); } }

		static Dictionary<string, object> Values
		{
			get
			{
				string path = FilePath;
				if (s_Values != null && s_LoadedFrom == path) return s_Values;
				s_Values = new Dictionary<string, object>();
				s_LoadedFrom = path;
				if (!File.Exists(path)) return s_Values;
				try
				{
					using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(path)))
						foreach (JsonProperty p in doc.RootElement.EnumerateObject())
						{
							string type = p.Value.GetProperty("type").GetString();
							JsonElement v = p.Value.GetProperty("value");
							if (type == "int") s_Values[p.Name] = v.GetInt32();
							else if (type == "float") s_Values[p.Name] = v.GetSingle();
							else s_Values[p.Name] = v.GetString();
						}
				}
				catch (Exception e) { Debug.LogWarning("PlayerPrefs: could not read " + path + ": " + e.Message); }
				return s_Values;
			}
		}

		// Forgets what is in memory (the file stays): next access reads the file again.
		internal static void Unload() { s_Values = null; s_LoadedFrom = null; }

		public static void Save()
		{
			if (s_Values == null) return;
			Dictionary<string, object> file = new Dictionary<string, object>();
			foreach (KeyValuePair<string, object> kv in s_Values)
				file[kv.Key] = new Dictionary<string, object> { { "type", kv.Value is int ? "int" : kv.Value is float ? "float" : "string" }, { "value", kv.Value } };
			try
			{
				Directory.CreateDirectory(Path.GetDirectoryName(s_LoadedFrom));
				File.WriteAllText(s_LoadedFrom, JsonSerializer.Serialize(file, new JsonSerializerOptions { WriteIndented = true }));
			}
			catch (Exception e) { Debug.LogWarning("PlayerPrefs: could not write " + s_LoadedFrom + ": " + e.Message); }
		}

		/// <summary>
		/// Writes the whole file after each change, unlike Unity, which keeps changes in memory
		/// until Save is called or the application quits; DeleteKey and DeleteAll here also write
		/// at once.
		/// </summary>
		static void Set(string key, object value) { Values[key] = value; Save(); }

		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetString(string key, string value) { Set(key, value ?? ""); }

		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { object v; return Values.TryGetValue(key, out v) && v is int i ? i : defaultValue; }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { object v; return Values.TryGetValue(key, out v) && v is string s ? s : defaultValue; }

		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void DeleteKey(string key) { if (Values.Remove(key)) Save(); }
		public static void DeleteAll() { Values.Clear(); Save(); }
	}
}
