using UnityEngine;

// What the prefab instantiators share: the prefab they clone by default (a template child is kept inactive), named prefabs looked up
// in a PrefabDictionary, and the cloning: a clone is made active under Parent and its component of the type asked for is returned
// (added when the prefab has none).
public abstract class PrefabInstantiatorBase : MonoBehaviour
{
	[SerializeField] private GameObject prefab;
	[SerializeField] private PrefabDictionary prefabDictionary;

	protected virtual Transform Parent { get { return transform; } }

	protected virtual void Awake()
	{
		if (prefab != null && prefab.transform.parent == transform)
		{
			prefab.SetActive(false);
		}
	}

	protected GameObject Clone(GameObject source, int siblingIndex = -1)
	{
		GameObject clone = Instantiate(source != null ? source : prefab, Parent, false);
		clone.SetActive(true);
		if (siblingIndex >= 0)
		{
			clone.transform.SetSiblingIndex(siblingIndex);
		}
		return clone;
	}

	protected GameObject PrefabByName(string key)
	{
		return prefabDictionary.Get(key);
	}

	protected static T ComponentOf<T>(GameObject obj)
	{
		if (typeof(T) == typeof(GameObject))
		{
			return (T)(object)obj;
		}

		Component component = obj.GetComponent(typeof(T));
		if (component == null)
		{
			component = obj.AddComponent(typeof(T));
		}
		return (T)(object)component;
	}
}
