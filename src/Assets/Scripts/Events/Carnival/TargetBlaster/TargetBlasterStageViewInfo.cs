/*
 * Builds a stage's target-blaster info. It creates one tier entry for the event's current tier,
 * framed by that tier's rank from the top, and flagged when an unclaimed reward lies past it. It
 * also creates an avatar display for the local user.
 */
using Model;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Utilities;

public class TargetBlasterStageViewInfo : StageViewInfoPrefab
{
	[SerializeField]
	private PrefabInstantiator tierInstantiator = null;
	[SerializeField]
	private PrefabInstantiator avatarInstantiator = null;
	[SerializeField]
	private SpriteDictionary tierFrameSprites = null;

	public override void Initialize(Stage stage)
	{
		base.Initialize(stage);
		FlashEvent evnt = stage.RelatedStageEvent as FlashEvent;
		int currentTierIndex = TargetBlasterHelper.GetCurrentTierIndex(evnt);
		TargetBlasterTier currentTier = TargetBlasterHelper.GetCurrentTier(evnt);
		// A reward is claimable when the first unclaimed reward index is past the current tier,
		// e.g. current index 2 and first unclaimed 3.
		bool claimableReward = TargetBlasterHelper.FirstUnclaimedRewardIndex(evnt) > currentTierIndex;

		TargetBlasterTierListEntry tierEntry = tierInstantiator.Instantiate<TargetBlasterTierListEntry>();
		// Converts to a position counted from the top: with 5 tiers and current index 4, this is
		// 1, which gives the gold frame.
		Sprite frameImage = GetFrameSprite(evnt.TargetBlasterTiers.Length - currentTierIndex);
		tierEntry.Initialize(currentTier, false, claimableReward, true, false, frameImage);

		UserAvatarDisplay avatar = avatarInstantiator.Instantiate<UserAvatarDisplay>();
		avatar.InitializeForLocalUser(false);
	}

	/// <summary>
	/// Only positions 1 to 3 get a frame sprite; any other value yields null.
	/// </summary>
	private Sprite GetFrameSprite(int indexFromTop)
	{
		switch (indexFromTop)
		{
			case 1:
				return tierFrameSprites.Get("gold");
			case 2:
				return tierFrameSprites.Get("silver");
			case 3:
				return tierFrameSprites.Get("bronze");
			default:
				return null;
		}
	}
}
