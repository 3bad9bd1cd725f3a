// Stand-in for UkenServices.SingletonMonoBehaviour<T>, the older name of VelrilixServices.SingletonMonoBehaviour<T>
// (the maker's library, not available here): the same singleton, so T.Instance is the one instance under either name.
using UnityEngine;

namespace UkenServices
{
	public class SingletonMonoBehaviour<T> : VelrilixServices.SingletonMonoBehaviour<T> where T : MonoBehaviour
	{
	}
}
