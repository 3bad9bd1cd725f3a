using System.Collections.Generic;
using UnityEngine;

// Gradients by name (store backgrounds, expert chance glows). A name it has no gradient for gets a plain white gradient.
public class GradientDictionary : MonoBehaviour
{
	[System.Serializable]
	private class Entry
	{
		public string Key;
		public Gradient Gradient = new Gradient();
	}

	[SerializeField] private List<Entry> entries = new List<Entry>();

	public Gradient Get(string key)
	{
		Entry entry = entries.Find(e => e.Key == key);
		return entry != null ? entry.Gradient : new Gradient();
	}
}
