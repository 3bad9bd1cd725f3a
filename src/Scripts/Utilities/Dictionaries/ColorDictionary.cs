using System.Collections.Generic;
using UnityEngine;

// Colours by name or by index (rarities, currencies, frames...). A colour it does not have is white.
public class ColorDictionary : MonoBehaviour
{
	[System.Serializable]
	private class Entry
	{
		public string Key;
		public Color Color = Color.white;
	}

	[SerializeField] private List<Entry> entries = new List<Entry>();

	public Color this[int index] { get { return index < entries.Count ? entries[index].Color : Color.white; } }

	public Color Get(string key)
	{
		Entry entry = entries.Find(e => e.Key == key);
		return entry != null ? entry.Color : Color.white;
	}
}
