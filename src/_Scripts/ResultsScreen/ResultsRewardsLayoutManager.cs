/*
 * Shows or hides the reward box, soft currency, XP and event points sections, one flag per
 * section; the most recent Initialize call decides which are visible.
 */
using UnityEngine;

public class ResultsRewardsLayoutManager : MonoBehaviour
{
	[ SerializeField ]
	private GameObject rewardBoxInstantiatorContainer;

	[ SerializeField ]
	private GameObject softCurrencyContainer;

	[ SerializeField ]
	private GameObject xpContainer;

	[ SerializeField ]
	private GameObject eventPointsContainer;

	// Public Methods
	public void Initialize( bool enableRewardBox, bool enableSoftCurrency, bool enableXp, bool enableEventPoints )
	{
		// A false flag hides the container along with its children.
		rewardBoxInstantiatorContainer.SetActive( enableRewardBox );
		softCurrencyContainer.SetActive( enableSoftCurrency );
		xpContainer.SetActive( enableXp );
		eventPointsContainer.SetActive( enableEventPoints );
	}	
}
