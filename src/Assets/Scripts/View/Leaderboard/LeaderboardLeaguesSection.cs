/*
 * Shows the player's league tier icon and name, a countdown to the season end, and a button that
 * opens the all-tiers modal. Initialize stores the icon dictionary and binds the button. Refresh
 * needs that dictionary to look up the tier icon.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace View
{
	public class LeaderboardLeaguesSection : MonoBehaviour
	{
		[SerializeField]
		private Image tierIcon;
		[SerializeField]
		private Text tierNameText;
		[SerializeField]
		private SimpleClock seasonTimeRemainingClock;
		[SerializeField]
		private JButton seeAllTiersButton;

		SpriteDictionary leagueTierIcons;
		Model.LeagueTier currentTier;

		public void Initialize (SpriteDictionary leagueTierIcons)
		{
			seeAllTiersButton.SetAction(() => {
				// The tier is read when the button is clicked, so a click before any Refresh opens
				// the modal at index 0.
				EventManager.Trigger(EventKeys.ShowLeaguesAllTiersModal, new LeaguesAllTiersModal.Data(
					currentTier != null ? currentTier.Index : 0));
			});

			this.leagueTierIcons = leagueTierIcons;
		}

		public void Refresh (Model.LeagueTier leagueTier, DateTime seasonEndTime)
		{
			currentTier = leagueTier;
			tierIcon.sprite = leagueTier.Icon(leagueTierIcons);
			tierNameText.text = leagueTier.Name;
			seasonTimeRemainingClock.Initialize(() => Gilbert.TimeUntil(seasonEndTime));
			seasonTimeRemainingClock.StartTicking();
		}
	}
}
