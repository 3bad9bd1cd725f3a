/*
 * Fills a VIP benefit entry by instantiating the icon prefab looked up under the given reference
 * and setting the description text.
 */
using UnityEngine;
using UnityEngine.UI;
using Utilities;

namespace View
{
	public class VipBenefitGraphic : MonoBehaviour
	{
		[SerializeField]
		private PrefabInstantiator iconInstantiator = null;
		[SerializeField]
		private Text descriptionText = null;

		public void Initialize(string benefitIconReference, string description)
		{
			iconInstantiator.InstantiateByDictionary<GameObject>(benefitIconReference);
			descriptionText.text = description;
		}
	}
}
