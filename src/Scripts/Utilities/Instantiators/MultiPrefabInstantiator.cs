/*
 * Clones prefabs through the base class, records each clone in one list and returns its component
 * of the asked type; DestroyAllObjects destroys what was recorded and then empties the list.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Utilities
{
	// Holds any number of instances of its prefabs under itself, until DestroyAllObjects.
	public class MultiPrefabInstantiator : PrefabInstantiatorBase
	{
		private readonly List<GameObject> instantiatedObjects = new List<GameObject>();

		/// <summary>
		/// The live list, not a copy, so changes made through it change what DestroyAllObjects
		/// destroys.
		/// </summary>
		public List<GameObject> InstantiatedObjects { get { return instantiatedObjects; } }

		public T InstantiateOneOfMany<T>(GameObject prefab = null, int siblingIndex = -1)
		{
			GameObject clone = Clone(prefab, siblingIndex);
			instantiatedObjects.Add(clone);
			return ComponentOf<T>(clone);
		}

		public List<T> InstantiateMany<T>(int count)
		{
			var instances = new List<T>();
			for (int i = 0; i < count; i++)
			{
				instances.Add(InstantiateOneOfMany<T>());
			}
			return instances;
		}

		public int GetObjectCount()
		{
			return instantiatedObjects.Count;
		}

		public GameObject InstantiateOneOfMany(GameObject prefab)
		{
			return InstantiateOneOfMany<GameObject>(prefab);
		}

		public T InstantiateByDictionary<T>(string prefabName)
		{
			// A name the dictionary maps to null clones the default prefab, since Clone falls back
			// to it.
			return InstantiateOneOfMany<T>(PrefabByName(prefabName));
		}

		public bool SupportsPrefab(string prefabName)
		{
			return PrefabByName(prefabName) != null;
		}

		public void DestroyAllObjects()
		{
			foreach (GameObject obj in instantiatedObjects)
			{
				// Objects already destroyed elsewhere compare equal to null in Unity and are
				// skipped.
				if (obj != null)
				{
					Destroy(obj);
				}
			}
			instantiatedObjects.Clear();
		}
	}
}
