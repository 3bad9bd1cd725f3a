// Stand-in for UnityEngine's asset types (Unity engine, not available here): Sprite, Texture2D, Material, TextAsset, AudioClip and ScriptableObject as plain state holders (no pixels are drawn).
using System;
using System.Buffers.Binary;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
	public class Texture : Object
	{
		public int width { get; protected set; }
		public int height { get; protected set; }
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
		}

		static readonly byte[] PngSignature = { 137, 80, 78, 71, 13, 10, 26, 10 };

		// No pixels are kept: the PNG signature and the head of its IHDR chunk (the size) stand for the image.
		public byte[] EncodeToPNG()
		{
			byte[] png = new byte[24];
			PngSignature.CopyTo(png, 0);
			png[11] = 13;
			Encoding.ASCII.GetBytes("IHDR").CopyTo(png, 12);
			BinaryPrimitives.WriteInt32BigEndian(png.AsSpan(16), width);
			BinaryPrimitives.WriteInt32BigEndian(png.AsSpan(20), height);
			return png;
		}

		// Takes the size from PNG data (its IHDR chunk); false when the data is no PNG.
		public bool LoadImage(byte[] data)
		{
			if (data == null || data.Length < 24 || !data.AsSpan(0, 8).SequenceEqual(PngSignature) || Encoding.ASCII.GetString(data, 12, 4) != "IHDR") return false;
			width = BinaryPrimitives.ReadInt32BigEndian(data.AsSpan(16));
			height = BinaryPrimitives.ReadInt32BigEndian(data.AsSpan(20));
			return true;
		}
	}

	public class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect textureRect { get; private set; }
		public Vector2 textureRectOffset { get { return Vector2.zero; } }

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			return new Sprite { texture = texture, textureRect = rect, name = texture != null ? texture.name : "" };
		}

		// A blank sprite (what Resources gives for art that does not exist here).
		internal static Sprite Blank(string name)
		{
			Sprite s = Create(new Texture2D(4, 4) { name = name }, new Rect(0f, 0f, 4f, 4f), new Vector2(0.5f, 0.5f));
			s.name = name;
			return s;
		}
	}

	// Nothing is drawn, so a material keeps only its name (no shader, no property values).
	public class Material : Object
	{
		internal Material() { }
		public Material(Material source) { name = source.name; }

		public void SetFloat(string name, float value) { }
	}

	public class TextAsset : Object
	{
		readonly byte[] m_Bytes;
		internal TextAsset(byte[] bytes) { m_Bytes = bytes; }
		public string text { get { return Encoding.UTF8.GetString(m_Bytes); } }
		public override string ToString() { return text; }
	}

	public class AudioClip : Object { }

	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject
		{
			T o = (T)Activator.CreateInstance(typeof(T), true);
			CallIfPresent(o, "Awake");
			CallIfPresent(o, "OnEnable");
			return o;
		}

		static void CallIfPresent(object target, string method)
		{
			MethodInfo m = Coroutines.FindMethod(target.GetType(), method, 0);
			if (m == null) return;
			try { m.Invoke(target, null); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
		}
	}
}
