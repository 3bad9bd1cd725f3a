/*
 * List-style variant of a store row. After the base setup, it tints a background gradient by the
 * first output item. It then shows store badges with a matching particle effect when the badge
 * type yields one.
 */
using UnityEngine;
using UnityEngine.UI;
using Utilities;

public class StoreMenuItemListStyle : StoreMenuItemBase
{
	[SerializeField, Header("Style Specific References")]
	private ColorDictionary backgroundColorDictionary;
	[SerializeField]
	private Image backgroundGradient;
	[SerializeField]
	private StoreBadges badges;
	[SerializeField]
	private PrefabInstantiator particleEffectInstantiator;

	public override void Initialize(Model.Purchase purchase, int itemIdx, int bonus, int savings, StoreBadges.Type badgeType)
	{
		base.Initialize(purchase, itemIdx, bonus, savings, badgeType);
		var itemRef = purchase.GetOutputWithBonuses(Millionaire.Instance.User)[0].ItemReference;
		backgroundGradient.color = backgroundColorDictionary.Get(itemRef);

		InitStoreBadges(badgeType);
	}

	private void InitStoreBadges(StoreBadges.Type badgeType)
	{
		// Init reports whether this type produces a badge. The badge object and the particle
		// holder share that visibility. The spawned effect's key is the type name followed by
		// "_ListStyle".
		bool hasBadge = badges.Init(badgeType);
		badges.gameObject.SetActive(hasBadge);
		particleEffectInstantiator.gameObject.SetActive(hasBadge);
		if (hasBadge)
		{
			particleEffectInstantiator.InstantiateByDictionary<Transform>($"{badgeType}_ListStyle");
		}
	}
}
