using Model;

// What the game does at a named point of a flow (a placement, e.g. "leagues_result" once the season results are closed):
// where the reference data has an enabled ad placement of that name, an interstitial ad if the player is eligible for one.
public static class PlacementActions
{
	public static void TriggerPlacementAction(string placement)
	{
		AdPlacement adPlacement = AdPlacementStore.Get(placement);
		if (adPlacement != null && adPlacement.Enabled)
		{
			Ads.ShowInterstitialAdIfPossible(null);
		}
	}
}
