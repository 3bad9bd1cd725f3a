// Stand-in for VelrilixServices.SingletonMonoBehaviour<T> (the maker's VelrilixServices library, not available here):
// Instance is the one live T: the one already in the scene, or else a new one on a new kept (DontDestroyOnLoad) object.
using UnityEngine;

namespace VelrilixServices
{
	public class SingletonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour
	{
		private static T instance;

		public static T Instance
		{
			get
			{
				if (instance == null)
				{
					instance = FindObjectOfType<T>();
				}
				if (instance == null)
				{
					var holder = new GameObject(typeof(T).Name);
					DontDestroyOnLoad(holder);
					instance = holder.AddComponent<T>();
				}
				return instance;
			}
		}
	}
}
