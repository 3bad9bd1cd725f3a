using System.Collections.Generic;
using UnityEngine;

// Sprites by name (stage backgrounds, currency icons, league tiers...). A name it has no sprite for gets a blank placeholder sprite of
// that name; with no sprites at all it holds one blank sprite.
public class SpriteDictionary : MonoBehaviour
{
	[System.Serializable]
	private class Entry
	{
		public string Key;
		public Sprite Sprite;
	}

	[SerializeField] private List<Entry> entries = new List<Entry>();

	private readonly Dictionary<string, Sprite> placeholders = new Dictionary<string, Sprite>();

	public int Length { get { return Mathf.Max(entries.Count, 1); } }

	public Sprite this[int index] { get { return index < entries.Count ? entries[index].Sprite : Placeholder(string.Empty); } }

	public Sprite Get(string key)
	{
		Entry entry = entries.Find(e => e.Key == key);
		return entry != null && entry.Sprite != null ? entry.Sprite : Placeholder(key ?? string.Empty);
	}

	private Sprite Placeholder(string key)
	{
		Sprite sprite;
		if (!placeholders.TryGetValue(key, out sprite) || sprite == null)
		{
			sprite = Sprite.Create(new Texture2D(1, 1), new Rect(0f, 0f, 1f, 1f), new Vector2(0.5f, 0.5f));
			sprite.name = key;
			placeholders[key] = sprite;
		}
		return sprite;
	}
}
