/*
 * Initialize builds one tier object per slot, capped by tierDisplayCapacity, and hides the
 * tap-to-continue button. UpdateViewAndPlayAnimation then fills those slots in order from the
 * caller's TierInfo list. It hides slots with no info and ignores infos beyond the slots. It also
 * picks each tier's state from progress and the kind of answer just given, and writes the progress
 * count. Initialize must run first, since updates only walk the tiers it created. Pressing the
 * tap-to-continue button hides it again before handing control back.
 */
using System.Collections.Generic;
using Game;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

// The Target Blaster ladder between questions: a window of TierDisplayCapacity tiers around the player,
// each drawn by a TargetBlasterProgressViewTier as claimed, just claimed, active (the next question) or failed.
public class TargetBlasterProgressView : MonoBehaviour
{
	public class TierInfo
	{
		public TierInfo( string label, int index, bool topTier )
		{
			Label = label;
			Index = index;
			TopTier = topTier;
		}

		public string Label { get; private set; }
		public int Index { get; private set; }
		public bool TopTier { get; private set; }
	}

	public enum AnimationType
	{
		GameStartDoNotMove,
		Correct,
		WrongAnswer
	}

	public enum TierStateType
	{
		Unclaimed,
		Active,
		JustClaimed,
		Claimed,
		Failed
	}

	[ SerializeField ]
	private int tierDisplayCapacity = 7;

	[ SerializeField ]
	private Utilities.MultiPrefabInstantiator tierInstantiator;

	[ SerializeField ]
	private Text titleText;

	[ SerializeField ]
	private Text progressText;

	[ SerializeField ]
	private JButton tapToContinueButton;

	private List<TargetBlasterProgressViewTier> tiers = new List<TargetBlasterProgressViewTier>();

	public int TierDisplayCapacity
	{
		get { return tierDisplayCapacity; }
	}

	public void Initialize( int tierCount, IDecorator decorator )
	{
		titleText.text = decorator.Title;
		tierInstantiator.DestroyAllObjects();
		tiers.Clear();
		// A tier count below the capacity makes fewer slots, and zero or less makes none.
		for ( int i = 0; i < Mathf.Min( tierCount, tierDisplayCapacity ); i++ )
		{
			tiers.Add( tierInstantiator.InstantiateOneOfMany< TargetBlasterProgressViewTier >() );
		}
		HideTapToContinue();
	}

	public void Show()
	{
		gameObject.SetActive( true );
	}

	public void Hide()
	{
		gameObject.SetActive( false );
	}

	// progress: the number of questions answered right. The tier at progress is the next question,
	// or the failed one after a wrong answer.
	public void UpdateViewAndPlayAnimation( List<TierInfo> displayedTierInfos, int totalTiers, int progress, AnimationType animationType, UnityAction onComplete )
	{
		for ( int i = 0; i < tiers.Count; i++ )
		{
			bool shown = i < displayedTierInfos.Count;
			tiers[ i ].gameObject.SetActive( shown );
			if ( shown )
			{
				TierInfo tierInfo = displayedTierInfos[ i ];
				// The last argument counts down from the top: with 15 tiers, index 0 passes 14 and
				// index 14 passes 0.
				tiers[ i ].UpdateTier( tierInfo, GetTierState( tierInfo.Index, progress, animationType ), totalTiers - 1 - tierInfo.Index );
			}
		}
		progressText.text = progress + "/" + totalTiers;
		// Nothing here waits on a tween, so onComplete runs straight away, before this method
		// returns.
		onComplete();
	}

	public void ShowTapToContinue( UnityAction onComplete )
	{
		tapToContinueButton.gameObject.SetActive( true );
		tapToContinueButton.SetAction( () => {
			HideTapToContinue();
			onComplete();
		} );
	}

	public void HideTapToContinue()
	{
		tapToContinueButton.gameObject.SetActive( false );
	}

	private TierStateType GetTierState( int tierIndex, int progress, AnimationType animationType )
	{
		// Example with progress 3: after Correct, tier 2 is JustClaimed and tiers 0 and 1 are
		// Claimed. Tier 3 is Failed after WrongAnswer, otherwise Active, and tiers 4 and up are
		// Unclaimed.
		if ( tierIndex < progress )
		{
			return animationType == AnimationType.Correct && tierIndex == progress - 1 ? TierStateType.JustClaimed : TierStateType.Claimed;
		}
		if ( tierIndex == progress )
		{
			return animationType == AnimationType.WrongAnswer ? TierStateType.Failed : TierStateType.Active;
		}
		return TierStateType.Unclaimed;
	}
}
