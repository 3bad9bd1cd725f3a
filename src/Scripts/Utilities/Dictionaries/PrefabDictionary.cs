using System.Collections.Generic;
using UnityEngine;

// Prefabs by name (item icons, event views, lobby panels...). A name it has no prefab for gets a blank placeholder prefab (an empty,
// inactive object kept under the dictionary), so that absent art never stops the game.
public class PrefabDictionary : MonoBehaviour
{
	[System.Serializable]
	private class Entry
	{
		public string Key;
		public GameObject Prefab;
	}

	[SerializeField] private List<Entry> entries = new List<Entry>();

	private readonly Dictionary<string, GameObject> placeholders = new Dictionary<string, GameObject>();

	public int Length { get { return entries.Count; } }

	public GameObject this[int index] { get { return entries[index].Prefab; } }

	public GameObject Get(string key)
	{
		key = key ?? string.Empty;
		Entry entry = entries.Find(e => e.Key == key);
		if (entry != null && entry.Prefab != null)
		{
			return entry.Prefab;
		}

		GameObject placeholder;
		if (!placeholders.TryGetValue(key, out placeholder) || placeholder == null)
		{
			placeholder = new GameObject(key);
			placeholder.SetActive(false);
			placeholder.transform.SetParent(transform, false);
			placeholders[key] = placeholder;
		}
		return placeholder;
	}
}
