// The end of the themed event panel's intro animations (wallet, points, rewards): log the room entry and the points added,
// give the input back to the event view and report the intro done.
public partial class ThemedEventPanel
{
	private void AnimationsComplete()
	{
		if (currentApplyPointsResultData.HasValue)
		{
			SendEnteredEventRoomLog(currentApplyPointsResultData.Value);
			SendAddedCollectionPtsLogIfApplicable(currentApplyPointsResultData.Value);
		}

		view.ToggleInput(true);
		onIntroComplete.SafeInvoke();
	}
}
