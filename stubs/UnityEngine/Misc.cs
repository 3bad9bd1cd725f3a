// Stand-in for UnityEngine's remaining engine parts (Unity engine, not available here): Canvas, CanvasGroup, UIVertex, Camera, Animator, ParticleSystem, AnimationCurve, Gradient, Input, Screen, SystemInfo, QualitySettings, Caching, JsonUtility; plain state holders, nothing is drawn.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
	[Serializable]
	public class RectOffset
	{
		public int top;
	}

	public sealed class Canvas : Behaviour
	{
		public int sortingOrder { get; set; }
		public bool overrideSorting { get; set; }
	}

	public sealed class CanvasGroup : Behaviour
	{
		public float alpha { get; set; } = 1f;
	}

	public struct UIVertex
	{
		public Vector3 position;
		public Color32 color;
		public Vector4 uv0;

		public static UIVertex simpleVert = new UIVertex { position = Vector3.zero, color = new Color32(255, 255, 255, 255) };
	}

	public sealed class Camera : Behaviour
	{
		// The scene's camera tagged MainCamera; a scene always has one, so it is made when missing.
		public static Camera main
		{
			get
			{
				foreach (Camera c in FindObjectsOfType<Camera>())
					if (c.enabled && c.CompareTag("MainCamera")) return c;
				GameObject go = new GameObject("Main Camera");
				go.tag = "MainCamera";
				return go.AddComponent<Camera>();
			}
		}
		public bool orthographic { get; set; }
	}

	// Nothing animates here: every state lasts no time.
	public struct AnimatorStateInfo
	{
		public float length { get { return 0f; } }
	}

	// Stand-in for an animator controller asset: no clips here, only what scripts hear from them. For a trigger, the animation
	// events that the clip it starts sends (Unity calls the named function, with its int parameter if it takes one, on the scripts of
	// the Animator's object), at their times into the clip. The host gives these to the prefabs whose scripts wait on such events.
	public class RuntimeAnimatorController : Object
	{
		internal readonly Dictionary<int, List<(float time, string function, int parameter)>> m_Events = new Dictionary<int, List<(float, string, int)>>();

		public void AddEvent(string trigger, float time, string functionName, int intParameter = 0)
		{
			int id = Animator.StringToHash(trigger);
			if (!m_Events.ContainsKey(id)) m_Events[id] = new List<(float, string, int)>();
			m_Events[id].Add((time, functionName, intParameter));
		}
	}

	// Plays no animation and keeps no parameters, but a trigger that its controller knows sends that clip's events on time,
	// while the Animator stays active and enabled (disabling it drops them, as Unity resets it).
	public sealed class Animator : Behaviour
	{
		static readonly List<(Animator animator, float due, string function, int parameter)> s_Pending = new List<(Animator, float, string, int)>();

		static Animator() { Engine.AddUpdater(SendDueEvents, s_Pending.Clear); }

		public RuntimeAnimatorController runtimeAnimatorController { get; set; }

		static void SendDueEvents()
		{
			foreach (var pending in s_Pending.ToArray())
			{
				if (!pending.animator.isActiveAndEnabled) { s_Pending.Remove(pending); continue; }
				if (Time.time < pending.due) continue;
				s_Pending.Remove(pending);
				foreach (MonoBehaviour script in pending.animator.gameObject.GetComponents<MonoBehaviour>())
				{
					System.Reflection.MethodInfo withInt = Coroutines.FindMethod(script.GetType(), pending.function, 1);
					if (withInt != null) Engine.Call(script, withInt, pending.parameter);
					else Engine.Call(script, Coroutines.FindMethod(script.GetType(), pending.function, 0));
				}
			}
		}

		// Unity's name hash (CRC-32 of the name).
		public static int StringToHash(string name)
		{
			uint crc = 0xFFFFFFFF;
			foreach (byte b in Encoding.UTF8.GetBytes(name ?? ""))
			{
				crc ^= b;
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
			}
			return (int)~crc;
		}

		public void SetTrigger(int id)
		{
			List<(float time, string function, int parameter)> events;
			if (runtimeAnimatorController == null || !runtimeAnimatorController.m_Events.TryGetValue(id, out events) || !isActiveAndEnabled) return;
			s_Pending.RemoveAll(pending => pending.animator == this);
			foreach (var e in events) s_Pending.Add((this, Time.time + e.time, e.function, e.parameter));
		}
		public void SetBool(int id, bool value) { }

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(); }
	}

	public sealed class ParticleSystem : Component
	{
		// A handle on the system's emission setting (Unity's modules are such handles).
		public struct EmissionModule
		{
			readonly ParticleSystem m_System;
			internal EmissionModule(ParticleSystem system) { m_System = system; }
			public bool enabled { get { return m_System.m_Emitting; } set { m_System.m_Emitting = value; } }
		}

		bool m_Emitting = true;
		public EmissionModule emission { get { return new EmissionModule(this); } }
	}

	[Serializable]
	public struct Keyframe
	{
		public float time;
		public float value;
		public float inTangent;
		public float outTangent;
	}

	// Hermite curve through its keys (Unity's evaluation).
	[Serializable]
	public class AnimationCurve
	{
		public Keyframe[] keys;
		public AnimationCurve(params Keyframe[] keys) { this.keys = keys ?? new Keyframe[0]; }

		public float Evaluate(float time)
		{
			if (keys.Length == 0) return 0f;
			if (time <= keys[0].time) return keys[0].value;
			if (time >= keys[keys.Length - 1].time) return keys[keys.Length - 1].value;
			int i = 1;
			while (keys[i].time < time) i++;
			Keyframe a = keys[i - 1], b = keys[i];
			float dt = b.time - a.time, t = (time - a.time) / dt, t2 = t * t, t3 = t2 * t;
			return (2f * t3 - 3f * t2 + 1f) * a.value + (t3 - 2f * t2 + t) * dt * a.outTangent + (-2f * t3 + 3f * t2) * b.value + (t3 - t2) * dt * b.inTangent;
		}
	}

	[Serializable]
	public struct GradientColorKey
	{
		public Color color;
		public float time;
		public GradientColorKey(Color col, float time) { color = col; this.time = time; }
	}

	[Serializable]
	public struct GradientAlphaKey
	{
		public float alpha;
		public float time;
		public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
	}

	public enum GradientMode { Blend = 0, Fixed = 1 }

	[Serializable]
	public class Gradient
	{
		public GradientMode mode { get; set; }
		public GradientColorKey[] colorKeys { get; set; } = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
		public GradientAlphaKey[] alphaKeys { get; set; } = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

		public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys) { this.colorKeys = colorKeys; this.alphaKeys = alphaKeys; }

		public Color Evaluate(float time)
		{
			Color c = Color.white;
			GradientColorKey[] ck = colorKeys;
			if (ck.Length > 0)
			{
				c = ck[0].color;
				for (int i = 1; i < ck.Length; i++)
					if (time > ck[i - 1].time) c = mode == GradientMode.Fixed ? ck[i].color : Color.Lerp(ck[i - 1].color, ck[i].color, Mathf.InverseLerp(ck[i - 1].time, ck[i].time, time));
			}
			GradientAlphaKey[] ak = alphaKeys;
			if (ak.Length > 0)
			{
				c.a = ak[0].alpha;
				for (int i = 1; i < ak.Length; i++)
					if (time > ak[i - 1].time) c.a = mode == GradientMode.Fixed ? ak[i].alpha : Mathf.Lerp(ak[i - 1].alpha, ak[i].alpha, Mathf.InverseLerp(ak[i - 1].time, ak[i].time, time));
			}
			return c;
		}
	}

	public enum KeyCode { None = 0, Escape = 27 }

	// No touch comes through here; a key the player lets go (the phone's back key is Escape) is up for the next frame only.
	public static class Input
	{
		static KeyCode s_Up;
		static int s_UpFrame = -1;

		static Input() { Engine.AddUpdater(null, () => s_UpFrame = -1); }

		public static bool multiTouchEnabled { get; set; } = true;
		public static bool GetKeyUp(KeyCode key) { return key == s_Up && Time.frameCount == s_UpFrame; }

		// The host's (or a test's) key release: GetKeyUp answers true for it during the next frame.
		public static void ReleaseKey(KeyCode key)
		{
			s_Up = key;
			s_UpFrame = Time.frameCount + 1;
		}
	}

	// A fixed portrait phone screen.
	public static class Screen
	{
		public static int width { get { return 1080; } }
		public static int height { get { return 1920; } }
	}

	public static class SystemInfo
	{
		public static string deviceModel { get { return "Desktop"; } }
		public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
	}

	public static class QualitySettings
	{
		public static int vSyncCount { get; set; } = 1;
	}

	// The asset-bundle cache: nothing is ever cached here (no bundle is downloaded).
	public static class Caching
	{
		public static int expirationDelay { get; set; } = 12960000;
		public static long maximumAvailableDiskSpace { get; set; } = long.MaxValue;
		public static bool IsVersionCached(string url, int version) { return false; }
	}

	public static class JsonUtility
	{
		public static string ToJson(object obj)
		{
			if (obj == null) return "";
			return System.Text.Json.JsonSerializer.Serialize(obj, obj.GetType(), new System.Text.Json.JsonSerializerOptions { IncludeFields = true });
		}
	}
}
