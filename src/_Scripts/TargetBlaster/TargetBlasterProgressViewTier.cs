/*
 * Draws one tier of the target blaster progress view from its tier info, its state and the number
 * of tiers left. UpdateTier first calls ResetTier to undo the animation background and alpha from
 * any earlier call. It then sets both labels, picks the normal or top-tier look, spawns a particle
 * for active tiers, and styles non-top tiers by state.
 */
using UnityEngine;
using UnityEngine.UI;

public class TargetBlasterProgressViewTier : MonoBehaviour
{
	[ SerializeField ]
	private Sprite failedBackgroundSprite;

	[ SerializeField ]
	private Utilities.PrefabInstantiator tierParticleInstantiator;

	[ SerializeField ]
	private Image tierBackground;

	[ SerializeField ]
	private GameObject tierTopBackground;

	[ SerializeField ]
	private Image tierAnimationBackgroundImage;

	[ SerializeField ]
	private Text tierNameText;

	[ SerializeField ]
	private Text topTierNameText;

	[ SerializeField ]
	private ImageOrCanvasGroup canvasGroup;

	// Public Methods
	public void UpdateTier( TargetBlasterProgressView.TierInfo tierInfo, TargetBlasterProgressView.TierStateType tierStateType, int tiersLeft )
	{
		ResetTier();

		tierNameText.text = tierInfo.Label;
		topTierNameText.text = tierInfo.Label;

		tierNameText.gameObject.SetActive( !tierInfo.TopTier );
		tierBackground.gameObject.SetActive( !tierInfo.TopTier );
		tierTopBackground.SetActive( tierInfo.TopTier );

		if ( tierStateType == TargetBlasterProgressView.TierStateType.Active )
		{
			// Fewer tiers left gives a larger effect: 0 spawns "top", 1 or 2 spawn "medium", and 3
			// or more spawn "small"; a negative count spawns nothing.
			if ( tiersLeft == 0 )
			{
				tierParticleInstantiator.InstantiateByDictionary< Transform >( "top" );
			}
			else if ( tiersLeft == 1 || tiersLeft == 2 )
			{
				tierParticleInstantiator.InstantiateByDictionary< Transform >( "medium" );
			}
			else if ( tiersLeft > 2 )
			{
				tierParticleInstantiator.InstantiateByDictionary< Transform >( "small" );
			}
		}

		// Top tiers skip all of the state styling below, so they keep the full alpha that
		// ResetTier set.
		if ( !tierInfo.TopTier )
		{
			tierAnimationBackgroundImage.gameObject.SetActive( tierStateType == TargetBlasterProgressView.TierStateType.Active );

			// JustClaimed animates the alpha after a 0.3 second delay, while Claimed sets the
			// dimmed 0.35 at once.
			if ( tierStateType == TargetBlasterProgressView.TierStateType.JustClaimed )
			{
				// Do a tween on the canvas group
				LeanTweenHelper.Alpha( canvasGroup, 0.35f, 1.0f, 0.7f ).setEase( LeanTweenType.easeInOutSine ).setDelay( 0.3f );
			}
			else if ( tierStateType == TargetBlasterProgressView.TierStateType.Claimed )
			{
				canvasGroup.Alpha = 0.35f;
			}
			else if ( tierStateType == TargetBlasterProgressView.TierStateType.Failed )
			{
				tierBackground.sprite = failedBackgroundSprite;
			}
		}
	}

	// Private Methods
	private void ResetTier()
	{
		tierAnimationBackgroundImage.gameObject.SetActive( false );
		tierParticleInstantiator.DestroyObject();

		canvasGroup.Alpha = 1.0f;
	}
}
