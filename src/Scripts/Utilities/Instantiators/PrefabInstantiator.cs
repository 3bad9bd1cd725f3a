using UnityEngine;

namespace Utilities
{
	// Holds one instance of a prefab at a time under itself: instantiating replaces the instance it holds.
	public class PrefabInstantiator : PrefabInstantiatorBase
	{
		public GameObject InstantiatedObject { get; private set; }

		public T Instantiate<T>(GameObject prefab = null)
		{
			DestroyObject();
			InstantiatedObject = Clone(prefab);
			return ComponentOf<T>(InstantiatedObject);
		}

		public GameObject Instantiate(GameObject prefab)
		{
			return Instantiate<GameObject>(prefab);
		}

		public T InstantiateByDictionary<T>(string prefabName)
		{
			return Instantiate<T>(PrefabByName(prefabName));
		}

		public GameObject InstantiateByDictionary(string prefabName)
		{
			return Instantiate<GameObject>(PrefabByName(prefabName));
		}

		public void DestroyObject()
		{
			if (InstantiatedObject != null)
			{
				Destroy(InstantiatedObject);
			}
			InstantiatedObject = null;
		}
	}
}
